using System.Configuration;
using System.IO;
using System.Windows.Forms;
using MySqlConnector;
using reconfigurator;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
	/// <summary>
	/// The panel that the tests set up: rows in its database, the stand-ins' state files, and the
	/// controls of a screen.
	/// </summary>
	static class Panel
	{
		public static void Sql(string sql, params object[] values)
		{
			using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["psa"].ConnectionString))
			using (MySqlCommand command = new MySqlCommand(sql, connection))
			{
				connection.Open();
				foreach (object value in values)
					command.Parameters.Add(new MySqlParameter { Value = value });
				command.ExecuteNonQuery();
			}
		}

		public static string StateFile(string name)
		{
			return Path.Combine((string)Reconfigurator.zalnotorConfigKey.GetValue("PRODUCT_ROOT_D"), name);
		}

		public static T Find<T>(Control screen, string name) where T : Control
		{
			return (T)screen.Controls.Find(name, true)[0];
		}
	}
}
