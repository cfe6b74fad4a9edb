/*
 * Stands in for a directory object that could not be found, showing only a "no such object"
 * message. Its presenter adds nothing to the base control presenter, and Configure ignores the
 * configuration it is given, so no object-specific setup takes place.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{
    using System;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Pages;
    using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
    using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

    using ConfigurationElementProvider = Daldalio.Adaxes.Web.Common.ConfigurationElementProvider;

    /// <summary>
    /// UI provides display information for a non existent object control.
    /// </summary>
    public class NonExistentObjectControl : DirectoryObjectControl
    {
        protected System.Web.UI.WebControls.Label MessageLabel;

        protected override IPresenter CreatePresenter()
        {
            return new FakePresenter(this);
        }

        /// <summary>
        /// Left empty because nothing on this control depends on the object type's configuration.
        /// </summary>
        public override void Configure(DirectoryObjectControlElement controlElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            
            // The message is set on every load, postbacks included, after the base load logic has
            // run.
            this.MessageLabel.Text = global::Resources.Strings.NoSuchObject;
        }

        private class FakePresenter : DirectoryObjectControlPresenter
        {
            public FakePresenter(IDirectoryObjectControl view)
            : base(view)
            {
            }
        }
    }
}
