using System.Drawing;
using System.Windows.Forms;

using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using BrowseViewControl = Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.BrowseContainer.BrowseViewControl;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn.BrowseContainer
{
    /// <summary>
    /// The dialog in which the DN search picks the container to look in: the container browse view
    /// (its tree and its own OK and Cancel), as <see cref="SearchDnForm"/> hosts the search view.
    /// </summary>
    internal class BrowseForm : Form
    {
        private readonly BrowseViewControl view;

        public BrowseForm()
        {
            this.view = new BrowseViewControl { Dock = DockStyle.Fill, Name = "view", Margin = new Padding(0) };

            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(420, 460);
            this.Controls.Add(this.view);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BrowseForm";
            this.Padding = new Padding(15, 15, 13, 14);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.AcceptButton = this.view.OkButton;
            this.CancelButton = this.view.CancelButton;
            this.ResumeLayout(false);
        }

        /// <summary>Fills the browse view.</summary>
        internal void SetData(IAdmService admService, string configurationType, string startDn,
            ObjectTypeImageList objectTypeImageList, DnItemData[] managedDomains)
        {
            this.view.SetData(admService, configurationType, startDn, objectTypeImageList, managedDomains);
        }

        /// <summary>The container selected.</summary>
        internal DnItemData GetData()
        {
            return this.view.GetData();
        }
    }
}
