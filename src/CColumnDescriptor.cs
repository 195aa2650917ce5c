/*
 * Describes one column of a data-bound list: heading, value type, alignment, SQL attribute name,
 * key flag, initial width and format string. Constructors that take no format string derive one
 * from the column type through GetDefaultFormatString, while those that take one store it as
 * given.
 */
using System;
using System.Windows.Forms;

namespace Allador.Windows.Controls.Db
{
	public class CColumnDescriptor
	{
		private string m_sColumnHeading;
		private Type m_ColumnType;
		private HorizontalAlignment m_ColumnAlignment;
		private string m_sSqlAttributeName;
		private bool m_bIsKey;
		/// <summary>
		/// Stays 0 when a constructor without nInitialWidth is used.
		/// </summary>
		private int m_nInitWidth;
		/// <summary>
		/// A composite format pattern with a single {0} placeholder, such as "{0:f2}".
		/// </summary>
		private string m_sFormatString;

		public string ColumnHeading
		{
			get { return m_sColumnHeading; }
			set { m_sColumnHeading = value; }
		}
		
		public Type ColumnType
		{
			get { return m_ColumnType; }
			set { m_ColumnType = value; }
		}

		public HorizontalAlignment ColumnAlignment
		{
			get { return m_ColumnAlignment; }
			set { m_ColumnAlignment = value; }
		}

		public string SqlAttributeName
		{
			get { return m_sSqlAttributeName; }
			set { m_sSqlAttributeName = value; }
		}

		public bool IsKey
		{
			get { return m_bIsKey; }
			set { m_bIsKey = value; }
		}

		public int InitialWidth
		{
			get { return m_nInitWidth; }
			set { m_nInitWidth = value; }
		}

		public string FormatString
		{
			get { return m_sFormatString; }
			set { m_sFormatString = value; }
		}

		/// <summary>
		/// Leaves the width at 0 and picks the format string from the column type.
		/// </summary>
		public CColumnDescriptor(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, string sSqlAttributeName, bool bIsKey)
		{
			m_sColumnHeading = sColumnHeading;
			m_ColumnType = columnType;
			m_ColumnAlignment = columnAlignment;
			m_sSqlAttributeName = sSqlAttributeName;
			m_bIsKey = bIsKey;

			m_sFormatString = GetDefaultFormatString(columnType);
		}

		public CColumnDescriptor(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, string sSqlAttributeName, bool bIsKey, int nInitialWidth)
		{
			m_sColumnHeading = sColumnHeading;
			m_ColumnType = columnType;
			m_ColumnAlignment = columnAlignment;
			m_sSqlAttributeName = sSqlAttributeName;
			m_bIsKey = bIsKey;
			m_nInitWidth = nInitialWidth;

			m_sFormatString = GetDefaultFormatString(columnType);
		}

		public CColumnDescriptor(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, string sSqlAttributeName, bool bIsKey, int nInitialWidth, string sFormatString)
		{
			m_sColumnHeading = sColumnHeading;
			m_ColumnType = columnType;
			m_ColumnAlignment = columnAlignment;
			m_sSqlAttributeName = sSqlAttributeName;
			m_bIsKey = bIsKey;
			m_nInitWidth = nInitialWidth;
			m_sFormatString = sFormatString;
		}

		/// <summary>
		/// The format string is taken as given, even null, and no default is derived; the width
		/// stays 0.
		/// </summary>
		public CColumnDescriptor(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, string sSqlAttributeName, bool bIsKey, string sFormatString)
		{
			m_sColumnHeading = sColumnHeading;
			m_ColumnType = columnType;
			m_ColumnAlignment = columnAlignment;
			m_sSqlAttributeName = sSqlAttributeName;
			m_bIsKey = bIsKey;
			m_sFormatString = sFormatString;
		}

		/// <summary>
		/// Maps double to two fixed decimals, so 3.14159 becomes "3.14", and DateTime to the short
		/// date pattern. Every other type gets the plain "{0}", and so does a null type, since no
		/// comparison matches it.
		/// </summary>
		private string GetDefaultFormatString(Type columnType)
		{
			string sFormatString = "{0}";

			if (columnType == typeof(double))
			{
				sFormatString = "{0:f2}";
			}
			
			else if (columnType == typeof(DateTime))
			{
				sFormatString = "{0:d}";
			}

			return sFormatString;
		}
	}
}
