using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace OCS
{
    /// <summary>
    /// Connection to the school database; its connection string is read from the environment
    /// variable OCS_CONNECTION_STRING. Select and Exec leave the connection closed.
    /// </summary>
    public class DataConnectionOCS
    {
        public FbConnection Connection { get; }

        public DataConnectionOCS()
        {
            Connection = new FbConnection(Environment.GetEnvironmentVariable("OCS_CONNECTION_STRING"));
        }

        public DataTable Select(string sql)
        {
            var table = new DataTable();
            // Fill opens the closed connection and closes it again.
            using (var adapter = new FbDataAdapter(sql, Connection))
            {
                adapter.Fill(table);
            }
            return table;
        }

        public void Exec(string sql)
        {
            using (var cmd = new FbCommand(sql, Connection))
            {
                Connection.Open();
                try
                {
                    cmd.ExecuteNonQuery();
                }
                finally
                {
                    Connection.Close();
                }
            }
        }
    }
}
