/*
 * Exposes HTTP actions that let the signed-in user read their password self-service status, enroll
 * with question answers, disenroll, and update a verification email or mobile number. The enroll,
 * disenroll and update actions first require self-service to be enabled, resolve the current
 * user's directory object through the authenticated-user provider, wrap the request in a directory
 * operation and hand it to the shared operation executor. Status instead yields null when
 * self-service is disabled or the user cannot be resolved. Property updates read the user's status
 * to decide which directory property receives the value.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Controllers;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Operations;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Office365;
using Daldalio.Adaxes.Web.Common.Directory.Operations;
using Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
	/// <summary>
	/// Provides operations for Password Self Service.
	/// </summary>
	[ConfigurationTypeRestrictFilter(WebUIConfigurationType.SelfWebApplication)]
	public class PasswordSelfServiceController : DirectoryObjectOperationsController
	{
		#region Private fields

		private IAuthenticatedUserInfoProvider authUserInfoProvider;
		private ICryptoManager cryptoManager;
		/// <summary>
		/// These four services are only passed through to ModifyDirectoryObjectOperation when a
		/// property update is built.
		/// </summary>
		private UserImageProperties userImageProperties;
		private IDirectorySchemaUtils schemaUtils;
		private IAdaxesService adaxesService;
		private IResourceProvider resourceProvider;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="PasswordSelfServiceController"/> class
		/// </summary>
		public PasswordSelfServiceController(IAdmObjectProvider admObjectProvider, IAppConfigurationRestrictor configurationRestrictor,
			IDirectoryOperationExecutor operationExecutor, IAuthenticatedUserInfoProvider authUserInfoProvider, ICryptoManager cryptoManager,
			UserImageProperties userImageProperties, IDirectorySchemaUtils schemaUtils, IAdaxesService adaxesService, IResourceProvider resourceProvider)
			: base(admObjectProvider, configurationRestrictor, operationExecutor)
		{
			// All dependencies are checked here so a missing one fails at construction instead of
			// inside an action.
			if (authUserInfoProvider == null) throw new ArgumentNullException("authUserInfoProvider");
			if (cryptoManager == null) throw new ArgumentNullException("cryptoManager");
			if (userImageProperties == null) throw new ArgumentNullException("userImageProperties");
			if (schemaUtils == null) throw new ArgumentNullException("schemaUtils");
			if (adaxesService == null) throw new ArgumentNullException("adaxesService");
			if (resourceProvider == null) throw new ArgumentNullException("resourceProvider");

			this.authUserInfoProvider = authUserInfoProvider;
			this.cryptoManager = cryptoManager;
			this.userImageProperties = userImageProperties;
			this.schemaUtils = schemaUtils;
			this.adaxesService = adaxesService;
			this.resourceProvider = resourceProvider;
		}

		#region API methods

		/// <summary>
		/// Gets status of the user in the PSS.
		/// </summary>
		[HttpGet]
		public async Task<PssStatus> Status()
		{
			// Unlike the other actions, a disabled feature gives a null status instead of an
			// error.
			if (!ConfigurationRestrictor.PasswordSelfServiceEnabled) return null;

			// Passing true turns an UnauthorizedAccessException into null, and the as-cast also
			// gives null when the object lacks self-service operations, so both cases return a
			// null status.
			var pss = GetSelfAdmTopWrapper(true) as IAdmPasswordSelfServiceOpsWrapper;

			return pss == null ? null : await pss.GetStatus();
		}

		/// <summary>
		/// Enrolls user in the PSS.
		/// </summary>
		/// <param name="pssEnrollModel">Parameters of PSS enrollment.</param>
		[HttpPost]
		[ActionName("EnrollUser")]
		public async Task<OperationResult> EnrollUser(PssEnrollmentModel pssEnrollModel)
		{
			EnsurePssEnabled();

			EnsureThatNotNull(pssEnrollModel, "pssEnrollModel");

			// A null answer array is skipped; otherwise each answer is decrypted in place with
			// cryptoManager before the model reaches the operation.
			if (pssEnrollModel.QuestionsWithAnswers != null)
			{
				for (int i = 0; i < pssEnrollModel.QuestionsWithAnswers.Length; i++)
				{
					pssEnrollModel.QuestionsWithAnswers[i].Answer.Decrypt(cryptoManager);
				}
			}

			// Passing false lets an UnauthorizedAccessException from resolving the user propagate
			// to the caller.
			var operation = new EnrollUserOperation(GetSelfAdmTopWrapper(false) as IAdmPasswordSelfServiceOpsWrapper, pssEnrollModel);

			return await OperationExecutor.ExecuteOperationAsync(operation);
		}

		/// <summary>
		/// Disenrolls user from the PSS.
		/// </summary>
		[HttpDelete]
		[ActionName("DisenrollUser")]
		public async Task<OperationResult> DisenrollUser()
		{
			EnsurePssEnabled();

			var operation = new DisenrollUserOperation(GetSelfAdmTopWrapper(false) as IAdmPasswordSelfServiceOpsWrapper);

			return await OperationExecutor.ExecuteOperationAsync(operation);
		}
		
		/// <summary>
		/// Updates the user's verification email or mobile number; the directory property written
		/// is chosen from self-service settings, not named by the client.
		/// </summary>
		[HttpPost]
		[ActionName("UpdateProperty")]
		public async Task<OperationResult> UpdateProperty(PssUpdatePropertyModel propertyModification)
		{
			EnsurePssEnabled();

			EnsureThatNotNull(propertyModification, "propertyModification");

			var selfAdmTop = GetSelfAdmTopWrapper(false);

			var operation = await CreateModifyOperation(selfAdmTop, propertyModification);

			return await OperationExecutor.ExecuteOperationAsync(operation);
		}

		#endregion
		
		#region Private methods

		/// <summary>
		/// Resolves the signed-in user's directory object; the access exception becomes null only
		/// when doNotThrowException is true, otherwise it is rethrown with its stack intact.
		/// </summary>
		private IAdmTopWrapper GetSelfAdmTopWrapper(bool doNotThrowException)
		{
			try
			{
				return authUserInfoProvider.GetAuthUser();
			}
			catch (UnauthorizedAccessException) // User Operator or View
			{
				if (doNotThrowException) return null;

				throw;
			}
		}

		private void EnsurePssEnabled()
		{
			if (!ConfigurationRestrictor.PasswordSelfServiceEnabled)
			{
				// Callers see HTTP 405 with a localized message when self-service is turned off.
				throw new WebApiException(Strings.ErrorOperationIsNotAvailable, HttpStatusCode.MethodNotAllowed);
			}
		}

		private async Task<ModifyDirectoryObjectOperation> CreateModifyOperation(IAdmTopWrapper admTop, PssUpdatePropertyModel updatePropertyModel)
		{
			DirectoryPropertyModification modification = await GetModification(updatePropertyModel);

			// The null casts only select the constructor overload; the model carries exactly one
			// modification, which may be null when GetModification chose no property.
			var operationModel = new ModifyDirectoryObjectModel(new[] { modification }, (O365AccountPropertiesModification)null, (byte[])null);

			return new ModifyDirectoryObjectOperation(admTop, operationModel,
				userImageProperties, schemaUtils, adaxesService, resourceProvider);
		}

		private async Task<DirectoryPropertyModification> GetModification(PssUpdatePropertyModel pssModifyPropertyModel)
		{
			string propertyName = null;
			string propertyValue = null;

			// With both Mail and Mobile empty, nothing is resolved and the method returns null.
			if (!String.IsNullOrEmpty(pssModifyPropertyModel.Mail) || !String.IsNullOrEmpty(pssModifyPropertyModel.Mobile))
			{
				var selfAdmTop = GetSelfAdmTopWrapper(true) as IAdmPasswordSelfServiceOpsWrapper;
				if (selfAdmTop != null)
				{
					PssStatus status = await selfAdmTop.GetStatus();

					// An enrolled user is governed by the parameters recorded at enrollment;
					// otherwise the currently effective policy applies.
					var parameters = status.IsEnrolled
						? status.EnrollmentPolicyParameters
						: status.EffectivePolicyParameters;

					// Mail takes priority: with Mail and Mobile both set but email verification
					// disabled, nothing is changed, because the mobile branch runs only when Mail
					// is empty.
					if (!String.IsNullOrEmpty(pssModifyPropertyModel.Mail))
					{
						if (parameters.EmailVerificationEnabled)
						{
							propertyName = parameters.EmailVerificationPropertyName;
							propertyValue = pssModifyPropertyModel.Mail;
						}
					}
					else if (!String.IsNullOrEmpty(pssModifyPropertyModel.Mobile) && parameters.SmsVerificationEnabled)
					{
						// The mobile property name comes from the well-known SMS object, not from
						// the policy parameters.
						var admSmsOps = (IAdmSmsOpsWrapper)(await AdmObjectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.Sms));

						propertyName = admSmsOps.MobileNumberPropertyName;
						propertyValue = pssModifyPropertyModel.Mobile;
					}
				}
			}

			// The value is wrapped as a one-element array of a multivalued property; with no
			// chosen property the result is null.
			return !String.IsNullOrEmpty(propertyName)
				? new DirectoryPropertyModification(propertyName, DirectoryPropertyType.Mutlivalued, new object[] { propertyValue })
				: null;
		}

		#endregion
	}
}
