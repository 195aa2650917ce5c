/*
 * Extends the column descriptor with a flag that marks the column for grouping. Each constructor
 * passes its other arguments to the matching base constructor, so the width and format-string
 * defaults there apply unchanged.
 */
using System;
using System.Windows.Forms;

namespace Allador.Windows.Controls.Db
{
	public class CColumnDescriptorEx : CColumnDescriptor
	{
		private bool m_bGroupByColumn;

		public bool GroupByColumn
		{
			get { return m_bGroupByColumn; }
			set { m_bGroupByColumn = value; }
		}

		/// <summary>
		/// bGroupByColumn comes between the alignment and the SQL attribute name, unlike the base
		/// argument order; the format string here is derived from the column type.
		/// </summary>
		public CColumnDescriptorEx(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, bool bGroupByColumn, string sSqlAttributeName, bool bIsKey) : 
			base(sColumnHeading, columnType, columnAlignment, sSqlAttributeName, bIsKey)
		{
			m_bGroupByColumn = bGroupByColumn;
		}

		public CColumnDescriptorEx(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, bool bGroupByColumn, string sSqlAttributeName, 
			bool bIsKey, int nInitialWidth) : base(sColumnHeading, columnType, columnAlignment, sSqlAttributeName, bIsKey, nInitialWidth)
		{
			m_bGroupByColumn = bGroupByColumn;
		}

		/// <summary>
		/// The width stays 0 because the base constructor used does not set it.
		/// </summary>
		public CColumnDescriptorEx(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, bool bGroupByColumn, string sSqlAttributeName, 
			bool bIsKey, string sFormatString) : base(sColumnHeading, columnType, columnAlignment, sSqlAttributeName, bIsKey, sFormatString)
		{
			m_bGroupByColumn = bGroupByColumn;
		}

		public CColumnDescriptorEx(string sColumnHeading, Type columnType, HorizontalAlignment columnAlignment, bool bGroupByColumn, string sSqlAttributeName, 
			bool bIsKey, int nInitialWidth, string sFormatString) : base(sColumnHeading, columnType, columnAlignment, sSqlAttributeName, bIsKey, nInitialWidth, sFormatString)
		{
			m_bGroupByColumn = bGroupByColumn;
		}
	}
}
