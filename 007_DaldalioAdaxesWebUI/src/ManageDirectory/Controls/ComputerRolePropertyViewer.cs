/*
 * Shows a computer's role as a single label, chosen from the server-trust bit of
 * userAccountControl, the only attribute it requests.
 */
using System;
using System.Collections.Generic;
using Resources;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    public class ComputerRolePropertyViewer : PropertyViewer
    {
        /// <summary>
        /// Appends all required properties to the set.
        /// </summary>
        /// <inheritdoc cref="PropertyViewer.AddRequredPropertyNames"/>
        public override void AddRequredPropertyNames(HashSet<string> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            propertyNames.Add("userAccountControl");
        }

        protected override void DataBindChildren()
        {
            // The display name is set here, during binding, rather than in
            // PopulatePropertyNameCell.
            this.PropertyDisplayName = Strings.Role;

            ADS_USER_FLAG_ENUM userAccountControl =
                 this.ParentDetailsView.TargetObject.GetPropertyValue<ADS_USER_FLAG_ENUM>("userAccountControl");

            var computerRole = new System.Web.UI.WebControls.Label();
            this.PropertyValuesCell.Controls.Add(computerRole);

            // When the server-trust bit is set, the label reads domain controller. Without it, for
            // example for a value with only ADS_UF_WORKSTATION_TRUST_ACCOUNT set, the label reads
            // workstation or server.
            if ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
            {
                computerRole.Text = Strings.DomainController;
            }
            else
            {
                computerRole.Text = Strings.WorkstationOrServer;
            }
        }
    }
}
