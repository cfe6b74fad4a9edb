using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Operations;
using Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService;


namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Operations
{
	/// <summary>
	/// Represents the PSS user disenrollment operation.
	/// </summary>
	public class DisenrollUserOperation: DirectoryOperation
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DisenrollUserOperation"/> class.
		/// </summary>
		public DisenrollUserOperation(IAdmTopWrapper directoryObject)
			: base(directoryObject)
		{

		}

		/// <summary>
		/// Executes the operation against the Adaxes service.
		/// </summary>
		public override Task<OperationResult> ExecuteAsync()
		{
			// The cast is unchecked, so a directory object that does not implement the
			// self-service operations throws InvalidCastException here rather than at
			// construction.
			var pssOps = (IAdmPasswordSelfServiceOpsWrapper)DirectoryObject;

			// The returned task is passed through unawaited; any failure surfaces to whoever
			// awaits the result.
			return pssOps.DisenrollUser();
		}
	}
}
