// Stand-in for Enterprise Library's data access block (Microsoft.Practices.EnterpriseLibrary.Data), which no
// registry here serves: only the members the page calls. MySqlConnector does the work, against the MariaDB
// database that stands in for SQL Server (stubs/vwap.sql).
using System.Data;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase(string connectionString, bool isConnectionString)
        {
            return new Database(connectionString);
        }
    }

    public class Database
    {
        private readonly string connectionString;

        public Database(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = connection.CreateCommand())
            {
                string[] parameterNames = new string[parameterValues.Length];
                for (int i = 0; i < parameterValues.Length; i++)
                {
                    parameterNames[i] = "@p" + i;
                    command.Parameters.AddWithValue(parameterNames[i], parameterValues[i]);
                }
                command.CommandText = "CALL " + storedProcedureName + "(" + string.Join(", ", parameterNames) + ")";
                connection.Open();
                DataSet dataSet = new DataSet();
                new MySqlDataAdapter(command).Fill(dataSet);
                return dataSet;
            }
        }
    }
}
