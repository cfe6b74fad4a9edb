using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    public partial class WizardBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardBase));

            this.titleLabel = new System.Windows.Forms.Label();
            this.subtitleLabel = new System.Windows.Forms.Label();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.nextButton = new System.Windows.Forms.Button();
            this.previousButton = new System.Windows.Forms.Button();
            this.finishButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.pageTabControl = new Daldalio.Adaxes.WinForms.Common.Wizard.PageTabControl();
            this.SuspendLayout();

            // titleLabel
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new Font(titleLabel.Font, FontStyle.Bold);
            this.titleLabel.Location = new System.Drawing.Point(13, 21);
            this.titleLabel.Name = "propertyNameLabel";
            this.titleLabel.Size = new System.Drawing.Size(35, 13);
            this.titleLabel.TabIndex = 1;

            // subtitleLabel
            this.subtitleLabel.AutoSize = true;
            this.subtitleLabel.BackColor = System.Drawing.Color.Transparent;
            this.subtitleLabel.Location = new System.Drawing.Point(14, 47);
            this.subtitleLabel.Name = "subtitleLabel";
            this.subtitleLabel.Size = new System.Drawing.Size(35, 13);
            this.subtitleLabel.TabIndex = 2;

            // separatorLabel
            this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel.Location = new System.Drawing.Point(1, wizardSize.Height - 48);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(wizardSize.Width - 2, 2);
            this.separatorLabel.TabIndex = 101;

            // nextButton
            this.nextButton.Location = new System.Drawing.Point(wizardSize.Width - 257, wizardSize.Height - 34);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 23);
            this.nextButton.TabIndex = 98;
            this.nextButton.Text = resources.GetString("Next");
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);

            // previousButton
            this.previousButton.Location = new System.Drawing.Point(wizardSize.Width - 333, wizardSize.Height - 34);
            this.previousButton.Name = "previousButton";
            this.previousButton.Size = new System.Drawing.Size(75, 23);
            this.previousButton.TabIndex = 97;
            this.previousButton.Text = resources.GetString("Previous");
            this.previousButton.UseVisualStyleBackColor = true;
            this.previousButton.Click += new System.EventHandler(this.previousButton_Click);

            // finishButton
            this.finishButton.Location = new System.Drawing.Point(wizardSize.Width - 172, wizardSize.Height - 34);
            this.finishButton.Name = "finishButton";
            this.finishButton.Size = new System.Drawing.Size(75, 23);
            this.finishButton.TabIndex = 99;
            this.finishButton.Text = resources.GetString("Finish");
            this.finishButton.UseVisualStyleBackColor = true;
            this.finishButton.Click += new System.EventHandler(this.finishButton_Click);

            // okButton
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(wizardSize.Width - 369, wizardSize.Height - 27);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 99;
            this.okButton.Text = resources.GetString("Ok");
            this.okButton.UseVisualStyleBackColor = true;

            // cancelButton
            this.cancelButton.Location = new System.Drawing.Point(wizardSize.Width - 86, wizardSize.Height - 34);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 100;
            this.cancelButton.Text = resources.GetString("Cancel");
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);

            // pageTabControl
            this.pageTabControl.Location = new System.Drawing.Point(0, 30);
            this.Padding = new System.Windows.Forms.Padding(0, 41, 0, 0);
            this.pageTabControl.Name = "pageTabControl";
            this.pageTabControl.SelectedIndex = 0;
            this.pageTabControl.Size = new System.Drawing.Size(wizardSize.Width - 10, wizardSize.Height - 79);
            this.pageTabControl.TabIndex = 1;

            this.pageTabControl.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.pageTabControl_Deselecting);
            this.pageTabControl.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.pageTabControl_Selecting);
            
            // wizardBase
            this.AcceptButton = this.finishButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = this.wizardSize;
            this.Controls.Add(this.pageTabControl);
            
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.finishButton);
            this.Controls.Add(this.previousButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.separatorLabel);
            this.Controls.Add(this.subtitleLabel);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.wizardBase_Load);
            this.Shown += new System.EventHandler(this.wizardBase_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.wizardBase_Closing);
        }

        #endregion

        #region Fields

        private Label titleLabel;
        private Label subtitleLabel;

        private Button nextButton;
        private Button previousButton;
        private Button finishButton;
        private Button okButton;
        private Button cancelButton;
        private Label separatorLabel;
        private PageTabControl pageTabControl;

        #endregion
    }
}
