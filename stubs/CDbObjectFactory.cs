// Stands in for the maker's library Allador.Data.Common, which cannot be had: written from what
// Allador.Windows.Controls.Db calls. MariaDB serves as MySQL, through MySqlConnector.
using System.Data.Common;
using MySqlConnector;

namespace Allador.Data.Common
{
	#region public class CDbObjectFactory

	/// <summary>
	/// Makes commands for one database, given by the caller's connection string.
	/// </summary>
	public class CDbObjectFactory
	{
		public enum DatabaseProduct
		{
			MYSQL
		}

		private DatabaseProduct m_Database;
		private string m_sConnectionString;

		public DatabaseProduct Database
		{
			get { return m_Database; }
		}

		public CDbObjectFactory( DatabaseProduct database, string sConnectionString )
		{
			m_Database = database;
			m_sConnectionString = sConnectionString;
		}

		/// <summary>
		/// A command with that text on a new, closed connection; the caller opens and closes it.
		/// </summary>
		public DbCommand CreateCommand( string sSql )
		{
			return new MySqlCommand( sSql, new MySqlConnection( m_sConnectionString ) );
		}
	}
	#endregion CDbObjectFactory
}
