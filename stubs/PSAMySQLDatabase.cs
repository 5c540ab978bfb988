// Stand-in for psaobsolete.PSAMySQLDatabase, the panel library's database access: it opens the
// panel database with MySqlConnector, the connection string named psa in the program's App.config.
using System;
using System.Configuration;
using System.Data;
using MySqlConnector;

namespace psaobsolete
{
	public class PSAMySQLDatabase : IDisposable
	{
		private MySqlConnection connection;

		public PSAMySQLDatabase()
		{
			connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["psa"].ConnectionString);
			connection.Open();
		}

		/// <summary>
		/// Runs a query whose values are given in order for its ? placeholders, and returns its rows.
		/// </summary>
		public DataTable Select(string query, params object[] values)
		{
			using (MySqlCommand command = new MySqlCommand(query, connection))
			{
				foreach (object value in values)
					command.Parameters.Add(new MySqlParameter { Value = value });
				DataTable table = new DataTable();
				using (MySqlDataReader reader = command.ExecuteReader())
					table.Load(reader);
				return table;
			}
		}

		public void Dispose()
		{
			connection.Dispose();
		}
	}
}
