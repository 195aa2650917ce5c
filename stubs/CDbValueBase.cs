// Stands in for the maker's library Allador.Data.Common, which cannot be had: a database value
// written from what Allador.Windows.Controls.Db calls.
using System;
using System.Globalization;

namespace Allador.Data.Common
{
	#region public class CDbValueBase

	/// <summary>
	/// One attribute value of a row, held in its own type (null for NULL). CDbValueString and
	/// CDbValueDateTime add their own rules.
	/// </summary>
	public class CDbValueBase
	{
		private string m_sAttributeName;
		private Type m_ValueType;
		private bool m_bNullable;
		private object m_Value;

		#region properties

		public string AttributeName
		{
			get { return m_sAttributeName; }
		}

		public bool Nullable
		{
			get { return m_bNullable; }
			set { m_bNullable = value; }
		}

		public bool IsNull
		{
			get { return m_Value == null; }
		}

		/// <summary>
		/// Null or DBNull stores null and throws where the value is not Nullable; any other value
		/// is converted to the value's type and throws where it does not convert or break a rule.
		/// </summary>
		public object Value
		{
			get { return m_Value; }
			set { m_Value = CheckValue( value ); }
		}

		/// <summary>
		/// True while the stored value keeps the value's own rules.
		/// </summary>
		public bool IsValid
		{
			get
			{
				try
				{
					CheckValue( m_Value );
					return true;
				}
				catch( Exception )
				{
					return false;
				}
			}
		}
		#endregion properties

		public CDbValueBase( string sAttributeName, Type valueType, bool bNullable )
		{
			m_sAttributeName = sAttributeName;
			m_ValueType = valueType;
			m_bNullable = bNullable;
		}

		/// <summary>
		/// Display text of the value, empty for null.
		/// </summary>
		public virtual string GetString()
		{
			return Convert.ToString( m_Value, CultureInfo.CurrentCulture );
		}

		public override string ToString()
		{
			return GetString();
		}

		/// <summary>
		/// string.Format( sFormat, Value ); a null format gives GetString().
		/// </summary>
		public string GetString( string sFormat )
		{
			return ( sFormat == null ) ? GetString() : string.Format( sFormat, m_Value );
		}

		/// <summary>
		/// True where SetString would accept the text.
		/// </summary>
		public bool TestString( string sText )
		{
			try
			{
				CheckValue( ParseString( sText ) );
				return true;
			}
			catch( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// Parses and stores the text; empty text is null. Throws where TestString is false.
		/// </summary>
		public void SetString( string sText )
		{
			Value = ParseString( sText );
		}

		/// <summary>
		/// Both null: true; one null: false; else equal after converting the other value to this
		/// value's type.
		/// </summary>
		public bool ValueEquals( CDbValueBase other )
		{
			if( IsNull || other.IsNull )
			{
				return IsNull && other.IsNull;
			}

			try
			{
				return m_Value.Equals( Convert.ChangeType( other.Value, m_ValueType, CultureInfo.CurrentCulture ) );
			}
			catch( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the value converted to the value's type, null for null or DBNull; throws where
		/// it is null and not Nullable, or does not convert.
		/// </summary>
		protected virtual object CheckValue( object value )
		{
			if( value == null || value is DBNull )
			{
				if( !m_bNullable )
				{
					throw new ArgumentNullException( m_sAttributeName );
				}
				return null;
			}

			return Convert.ChangeType( value, m_ValueType, CultureInfo.CurrentCulture );
		}

		private object ParseString( string sText )
		{
			if( string.IsNullOrEmpty( sText ) )
			{
				return null;
			}

			// A bool takes "1" and "0" as well as its own words.
			if( m_ValueType == typeof( bool ) && ( sText == "1" || sText == "0" ) )
			{
				return sText == "1";
			}

			return Convert.ChangeType( sText, m_ValueType, CultureInfo.CurrentCulture );
		}
	}
	#endregion CDbValueBase
}
