using System;
using System.Data.Common;
using System.Windows.Forms;
using Allador.Data.Common;

namespace Allador.Windows.Controls.Db.Example
{
	/// <summary>
	/// Starts the example on the MariaDB of ALLADOR_DB (else this machine's test database),
	/// making and filling its table where missing.
	/// </summary>
	public static class CProgram
	{
		[STAThread]
		public static void Main()
		{
			CDbObjectFactory dbObjectFactory = new CDbObjectFactory( CDbObjectFactory.DatabaseProduct.MYSQL,
				Environment.GetEnvironmentVariable( "ALLADOR_DB" ) ?? "Server=127.0.0.1;Database=testdb;User ID=test;Password=testpw" );

			Execute( dbObjectFactory, "CREATE TABLE IF NOT EXISTS example_task (id INT PRIMARY KEY, title VARCHAR(60), priority INT, done BOOLEAN, due DATETIME)" );
			int? nRows = null;
			CDbHelper.ExecuteScalar( dbObjectFactory, "SELECT COUNT(*) FROM example_task", ref nRows );
			string[] titles = { "Write the report", "Call the bank", "Water the plants", "Book the train", "Fix the bike" };
			for( int i = 0; nRows == 0 && i < titles.Length; ++i )
			{
				Execute( dbObjectFactory, "INSERT INTO example_task VALUES (@id, @title, @priority, @done, @due)",
					i + 1, titles[i], i % 3 + 1, i % 2 == 0, DateTime.Today.AddDays( 7 * i ) );
			}

			Application.EnableVisualStyles();
			Application.Run( new CExampleForm( dbObjectFactory ) );
		}

		/// <summary>
		/// Runs the statement with its values as the parameters @id, @title, @priority, @done, @due.
		/// </summary>
		private static void Execute( CDbObjectFactory dbObjectFactory, string sSql, params object[] values )
		{
			string[] names = { "@id", "@title", "@priority", "@done", "@due" };
			DbCommand dbCommand = dbObjectFactory.CreateCommand( sSql );
			for( int i = 0; i < values.Length; ++i )
			{
				DbParameter parameter = dbCommand.CreateParameter();
				parameter.ParameterName = names[i];
				parameter.Value = values[i];
				dbCommand.Parameters.Add( parameter );
			}
			dbCommand.Connection.Open();
			dbCommand.ExecuteNonQuery();
			dbCommand.Connection.Close();
		}
	}
}
