// Stands in for the maker's library Allador.Data.Common, which cannot be had: written from what
// Allador.Windows.Controls.Db calls.
using System;

namespace Allador.Data.Common
{
	#region public static class CDbValueFactory

	public static class CDbValueFactory
	{
		/// <summary>
		/// A value of the given type holding the given value converted to it; DBNull becomes null.
		/// </summary>
		public static CDbValueBase CreateDbValue( string sAttributeName, Type valueType, bool bNullable, object value )
		{
			CDbValueBase dbValue;

			if( valueType == typeof( DateTime ) )
			{
				dbValue = new CDbValueDateTime( sAttributeName );
				dbValue.Nullable = bNullable;
			}
			else
			{
				dbValue = new CDbValueBase( sAttributeName, valueType, bNullable );
			}

			dbValue.Value = value;
			return dbValue;
		}
	}
	#endregion CDbValueFactory
}
