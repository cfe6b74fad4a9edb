/*
 * Exposes password self-service to authorized users, only when the web interface configuration is
 * of the Pss type. A GET returns the current user's status, and a DELETE removes their enrolled
 * questions and answers; both actions get their operations object from GetPssOps in the base
 * class.
 */
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers {
	[ConfigurationTypeRestrictFilter(new[] { WebInterfaceConfigurationType.Pss })]
	[AdmAuthorize]
	public class PssController : PssControllerBase {

		public PssController(
			IAppConfigurationRestrictor configurationRestrictor,
			IAuthenticatedUserInfoProvider authUserInfoProvider,
			ICryptoManager cryptoManager)
			: base(configurationRestrictor, authUserInfoProvider, cryptoManager) { }

		[HttpGet, ActionName("status")]
		public PssUserStatus GetStatus() {
			// When self-service is disabled, the action returns null instead of an error.
			if (!ConfigurationRestrictor.PasswordSelfServiceEnabled) {
				return null;
			}
			
			var pssOps = GetPssOps(true);
			// GetPssOps(true) may give null, and the null-conditional call then yields a null
			// status.
			return pssOps?.GetPssStatus();
		}

		[HttpDelete, ActionName("disenroll")]
		public Task<OperationResult> Disenroll() {
			// The enabled check runs before any operations object is requested; the task is
			// returned unawaited.
			EnsurePssComponentIsEnabled();
			return GetPssOps(false).DisenrollQuestionsAndAnswers();
		}
	}
}
