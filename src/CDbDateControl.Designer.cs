namespace Allador.Windows.Controls.Db
{
    partial class CDbDateControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CDbDateControl));
            this.btnShowEditor = new CDropDownButton();
            this.tbDate = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnShowEditor
            // 
            this.btnShowEditor.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnShowEditor.Image = ((System.Drawing.Image)(resources.GetObject("btnShowEditor.Image")));
            this.btnShowEditor.Location = new System.Drawing.Point(209, 0);
            this.btnShowEditor.Name = "btnShowEditor";
            this.btnShowEditor.Size = new System.Drawing.Size(20, 20);
            this.btnShowEditor.TabIndex = 1;
            this.btnShowEditor.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnShowEditor.UseVisualStyleBackColor = true;
            this.btnShowEditor.Click += new System.EventHandler(this.btnShowEditor_Click);
            // 
            // tbDate
            // 
            this.tbDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbDate.Location = new System.Drawing.Point(0, 0);
            this.tbDate.Name = "tbDate";
            this.tbDate.Size = new System.Drawing.Size(210, 20);
            this.tbDate.TabIndex = 0;
            this.tbDate.TextChanged += new System.EventHandler(this.tbDate_TextChanged);
            this.tbDate.Enter += new System.EventHandler(this.tbDate_Enter);
            this.tbDate.Leave += new System.EventHandler(this.tbDate_Leave);
            // 
            // CDbDateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbDate);
            this.Controls.Add(this.btnShowEditor);
            this.Name = "CDbDateControl";
            this.Size = new System.Drawing.Size(229, 20);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private CDropDownButton btnShowEditor;
        protected System.Windows.Forms.TextBox tbDate;
    }
}
