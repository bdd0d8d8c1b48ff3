using System;

namespace GarneRel.DAL.Attributes
{
  /// <summary>
  /// Names the table that the bulk and merge operations of Database write a type's rows to.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class DataTableAttribute : Attribute
  {
    public DataTableAttribute(string tableName)
    {
      this.TableName = tableName;
    }

    public string TableName { get; private set; }
  }
}
