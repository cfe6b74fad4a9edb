/*
 * Gives COM clients the pipelined root object: password changes by username, password-policy and
 * generation helpers, and factories for allowed-operation info, search aggregation, list-item
 * builders and mailbox database lookups. The simpler ChangeUserPassword overloads all lead into
 * ChangeUserPasswordEx2. That method resolves the user, opens a logon session for them, checks a
 * security answer when one is required, changes the password and records the outcome through
 * SetLastOperationInfo in a finally block. The factories receive the ClientContext from this
 * object's ObjectInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
   [ComVisible(true)]
   public class AdmRootDsePipelined : AdmObjectPipelined, IAdmPasswordOps, IAdmChangePasswordOps, IAdmChangePasswordOps2, IAdmChangePasswordOps3, IAdmAggregateAllowedOperationsProvider, IAdmAggregateDirectorySearch, IAdmListItemsBuilderFactory, IAdmExchangeMailboxDatabaseQueries
   {
      public AdmRootDsePipelined(AdmRootDse nonPipelinedObject)
         : base(nonPipelinedObject)
      {
      }

      /// <summary>
      /// Example: ChangeUserPassword(name, old, new) becomes ChangeUserPasswordEx2(name, null,
      /// null, null, null, old, new), which uses no default domain, no username properties and no
      /// security-answer check.
      /// </summary>
      public void ChangeUserPassword(string usernameArg, string oldPassword, string newPassword)
      {
         this.ChangeUserPasswordEx(usernameArg, null, null, oldPassword, newPassword);
      }

      public void ChangeUserPasswordEx(string usernameArg, string defaultDomainArg, string[] usernamePropertiesArg, string oldPassword, string newPassword)
      {
         this.ChangeUserPasswordEx2(usernameArg, defaultDomainArg, usernamePropertiesArg, null, null, oldPassword, newPassword);
      }

      public void PingIAdmChangePasswordOps2()
      {
      }

      /// <summary>
      /// A null or empty username throws before the previous operation info is cleared. After that
      /// point, the outer finally always stores a new AdmOperationInfo, whether the change
      /// succeeded or failed.
      /// </summary>
      public void ChangeUserPasswordEx2(string usernameArg, string defaultDomainArg, string[] usernamePropertiesArg, string securityAnswerTemplateArg, string securityUserAnswerArg, string oldPassword, string newPassword)
      {
         ExceptionHelper.ThrowIfNullOrEmpty(usernameArg, "usernameArg");
         this.SetLastOperationInfo(null);
         IAdmOperationInfo admOperationInfo = null;
         Exception ex = null;
         try
         {
            // ThrowIfNotFound makes resolution throw when no user matches, instead of going on
            // with an unresolved name; defaultDomainArg and usernamePropertiesArg only steer that
            // lookup.
            IClientLogonSession clientLogonSession = (IClientLogonSession) ClientLogonService.Instance.CreateFor(ResolvedUsername.Resolve(usernameArg, new ResolveUsernameOptions(defaultDomainArg, usernamePropertiesArg)
            {
               ThrowIfNotFound = true
            }), default(ADS_AUTHENTICATION_ENUM));
            // The security answer is checked only when a template is given. It is checked against
            // an object bound from the session without a client context, before the context used
            // for the change itself is created.
            if (!string.IsNullOrEmpty(securityAnswerTemplateArg))
            {
               IAdmObject admAdsObject = clientLogonSession.BindToObject(null, false, null);
               if (!new SecurityAnswerVerifier(admAdsObject).IsAnswerCorrect(securityAnswerTemplateArg, securityUserAnswerArg))
                  throw new InvalidSecurityAnswerException(Strings.ErrorSecurityAnswerIsIncorrect);
            }
            ClientContext clientContext = clientLogonSession.GetClientContext(new ClientContextParams()
            {
               ClientVersion = ClientVersionHolder.Get()
            });
            // This second binding uses the client context that carries the client version; the
            // bound object must implement both IAdmUser and IADsUser, or the casts throw.
            IAdmUser admUser = (IAdmUser) clientLogonSession.BindToObject(clientContext, true, null);
            try
            {
               try
               {
                  ((IADsUser) admUser).ChangePassword(oldPassword, newPassword);
               }
               catch (COMException comException)
               {
                  // A COMException whose HRESULT equals the one built from Win32 code 86 is
                  // replaced by a DirectoryComException that carries
                  // AdsiStrings.ErrorPasswordInvalid and the same error code; other COM errors
                  // propagate unchanged.
                  if (comException.ErrorCode == ComHresult.FromWin32(86))
                     throw new DirectoryComException(AdsiStrings.ErrorPasswordInvalid, comException.ErrorCode);
                  throw;
               }
            }
            finally
            {
               // Runs even when ChangePassword throws, so the user object's own operation record
               // is captured for the outer finally when the object exposes IAdmLastOperationOps.
               IAdmLastOperationOps admLastOperationOps = admUser as IAdmLastOperationOps;
               if (admLastOperationOps != null)
                  admOperationInfo = admLastOperationOps.GetLastOperationInfo();
            }
         }
         catch (Exception exception)
         {
            // Kept only so the outer finally can describe the failure; the exception is rethrown
            // unchanged.
            ex = exception;
            throw;
         }
         finally
         {
            AdmOperationInfo operationInfo;
            // The user object's record is preferred: its name, result and execution log are
            // copied, but the path is this root object's ADsPath. Otherwise the name comes from
            // ActionNameTemplates.ChangePasswordPresentSpecificCapitalized and the username. That
            // record is failed, with one error entry holding the exception's HRESULT and message,
            // or succeeded with no entry added.
            if (admOperationInfo != null)
            {
               operationInfo = new AdmOperationInfo(admOperationInfo.OperationName, this.ADsPath, admOperationInfo.OperationSucceeded);
               admOperationInfo.ExecutionLog.CopyTo(operationInfo.ExecutionLog);
            }
            else
            {
               string operationName = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.ChangePasswordPresentSpecificCapitalized, usernameArg);
               if (ex != null)
               {
                  operationInfo = new AdmOperationInfo(operationName, this.ADsPath, false);
                  operationInfo.ExecutionLog.Add(new AdmExecutionLogEntry(ExceptionHelper.ExtractHResult(ex), MessageType.Error, ex.Message, null));
               }
               else
                  operationInfo = new AdmOperationInfo(operationName, this.ADsPath, true);
            }
            this.SetLastOperationInfo(operationInfo);
         }
      }

      public void PingIAdmChangePasswordOps3()
      {
      }

      /// <summary>
      /// Same behaviour as the non-pipelined root object: a non-IAdmObject user fails the cast with
      /// InvalidCastException.
      /// </summary>
      public IAdmPasswordPolicyInfo GetPasswordPolicyInfoForUser(IADs userArg)
      {
         return new AdmUserPasswordPolicyInfo((IAdmObject) userArg);
      }

      public IAdmPasswordPolicyInfo GetPasswordPolicyInfoForNewUser(string userAdsPathArg, string usernameArg)
      {
         return new AdmUserPasswordPolicyInfo(new AdsPath(userAdsPathArg));
      }

      public string GeneratePassword(IADs userArg)
      {
         return PasswordGenerator.Generate((IAdmObject) userArg);
      }

      public string GeneratePasswordForNewUser(string userAdsPathArg)
      {
         return PasswordGenerator.GenerateForNewUser(new AdsPath(userAdsPathArg));
      }

      public string GeneratePasswordEx(int minLengthArg, int maxLengthArg, string upperLettersArg, string lowerLettersArg, string specialCharsArg, string digitsArg, string otherCharsArg)
      {
         return PasswordGenerator.Generate(minLengthArg, maxLengthArg, upperLettersArg, lowerLettersArg, specialCharsArg, digitsArg, otherCharsArg);
      }

      public IAdmSpellOutMap CreatePasswordSpellOutMap()
      {
         return (SpellOutMap)ConfigurationParameterCache.Instance.GetParameter("Adsi.PasswordSpellOut");
      }

      public void PingIAdmPasswordOps()
      {
      }

      /// <summary>
      /// Callers whose access token passes the configuration-set administrator check get
      /// AdmServiceAdminAggregateAllowedOperationsInfo; all others get the role-based variant,
      /// evaluated against that same token.
      /// </summary>
      public IAdmAggregateAllowedOperationsInfo GetCurrentUserAllowedOperationsInfo(string[] objectTypesArg)
      {
         if (AdmConfigurationSetAdmistratorManager.IsAdministrator(this.ObjectInfo.ClientContext.AccessToken))
            return new AdmServiceAdminAggregateAllowedOperationsInfo(objectTypesArg);
         return new AdmRoleBasedAggregateAllowedOperationsInfo(this.ObjectInfo.ClientContext.AccessToken, objectTypesArg);
      }

      public void PingIAdmAggregateAllowedOperationsProvider()
      {
      }

      /// <summary>
      /// trackDuplicatesArg goes straight to AdmDirectorySearchAggregator, together with this
      /// object's client context.
      /// </summary>
      public IAdmDirectorySearchAggregator CreateAggregator(bool trackDuplicatesArg)
      {
         return new AdmDirectorySearchAggregator(trackDuplicatesArg, this.ObjectInfo.ClientContext, true);
      }

      public void PingIAdmAggregateDirectorySearch()
      {
      }

      public IAdmListItemsBuilder Create()
      {
         return new AdmListItemsBuilder(this.ObjectInfo.ClientContext, true);
      }

      /// <summary>
      /// Only the concrete AdmListItems type is accepted; another IAdmListItems implementation
      /// throws InvalidCastException, and null throws ArgumentNullException.
      /// </summary>
      public IAdmListItemsBuilder CreateFor(IAdmListItems listItemsArg)
      {
         if (listItemsArg == null)
            throw new ArgumentNullException("listItemsArg");
         return new AdmListItemsBuilder((AdmListItems) listItemsArg);
      }

      /// <summary>
      /// Never returns null. An empty path list from ExchangeQueries, or no objects bound from
      /// those paths, gives an empty AdmObjects; otherwise each bound object is added in the order
      /// the binder returned it.
      /// </summary>
      public IAdmObjects GetMailboxStorageDatabases(string[] recipientPathsArg)
      {
         List<AdsPath> databasePaths = ExchangeQueries.GetMailboxStorageDatabases(recipientPathsArg);
         if (databasePaths.IsNullOrEmpty())
            return new AdmObjects();
         ICollection<IAdmObject> objects = AdmObjectBinder.BindToObjects(databasePaths, this.ObjectInfo.ClientContext, true);
         if (objects.IsNullOrEmpty())
            return new AdmObjects();
         AdmObjects admObjects = new AdmObjects();
         foreach (IAdmObject admObject in objects)
            admObjects.Add(admObject);
         return admObjects;
      }

      public void PingIAdmExchangeMailboxDatabaseQueries()
      {
      }
   }
}
