/*
 * Wrapper for the common sign-in page configuration. It reads the configuration, applies
 * modifications asynchronously with an OperationResult, and tests whether a sign-in condition
 * holds.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Configuration.Conditions;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
  public interface IAdmWebUICommonSignInConfigurationWrapper
    : IAdmWebUIConfigurationWrapper
  {
    CommonSignInConfiguration GetConfiguration();
    Task<OperationResult> ModifyConfigurationAsync(
      CommonSignInConfigurationParameters modifications);
    bool IsConditionMet(WebUISignInCondition condition);
  }
}
