using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
  /// <summary>
  /// Provides access to various hardcoded queries. 
  /// </summary>
  public interface IQueriesObjectsFactory
  {
    /// <summary>
    /// Provides access to various configuration-related queries
    /// </summary>
    IAdmConfigurationQueries ConfigurationQueries { get; }

    /// <summary>
    /// Provides access to exchange-related queries
    /// </summary>
    IAdmExchangeQueries ExchangeQueries { get; }

    /// <summary>
    /// Provides access to multifactor authentication related queries 
    /// </summary>
    IAdmMultifactorAuthenticationQueries MultifactorAuthenticationQueries { get; }

    /// <summary>
    /// Provides access to rule based group related queries 
    /// </summary>
    IAdmRuleBasedGroupQueries RuleBasedGroupQueries { get; }
  }
}
