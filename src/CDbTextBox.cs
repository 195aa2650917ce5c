/*
 * Binds a TextBox to a CDbValueBase under the IDbControl contract. UpdateControl copies the
 * value's string into Text and UpdateData writes Text back. ValidateControl and IsModified check
 * Text against the value only while the box is editable. Colours are derived in one place,
 * SetColors, from ErrorState, ReadOnly and Enabled, and each setter that changes one of these
 * reruns it. QueryItems separately loads autocomplete suggestions from a one-column query. DbValue
 * must be set before UpdateControl, and before ValidateControl or IsModified on an editable box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Allador.Data.Common;
using Allador.Diagnostics;
using Allador.Windows.Controls.Db.Properties;

namespace Allador.Windows.Controls.Db
{
	#region public class CDbTextBox : Windows.Forms.TextBox, IDbControl

	public class CDbTextBox : TextBox, IDbControl
	{
		#region static attributes

		/// <summary>
		/// Copied into SelectTextOnEnter by each constructor, so changing it affects only boxes
		/// created afterwards.
		/// </summary>
		private static bool s_bStaticSelectTextOnEnter = false;
		public static Color s_DefaultReadOnlyBackColor = SystemColors.Control;

		#endregion attributes

		private Color m_NormalBackColor = SystemColors.Window;
		/// <summary>
		/// Takes s_DefaultReadOnlyBackColor when the instance is created; later changes to the
		/// static field do not reach existing boxes.
		/// </summary>
		private Color m_ReadOnlyBackColor = s_DefaultReadOnlyBackColor;

		private CDbValueBase m_DbValue = null;

		private bool m_bErrorState;

		// True if the textbox can not be modified by the user
		private bool m_bNoUserInput;

		private bool m_bSelectTextOnEnter;

		private ToolTip m_toolTip;

		private IContainer components;

		#region properties

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public static bool StaticSelectTextOnEnter
		{
			get
			{
				return s_bStaticSelectTextOnEnter;
			}

			set
			{
				s_bStaticSelectTextOnEnter = value;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public CDbValueBase DbValue
		{
			get
			{
				return m_DbValue;
			}

			set
			{
				// MaxLength is taken only when the runtime type is exactly CDbValueString, so
				// subclasses are skipped; assigning any other value, or null, leaves the previous
				// MaxLength in place.
				m_DbValue = value;

				// can be expressed using type support in .NET 3.0
				if( m_DbValue != null && m_DbValue.GetType() == typeof(CDbValueString) )
				{
					// explicit cast is necessary
					MaxLength = ((CDbValueString) m_DbValue).MaxLength;
				}
			}
		}
		 
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool ErrorState
		{
			get
			{
				return m_bErrorState;
			}

			set
			{
				m_bErrorState = value;
				SetColors();
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool NoUserInput
		{
			get
			{
				return m_bNoUserInput;
			}

			set
			{
				m_bNoUserInput = value;
				// Only true is acted on: clearing the flag later leaves ReadOnly set and
				// NormalBackColor at SystemColors.Control.
				if( m_bNoUserInput )
				{
					ReadOnly = true;
					NormalBackColor = SystemColors.Control;
				}
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual string CurrentValueAsString
		{
			get
			{
				return Text;
			}
		}

		#endregion properties

		public Color NormalBackColor
		{
			get
			{
				return m_NormalBackColor;
			}

			set
			{
				m_NormalBackColor = value;
				SetColors();
			}
		}

		public Color ReadOnlyBackColor
		{
			get
			{
				return m_ReadOnlyBackColor;
			}

			set
			{
				m_ReadOnlyBackColor = value;
				SetColors();
			}
		}

		/// <summary>
		/// Hides rather than overrides base.ReadOnly, so only assignments through a CDbTextBox
		/// reference recolour the box and refresh the tooltip.
		/// </summary>
		public new bool ReadOnly
		{
			get
			{
				return base.ReadOnly;
			}

			set
			{
				base.ReadOnly = value;
				SetColors();
				UpdateToolTip();
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool SelectTextOnEnter
		{
			get
			{
				return m_bSelectTextOnEnter;
			}

			set
			{
				m_bSelectTextOnEnter = value;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public ToolTip ToolTip
		{
			get
			{
				return m_toolTip;
			}

			set
			{
				m_toolTip = value;
			}
		}

		public new string Text
		{
			get
			{
				return base.Text;
			}

			set
			{
				base.Text = value;
				UpdateToolTip();
			}
		}

		public CDbTextBox()
			: base()
		{
			InitializeComponent();
			// Assigned through the field rather than ErrorState, so SetColors does not run here;
			// SelectTextOnEnter then takes a snapshot of the static default.
			m_bErrorState = false;
			SelectTextOnEnter = StaticSelectTextOnEnter;
		}

		// Query a list of values used for autocomplete
		// The query must return exactly one column of strings
		public bool QueryItems( 
			CDbObjectFactory dbObjectFactory,
			string sSelectCommand )
		{
			bool bResult = false;

			DbCommand dbCommand = null;
			DbDataReader dbDataReader = null;
			List<string> data = new List<string>();

			// Suggestions are cleared first, so a query that fails or yields no non-null rows
			// leaves the box without autocomplete.
			AutoCompleteMode = AutoCompleteMode.None;
			AutoCompleteSource = AutoCompleteSource.None;
			AutoCompleteCustomSource.Clear();

			try
			{
				dbCommand = dbObjectFactory.CreateCommand( sSelectCommand );
				dbCommand.Connection.Open();
				dbDataReader = dbCommand.ExecuteReader();

				// Any column count other than one throws, and the generic handler below traces it,
				// so the method returns false.
				if( dbDataReader != null && dbDataReader.FieldCount == 1 )
				{
					// Read all rows, if there are any
					while( dbDataReader.Read() )
					{
						// Add all non DBNULL items to container
						if( !dbDataReader.IsDBNull( 0 ) )
						{
							// GetString throws on a non-string column; rows read before that are
							// kept and still become suggestions, although the method returns
							// false.
							data.Add( dbDataReader.GetString( 0 ) );
						}
					}

					bResult = true;
				}
				else
				{
					throw new ArgumentException( Resources.IDS_WRONG_NUMBER_OF_COLUMNS );
				}
			}
			catch( DbException e )
			{
				CTrace.TraceException( e.StackTrace, e.Message, sSelectCommand );
			}
			catch( Exception e )
			{
				CTrace.TraceException( e.StackTrace, e.Message, string.Empty );
			}
			finally
			{
				if( dbDataReader != null && !dbDataReader.IsClosed )
				{
					dbDataReader.Close();
				}

				if( dbCommand != null && dbCommand.Connection != null )
				{
					dbCommand.Connection.Close();
					dbCommand.Dispose();
				}
			}

			// Update textbox, only if there was any data
			if( data.Count > 0 )
			{
				AutoCompleteMode = AutoCompleteMode.SuggestAppend;
				AutoCompleteSource = AutoCompleteSource.CustomSource;
				AutoCompleteCustomSource.AddRange( data.ToArray() );
			}

			return bResult;
		}

		public virtual bool ValidateControl()
		{
			bool bIsValid = true;

			// A read-only, disabled or no-user-input box counts as valid and keeps its ErrorState
			// unchanged.
			if( !ReadOnly && Enabled && !m_bNoUserInput )
			{
				// Validate control value vs data type
				bIsValid = m_DbValue.TestString( Text );

				// Update control only, if it is in view
				ErrorState = !bIsValid;
			}

			return bIsValid;
		}

		protected override void OnEnter( EventArgs e )
		{
			base.OnEnter( e );

			if( SelectTextOnEnter )
			{
				BeginInvoke( (Action) SelectAll );
			}
		}

		protected override void OnEnabledChanged( EventArgs e )
		{
			// Enabled already holds the new value when the colours are chosen.
			base.OnEnabledChanged( e );
			SetColors();
		}

		public virtual void UpdateControl()
		{
			// Update control value
			Text = m_DbValue.GetString();
			UpdateToolTip();
		}

		public virtual bool UpdateData()
		{
			bool bSuccess = true;

			if( !m_bNoUserInput )
			{
				try
				{
					// Any exception from SetString is swallowed and reported only as false; with
					// NoUserInput set, nothing is written and the result is true.
					m_DbValue.SetString( Text );
				}
				catch
				{
					bSuccess = false;
				}
			}

			return bSuccess;
		}

		public virtual bool IsModified()
		{
			bool bIsModified = false;

			// Not for readonly or disabled controls
			if( !ReadOnly && Enabled && !m_bNoUserInput )
			{
				// Plain string comparison, so the same value typed in a format different from
				// GetString counts as modified.
				bIsModified = m_DbValue.GetString() != Text;
			}

			return bIsModified;
		}

		private void SetColors()
		{
			// Exactly one of the three branches applies. Example: ReadOnly and Enabled with
			// ErrorState true gives WindowText on m_ReadOnlyBackColor, so the red error colours
			// appear only on an editable, enabled box.
			if( !ReadOnly && Enabled )
			{
				if( ErrorState )
				{
					ForeColor = Color.White;
					BackColor = Color.Red;
				}
				else
				{
					ForeColor = SystemColors.WindowText;
					BackColor = NormalBackColor;
				}
			}
			if( ReadOnly && Enabled )
			{
				ForeColor = SystemColors.WindowText;
				BackColor = m_ReadOnlyBackColor;
			}
			if( !Enabled )
			{
				ForeColor = SystemColors.GrayText;
				BackColor = SystemColors.Control;
			}
		}

		private void UpdateToolTip()
		{
			if( ToolTip != null )
			{
				if( ReadOnly || !Enabled )
				{
					// Two pixels of slack: in a 100-pixel box, text measuring 99 exceeds 98 and
					// becomes the tooltip. An editable, enabled box keeps whatever tooltip it had.
					if( TextRenderer.MeasureText( Text, Font ).Width > Width - 2 )
					{
						ToolTip.SetToolTip( this, Text );
					}
					else
					{
						ToolTip.SetToolTip( this, null );
					}
				}
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			ResumeLayout( false );
		}

		#endregion
	}
	#endregion CDbTextBox
}
