/*
 * Binds a combo box to a CDbValueBase and fills its list from a query whose first column is the
 * item value, whose second is the displayed text and whose optional third is an active flag.
 * UpdateControl selects the item whose value equals the bound value, UpdateData writes the
 * selected item's value, or null, back, and IsModified compares the two. SetColors keeps the
 * colours in step with ErrorState, NormalBackColor and Enabled. On Windows NT 6.0 or later, with
 * visual styles and DropDownList style, the control paints itself: OnPaint draws the closed box
 * and OnDrawItem the list entries, both through PaintItem.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using System.Collections;
using System.Data;
using System.Data.Common;
using Allador.Data.Common;
using Allador.Diagnostics;

namespace Allador.Windows.Controls.Db
{
	public class CDbComboBox : ComboBox, IDbControl
	{
		#region CDbComboBoxItem

		/// <summary>
		/// One list entry: a CDbValueBase used for matching and writing back, plus the text shown.
		/// </summary>
		public class	CDbComboBoxItem
		{                                                       
			private CDbValueBase	m_DbValue;
			private string			m_sText;
			private bool			m_bActive = true;

			public CDbComboBoxItem()
			{
				m_DbValue = null; 
				m_sText = Allador.Windows.Controls.Db.Properties.Resources.IDS_NOT_INITIALIZED;
			}

			public CDbComboBoxItem(CDbValueBase dbValue, string sText)
			{
				m_DbValue = dbValue;
				m_sText = sText;
				m_bActive = true;
			}

			public CDbComboBoxItem(CDbValueBase dbValue, string sText, bool bAktiv)
			{
				m_DbValue = dbValue;
				m_sText = sText;
				m_bActive = bAktiv;
			}

			#region properties

			public bool Aktiv
			{
				get{ return m_bActive; }
				set{ m_bActive = value; }
			}

			#endregion
		
			#region Overrides

			/// <summary>
			/// An inactive entry is shown with a trailing asterisk, so "Red" appears as "Red*";
			/// nothing here stops it from being selected.
			/// </summary>
			public override string ToString()
			{
				if(m_bActive)
				{
					return m_sText;
				}
				else
				{
					return m_sText + "*";
				}
			}

			#endregion

			#region properties

			public CDbValueBase DbValue
			{
				get{ return m_DbValue; }
				set{ m_DbValue = value; }
			}

			public string Text
			{
				get{ return m_sText; }
				set{ m_sText = value; }
			}

			#endregion
		}

		#endregion

		private CDbValueBase m_DbValue;
		private bool m_bErrorState;
		private bool m_bNoUserInput;
		private bool m_bAllowDelete;
		private ArrayList m_DbComboBoxItems;
		private Color m_NormalBackColor = SystemColors.Window;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The drop-down button area at the right edge, m_nArrowWidth pixels wide and full height;
		/// OnResize keeps it current.
		/// </summary>
		private Rectangle arrowRectangle;
		private int m_nArrowWidth = 20;

		#region properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CDbValueBase DbValue
		{
			get{ return m_DbValue; }
			set{ m_DbValue = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ErrorState
		{
			get{ return m_bErrorState; }
			set
			{
				m_bErrorState = value;
				SetColors();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool NoUserInput
		{
			get{ return m_bNoUserInput; }
			set
			{
				m_bNoUserInput = value;
				if(m_bNoUserInput)
				{
					this.Enabled = false;
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string CurrentValueAsString
		{
			get
			{
				if(this.GetSelectedValue() != null)
				{
					return this.GetSelectedValue().ToString();
				}
				else
				{
					return string.Empty; 
				}
			}
		}

		public Color NormalBackColor
		{
			get{ return m_NormalBackColor; }
			set
			{
				m_NormalBackColor = value;
				SetColors();
			}
		}

		public bool AllowDelete
		{
			get{ return m_bAllowDelete; }
			set{ m_bAllowDelete = value; }
		}
		#endregion

		public CDbComboBox()
		{
			// This call is required by the WinForms Designer.
			InitializeComponent();

			m_DbComboBoxItems = new ArrayList();
			m_bErrorState = false;
			SetOwnerDrawMode();
		}
		
		/// <summary>
		/// Replaces the items with one per row of sSelectCommand. Both lists are cleared first, so
		/// after a failure the list is empty or holds only the rows read before the error. Fewer
		/// than two columns throws an ArgumentException, which the general catch traces, and the
		/// method returns false; it returns true only after every row has been read.
		/// </summary>
		public bool QueryItems(CDbObjectFactory dbObjectFactory, string sSelectCommand)
		{
			bool			bOk = false;
			DbCommand		SqlCommand = null;
			DbDataReader	SqlReader = null;
			
			m_DbComboBoxItems.Clear();
			this.Items.Clear();

			try
			{
				SqlCommand = dbObjectFactory.CreateCommand(sSelectCommand);
				SqlCommand.Connection.Open();
				SqlReader = SqlCommand.ExecuteReader();

				if(SqlReader != null && SqlReader.FieldCount >= 2)
				{
					while(SqlReader.Read())
					{
						CDbValueBase	dbValue;

						// MySql count class returns type decimal
						// SqlServer count class returns type int
						// this behavior causes the description below

						// SqlDataReader try to convert the decimal value into an int value, which will cause a data loss		(SqlDataReader.GetEnumerator(CommandBehavior.Default);)
						// SqlCommands.Execute() method trys to convert the decimal value into an int value as well, also causing a data loss		(SelectCommand.Execute(CommandBehavior.Default, connection);)
						
						// These two methods are not virtually, that is the reason why we use a workaround
						// This workaround evaluates the database vendor and the return type; if the situation described above acounts
						// we convert the generated int value (which in used in our WinForms software) back into a decimal value
						
						if(dbObjectFactory.Database == CDbObjectFactory.DatabaseProduct.MYSQL && 
							SqlReader.GetFieldType(0) == typeof(decimal))
						{
							// The value is created as int although the column reports decimal, as
							// the comment above explains.
							dbValue = CDbValueFactory.CreateDbValue(SqlReader.GetName(0), typeof(int), true, SqlReader.GetValue(0));
						}
						else
						{
							dbValue = CDbValueFactory.CreateDbValue(SqlReader.GetName(0), SqlReader.GetFieldType(0), true, SqlReader.GetValue(0));
						}
						
						string	sText = SqlReader.GetValue(1).ToString();
						bool	bItemActive = true;

						// Only exactly three columns cause the flag to be read, and it has to be a
						// bool; with four or more columns the item stays active.
						if(SqlReader.FieldCount == 3)	
						{
							bItemActive = (bool)SqlReader.GetValue(2);
						}
						CDbComboBoxItem dbComboBoxItem = new CDbComboBoxItem(dbValue, sText, bItemActive);
						Items.Add(dbComboBoxItem);
					}
					bOk = true;
				}
				else
				{
					throw new ArgumentException(Allador.Windows.Controls.Db.Properties.Resources.IDS_WRONG_NUMBER_OF_COLUMNS);
				}
			}
			catch(DbException dbException)
			{
				CTrace.TraceException(dbException.StackTrace, dbException.Message, sSelectCommand);
			}
			catch(Exception exception)
			{
				CTrace.TraceException(exception.StackTrace, exception.Message, string.Empty);
			}
			finally
			{
				// Runs on success and after each caught exception, closing the reader and the
				// connection.
				if(SqlReader != null && !SqlReader.IsClosed)
				{
					SqlReader.Close();
				}

				if(SqlCommand != null && SqlCommand.Connection != null)
				{
					SqlCommand.Connection.Close();
					SqlCommand.Dispose();
				}
			}
			return bOk;
		}

		/// <summary>
		/// Hides the base property so that a style change re-evaluates owner drawing; setting the
		/// style through a ComboBox reference bypasses this.
		/// </summary>
		public new ComboBoxStyle DropDownStyle
		{
			get{ return base.DropDownStyle; }
			set
			{
				base.DropDownStyle = value;
				SetOwnerDrawMode();
			}
		}

		/// <summary>
		/// Owner drawing needs all three conditions: Windows NT 6.0 or later, visual styles, and
		/// DropDownList style. The constructor calls this while the style is still the ComboBox
		/// default DropDown, so native drawing is used until DropDownList is set.
		/// </summary>
		private void SetOwnerDrawMode()
		{				
			if(IsWindowsVistaOrHigher() && ComboBoxRenderer.IsSupported &&
				 DropDownStyle == ComboBoxStyle.DropDownList)
			{
				SetStyle(ControlStyles.UserPaint, true);
				DrawMode = DrawMode.OwnerDrawFixed;
				RecalcArrowRectangle();
			}
			else
			{
				SetStyle(ControlStyles.UserPaint, false);
				DrawMode = DrawMode.Normal;
			}
		}

		private bool IsWindowsVistaOrHigher()
		{
			System.Version vistaVersion;
			
			vistaVersion = new System.Version(6, 0);

			return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= vistaVersion;
		}

		/// <summary>
		/// For a client area of 120 by 21 at the origin, the button spans x 100 to 120 over the
		/// full height.
		/// </summary>
		private void RecalcArrowRectangle()
		{
			
			arrowRectangle = new Rectangle(ClientRectangle.X + ClientRectangle.Width - m_nArrowWidth, ClientRectangle.Y,
				m_nArrowWidth, ClientRectangle.Height);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			// Enabled already holds the new value when the colours are chosen.
			base.OnEnabledChanged(e);
			SetColors();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			RecalcArrowRectangle();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Mono calls OnPaint without UserPaint too: there the native drawing stays.
			if(!GetStyle(ControlStyles.UserPaint))
				return;

			// The closed box is drawn in three layers: the text box frame first, then the item
			// area inset from it, then the drop-down button on top.
			ComboBoxRenderer.DrawTextBox(e.Graphics, ClientRectangle, this.Text, this.Font, 
				this.Enabled ? ComboBoxState.Normal : ComboBoxState.Disabled);

			if(Enabled)
			{
				DrawItemState	state = this.Focused ? DrawItemState.Selected : DrawItemState.ComboBoxEdit;
				// The item area is inset 3 pixels and leaves room for the button, so a 120 by 21
				// box gives an item area at 3,3 of 95 by 15.
				Rectangle		box = new Rectangle(3, 3, ClientRectangle.Width - 5 - m_nArrowWidth, ClientRectangle.Height - 6);
				Color			foreColor = this.Focused ? SystemColors.HighlightText : this.ForeColor;

				PaintItem(e.Graphics, box, state, foreColor, this.BackColor, this.Font, this.Text);
			}
			else
			{
				// Fills the area inside the one-pixel border, up to the button, with the control
				// colour before the grey text is drawn.
				Rectangle	fillRect;
				fillRect = new Rectangle(ClientRectangle.X + 1,
										ClientRectangle.Y + 1,
										ClientRectangle.Width - 2 - m_nArrowWidth,
										ClientRectangle.Height - 2
									);
				
				e.Graphics.FillRectangle(SystemBrushes.Control, fillRect);

				DrawItemState	state = DrawItemState.Disabled;
				Rectangle		box = new Rectangle(3, 3, ClientRectangle.Width - 5 - m_nArrowWidth, ClientRectangle.Height - 6);
				Color			foreColor = SystemColors.GrayText;

				PaintItem(e.Graphics, box, state, foreColor, this.BackColor, this.Font, this.Text);
			}

			ComboBoxRenderer.DrawDropDownButton(e.Graphics, arrowRectangle,
				this.Enabled ? ComboBoxState.Normal : ComboBoxState.Disabled);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			string text = string.Empty;
			// An index of -1 means no list entry, as for the edit part, so the control's current
			// text is drawn instead.
			if (e.Index >= 0)
			{
				text = Items[e.Index].ToString();
			}
			else
			{
				text = this.Text;
			}
			PaintItem(e.Graphics, e.Bounds, e.State, e.ForeColor, e.BackColor, e.Font, text);
		}

		private void PaintItem(Graphics graphics, Rectangle bounds, DrawItemState state, Color foreColor, Color backColor, Font font, string sText)
		{
			// Selected takes precedence over Disabled; otherwise the given back colour is used
			// through a brush created and disposed on each call. The text is drawn 1 pixel in from
			// the left edge.
			if ((state & DrawItemState.Selected) == DrawItemState.Selected)
			{
				graphics.FillRectangle(SystemBrushes.MenuHighlight, bounds);
			}
			else if ((state & DrawItemState.Disabled) == DrawItemState.Disabled)
			{
				graphics.FillRectangle(SystemBrushes.Control, bounds);
			}
			else
			{
				using(SolidBrush backBrush = new SolidBrush(backColor))
				{
					graphics.FillRectangle(backBrush, bounds);
				}
			}

			using(SolidBrush foreBrush = new SolidBrush(foreColor))
			{
				graphics.DrawString(sText, font, foreBrush, bounds.X + 1, bounds.Y);
			}
		}

		private void CDbComboBox_SizeChanged(object sender, System.EventArgs e)
		{
			// Forces a full repaint so the owner-drawn box follows the new size.
			Invalidate();			
		}
		
		private void CDbComboBox_DropDown(object sender, System.EventArgs e)
		{
			SetDropDownWidth();	
		}

		/// <summary>
		/// Widens the list to the widest item text, never below the control width. With more items
		/// than MaxDropDownItems, the scroll bar width is added to each measurement. An item that
		/// is not a CDbComboBoxItem throws, and the exception is traced and leaves DropDownWidth
		/// unchanged.
		/// </summary>
		private void SetDropDownWidth()
		{
			try
			{
				int			dropDownWidth = this.Width;
				Graphics	g = CreateGraphics();
				Font		font = this.Font;
				int			vertScrollBarWidth = (this.Items.Count > this.MaxDropDownItems) ?
					SystemInformation.VerticalScrollBarWidth : 0;
				int			newWidth;
		
				foreach (CDbComboBoxItem cbItem in Items)
				{                        
					newWidth = (int)g.MeasureString(cbItem.Text.Trim(), font).Width+ vertScrollBarWidth;
					if (dropDownWidth < newWidth)
					{
						dropDownWidth = newWidth;
					}
				}
				g.Dispose();
				this.DropDownWidth = dropDownWidth;
			}
			catch(Exception exception)
			{
				CTrace.TraceException(exception.StackTrace, exception.Message, string.Empty);
			}
		}

		/// <summary>
		/// Valid when an item is selected or the bound value accepts null; the result also sets
		/// ErrorState, which recolours the box. A disabled or read-only box is not checked and
		/// counts as valid.
		/// </summary>
		public virtual bool ValidateControl()
		{
			bool	bValid = true;

			if(this.Enabled && !m_bNoUserInput)
			{
				bValid = (this.SelectedIndex != -1 || m_DbValue.Nullable);
				this.ErrorState = !bValid;
			}
			return bValid;
		}

		public virtual void UpdateControl()
		{
			// Clearing first means that a null value, or one with no matching item, leaves nothing
			// selected; the first match wins.
			SelectedItem = null;
			if(!m_DbValue.IsNull)
			{
				foreach(CDbComboBoxItem currentDbComboBoxItem in Items)
				{
					if(currentDbComboBoxItem.DbValue.ValueEquals(m_DbValue))
					{
						SelectedItem = currentDbComboBoxItem;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same matching as UpdateControl but for any value; a null argument just clears
		/// the selection.
		/// </summary>
		public void SelectItem(CDbValueBase value)
		{
			if(SelectedItem != null)
			{
				SelectedItem = null;
			}
			if(value != null && !value.IsNull)
			{
				foreach(CDbComboBoxItem currentDbComboBoxItem in Items)
				{
					if(currentDbComboBoxItem.DbValue.ValueEquals(value))
					{
						SelectedItem = currentDbComboBoxItem;
						break;
					}
				}
			}
		}

		public CDbValueBase GetSelectedValue()
		{
			CDbComboBoxItem	currentItem = (CDbComboBoxItem)SelectedItem;
			if(currentItem != null)
			{
				return currentItem.DbValue;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// With no selection the bound value is set to null. An exception from the setter is
		/// swallowed and reported as false. With NoUserInput set, nothing is written and the result
		/// is true.
		/// </summary>
		public virtual bool UpdateData()
		{
			bool			bOk = true;

			if(!m_bNoUserInput)
			{
				CDbComboBoxItem currentItem = (CDbComboBoxItem)SelectedItem;

				if(currentItem != null)
				{
					try
					{
						m_DbValue.Value = currentItem.DbValue.Value;
					}
					catch
					{
						bOk = false;
					}
				}
				else
				{
					try
					{
						m_DbValue.Value = null;
					}
					catch
					{
						bOk = false;
					}
				}
			}
			return bOk;
		}

		/// <summary>
		/// Only checked while the box is enabled and accepts input; otherwise the result is false.
		/// </summary>
		public virtual bool IsModified()
		{
			bool		bIsModified = false;

			if(this.Enabled && !m_bNoUserInput)
			{
				CDbComboBoxItem currentItem = (CDbComboBoxItem)SelectedItem;

				if(currentItem != null)
				{
					bIsModified = !m_DbValue.ValueEquals(currentItem.DbValue);                   
				}
				else
				{
					// An empty selection is a change where the stored value is not null, as
					// UpdateData then writes null.
					bIsModified = !m_DbValue.IsNull;
				}
			}
			return bIsModified;
		}

		/// <summary>
		/// The error colours, white on red, apply only while enabled; a disabled box is grey on the
		/// control colour whatever ErrorState holds.
		/// </summary>
		private void SetColors()
		{
			if(this.Enabled)
			{
				if(this.ErrorState)
				{
					this.ForeColor = Color.White;
					this.BackColor = Color.Red;
				}
				else
				{
					this.ForeColor = SystemColors.WindowText;
					this.BackColor = NormalBackColor;
				}
			}
			if(!this.Enabled)
			{
				ForeColor = SystemColors.GrayText;
				BackColor = SystemColors.Control;
			}
		}

		/// <summary>
		/// Delete empties the selection only when AllowDelete is set; the bound value changes only
		/// when UpdateData later writes null.
		/// </summary>
		private void CDbComboBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete)
			{
				if(m_bAllowDelete)
				{
					this.SelectedIndex = -1;
					this.SelectedItem = null;
					this.SelectedValue = null;
				}
			}
		}

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Wires up the DropDown, SizeChanged and KeyUp handlers used above.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.DropDown += new System.EventHandler(this.CDbComboBox_DropDown);
			this.SizeChanged += new System.EventHandler(this.CDbComboBox_SizeChanged);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.CDbComboBox_KeyUp);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
