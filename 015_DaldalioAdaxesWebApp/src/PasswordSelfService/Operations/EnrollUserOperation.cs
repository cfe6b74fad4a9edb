using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Operations;
using Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Operations
{
	/// <summary>
	/// Represents the PSS user enrollment operation.
	/// </summary>
	public class EnrollUserOperation : DirectoryOperation
	{
		private PssEnrollmentModel pssEnrollModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="EnrollUserOperation"/> class.
		/// </summary>
		public EnrollUserOperation(IAdmTopWrapper directoryObject, PssEnrollmentModel pssEnrollModel)
			: base(directoryObject)
		{
			// Rejecting null here means ExecuteAsync never has to check the model.
			if (pssEnrollModel == null) throw new ArgumentNullException("pssEnrollModel");

			this.pssEnrollModel = pssEnrollModel;
		}
		
		/// <summary>
		/// Executes the operation against the Adaxes service.
		/// </summary>
		public override Task<OperationResult> ExecuteAsync()
		{
			// The cast is unchecked; a wrapper without self-service operations fails only when the
			// operation runs.
			var pssOps = (IAdmPasswordSelfServiceOpsWrapper)DirectoryObject;

			// The model is sent as held, so any answers must already be decrypted by the caller.
			return pssOps.EnrollUser(pssEnrollModel);
		}
	}
}
