/*
 * A directory object section whose body comes only from a markup template. Assigning BodyTemplate
 * builds the child controls and instantiates the template into BodyPanel at once, and the
 * PopulateBodyPanel override does nothing, so the template is the body's only content source here.
 */
using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    [ParseChildren(true)]
    [PersistChildren(false)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class DirectoryObjectTemplateSection : DirectoryObjectSection
    {
        private ITemplate bodyTemplate;

        /// <summary>
        /// Gets or sets the <b>BodyTemplate</b>
        /// </summary>
        /// <value>The <b>BodyTemplate</b></value>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate BodyTemplate
        {
            get
            {
                return this.bodyTemplate;
            }
            set
            {
                this.bodyTemplate = value;

                if (this.bodyTemplate != null)
                {
                    // EnsureChildControls runs first so BodyPanel exists. Clearing before
                    // InstantiateIn makes a second assignment replace the old body instead of
                    // appending to it. A null template is stored but leaves the panel's current
                    // content in place.
                    this.EnsureChildControls();
                    this.BodyPanel.Controls.Clear();
                    this.bodyTemplate.InstantiateIn(this.BodyPanel);
                }
            }
        }

        /// <summary>
        /// Populates the body panel (templated sections only use BodyTemplate given to them)
        /// </summary>
        protected override void PopulateBodyPanel()
        {
        }
    }
}
