// Stand-in for ServiceStack.OrmLite (not served by the package registry here), written on MySqlConnector.
// The connection factory and the (MySQL only) dialect provider.
using System.Data;
using MySqlConnector;

namespace ServiceStack.OrmLite
{
    public interface IOrmLiteDialectProvider
    {
        string GetQuotedName(string name);
    }

    public class OrmLiteConnectionFactory
    {
        public OrmLiteConnectionFactory(string connectionString, IOrmLiteDialectProvider dialectProvider)
        {
            // Zero dates ('0000-00-00') read as DateTime.MinValue instead of failing the whole row.
            var builder = new MySqlConnectionStringBuilder(connectionString);
            if (!builder.ContainsKey("ConvertZeroDateTime"))
            {
                builder.ConvertZeroDateTime = true;
            }

            ConnectionString = builder.ConnectionString;
        }

        public string ConnectionString { get; }

        /// <summary>An open MySqlConnection; the caller disposes it.</summary>
        public IDbConnection OpenDbConnection()
        {
            var connection = new MySqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }
}

namespace ServiceStack.OrmLite.MySql
{
    public class MySqlDialectProvider : IOrmLiteDialectProvider
    {
        public static readonly MySqlDialectProvider Instance = new MySqlDialectProvider();

        public string GetQuotedName(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }
    }
}
