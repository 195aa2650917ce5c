/*
 * Binds a check box to a CDbValueBase: UpdateControl copies the stored value into Checked,
 * UpdateData writes Checked back as "1" or "0", and IsModified compares the two. DbValue has to be
 * set before any of these three runs, since each of them reads it directly.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Allador.Data.Common;

namespace Allador.Windows.Controls.Db
{
	public class CDbCheckBox : CheckBox, IDbControl
	{
		private CDbValueBase m_DbValue;
		private bool m_bErrorState;
		private bool m_bNoUserInput;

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
			set{ SetErrorState(value); }
		}

		/// <summary>
		/// Setting true also disables the control; setting false leaves Enabled as it is.
		/// </summary>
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
			get{ return Checked.ToString(); }
		}

		#endregion

		private System.ComponentModel.Container components = null;

		public CDbCheckBox()
		{
			// This call is required by the WinForms Designer.
			InitializeComponent();

			m_bErrorState = false;
		}

		/// <summary>
		/// Any state of the box is a valid value, so nothing is checked and the error state is left
		/// alone.
		/// </summary>
		public virtual bool ValidateControl()
		{
			return true;
		}

		public virtual void UpdateControl()
		{
			Checked = Convert.ToBoolean(m_DbValue.Value);
		}

		/// <summary>
		/// With NoUserInput set, the stored value is left unchanged; the result is true in both
		/// cases.
		/// </summary>
		public virtual bool UpdateData()
		{
			bool	bOK = true;

			if(!m_bNoUserInput)
			{
				string  sValue = (Checked) ? "1" : "0";

				m_DbValue.SetString(sValue);
				bOK = true;
			}
			return bOK;
		}

		/// <summary>
		/// A disabled or read-only box never reports a change.
		/// </summary>
		public virtual bool IsModified()
		{
			bool bIsModified = false;

			if(this.Enabled && !m_bNoUserInput)
			{
				bIsModified = Checked != Convert.ToBoolean(m_DbValue.Value);
			}
			return bIsModified;
		}

		/// <summary>
		/// The colour changes only while the box is enabled, but the flag is stored either way, so
		/// a disabled box keeps its last colour.
		/// </summary>
		private void SetErrorState(bool bError)
		{
			if(this.Enabled)
			{
				if(bError)
				{
					this.ForeColor = Color.Red;
				}
				else
				{
					this.ForeColor = Color.FromKnownColor(KnownColor.WindowText);
				}
			}
			m_bErrorState = bError;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
