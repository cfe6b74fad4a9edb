/*
 * Lists ActiveSync policy objects in a 330 by 150 pixel box. It adds three policy columns to the
 * columns that its Exchange configuration base class sets up. The base constructor calls
 * AddColumns before it adds its organization name column, so these three columns appear before
 * that one.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    using global::Resources;
    using Daldalio.Adaxes.Web.Common.Controls;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Provides a ListBox that is able to load ActiveSync policy objects
    /// </summary>
    public class ActiveSyncPolicyListBox : ExchangeConfigObjectListBox
    {
        private const string NonProvisionableDeviceAllowedColumnName = "npdAllowed";
        private const string DevicePasswordRequiredColumnName = "devicePasswordRequired";
        private const string DefaultColumnName = "default";

        public ActiveSyncPolicyListBox()
            : base()
        {
            Width = Unit.Pixel(330);
            Height = Unit.Pixel(150);
        }

        /// <summary>
        /// Gets the name of the callback operation.
        /// </summary>
        /// <returns>The name of callback operation.</returns>
        protected override string CallbackOperationName
        {
            // Names the operation this list requests on callback; the handler key it goes to is
            // fixed by the base class.
            get
            {
                return "LoadActiveSyncPolicy";
            }
        }

        /// <summary>
        /// Adds the columns.
        /// </summary>
        protected override void AddColumns()
        {
            // This runs from the base constructor, before this class's constructor body, so it
            // must not rely on anything set there.
            base.AddColumns();

            // Column order follows the Add calls: non-provisionable device allowed, then device
            // password required, then default.
            ListBoxColumn devicePasswordRequiredColumn = new ListBoxColumn(NonProvisionableDeviceAllowedColumnName, ManageDirectoryStrings.NonProvisionableDeviceAllowed, 1);
            Columns.Add(devicePasswordRequiredColumn);
            
            ListBoxColumn nonProvisionableDeviceAllowedColumn = new ListBoxColumn(DevicePasswordRequiredColumnName, ManageDirectoryStrings.DevicePasswordRequired, 1);
            Columns.Add(nonProvisionableDeviceAllowedColumn);

            ListBoxColumn defaultColumn = new ListBoxColumn(DefaultColumnName, ManageDirectoryStrings.Default, 1);
            Columns.Add(defaultColumn);
        }
    }
}
