/*
 * Serves the directory root object. It answers password-policy and password-generation requests by
 * passing them to AdmUserPasswordPolicyInfo and PasswordGenerator. It also adds five custom
 * properties whose values are computed, or whose writes are acted on, here instead of being read
 * from or stored in the directory. AddCustomPropertyHandlers appends the static
 * customPropertyHandlers collection after the base handlers. Each write handler works in two
 * steps: OnPropertyWriting validates the modification, then WriteProperty carries out the side
 * effect. CreatePipelinedObject supplies an AdmRootDsePipelined that wraps this object and repeats
 * the same password operations.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi
{
   public class AdmRootDse : AdmObject, IAdmPasswordOps
   {
      public AdmRootDse()
      {
      }

      public AdmRootDse(AdmObjectInfo objectInfo, AdmSearchResult entry)
         : base(objectInfo, entry)
      {
      }

      /// <summary>
      /// The argument must be an IAdmObject; any other IADs implementation fails the cast with
      /// InvalidCastException before a policy object is built.
      /// </summary>
      public IAdmPasswordPolicyInfo GetPasswordPolicyInfoForUser(IADs userArg)
      {
         return new AdmUserPasswordPolicyInfo((IAdmObject) userArg);
      }

      /// <summary>
      /// For a user that does not exist yet, the policy is worked out from the ADS path alone,
      /// parsed into an AdsPath.
      /// </summary>
      public IAdmPasswordPolicyInfo GetPasswordPolicyInfoForNewUser(string userAdsPathArg, string usernameArg)
      {
         return new AdmUserPasswordPolicyInfo(new AdsPath(userAdsPathArg));
      }

      /// <summary>
      /// Uses the same IAdmObject cast as GetPasswordPolicyInfoForUser, so a non-IAdmObject user
      /// throws InvalidCastException before any password is generated.
      /// </summary>
      public string GeneratePassword(IADs userArg)
      {
         return PasswordGenerator.Generate((IAdmObject) userArg);
      }

      public string GeneratePasswordForNewUser(string userAdsPathArg)
      {
         return PasswordGenerator.GenerateForNewUser(new AdsPath(userAdsPathArg));
      }

      /// <summary>
      /// Length bounds and the five character-set strings are passed unchanged to
      /// PasswordGenerator.Generate; nothing is checked here.
      /// </summary>
      public string GeneratePasswordEx(int minLengthArg, int maxLengthArg, string upperLettersArg, string lowerLettersArg, string specialCharsArg, string digitsArg, string otherCharsArg)
      {
         return PasswordGenerator.Generate(minLengthArg, maxLengthArg, upperLettersArg, lowerLettersArg, specialCharsArg, digitsArg, otherCharsArg);
      }

      /// <summary>
      /// Reads the "Adsi.PasswordSpellOut" entry from the shared configuration parameter cache and
      /// casts it to SpellOutMap; a cached value of another type makes the cast throw
      /// InvalidCastException.
      /// </summary>
      public IAdmSpellOutMap CreatePasswordSpellOutMap()
      {
         return (SpellOutMap)ConfigurationParameterCache.Instance.GetParameter("Adsi.PasswordSpellOut");
      }

      public void PingIAdmPasswordOps()
      {
      }

      /// <summary>
      /// Each root object gets its own pipelined wrapper, built around this instance.
      /// </summary>
      protected override AdmObjectPipelined CreatePipelinedObject()
      {
         return new AdmRootDsePipelined(this);
      }

      /// <summary>
      /// Base handlers go into the list first and this class's handler collection after them, so
      /// the list holds both sets in that order.
      /// </summary>
      protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
      {
         base.AddCustomPropertyHandlers(handlers);
         handlers.Add(AdmRootDse.customPropertyHandlers);
      }

      /// <summary>
      /// Computes adm-RecycleBinEnabled for the object's server. Example: a server info whose
      /// DomainName is null or "" gives true without contacting any domain; a non-empty name gives
      /// whatever IsRecycleBinEnabled returns for that managed domain.
      /// </summary>
      private static bool GetPropertyValue(ReadPropertiesContext context)
      {
         AdmObject targetObject = context.TargetObject;
         IDirectoryServerInfo serverInfo = targetObject.ObjectInfo.GetServerInfo();
         if (string.IsNullOrEmpty(serverInfo.DomainName))
            return true;
         return ManagedDomainServices.GetManagedDomain(serverInfo.DomainName).IsRecycleBinEnabled();
      }

      /// <summary>
      /// Static, so every AdmRootDse instance shares it; it holds one handler for each of
      /// adm-CleanUpOnShutdown, adm-RecycleBinEnabled, adm-RequestAuthorization,
      /// adm-BackupCredentials and adm-ServiceVersion.
      /// </summary>
      private static readonly CustomPropertyHandlerCollection customPropertyHandlers = new CustomPropertyHandlerCollection(new AdmRootDse.AdmCleanupOnShutdownPropertyHandler(), new AdmRootDse.AdmRecycleBinEnabledPropertyHandler(), new AdmRootDse.AdmRequestAuthorizationPropertyHandler(), new AdmRootDse.AdmBackupCredentialsPropertyHandler(), new AdmRootDse.AdmServiceVersionPropertyHandler());

      /// <summary>
      /// Write-only boolean property whose accepted write sets Initializer.CleanupOnShutdown.
      /// </summary>
      private class AdmCleanupOnShutdownPropertyHandler : SingleCustomPropertyHandler
      {
         public AdmCleanupOnShutdownPropertyHandler()
            : base("adm-CleanUpOnShutdown", false, ADSTYPEENUM.ADSTYPE_BOOLEAN)
         {
         }

         /// <summary>
         /// Returns null, so a read supplies no value for this property.
         /// </summary>
         protected override object[] FetchPropertyValues(ReadPropertiesContext context)
         {
            return null;
         }

         protected override void OnPropertyWriting(PropertyModification propertyModification, WritePropertiesContext context)
         {
            if (propertyModification == null)
               throw new ArgumentNullException("propertyModification");
            if (context == null)
               throw new ArgumentNullException("context");
            base.OnPropertyWriting(propertyModification, context);
            // Each of the three checks throws the same COM exception, built from Win32 code 8245.
            // The target must be bound, the operation must be ADS_PROPERTY_UPDATE, and the value
            // type must be ADSTYPE_BOOLEAN. For example, an ADS_PROPERTY_CLEAR of this property is
            // rejected here, before WriteProperty runs.
            if (!context.TargetObject.ObjectInfo.Bound)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
            if (propertyModification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
            if (propertyModification.PropertyType != ADSTYPEENUM.ADSTYPE_BOOLEAN)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
         }

         protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
         {
            if (propertyModification == null)
               throw new ArgumentNullException("propertyModification");
            if (context == null)
               throw new ArgumentNullException("context");
            base.WriteProperty(propertyModification, context);
            try
            {
               // GetValue<bool> converts the modification's value. A value that cannot be cast
               // raises InvalidCastException, which becomes the same 8245-based COM error used by
               // validation; the cast exception is passed to the builder.
               Initializer.CleanupOnShutdown = propertyModification.GetValue<bool>();
            }
            catch (InvalidCastException ex)
            {
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), ex).CreateException();
            }
         }
      }

      /// <summary>
      /// Read-only boolean property computed by GetPropertyValue; it overrides no write steps.
      /// </summary>
      private class AdmRecycleBinEnabledPropertyHandler : SingleCustomPropertyHandler
      {
         public AdmRecycleBinEnabledPropertyHandler()
            : base("adm-RecycleBinEnabled", false, ADSTYPEENUM.ADSTYPE_BOOLEAN)
         {
         }

         /// <summary>
         /// Any exception while computing the value is logged as message 1116, with the object's
         /// server name and the exception, and is then swallowed, so a read gets null instead of
         /// failing.
         /// </summary>
         protected override object[] FetchPropertyValues(ReadPropertiesContext context)
         {
            if (context == null)
               throw new ArgumentNullException("context");
            try
            {
               return new object[1]{ (object) AdmRootDse.GetPropertyValue(context) };
            }
            catch (Exception ex)
            {
               string server = context.TargetObject.ObjectInfo.Path.Server;
               Logger.Log(1116, (object) server, new LogMessageOptions() { Exception = ex });
            }
            return null;
         }
      }

      /// <summary>
      /// String-typed property whose write starts master-key provisioning through
      /// ReplicableSecureStorage. Its validation matches adm-CleanUpOnShutdown, except that the
      /// value type must be ADSTYPE_CASE_IGNORE_STRING.
      /// </summary>
      private class AdmRequestAuthorizationPropertyHandler : SingleCustomPropertyHandler
      {
         public AdmRequestAuthorizationPropertyHandler()
            : base("adm-RequestAuthorization", false, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
         {
         }

         protected override object[] FetchPropertyValues(ReadPropertiesContext context)
         {
            return null;
         }

         protected override void OnPropertyWriting(PropertyModification propertyModification, WritePropertiesContext context)
         {
            if (propertyModification == null)
               throw new ArgumentNullException("propertyModification");
            if (context == null)
               throw new ArgumentNullException("context");
            base.OnPropertyWriting(propertyModification, context);
            if (!context.TargetObject.ObjectInfo.Bound)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
            if (propertyModification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
            if (propertyModification.PropertyType != ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
         }

         protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
         {
            base.WriteProperty(propertyModification, context);
            // If provisioning returns false, the write fails with a DirectoryComException that
            // carries a ManagementStrings message and an HRESULT built from Win32 code 8257.
            if (!ReplicableSecureStorage.ProvideMasterKeyForAdaxesServices())
               throw new DirectoryComException(ManagementStrings.ErrorNoAdaxesServicesWaitingAuthorization, ComHresult.FromWin32(8257));
         }
      }

      /// <summary>
      /// Boolean property whose write rebuilds the file-system copy of stored credentials;
      /// validation is the same three checks used for adm-CleanUpOnShutdown.
      /// </summary>
      private class AdmBackupCredentialsPropertyHandler : SingleCustomPropertyHandler
      {
         public AdmBackupCredentialsPropertyHandler()
            : base("adm-BackupCredentials", false, ADSTYPEENUM.ADSTYPE_BOOLEAN)
         {
         }

         protected override object[] FetchPropertyValues(ReadPropertiesContext context)
         {
            return null;
         }

         protected override void OnPropertyWriting(PropertyModification propertyModification, WritePropertiesContext context)
         {
            if (propertyModification == null)
               throw new ArgumentNullException("propertyModification");
            if (context == null)
               throw new ArgumentNullException("context");
            base.OnPropertyWriting(propertyModification, context);
            if (!context.TargetObject.ObjectInfo.Bound)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
            if (propertyModification.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
            if (propertyModification.PropertyType != ADSTYPEENUM.ADSTYPE_BOOLEAN)
               throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
         }

         protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
         {
            base.WriteProperty(propertyModification, context);
            // Cleanup runs before ReplicateAllCredentialsToFileSystem, both on the shared
            // FileSystemCredentialStorage.Instance; an exception from either call fails the write.
            FileSystemCredentialStorage.Instance.Cleanup();
            FileSystemCredentialStorage.Instance.ReplicateAllCredentialsToFileSystem();
         }
      }

      /// <summary>
      /// Read-only string property that reports the running assembly's version; the second
      /// constructor argument is true only for this handler.
      /// </summary>
      private class AdmServiceVersionPropertyHandler : SingleCustomPropertyHandler
      {
         public AdmServiceVersionPropertyHandler()
            : base("adm-ServiceVersion", true, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING)
         {
         }

         protected override object[] FetchPropertyValues(ReadPropertiesContext context)
         {
            return new object[1]
            {
               System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()
            };
         }
      }
   }
}
