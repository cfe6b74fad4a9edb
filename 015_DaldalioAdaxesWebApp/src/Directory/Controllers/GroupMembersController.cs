using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// A controller that supports add and remove group members operations.
    /// </summary>
    public class GroupMembersController : DirectoryObjectOperationsController
    {
        /// <summary>
        /// Provides the ability to create a directory searcher instance.
        /// </summary>
        private readonly IDirectorySearcherFactory directorySearcherFactory;

        /// <summary>
        /// Provides the ability to create a set of parameters for each <see cref="IDirectoryObject"/> read by the specified searcher.
        /// </summary>
        private readonly CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupMembersController"/> class.
        /// </summary>
        /// <param name="directoryObjectProvider">A provider that is used to create <see cref="IDirectoryObject"/> instances.</param>
        /// <param name="configurationRestrictor">A configuration restrictor to use.</param>
        /// <param name="operationExecutor">A provider that is used to execute directory operations.</param>
        /// <param name="directorySearcherFactory">A factory that is used to create directory searchers.</param>
        /// <param name="createObjectParamsFactory">A factory that is used to create options for objects enumerated by the directory searcher.</param>
        public GroupMembersController(IDirectoryObjectProvider directoryObjectProvider, IAppConfigurationRestrictor configurationRestrictor, IDirectoryOperationExecutor operationExecutor,
            IDirectorySearcherFactory directorySearcherFactory, CreateDirectoryObjectDtoParametersFactory createObjectParamsFactory)
            : base(directoryObjectProvider, configurationRestrictor, operationExecutor)
        {
            ExceptionHelper.ThrowIfNull(directorySearcherFactory, nameof(directorySearcherFactory));
            ExceptionHelper.ThrowIfNull(createObjectParamsFactory, nameof(createObjectParamsFactory));

            this.directorySearcherFactory = directorySearcherFactory;
            this.createObjectParamsFactory = createObjectParamsFactory;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Retrieves the list of group members.
        /// </summary>
        /// <param name="group">Key of the group.</param>
        /// <param name="includeIndirect">Determines whether should get indirect members.</param>
        /// <param name="select">
        /// Parameters defining what attributes an extensions should be retrieved together with each directory object.
        /// <para>
        /// When absent, default set of attributes and extensions is fetched.
        /// </para>
        /// </param>
        /// <param name="sizeLimit">The maximum number of objects to return.</param>
        /// <returns>The list of group members with specified attributes.</returns>
        [HttpGet]
        public async Task<DirectoryObjectDto[]> GetGroupMembers(DirectoryObjectKey group, bool includeIndirect = false, [FromUri] DirectoryObjectFetchParametersClientData select = default(DirectoryObjectFetchParametersClientData), int sizeLimit = 0)
        {
            // The query parameter asks for indirect members, while the scope stores the opposite
            // flag, so the default false yields direct members only.
            var scope = new GroupMembersScopeDto { Group = group, DirectMembersOnly = includeIndirect == false };
            var objectParameters = BuildCreateDirectoryObjectParameters(createObjectParamsFactory, select);

            try
            {
                var directorySearcher = directorySearcherFactory.CreateSearcher(scope, objectParameters);
                return await ExecuteDirectorySearcher(directorySearcher, sizeLimit);
            }
            catch (DirectoryObjectNotFoundException ex)
            {
                throw new ItemNotFoundException(ex.Message);
            }
        }

        /// <summary>
        /// Adds the specified members to the specified group.
        /// </summary>
        /// <param name="request">The request data.</param>
        /// <returns>The result of the operation.</returns>
        [HttpPost]
        public async Task<OperationResult> AddGroupMember(AddGroupMemberRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The restriction is checked before either object is looked up, so a disallowed call
            // does no directory reads.
            EnsureOperationIsAllowed(ConfigurationRestrictor.AddMember);

            var group = await GetDirectoryObjectAsync(request.Group);
            // The new member goes through GetMemberAsync so a foreign security principal is
            // replaced by the account it refers to before the operation is built.
            var newMember = await GetMemberAsync(request.NewMember);

            var operation = new AddMemberOperation(group, newMember);
            var result = await OperationExecutor.ExecuteOperationAsync(operation);

            return result;
        }

        /// <summary>
        /// Removes the specified member from the specified group.
        /// </summary>
        /// <param name="group">Key of the group.</param>
        /// <param name="member">Key of the member.</param>
        /// <returns>The result of the operation.</returns>
        [HttpDelete]
        public async Task<OperationResult> RemoveGroupMember(DirectoryObjectKey group, DirectoryObjectKey member)
        {
            EnsureThatNotNull(group, nameof(group));
            EnsureThatNotNull(member, nameof(member));
            // Null keys are rejected before the restriction check, so a malformed request fails on
            // its arguments first.
            EnsureOperationIsAllowed(ConfigurationRestrictor.RemoveMember);

            var admGroup = await GetDirectoryObjectAsync(group);
            // Resolving a foreign security principal here means the removal targets the real
            // account's key, matching how AddGroupMember resolved it.
            var admMember = await GetMemberAsync(member);

            var operation = new RemoveMemberOperation(admGroup, admMember);
            var result = await OperationExecutor.ExecuteOperationAsync(operation);
            return result;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the member object by a member key.
        /// </summary>
        /// <param name="key">The member key.</param>
        /// <returns>The member object.</returns>
        /// <exception cref="ItemNotFoundException">Thrown when the member was not found.</exception>
        private async Task<IDirectoryObject> GetMemberAsync(DirectoryObjectKey key)
        {
            try
            {
                var member = await DirectoryObjectProvider.GetObjectAsync(key);

                // A foreign security principal is a local placeholder for an account from another
                // domain or forest; its objectSid is used to look up the account it stands for, so
                // the operation acts on that account.
                if (string.Equals(member.Class, "foreignSecurityPrincipal", StringComparison.OrdinalIgnoreCase))
                {
                    // try to get real member by SID saved in "objectSid" attribute
                    var sid = await member.GetPropertyValueAsync<string>("objectSid");
                    // The resolved account is returned without the readable-type check below; only
                    // the placeholder's own class reaches that check.
                    return await GetDirectoryObjectAsync(DirectoryObjectKey.Parse(sid));
                }

                // Objects whose type the host app may not read are reported as not found, so a
                // caller cannot learn that such an object exists.
                if (!HostAppRestrictions.IsObjectTypeReadable(member.Class))
                {
                    // A null message is passed because this exception only exists to reach the
                    // catch below, which turns it into ItemNotFoundException.
                    throw new DirectoryObjectNotFoundException(null);
                }

                return member;
            }
            catch (DirectoryObjectNotFoundException ex)
            {
                throw new ItemNotFoundException(ex.Message);
            }
        }
        #endregion
    }
}
