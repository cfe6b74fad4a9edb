/*
 * Translates access control settings between ADSI settings objects and web-layer
 * AccessControlSettings in both directions. Reading builds a new settings object from the access
 * control type and the allowed and denied object reference arrays. Writing takes the settings
 * object from the ADSI target, fills it through WriteToAdmConfiguration and assigns it back.
 * Web-server access control is handled for any configuration. User access control is handled only
 * for type configurations or a REST API client application, and each reference is converted one by
 * one through Context.AdsiConvert.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.ObjectModel;
using DirectoryObjectReference = Daldalio.Adaxes.Web.Core.Directory.DirectoryObjectReference;
using WCAccessControlSettings = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.AccessControlSettings;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
  /// <summary>
  /// Converts WCF access control settings to/from ADSI access control settings.
  /// </summary>
  [ServiceRegistration(typeof(IConfigurationConverter))]
  [ServiceRegistration(typeof(IRestApiConfigurationConverter))]
  [ServiceRegistration(typeof(IAccessControlSettingsConverter))]
  public class AccessControlSettingsConverter : ConfigurationConverter, IAccessControlSettingsConverter
  {
    public AccessControlSettingsConverter(ConfigurationConverterContext context)
      : base(context)
    {
    }

    /// <summary>
    /// Converts ADSI access control settings to WCF.
    /// </summary>
    /// <param name="admSettings">
    /// ADSI access control settings.
    /// </param>
    /// <returns>
    /// Converted WCF access control settings.
    /// </returns>
    public WCAccessControlSettings ConvertFromAdmConfiguration(
      IAdmWebUIAccessControlSettings admSettings)
    {
      // The check lives here because CreateAccessControlSettings dereferences its argument without
      // testing it.
      if (admSettings == null)
        throw new ArgumentNullException("admSettings");

      return CreateAccessControlSettings(admSettings);
    }

    /// <summary>
    /// Converts WCF access control settings to ADSI and applies it to ADSI access control
    /// settings.
    /// </summary>
    /// <param name="admSettings">
    /// ADSI access control settings (destination).
    /// </param>
    /// <param name="settings">
    /// WCF access control settings (source).
    /// </param>
    public void WriteToAdmConfiguration(IAdmWebUIAccessControlSettings admSettings, WCAccessControlSettings settings)
    {
      if (admSettings == null)
        throw new ArgumentNullException("admSettings");
      if (settings == null)
        throw new ArgumentNullException("settings");

      // The type is copied as is, and both reference lists are replaced wholesale; a null
      // collection becomes a null array, not an empty one.
      admSettings.AccessControlType = settings.AccessControlType;
      admSettings.AllowedSpecificItems =
        ToAdmObjectReferences(settings.AllowedSpecificItems);
      admSettings.DeniedSpecificItems =
        ToAdmObjectReferences(settings.DeniedSpecificItems);
    }

    /// <summary>
    /// For a REST API client application only user access control is filled in; web-server access
    /// control on the target is left as it was.
    /// </summary>
    public void ConvertFromAdmConfiguration(IAdmRestApiClientApplication source,
      WebUITypeConfigurationParameters target)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      if (target == null)
        throw new ArgumentNullException("target");

      target.AccessControlForUsers = CreateAccessControlSettings(source.AccessControlForUsers);
    }

    public override void ConvertFromAdmConfiguration(IAdmWebUIConfiguration source,
      WebUIConfigurationParameters target)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      if (target == null)
        throw new ArgumentNullException("target");

      target.AccessControlForWebServers =
        CreateAccessControlSettings(source.AccessControlForWebServers);

      // Only the runtime type of the source decides this step; if it is a type configuration, the
      // target must be WebUITypeConfigurationParameters or the cast throws InvalidCastException.
      if (source is IAdmWebUITypeConfiguration admTypeConfiguration)
        ((WebUITypeConfigurationParameters) target).AccessControlForUsers =
          CreateAccessControlSettings(admTypeConfiguration.AccessControlForUsers);
    }

    public override void ConvertToAdmConfiguration(WebUIConfigurationParameters source, IAdmWebUIConfiguration target)
    {
      if (source == null)
        throw new ArgumentNullException("source");
      if (target == null)
        throw new ArgumentNullException("target");

      // Web-server settings are written for every target, before the optional user settings.
      WriteAccessControlForWebServers(source, target);

      // As in reading, the target's type decides, and the source cast throws InvalidCastException
      // if the caller passed plain WebUIConfigurationParameters.
      if (target is IAdmWebUITypeConfiguration admTypeConfiguration)
        WriteAccessControlForUsers((WebUITypeConfigurationParameters) source, admTypeConfiguration);
    }

    private WCAccessControlSettings CreateAccessControlSettings(
      IAdmWebUIAccessControlSettings admSettings)
    {
      // Null reference arrays stay null rather than becoming empty, so the web layer can tell "not
      // set" from "none".
      var allowedSpecificItems = ToDirectoryObjectReferences(
        admSettings.AllowedSpecificItems);
      var deniedSpecificItems = ToDirectoryObjectReferences(
        admSettings.DeniedSpecificItems);

      var settings = new WCAccessControlSettings(
        admSettings.AccessControlType, allowedSpecificItems, deniedSpecificItems);
      return settings;
    }

    private DirectoryObjectReference[] ToDirectoryObjectReferences(
    IAdmObjectReference[] items)
    {
      if (items == null)
        return null;

      var references = new DirectoryObjectReference[items.Length];

      // The output keeps the input's length and order, one converted reference per ADSI reference.
      for (int i = 0; i < references.Length; i++)
        references[i] = Context.AdsiConvert.ToDirectoryObjectReference(items[i]);
      return references;
    }

    private void WriteAccessControlForWebServers(WebUIConfigurationParameters source,
      IAdmWebUIConfiguration target)
    {
      var accessControl = source.AccessControlForWebServers;
      // A null source value means "leave unchanged", so the ADSI settings keep their current type
      // and lists.
      if (accessControl == null)
        return;

      var admAccessControl = target.AccessControlForWebServers;
      // The settings object read from the target is filled in place and then assigned back, so the
      // change also goes through the property setter.
      WriteToAdmConfiguration(admAccessControl, accessControl);
        target.AccessControlForWebServers = admAccessControl;
    }

    private void WriteAccessControlForUsers(WebUITypeConfigurationParameters source,
      IAdmWebUITypeConfiguration target)
    {
      var accessControl = source.AccessControlForUsers;
      if (accessControl == null)
        return;

      var admAccessControl = target.AccessControlForUsers;
      WriteToAdmConfiguration(admAccessControl, accessControl);
        // Same read, fill and assign-back pattern as for web servers, applied to user access
        // control.
        target.AccessControlForUsers = admAccessControl;
    }

    private IAdmObjectReference[] ToAdmObjectReferences(
      ReadOnlyCollection<DirectoryObjectReference> items)
    {
      if (items == null)
        return null;

      // Sized to the collection's count, so the ADSI array has exactly one reference per entry, in
      // the same order.
      var references = new IAdmObjectReference[items.Count];
      for (int i = 0; i < items.Count; i++)
        references[i] = Context.AdsiConvert.ToAdmObjectReference(items[i]);
      return references;
    }
  }
}
