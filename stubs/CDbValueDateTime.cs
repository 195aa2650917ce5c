// Stands in for the maker's library Allador.Data.Common, which cannot be had: a date value
// written from what Allador.Windows.Controls.Db calls.
using System;

namespace Allador.Data.Common
{
	#region public class CDbValueDateTime : CDbValueBase

	/// <summary>
	/// A date inside MinValue..MaxValue, shown as the current culture's short date.
	/// </summary>
	public class CDbValueDateTime : CDbValueBase
	{
		private DateTime m_dtMinValue = DateTime.MinValue;
		private DateTime m_dtMaxValue = DateTime.MaxValue;

		#region properties

		public DateTime MinValue
		{
			get { return m_dtMinValue; }
			set { m_dtMinValue = value; }
		}

		public DateTime MaxValue
		{
			get { return m_dtMaxValue; }
			set { m_dtMaxValue = value; }
		}
		#endregion properties

		public CDbValueDateTime()
			: this( string.Empty )
		{
		}

		public CDbValueDateTime( string sAttributeName )
			: base( sAttributeName, typeof( DateTime ), true )
		{
		}

		public override string GetString()
		{
			return IsNull ? string.Empty : ( (DateTime) Value ).ToShortDateString();
		}

		protected override object CheckValue( object value )
		{
			object dtValue = base.CheckValue( value );

			if( dtValue != null && ( (DateTime) dtValue < m_dtMinValue || (DateTime) dtValue > m_dtMaxValue ) )
			{
				throw new ArgumentOutOfRangeException( AttributeName );
			}
			return dtValue;
		}
	}
	#endregion CDbValueDateTime
}
