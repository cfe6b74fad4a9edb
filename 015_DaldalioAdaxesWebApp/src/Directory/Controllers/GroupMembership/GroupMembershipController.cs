/*
 * Serves group membership endpoints: a membership-type summary, a trigger for an immediate
 * membership update, the last update time, and whether an update is running. Each action checks
 * its input, loads the group through the directory object provider and calls one method on the
 * group interface. For groups of the AzureAD directory type, the summary also reads two
 * on-premises sync properties. When the linked on-premises object can be loaded, it is converted
 * to a DTO with the injected parameters factory.
 */
using System;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api.GroupMembership;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.GroupMembership
{
    public class GroupMembershipController : DirectoryObjectOperationsController
    {
        /// <summary>
        /// Called like a delegate to build DTO conversion parameters; it is used only for the sync
        /// source of the summary.
        /// </summary>
        private CreateDirectoryObjectDtoParametersFactory createDtoParamsFactory;

        public GroupMembershipController(IDirectoryObjectProvider directoryObjectProvider,
            IAppConfigurationRestrictor configurationRestrictor,
            IDirectoryOperationExecutor operationExecutor,
                        CreateDirectoryObjectDtoParametersFactory createDtoParamsFactory)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
            // The null check runs before assignment, so a constructed controller never holds a
            // null factory.
            ExceptionHelper.ThrowIfNull(createDtoParamsFactory, nameof(createDtoParamsFactory));
            this.createDtoParamsFactory = createDtoParamsFactory;
        }

        /// <summary>
        /// Returns membership type information of the group.
        /// </summary>
        /// <param name="directoryObject">Target group.</param>
        /// <returns>Membership type information and, for synchronized groups, the synchronization source.</returns>
        [HttpGet]
        [ActionName("Info")]
        public async Task<GetMembershipTypeInfoResultDto> GetMembershipTypeInfo(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, nameof(directoryObject));

            // Loaded first as a general directory object because its DirectoryType is needed
            // below. As<IDirectoryGroup>() then gives the group view used for the membership info.
            IDirectoryObject directoryGroup = await GetDirectoryObjectAsync(directoryObject);
            var result = new GetMembershipTypeInfoResultDto
            {
                MembershipTypeInfo =
                    directoryGroup.As<IDirectoryGroup>()
                        .GetMembershipTypeInfo()
            };

            // Sync details are filled in only for AzureAD groups. For any other directory type,
            // IsSyncedGroup and SyncSource are left unassigned.
            if (directoryGroup.DirectoryType == Adaxes.Directory.DirectoryType.AzureAD)
            {
                result.IsSyncedGroup =
                    await directoryGroup.GetPropertyValueAsync<bool>("onPremisesSyncEnabled");

                // A null GUID means no on-premises counterpart is recorded, and the sync source
                // stays unset.
                var onPremObjectGuid =
                    await directoryGroup.GetPropertyValueAsync<Guid?>("onPremisesObjectGuid");
                if (onPremObjectGuid != null)
                {
                    var keyOfSyncSource = new GuidDirectoryObjectKey(onPremObjectGuid.Value);
                    // The lookup result is checked for null, so a counterpart that yields null
                    // leaves SyncSource unset instead of failing the request.
                    var syncSource =
                        await GetDirectoryObjectAsync(keyOfSyncSource, true);

                    if (syncSource != null)
                    {
                        // An empty property list and thumbnail mode None keep the sync source DTO
                        // to its basic fields.
                        var dtoParameters =
                            createDtoParamsFactory(Array.Empty<string>(),
                                FetchDirectoryObjectThumbnailMode.None);
                        result.SyncSource =
                            await syncSource.ToDtoAsync(dtoParameters);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Updates list of group members according to the configured condition.
        /// </summary>
        /// <param name="request">Request contains the target group.</param>
        [HttpPost]
        [ActionName("RunUpdate")]
        public async Task UpdateMembershipNow(UpdateMembershipRequest request)
        {
            EnsureThatNotNull(request, nameof(request));

            IDirectoryGroup directoryGroup =
                await DirectoryObjectProvider.GetObjectAsync<IDirectoryGroup>(request.DirectoryObject);

            // The call is synchronous and returns nothing, so the HTTP response has no body.
            directoryGroup.UpdateMembershipNow();
        }

        /// <summary>
        /// Returns the last time when the membership update was performed.
        /// </summary>
        /// <param name="directoryObject">Target group.</param>
        /// <returns>The last update time or null if the group membership has never been updated.</returns>
        [HttpGet]
        [ActionName("LastRunTime")]
        public async Task<DateTime?> GetLastRunTime(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, "directoryObject");

            IDirectoryGroup directoryGroup =
                await DirectoryObjectProvider.GetObjectAsync<IDirectoryGroup>(directoryObject);

            // The value comes straight from the group, with no conversion done here.
            return directoryGroup.GetLastRunTime();
        }

        /// <summary>
        /// Returns if group membership is updating now.
        /// </summary>
        [HttpGet]
        [ActionName("IsUpdating")]
        public async Task<bool> IsGroupMembershipUpdating(DirectoryObjectKey directoryObject)
        {
            EnsureThatNotNull(directoryObject, "directoryObject");

            // Any exception from loading or querying the group is swallowed and reported as false,
            // so a caller cannot tell a failure from an idle group.
            try
            {
                IDirectoryGroup directoryGroup =
                    await DirectoryObjectProvider.GetObjectAsync<IDirectoryGroup>(directoryObject);

                return directoryGroup.IsGroupMembershipUpdating();
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
