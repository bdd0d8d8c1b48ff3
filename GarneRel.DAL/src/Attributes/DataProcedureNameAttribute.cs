using System;

namespace GarneRel.DAL.Attributes
{
  /// <summary>
  /// Names the stored procedure that drops (@Drop = 1) and recreates (@Drop = 0) a table's indices
  /// and constraints around a clear-and-load.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class DataProcedureNameAttribute : Attribute
  {
    public DataProcedureNameAttribute(string procedureName)
    {
      this.ProcedureName = procedureName;
    }

    public string ProcedureName { get; private set; }
  }
}
