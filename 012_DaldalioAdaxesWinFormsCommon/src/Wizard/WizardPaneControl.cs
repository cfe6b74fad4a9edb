/*
 * A blank user control, 990 by 237 and scaled by font, that carries localizable title and subtitle
 * texts and an after-show hook for derived panes to override.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    public class WizardPaneControl : UserControl
    {
        #region Constructors & Destructors

        /// <summary>
        /// Font scaling at 6 by 13 is set before, inside and after InitializeComponent, so the same
        /// values are in place both while the layout is built and after it.
        /// </summary>
        public WizardPaneControl()
        {
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            InitializeComponent();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion

        #region Methods

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Name = "WizardPaneControl";
            Size = new System.Drawing.Size(990, 237);
            ResumeLayout(false);
        }

        #endregion

        #region Properties

        [Localizable(true)]
        public string PageTitle { get; set; }

        [Localizable(true)]
        public string PageSubtitle { get; set; }

        [Localizable(true)]
        public string PageSubtitleOverride { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// This does nothing here; derived panes override it to react once they are shown.
        /// </summary>
        public virtual void OnAfterShow(EventArgs args)
        {
        }

        #endregion
    }
}
