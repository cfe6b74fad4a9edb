/*
 * Loads and saves a user's configurator preferences, kept as one XML-serialized property on the
 * authenticated user's own directory object. Both paths rebind the user and read its properties
 * through one helper. Loading tolerates a missing user object and then returns defaults. Saving
 * lets that error reach its catch, which turns it and any other exception into a failed
 * OperationResult.
 */
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.MySettings
{
  [ServiceRegistration(typeof(IMySettingsPersist))]
  public class MySettingsPersist : IMySettingsPersist
  {
    /// <summary>
    /// Name of the user property that holds the serialized settings document.
    /// </summary>
    private const string propSettings = "ConfiguratorSettings";

    private readonly IAuthenticatedUserInfoProvider authUserProvider;

    public MySettingsPersist(IAuthenticatedUserInfoProvider authUserProvider)
    {
      ExceptionHelper.ThrowIfNull(authUserProvider, nameof(authUserProvider));

      this.authUserProvider = authUserProvider;
    }

    /// <summary>
    /// For further use - aggregated settings from multiple sources
    /// </summary>
    public MySettingsDto LoadSettings()
    {
      var authUser = GetAuthUserOwnProps(true);
      var result = new MySettingsDto();
      // When no user object is found, the caller gets a DTO with DarkTheme false.
      if (authUser == null)
        return result;

      var userSpecificSettings = authUser.GetXmlSerializedProperty<UserSpecificSettingsDocument>(propSettings);
      // An absent property leaves the default in place.
      if (userSpecificSettings != null)
        result.DarkTheme = userSpecificSettings.DarkTheme;

      return result;
    }

    public OperationResult SaveSettings(MySettingsDto value)
    {
      // A null value throws before the try, so it is not turned into a failed result.
      ExceptionHelper.ThrowIfNull(value, nameof(value));

      try
      {
        var authUser = GetAuthUserOwnProps(false);
        var val = new UserSpecificSettingsDocument() { DarkTheme = value.DarkTheme };

        authUser.SetXmlSerializedProperty(propSettings, val);
        // Writing follows setting so the new value is part of what is stored.
        authUser.WriteProperties();

        return new OperationResult(OperationResultType.Success);
      }
      catch (System.Exception ex)
      {
        // Any failure while binding, reading, setting or writing becomes a failed result that
        // carries the exception.
        return new OperationResult(ex);
      }
    }

    #region helpers

    private IUserOwnProperties GetAuthUserOwnProps(bool suppressException)
    {
      IUserOwnProperties propsUser;
      try
      {
        // bind directory object each time in order to sync it from cache
        propsUser = authUserProvider.GetAuthUser().As<IUserOwnProperties>();
      }
      catch (Daldalio.Adaxes.Adsi.Exceptions.DirectoryObjectNotFoundException)
      {
        if (suppressException)
          return null;
        else
          throw;
      }

      // Properties are read before returning so callers see current values. This is skipped when a
      // not-found error is suppressed.
      propsUser.ReadProperties();
      return propsUser;
    }
    #endregion

    /// <summary>
    /// We could use JSON serialization, but default ObjectPropertiesValueSerializer use XML serializer.
    /// </summary>
    [XmlRoot("settings")]
    public class UserSpecificSettingsDocument
    {
      /// <summary>
      /// Stored as an attribute of the settings root, for example &lt;settings darkTheme="true"
      /// /&gt;.
      /// </summary>
      [XmlAttribute("darkTheme")]
      public bool DarkTheme { get; set; }
    }
  }
}
