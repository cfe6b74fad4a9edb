/*
 * Maps approval request settings between ApprovalSettingsDto and the object bound as
 * "ApprovalRequests", using ApprovalSettingsManager. Get and Set each bind the object and build a
 * new manager around it, so nothing is cached. GetDefault takes the DTO from the manager's static
 * factory and binds to no object at all.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;

namespace Daldalio.Adaxes.Service
{
    internal class ApprovalSettingsStore : SettingsStoreBase<ApprovalSettingsDto>, IApprovalSettingsStore
    {
        public ApprovalSettingsStore(ClientContext clientContext) : base(clientContext)
        {
        }

        public override ApprovalSettingsDto Get()
        {
            var manager = new ApprovalSettingsManager(this.GetApprovalSettingsObject());

            return manager.ToDto();
        }

        public override void Set(ApprovalSettingsDto value)
        {
            var manager = new ApprovalSettingsManager(this.GetApprovalSettingsObject());

            manager.FromDto(value);
        }

        public ApprovalSettingsDto GetDefault()
        {
            return ApprovalSettingsManager.CreateDefaultSettings();
        }

        private IAdmObject GetApprovalSettingsObject()
        {
            return this.BindToObject("ApprovalRequests");
        }
    }
}
