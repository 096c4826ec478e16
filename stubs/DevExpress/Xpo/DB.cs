// Stand-in for DevExpress.Xpo.DB: the connection-string helper and the schema option the start
// passes on; the in-memory layer uses neither.
namespace DevExpress.Xpo.DB
{
    public enum AutoCreateOption
    {
        DatabaseAndSchema,
        SchemaOnly,
        None,
        SchemaAlreadyExists
    }

    public static class MSSqlConnectionProvider
    {
        public static string GetConnectionString(string server, string database)
        {
            return $"XpoProvider=MSSqlServer;data source={server};integrated security=SSPI;initial catalog={database}";
        }

        public static string GetConnectionString(string server, string userId, string password, string database)
        {
            return $"XpoProvider=MSSqlServer;data source={server};user id={userId};password={password};initial catalog={database}";
        }
    }
}
