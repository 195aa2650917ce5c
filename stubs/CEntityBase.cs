// Stands in for the maker's library Allador.Data.Common.Entities, which cannot be had: written
// from what Allador.Windows.Controls.Db calls.
using System.Collections.Generic;

namespace Allador.Data.Common.Entities
{
	#region public abstract class CEntityBase

	/// <summary>
	/// A row of the caller's: its subclasses hand in their values, one for each attribute.
	/// </summary>
	public abstract class CEntityBase
	{
		private Dictionary<string, CDbValueBase> m_DbValues = new Dictionary<string, CDbValueBase>();

		protected CEntityBase( params CDbValueBase[] dbValues )
		{
			foreach( CDbValueBase dbValue in dbValues )
			{
				m_DbValues.Add( dbValue.AttributeName, dbValue );
			}
		}

		/// <summary>
		/// The entity's value of that attribute.
		/// </summary>
		public CDbValueBase GetDbValue( string sAttributeName )
		{
			return m_DbValues[sAttributeName];
		}
	}
	#endregion CEntityBase
}
