// Stands in for the maker's library Allador.Diagnostics, which cannot be had: written from what
// Allador.Windows.Controls.Db calls.
using System.Diagnostics;

namespace Allador.Diagnostics
{
	#region public static class CTrace

	public static class CTrace
	{
		/// <summary>
		/// Writes the message, the SQL where not empty, and the stack trace to the trace listeners.
		/// </summary>
		public static void TraceException( string sStackTrace, string sMessage, string sSqlCommand )
		{
			Trace.WriteLine( sMessage, "Exception" );
			if( !string.IsNullOrEmpty( sSqlCommand ) )
			{
				Trace.WriteLine( sSqlCommand, "SQL" );
			}
			Trace.WriteLine( sStackTrace, "Stack" );
		}
	}
	#endregion CTrace
}
