/*
 * Edits a container. The FormView and Header overrides give the DirectoryObjectEditor base its
 * form and header. On load it links the create-new list to the same target and hides that list
 * when the target has no domain.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;

    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
    using Daldalio.Adaxes.Web.Utils;

    public class ContainerEditor : DirectoryObjectEditor
    {
        protected CreateNewRepeater CreateNewRepeater;
        protected SimpleDirectoryObjectHeader ContainerHeader;
        protected DirectoryObjectFormView MainView;

        #region Protected Properties (2)

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MainView;
            }
        }

        protected override DirectoryObjectHeaderBase Header
        {
            get
            {
                return this.ContainerHeader;
            }
        }

        #endregion

        #region Protected Methods (1)

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The repeater reads this context in its own OnLoad, which runs after this method
            // returns, because child controls load after their parent.
            this.CreateNewRepeater.TargetObjectContext = this.TargetObjectContext;

            // The create links stay visible only when GetObjectDomain returns a non-empty domain
            // for the target's ADS path.
            this.CreateNewRepeater.Visible = !string.IsNullOrEmpty(
                AdsiHelper.GetObjectDomain(this.TargetObjectContext.Snapshot.AdsPath));
        }

        #endregion
    }
}
