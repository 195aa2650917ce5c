// Stands in for the maker's library Allador.Data.Common, which cannot be had: written from what
// Allador.Windows.Controls.Db calls.
using System;
using System.Data.Common;

namespace Allador.Data.Common
{
	#region public static class CDbHelper

	public static class CDbHelper
	{
		/// <summary>
		/// Runs the query on its own connection and stores its scalar as int, null for DBNull.
		/// Errors are thrown to the caller; the connection is closed either way.
		/// </summary>
		public static void ExecuteScalar( CDbObjectFactory dbObjectFactory, string sSql, ref int? nResult )
		{
			DbCommand dbCommand = dbObjectFactory.CreateCommand( sSql );

			try
			{
				dbCommand.Connection.Open();
				object value = dbCommand.ExecuteScalar();
				nResult = ( value == null || value is DBNull ) ? (int?) null : Convert.ToInt32( value );
			}
			finally
			{
				dbCommand.Connection.Close();
			}
		}
	}
	#endregion CDbHelper
}
