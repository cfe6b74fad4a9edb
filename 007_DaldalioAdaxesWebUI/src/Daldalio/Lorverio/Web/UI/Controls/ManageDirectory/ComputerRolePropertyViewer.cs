/*
 * Shows a computer object's role as a single text label in a details view, based on its
 * userAccountControl flags. AddRequredPropertyNames adds that attribute name to the requested set,
 * and DataBindChildren later reads its value from the target object's snapshot property list.
 */
using System;
using System.Web.UI.WebControls;
using Daldalio.Lorverio.Interop.Adsi.PersistentObjects;
using Daldalio.Lorverio.Interop.Constants;
using Daldalio.Lorverio.Web.Directory;
using Daldalio.Lorverio.Web.UI.Controls.RichDataTypes;
using Daldalio.Lorverio.Web.Utils;

namespace Daldalio.Lorverio.Web.UI.Controls.ManageDirectory
{
    public class ComputerRolePropertyViewer : PropertyViewer
    {
        #region Overrides of PropertyViewer

        public override void AddRequredPropertyNames(UniqueItemCollection<string> propertyNames)
        {
            if (propertyNames == null)
                throw new ArgumentNullException("propertyNames");

            propertyNames.Add("userAccountControl");
        }

        protected override void DataBindChildren()
        {
            PropertyDisplayName = global::Resources.Strings.Role;

            ADS_USER_FLAG_ENUM AccountFlags = AdsiHelper.GetSinglePropertyValue<ADS_USER_FLAG_ENUM>(ParentDetailsView.TargetObjectContext.Snapshot.PropertyList, 
                "userAccountControl");

            Label role = new Label();
            PropertyValuesCell.Controls.Add(role);

            // A value with the server-trust bit set is labelled a domain controller; any other
            // value, including zero, is labelled workstation or server.
            if ((AccountFlags & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
                role.Text = global::Resources.Strings.DomainController;
            else
                role.Text = global::Resources.Strings.WorkstationOrServer;
        }

        #endregion
    }
}
