using System;

namespace GarneRel.DAL.Attributes
{
  /// <summary>
  /// Maps a property to a table column; Insert and Update say whether a merge writes it.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class DataColumnAttribute : Attribute
  {
    public DataColumnAttribute(string columnName)
    {
      this.ColumnName = columnName;
      this.Insert = true;
      this.Update = true;
    }

    public string ColumnName { get; private set; }

    public bool Insert { get; set; }

    public bool Update { get; set; }
  }
}
