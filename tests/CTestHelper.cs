using System.Diagnostics;
using System.Linq;
using System.Reflection;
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
		/// Calls a control's protected handler, as Windows Forms does on input.
		/// </summary>
		public static void Raise( Control control, string sMethod, object e )
		{
			control.GetType().GetMethod( sMethod, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( control, new object[] { e } );
		}

		/// <summary>
		/// Runs open, which shows a modal T, and hands the form to answer once it is up;
		/// assertions belong after this call.
		/// </summary>
		public static void WhileShown<T>( System.Action open, System.Action<T> answer ) where T : Form
		{
			using( Timer timer = new Timer { Interval = 50 } )
			{
				timer.Tick += delegate
				{
					T form = Application.OpenForms.OfType<T>().FirstOrDefault();
					if( form != null && form.Visible )
					{
						timer.Stop();
						answer( form );
					}
				};
				timer.Start();
				open();
			}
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
