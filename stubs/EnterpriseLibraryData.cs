// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data, which the NuGet served here does not hold:
// only the members this project calls. Each call runs a stored procedure on MariaDB through MySqlConnector,
// with the values in the order of the procedure's parameters.
using System.Configuration;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        // name: a connection string of Web.config. The project's callers pass true as the second value, which this stand-in does not use.
        public static Database CreateDatabase(string name, bool unused)
        {
            return new Database(ConfigurationManager.ConnectionStrings[name].ConnectionString);
        }
    }

    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        // The first column of the procedure's first row; null where it returns no row.
        public object ExecuteScalar(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = CreateCommand(connection, storedProcedureName, parameterValues))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = CreateCommand(connection, storedProcedureName, parameterValues))
            {
                DataSet dataSet = new DataSet();
                new MySqlDataAdapter(command).Fill(dataSet);
                return dataSet;
            }
        }

        private static MySqlCommand CreateCommand(MySqlConnection connection, string storedProcedureName, object[] parameterValues)
        {
            MySqlCommand command = new MySqlCommand("CALL " + storedProcedureName + "("
                + string.Join(",", parameterValues.Select((value, i) => "@p" + i)) + ")", connection);
            for (int i = 0; i < parameterValues.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, parameterValues[i]);
            }
            return command;
        }
    }
}
