/*
 * Base for editors that place themselves inside a host control and resize the host's form to fit.
 * SetData swaps the editor into the host, docks it and adjusts the parent form using ControlSize,
 * while GetData, IsValid and ShowSpecificError throw unless a subclass overrides them.
 */
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.Base
{
    internal class AbstractSectionFieldParamsEditor : UserControl
    {
        protected AbstractSectionFieldParamsEditor()
        {
            this.InitializeComponent();
        }

        [Localizable(true)]
        [Browsable(true)]
        public virtual Size ControlSize { get; set; }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AbstractSectionFieldParamsEditor
            // 
            this.Margin = new Padding(0);
            this.Name = "AbstractSectionFieldParamsEditor";
            this.Size = new Size(200, 165);
            this.ResumeLayout(false);
        }

        internal virtual void SetData(
            Control host,
            string configurationType,
            string objectType,
            string propertyName,
            string propertyDispalyName,
            Dictionary<string, string> fieldData,
            IList<WebInterfaceSectionSettings> sections,
            WebInterfaceObjectControlType objectControlType)
        {
            // Sizing to ControlSize before docking means the later difference measures how far the
            // host's area departs from it.
            this.Size = ControlSize;
            // Clearing first leaves this editor as the host's only child.
            host.Controls.Clear();
            host.Controls.Add(this);
            this.Dock = DockStyle.Fill;
            var parentForm = host.GetParentForm();
            if (parentForm != null)
            {
                // After docking fills the host, Size is the host's area; e.g. ControlSize 300x200
                // in a 400x250 host gives 100x50, so the form shrinks by that and a smaller host
                // makes it grow.
                var sizeReduction = this.Size - ControlSize;
                parentForm.Size -= sizeReduction;
                // That size then becomes the minimum, so the form can't be shrunk below it.
                parentForm.MinimumSize = parentForm.Size;
            }
            this.Focus();
        }

        /// <summary>
        /// Calling this on a type that doesn't override it throws NotSupportedException, as do
        /// IsValid and ShowSpecificError.
        /// </summary>
        internal virtual Dictionary<string, string> GetData()
        {
            throw new NotSupportedException();
        }

        public virtual bool IsValid()
        {
            throw new NotSupportedException();
        }

        internal virtual bool ShowSpecificError()
        {
            throw new NotSupportedException();
        }
    }
}
