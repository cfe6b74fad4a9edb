using System;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls.O365;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.O365
{
    /// <summary>
    /// The parameters of the Microsoft 365 section of an object form or view: the
    /// <see cref="O365ParametersView"/> over the section's properties, translated by
    /// <see cref="Translator"/>. ShowEditButton is kept as the section holds it. It raises Changed
    /// whenever the view's model reports a property change.
    /// </summary>
    internal class O365SectionParametersControl : UserControl
    {
        private readonly O365ParametersView view;
        private Presenter presenter;

        public O365SectionParametersControl()
        {
            this.view = new O365ParametersView { Dock = DockStyle.Fill, Name = "view" };
            this.Controls.Add(this.view);
        }

        internal event EventHandler Changed;

        internal void SetData(WebInterfaceObjectControlType controlType, WebInterfaceO365SectionSettings section)
        {
            if (section == null)
            {
                return;
            }

            if (this.presenter != null && this.presenter.Model != null)
            {
                this.presenter.Model.PropertyChanged -= this.OnChanged;
            }

            var model = Translator.Translate(section.Properties);
            model.PropertyChanged += this.OnChanged;
            this.presenter = new Presenter(model);
            this.view.Init(this.presenter);
        }

        internal void GetDataFromControl(WebInterfaceO365SectionSettings section)
        {
            if (this.presenter == null || section == null)
            {
                return;
            }
            Translator.Translate(this.presenter.Model, section.Properties);
        }

        internal bool IsValid()
        {
            return this.view.IsValid();
        }

        internal void ShowError()
        {
            this.view.ShowError();
        }

        private void OnChanged(object sender, EventArgs e)
        {
            var handler = this.Changed;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
