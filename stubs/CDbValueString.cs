// Stands in for the maker's library Allador.Data.Common, which cannot be had: a string value
// written from what Allador.Windows.Controls.Db calls.
using System;

namespace Allador.Data.Common
{
	#region public class CDbValueString : CDbValueBase

	/// <summary>
	/// A string value no longer than its column's length.
	/// </summary>
	public class CDbValueString : CDbValueBase
	{
		private int m_nMaxLength;

		public int MaxLength
		{
			get { return m_nMaxLength; }
		}

		public CDbValueString( string sAttributeName, int nMaxLength )
			: base( sAttributeName, typeof( string ), true )
		{
			m_nMaxLength = nMaxLength;
		}

		protected override object CheckValue( object value )
		{
			string sValue = (string) base.CheckValue( value );

			if( sValue != null && sValue.Length > m_nMaxLength )
			{
				throw new ArgumentOutOfRangeException( AttributeName );
			}
			return sValue;
		}
	}
	#endregion CDbValueString
}
