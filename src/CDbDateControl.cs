/*
 * Hosts a date text box with a drop-down button that opens a month calendar, and binds the typed
 * text to a CDbValueDateTime through the IDbControl members. UpdateControl copies the DbValue's
 * string into the box, ValidateControl and IsModified test or compare the box text against it, and
 * UpdateData writes the text back. Typing and calendar picks both change tbDate.Text, whose change
 * handler raises TextChanged; DateEdited fires after a calendar OK or when focus leaves the box
 * after edits. SetColors derives the box colors from the enabled, read-only and error flags, and
 * is rerun whenever any of them changes.
 */
using Allador.Data.Common;
using Allador.Windows.Controls;
using Allador.Windows.Controls.Db;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;


namespace Allador.Windows.Controls.Db
{
    public partial class CDbDateControl : UserControl, IDbControl
    {
        /// <summary>
        /// Default copied into each new instance's SelectTextOnEnter by the constructor, so
        /// changing it affects only controls created afterwards.
        /// </summary>
        private static bool s_bStaticSelectTextOnEnter;

        /// <summary>
        /// ValidateControl, IsModified, UpdateControl and CurrentValueAsDate dereference this
        /// without a null check when they reach it, so it must be assigned before they run.
        /// </summary>
        private CDbValueDateTime m_DbValue;

        private bool m_bErrorState;
        /// <summary>
        /// When set, ValidateControl and IsModified skip their checks and UpdateData leaves the
        /// DbValue untouched.
        /// </summary>
        private bool m_bNoUserInput;
        /// <summary>
        /// Button width read right after InitializeComponent; OnLayout restores it on every layout
        /// pass.
        /// </summary>
        private int m_nUnscaledButtonWidth = 20;
        private Color m_NormalBackColor = SystemColors.Window;
        private Color m_ReadOnlyBackColor = Allador.Windows.Controls.Db.CDbTextBox.s_DefaultReadOnlyBackColor;
        private bool m_bReadOnly;
        /// <summary>
        /// Set by any text change, cleared when the box gains focus and checked on Leave, so
        /// DateEdited fires once per focus visit that changed the text.
        /// </summary>
        private bool m_bDateEdited;
        private bool m_bSelectTextOnEnter;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static bool StaticSelectTextOnEnter
        {
            get { return s_bStaticSelectTextOnEnter; }
            set { s_bStaticSelectTextOnEnter = value; }
        }

        #region IDbControl Members

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CDbValueBase DbValue
        {
            get
            {
                return m_DbValue;
            }
            set
            {
                // The as-cast stores null for any other type before the throw, so a rejected
                // assignment also drops the previous value.
                m_DbValue = value as CDbValueDateTime;
                if (m_DbValue == null)
                    throw new ArgumentException("[CDbDateControl.DbValue]: Der Wert muss den Typ <CDbValueDateTime> haben.");
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ErrorState
        {
            get
            {
                return m_bErrorState;
            }
            set
            {
                // Routed through SetErrorState so the colors are recomputed together with the
                // flag.
                SetErrorState(value);
            }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool NoUserInput
        {
            get { return m_bNoUserInput; }
            set { m_bNoUserInput = value; }
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string CurrentValueAsString
        {
            get { return Text; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual DateTime? CurrentValueAsDate
        {
            get
            {
                DateTime? dt = null;

                // Returns null for empty text and whenever the DbValue rejects the text, so the
                // parse runs only on a date TestString accepted.
                if (tbDate.Text.Length > 0 && m_DbValue.TestString(tbDate.Text))
                    dt = DateTime.Parse(tbDate.Text);

                return dt;
            }
        }
        #endregion

        public override string Text
        {
            get { return tbDate.Text; }
            set { tbDate.Text = value; }
        }

        public bool ReadOnly
        {
            get { return m_bReadOnly; }
            set
            {
                m_bReadOnly = value;
                tbDate.ReadOnly = value;
                // The calendar button is disabled while read-only, so the text can't be changed
                // through the dialog either.
                btnShowEditor.Enabled = (value == false);
                SetColors();
            }
        }



        #region Properties
        [Category("Appearance")]
        [Description("Determines the Normal Back Color")]
        public System.Drawing.Color NormalBackColor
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

        [Category("Appearance")]
        [Description("Determines the ReadOnly Back Color")]
        public System.Drawing.Color ReadOnlyBackColor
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
        #endregion

        [Category("Appearance"),
        Description("Determines if ShowEditorButton will be used in Tab Stop"),
        DefaultValue(true)]
        public bool ShowEditorButtonTabStop
        {
            get { return btnShowEditor.TabStop; }
            set { btnShowEditor.TabStop = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SelectTextOnEnter
        {
            get { return m_bSelectTextOnEnter; }
            set { m_bSelectTextOnEnter = value; }
        }

        public CDbDateControl()
        {
            this.InitializeComponent();
            m_nUnscaledButtonWidth = this.btnShowEditor.Width;
            this.SelectTextOnEnter = StaticSelectTextOnEnter;

            // Konvention im Applikationsframework
            m_bErrorState = false;
        }


        #region IDbControl Members

        public virtual bool ValidateControl()
        {
            bool bOK = true;

            // Disabled controls and NoUserInput skip the test and count as valid; otherwise the
            // error state follows TestString's verdict, turning the box red or clearing it.
            if (this.IsActive() && (this.m_bNoUserInput == false))
            {
                bOK = m_DbValue.TestString(this.tbDate.Text);

                this.SetErrorState(!bOK);
            }

            return bOK;
        }

        public virtual void UpdateControl()
        {
            this.tbDate.Text = m_DbValue.GetString();
        }

        public virtual bool UpdateData()
        {
            bool bOK = true;

            // Unlike ValidateControl, this doesn't check Enabled, so a disabled control still
            // writes its text; any exception from SetString, including one from an unassigned
            // DbValue, becomes a false result.
            if (this.m_bNoUserInput == false)
            {
                try
                {
                    m_DbValue.SetString(this.tbDate.Text);
                }
                catch
                {
                    bOK = false;
                }
            }

            return bOK;
        }

        public virtual bool IsModified()
        {
            bool bModified = false;

            if (this.IsActive() && (m_bNoUserInput == false))
            {
                // Compares strings, not dates, so text spelling the same date differently from
                // GetString's output counts as modified.
                bModified = (m_DbValue.GetString() != tbDate.Text);
            }

            return bModified;
        }

        private void SetErrorState(bool bError)
        {
            this.m_bErrorState = bError;
            this.SetColors();
        }

        protected virtual void SetColors()
        {
            // The three checks give disabled precedence over read-only, and read-only over the
            // error colors: an error shows red only when the box is enabled and editable.
            if (!ReadOnly && this.Enabled)
            {
                if (this.m_bErrorState == true)
                {
                    this.tbDate.ForeColor = System.Drawing.Color.White;
                    this.tbDate.BackColor = System.Drawing.Color.Red;
                }
                else
                {
                    this.tbDate.ForeColor = System.Drawing.SystemColors.WindowText;
                    this.tbDate.BackColor = this.NormalBackColor;
                }
            }
            if (ReadOnly && this.Enabled)
            {
                this.tbDate.ForeColor = System.Drawing.SystemColors.WindowText;
                this.tbDate.BackColor = this.ReadOnlyBackColor;
            }

            if (!this.Enabled)
            {
                this.tbDate.ForeColor = System.Drawing.SystemColors.GrayText;
                this.tbDate.BackColor = System.Drawing.SystemColors.Control;
            }

        }

        private bool IsActive()
        {
            return this.Enabled;
        }
        #endregion


        /// <summary>
        /// Starting text for the calendar dialog; overriding it lets a derived control seed the
        /// picker from something other than the box text.
        /// </summary>
        protected virtual string InitialDate
        {
            get { return this.tbDate.Text; }
        }


        private void btnShowEditor_Click(object sender, EventArgs e)
        {
            // create a tmp copy, we edit about a dialog the new value
            // cancel will not use it, ok will copy this value and text box with DbValue
            CDbValueDateTime tmpDbValue = null;

            bool bOK = true;

            try
            {
                tmpDbValue = new CDbValueDateTime(m_DbValue.AttributeName);
                tmpDbValue.Nullable = false;
                tmpDbValue.SetString(InitialDate);
            }
            catch
            {
                // On failure the dialog keeps its own starting date instead of one taken from the
                // text.
                bOK = false;
            }


            // create dialog and initialize with current date
            MonthCalendarDlg dlg = new MonthCalendarDlg();
            if (bOK)
            {
                dlg.SelectedDate.Value = tmpDbValue.Value;
            }

            // Limits are passed on only where the DbValue narrows the full DateTime range, leaving
            // the dialog's own limits otherwise.
            if (m_DbValue != null)
            {
                // constrains by Db
                if (this.m_DbValue.MinValue > DateTime.MinValue)
                    dlg.MinDate = this.m_DbValue.MinValue;

                if (this.m_DbValue.MaxValue < DateTime.MaxValue)
                    dlg.MaxDate = this.m_DbValue.MaxValue;
            }

            // position dialog near textbox
            dlg.StartPosition = FormStartPosition.Manual;
            // Right-aligns the dialog with this control and places it just below: a control at X
            // 100, width 229, with a dialog 200 wide gives X 129, and Y 50 with height 20 gives Y
            // 70. Location is in the parent's client coordinates, hence the conversion through
            // Parent.
            Int32 nX = this.Location.X + this.Width - dlg.Width;
            Int32 nY = this.Location.Y + this.Height;
            Point pt = new Point(nX, nY);
            dlg.Location = this.Parent.PointToScreen(pt);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Setting the text runs tbDate_TextChanged when the text differs; DateEdited is
                // then raised at once rather than waiting for Leave.
                tbDate.Text = dlg.SelectedDate.GetString();
                this.OnSelectedDateChanged();
                this.OnDateEdited();
            }
            // Disposed explicitly because a form shown with ShowDialog isn't disposed when it
            // closes.
            dlg.Dispose();

        }



        /// <summary>
        /// Declared here rather than using the inherited Control event; raised only by
        /// OnTextChanged, with null event args.
        /// </summary>
        public event EventHandler TextChanged;

        protected virtual bool OnTextChanged()
        {
            if (TextChanged != null)
            {
                TextChanged(this, null);
            }

            return true;
        }

        /// <summary>
        /// Hook with no base behaviour, called on every text change and again after a calendar
        /// pick; the callers shown ignore its result.
        /// </summary>
        protected virtual bool OnSelectedDateChanged()
        {
            return true;
        }

        private void tbDate_TextChanged(object sender, EventArgs e)
        {
            this.m_bDateEdited = true;

            this.OnSelectedDateChanged();
            this.OnTextChanged();
        }

        private void tbDate_Enter(object sender, EventArgs e)
        {
            this.m_bDateEdited = false;
            // SelectAll is posted with BeginInvoke so it runs after the focus change finishes; a
            // mouse click that focused the box would otherwise place the caret and drop the
            // selection.
            if (this.SelectTextOnEnter)
                this.BeginInvoke(new Action(delegate { this.tbDate.SelectAll(); }));
        }

        private void tbDate_Leave(object sender, EventArgs e)
        {
            if (this.m_bDateEdited)
                this.OnDateEdited();
        }

        public event EventHandler DateEdited;

        protected virtual void OnDateEdited()
        {
            if (DateEdited != null)
            {
                DateEdited(this, null);
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Keeps the control exactly one text box tall and the button at its designer width,
            // with its height matched to the box, whatever size the container assigns.
            this.btnShowEditor.Height = this.tbDate.Height;
            this.btnShowEditor.Width = this.m_nUnscaledButtonWidth;
            this.Height = this.tbDate.Height;

            base.OnLayout(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            // SetColors reads Enabled, so each enable or disable recolors the box, including the
            // gray disabled look.
            this.SetColors();
        }
    }
}
