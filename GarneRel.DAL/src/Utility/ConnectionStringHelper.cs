using GarneRel.Core;

namespace GarneRel.DAL.Utility
{
  public static class ConnectionStringHelper
  {
    /// <summary>
    /// The portal database connection, built from the application settings the portal and the
    /// hosting service keep it in (SQLServerName, SQLDatabaseName, SQLAuthenticationMode, ...).
    /// </summary>
    public static string Portal_ConnectionString
    {
      get { return GlobalSettings.ConnectionString; }
    }
  }
}
