/*
 * Edits a domain. It gives the DirectoryObjectEditor base its MV form and DomainHeader, and on
 * load passes its target context to the create-new list, which reads that context in its own load.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;

    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;

    public class DomainEditor : DirectoryObjectEditor
    {
        protected CreateNewRepeater CreateNewRepeater;
        protected DomainHeader DomainHeader;
        protected DirectoryObjectFormView MV;

        #region Protected Properties (2)

        protected override DirectoryObjectFormView FormView
        {
            get
            {
                return this.MV;
            }
        }

        protected override DirectoryObjectHeaderBase Header
        {
            get
            {
                return this.DomainHeader;
            }
        }

        #endregion

        #region Protected Methods (1)

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // No domain test guards these links here; only the repeater's own check of allowed
            // types can hide them.
            this.CreateNewRepeater.TargetObjectContext = TargetObjectContext;
        }

        #endregion
    }
}
