using System;

namespace GarneRel.DAL.Extensions
{
  public static class ObjectExtensions
  {
    /// <summary>
    /// The value to hand to a SqlParameter: null becomes DBNull and an enum its underlying number.
    /// </summary>
    public static object GetSQLParameterValue(this object value)
    {
      if (value == null)
        return DBNull.Value;
      if (value is Enum)
        return Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
      return value;
    }
  }
}
