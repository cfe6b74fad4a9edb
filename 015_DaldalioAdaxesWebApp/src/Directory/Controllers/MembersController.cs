/*
 * Web API controller that adds a member to a group or removes one. Each action checks both keys
 * for null and asks the configuration restrictor whether the operation is allowed. It then
 * resolves the group and then the member, hands an add or remove operation to the executor, and
 * returns that OperationResult.
 */
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Operations;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
	public class MembersController : DirectoryObjectOperationsController
	{
		public MembersController(
			IDirectoryObjectProvider directoryObjectProvider, IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor)
			: base( directoryObjectProvider, configurationRestrictor, operationExecutor )
		{
		}

		[HttpPost]
		public async Task<OperationResult> AddGroupMember( DirectoryObjectKey key, [FromBody] DirectoryObjectKey targetObject )
		{
			EnsureThatNotNull( key, "key" );
			EnsureThatNotNull( targetObject, "targetObject" );

			// The restriction check runs before any directory lookup, so a disallowed request
			// reads no objects.
			EnsureOperationIsAllowed( ConfigurationRestrictor.AddMember );

			var admGroup = await GetDirectoryObjectAsync( key );
			var member = await GetDirectoryObjectAsync( targetObject );

			var operation = new AddMemberOperation( admGroup, member );

			return await OperationExecutor.ExecuteOperationAsync( operation );
		}

		[HttpDelete]
		public async Task<OperationResult> RemoveGroupMember( DirectoryObjectKey key, DirectoryObjectKey member )
		{
			EnsureThatNotNull( key, "key" );
			EnsureThatNotNull( member, "member" );

			// As in AddGroupMember, the permission check comes before both lookups.
			EnsureOperationIsAllowed( ConfigurationRestrictor.RemoveMember );

			var admGroup = await GetDirectoryObjectAsync( key );
			var iMember = await GetDirectoryObjectAsync( member );

			var operation = new RemoveMemberOperation( admGroup, iMember );

			return await OperationExecutor.ExecuteOperationAsync( operation );
		}
	}
}
