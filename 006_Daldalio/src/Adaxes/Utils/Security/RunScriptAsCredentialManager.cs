/*
 * Singleton credential manager for script execution that gives its base class a name, the
 * configuration-root container path and the directory property to read.
 */
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Utils.Security
{
  /// <summary>
  /// Manages credentials that are used for the PowerShell script execution interface.
  /// </summary>
  internal class RunScriptAsCredentialManager : DirectoryPropertyDependentCredentialManager
  {
    #region Constructor

    /// <summary>
    /// The private constructor leaves the static Instance as the only object of this type.
    /// </summary>
    private RunScriptAsCredentialManager() { }

    #endregion

    #region Overrides

    protected override string Name
    {
      get { return "RunScriptActionCredentialManager"; }
    }

    protected override AdsPath BaseContainerPath
    {
      get { return BackendInfo.GetContainerPath("ConfigurationRoot"); }
    }

    protected override string PropertyName
    {
      get { return "adm-LocalDataStorageId"; }
    }

    #endregion

    #region Static

    private static readonly RunScriptAsCredentialManager instance = new RunScriptAsCredentialManager();

    public static RunScriptAsCredentialManager Instance
    {
      get { return instance; }
    }

    #endregion
  }
}
