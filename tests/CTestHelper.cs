using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Allador.Data.Common;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Allador.Windows.Controls.Db.Tests
{
	/// <summary>
	/// The test database (environment variable ALLADOR_DB, else the local MariaDB of .ci/db), a form
	/// that shows a control, and the text that CTrace writes.
	/// </summary>
	public static class CTestHelper
	{
		public static readonly CDbObjectFactory s_Factory = new CDbObjectFactory( CDbObjectFactory.DatabaseProduct.MYSQL,
			System.Environment.GetEnvironmentVariable( "ALLADOR_DB" ) ?? "Server=127.0.0.1;Database=testdb;User ID=test;Password=testpw" );

		public static void Execute( string sSql )
		{
			using( var dbCommand = s_Factory.CreateCommand( sSql ) )
			{
				dbCommand.Connection.Open();
				dbCommand.ExecuteNonQuery();
				dbCommand.Connection.Close();
			}
		}

		public static Form Show( params Control[] controls )
		{
			Form form = new Form();
			form.Controls.AddRange( controls );
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Runs the action and returns what was traced meanwhile.
		/// </summary>
		public static string Traced( System.Action action )
		{
			StringBuilder text = new StringBuilder();
			TraceListener listener = new TextWriterTraceListener( new System.IO.StringWriter( text ) );
			Trace.Listeners.Add( listener );
			try
			{
				action();
				listener.Flush();
			}
			finally
			{
				Trace.Listeners.Remove( listener );
			}
			return text.ToString();
		}
	}
}
