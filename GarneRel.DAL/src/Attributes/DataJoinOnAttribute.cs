using System;
using System.Collections.Generic;

namespace GarneRel.DAL.Attributes
{
  /// <summary>
  /// The key columns that a merge joins staging rows to target rows on.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class DataJoinOnAttribute : Attribute
  {
    public DataJoinOnAttribute(params string[] fieldNames)
    {
      this.FieldNames = new HashSet<string>(fieldNames);
    }

    public HashSet<string> FieldNames { get; private set; }
  }
}
