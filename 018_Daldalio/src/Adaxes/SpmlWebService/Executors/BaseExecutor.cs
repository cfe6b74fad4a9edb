/*
 * Runs every SPML request through one shared pipeline. Execute rejects a null request, checks that
 * the caller's Windows identity can reach the directory, then hands off to the subclass's
 * ExecuteImpl. Any exception that escapes becomes a failure response built by the overridable
 * CreateFailureResponse. The validation helpers throw Spml2RequestExecutionException carrying an
 * SPML error code, which Execute maps to a response. BindToObjectById turns an identifier into a
 * bound directory object, and CreatePsoFromObject turns a bound object back into a PSO, filled
 * with its schema attributes when asked.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using Ldap;
    using Adaxes.Adsi;
    using Adaxes.Interop;
    using Adaxes.Interop.Adsi;
    using Spml2Library.Messages.Core;
    using Spml2Library.Profiles.Dsml;
    using Spml2Library.Profiles.Dsml.Schema;
    using Spml2Library.Messages;
    using Spml2Library.Provider;
    using SpmlWebService.Common;
    using SpmlWebService.Configuration;
    using SpmlWebService.Resources;

    /// <summary>
    /// Defines the behavior of all Executors.
    /// </summary>
    /// <exclude/>
    public abstract class BaseExecutor : SpmlExecutor
    {
        /// <summary>
        /// Executes an SPML request.
        /// </summary>
        /// <param name="request">The request to execute.</param>
        /// <returns>The response that results from executing the request.</returns>
        public override Response Execute(Request request)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Both the authentication check and ExecuteImpl run inside this try, so every
            // exception they let escape ends as a failure response; only a null request makes
            // Execute itself throw.
            try
            {
                if (!IsAuthenticationTypeAppropriate())
                {
                    return CreateFailureResponse(
                        ErrorCode.CustomError,
                        Strings.ErrorNtlmAuthenticationTypeIsNotAppropriate,
                        request.RequestId);
                }

                return ExecuteImpl(request);
            }
            catch (Spml2RequestExecutionException ex)
            {
                // The exception already carries the SPML error code chosen by the helper that
                // threw it, so that code and its message are passed through unchanged.
                return CreateFailureResponse(ex.ErrorCode, ex.Message, request.RequestId);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Three HRESULTs map to NoSuchIdentifier: the wrapped Win32 no-such-object code,
                // the invalid ADSI path code, and the wrapped Win32 code 8235.
                if (ex.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT) || // LDAP object doesn't exist
                    ex.ErrorCode == unchecked((int)0x80005001) || // invalid ADSI path
                    ex.ErrorCode == ComHresult.FromWin32(8235))
                {
                    return CreateFailureResponse(ErrorCode.NoSuchIdentifier, ex.Message, request.RequestId);
                }
                else
                {
                    // Treat all other Com exceptions as failures.
                    Spml2Library.Utils.SpmlLogger.Log(Spml2Library.Utils.MessageType.Error, ex);
                    // Unlike the identifier case above, every other COM error is logged before
                    // being returned as CustomError.
                    return CreateFailureResponse(ErrorCode.CustomError, ex.Message, request.RequestId);
                }
            }
            catch (Exception ex)
            {
                Spml2Library.Utils.SpmlLogger.Log(Spml2Library.Utils.MessageType.Error, ex);
                return CreateFailureResponse(ErrorCode.CustomError, ex.Message, request.RequestId);
            }
        }

        /// <summary>
        /// Executes request on target system.
        /// </summary>
        /// <param name="request">Request to execute</param>
        /// <returns>Response of target system</returns>
        protected abstract Response ExecuteImpl(Request request);

        /// <summary>
        /// A null psoId or a null Id gives a null id, which BindToObjectById rejects with
        /// InvalidIdentifier; a null target id is passed on as is.
        /// </summary>
        protected static IADs BindToObjectByPsoId(PsoIdentifier psoId)
        {
            string referenceIdString = (psoId != null && psoId.Id != null) ? psoId.Id : null;
            string targetIdString = (psoId != null && psoId.TargetId != null) ? psoId.TargetId : null;

            return BindToObjectById(referenceIdString, targetIdString);
        }

        protected static IADs BindToObjectById(string id, string targetId)
        {
            // Null and empty strings are both rejected here, before any parsing is tried.
            if (string.IsNullOrEmpty(id))
            {
                throw new Spml2RequestExecutionException(ErrorCode.InvalidIdentifier);
            }

            // TargetId for all-domains is "all domains", while in ADSI it is null
            string adsiTargetId = StringComparer.Ordinal.Equals(targetId, "all domains") ? null : targetId;

            AdsPath odPath;
            // Formats are tried in a fixed order: full ADSI path, then DN, then GUID, then SID,
            // and the first that parses wins. When id is already an ADSI path, a non-null target
            // id replaces that path's server part, while "all domains" or null keeps the path's
            // own server.
            if (AdsPath.TryParse(id, out odPath) == false)
            {
                // Try to parse as DN
                if (DN.IsValid(id))
                {
                    odPath =
                        new AdsPath(SpmlTargetsInfo.GetNamespacePrefix(), adsiTargetId, id);
                }
                else
                {
                    // Try to parse as GUID
                    Guid guid = Guid.Empty;
                    try
                    {
                        // A failed parse is swallowed and leaves guid at its default, which the
                        // check below treats as not recognized, so SID parsing is tried next.
                        guid = new Guid(id);
                    }
                    catch (ArgumentException)
                    {
                    }
                    catch (FormatException)
                    {
                    }

                    if (!guid.Equals(Guid.Empty))
                    {
                        odPath =
                            new AdsPath(SpmlTargetsInfo.GetNamespacePrefix(), adsiTargetId, guid);
                    }
                    else
                    {
                        // Try to parse as SID
                        Sid sid = null;
                        try
                        {
                            // Either exception leaves sid null, so the identifier falls through to
                            // the NoSuchIdentifier check below.
                            sid = new Sid(id);
                        }
                        catch (ArgumentException)
                        {
                        }
                        catch (FormatException)
                        {
                        }

                        if (sid != null)
                        {
                            odPath =
                                new AdsPath(SpmlTargetsInfo.GetNamespacePrefix(), adsiTargetId, sid);
                        }
                    }
                }
            }
            else if (adsiTargetId != null)
            {
                // Override targetId from identifier with targetId argument
                odPath = new AdsPath(odPath.Namespace, adsiTargetId, odPath.Path);
            }

            // odPath is still null only when id matched none of the four formats.
            if (odPath == null)
            {
                // Identifier could not be recognized
                throw new Spml2RequestExecutionException(ErrorCode.NoSuchIdentifier);
            }

            // The bind uses the current execution context's credentials, so the lookup runs as the
            // supplied user when one is set. Nothing here releases the returned COM object; that
            // is left to the caller.
            IADs result = AdmObjectFactory.GetObject<IADs>(
                odPath, ExecutionContext.Current.UserCredential, default(ADS_AUTHENTICATION_ENUM));

            return result;
        }

        protected static Pso CreatePsoFromObject(
            IADs obj,
            string targetId,
            ReturnData returnData,
            string psoObjectClass)
        {
            if (obj is null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            AdsPath objOdPath = new AdsPath(obj.ADsPath);

            PsoIdentifier psoId = new PsoIdentifier(objOdPath.DN, targetId);
            Pso pso = new Pso(psoId);

            // Load data of new object. Only return attributes from the object's schema
            if (returnData == ReturnData.Data || returnData == ReturnData.Everything)
            {
                // Data is filled only for ReturnData.Data or Everything; any other setting returns
                // a PSO holding just its identifier. The definition is used without a null check,
                // so psoObjectClass must be one that GetObjectClassDefinition resolves.
                ObjectClassDefinition psoClassDefinition = SpmlTargetsInfo.Instance.GetObjectClassDefinition(psoObjectClass);
                Extensible propertyPsoData = new Extensible();
                // Must-contain attributes are added before may-contain ones, so they come first in
                // the returned open content.
                AddAttributes(obj, psoClassDefinition.MustContain, propertyPsoData);
                AddAttributes(obj, psoClassDefinition.MayContain, propertyPsoData);

                pso.Data = propertyPsoData;
            }

            return pso;
        }

        /// <summary>
        /// Creates a failure response message for the request.
        /// </summary>
        /// <param name="errorCode">The error code associated with the failure.</param>
        /// <param name="errorMessage">The error message associated with the failure.</param>
        /// <param name="requestId">The unique identifier of the request.</param>
        /// <returns>A response describing the failure.</returns>
        protected virtual Response CreateFailureResponse(
            ErrorCode errorCode, string errorMessage, string requestId)
        {
            // Execute uses this for every failure path. Subclasses override it to return their own
            // response type instead of this plain Response.
            return new Response(errorCode, errorMessage, requestId);
        }

        protected static void ValidateRequest(Request request)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The order of checks decides the reported code: a request that is both invalid and in
            // an unsupported mode is reported as MalformedRequest.
            if (!request.IsValid())
            {
                throw new Spml2RequestExecutionException(ErrorCode.MalformedRequest);
            }

            if (!SpmlTargetsInfo.IsExecutionModeSupported(request.ExecutionMode))
            {
                throw new Spml2RequestExecutionException(ErrorCode.UnsupportedExecutionMode);
            }
        }

        protected static void ValidateRequestWithPsoId(RequestWithPsoId request)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            ValidateRequest(request);

            // A missing PSO id, or one with an empty Id, is reported as NoSuchIdentifier before
            // its target id is looked at.
            if (request.PsoId is null || string.IsNullOrEmpty(request.PsoId.Id))
            {
                throw new Spml2RequestExecutionException(ErrorCode.NoSuchIdentifier);
            }

            ValidateTargetId(request.PsoId.TargetId);
        }

        protected static void ValidateTargetId(string targetId)
        {
            // The target id is passed unchanged, including null or empty values; whether those
            // count as supported is decided by SpmlTargetsInfo.
            if (!SpmlTargetsInfo.IsTargetSupported(targetId))
            {
                string message = Spml2Library.Utils.ExceptionHelper.FormatMessage(
                    Strings.ErrorTargetIdDoesNotIdentifyTargetThatProviderSupportsTemplate,
                    targetId);
                throw new Spml2RequestExecutionException(
                    ErrorCode.NoSuchIdentifier,
                    message);
            }
        }

        private static void AddAttributes(
            IADs obj, AttributeDefinitionCollection attributeDefinitions, Extensible data)
        {
            foreach (AttributeDefinition definition in attributeDefinitions)
            {
                object[] values = null;
                try
                {
                    // GetEx returns the attribute's values as an array even for single-valued
                    // attributes. On 0x8000500D the attribute is skipped. Any other COM error is
                    // also caught and leaves values null, so that attribute is left out as well.
                    values = (object[])obj.GetEx(definition.Name);
                }
                catch (COMException ce)
                {
                    // 0x8000500D: The specified property cannot be found in the cache
                    if (ce.ErrorCode == -2147463155)
                    {
                        continue;
                    }
                }

                if (values != null)
                {
                    var list = new List<DsmlValue>();
                    foreach (var value in values)
                    {
                        // Each raw value is wrapped with the definition's type, so the DSML
                        // encoding follows the schema rather than the runtime type of the value.
                        list.Add(new DsmlValue(value, definition.Type));
                    }

                    DsmlAttribute ldapAttribute = new DsmlAttribute(definition.Name, list);
                    data.OpenContentElements.Add(ldapAttribute);
                }
            }
        }

        /// <summary>
        /// Returns false only when a probe bind fails with a COM error other than
        /// directory-unavailable or server-down. Those two codes, like every path that does not
        /// probe, count as passing.
        /// </summary>
        private static bool IsAuthenticationTypeAppropriate()
        {
            // Skip operation if credentials are specified. In this case if there are insufficient
            // rights for exchanged credentails operation would fail.
            if (ExecutionContext.Current.UserCredential != null)
            {
                // With explicit credentials the probe is skipped, and the request runs under those
                // credentials instead.
                return true;
            }

            WindowsIdentity wi = WindowsIdentity.GetCurrent();
            // Only NTLM and Negotiate identities are probed; any other authentication type falls
            // through to the final return true.
            if (StringComparer.OrdinalIgnoreCase.Equals(wi.AuthenticationType, "NTLM") ||
                StringComparer.OrdinalIgnoreCase.Equals(wi.AuthenticationType, "Negotiate"))
            {
                if (!ConfigurationProvider.WebServiceSection.LdapProvider.Disabled)
                {
                    try
                    {
                        // Reads RootDSE of the configured domain, then binds to its default naming
                        // context. GetInfo loads the property cache so the following Get can read
                        // defaultNamingContext.
                        AdsPath adsPath = new AdsPath(
                            "LDAP:", ConfigurationProvider.WebServiceSection.LdapProvider.DomainName, "RootDSE");
                        var rootDse = AdmObjectFactory.GetObject<IADs>(
                            adsPath, null, default(ADS_AUTHENTICATION_ENUM));

                        IADs obj = null;
                        try
                        {
                            rootDse.GetInfo();
                            string distinguishedName = (string)rootDse.Get("defaultNamingContext");
                            AdsPath path = new AdsPath("LDAP:", ConfigurationProvider.WebServiceSection.LdapProvider.DomainName, distinguishedName);
                            obj = AdmObjectFactory.GetObject<IADs>(
                                path, null, default(ADS_AUTHENTICATION_ENUM));
                        }
                        finally
                        {
                            // Both COM objects are released here whether the probe succeeded or
                            // threw; a COMException still reaches the catch below afterwards.
                            Marshal.ReleaseComObject(rootDse);

                            if (obj != null)
                            {
                                Marshal.ReleaseComObject(obj);
                            }
                        }
                    }
                    catch (COMException ce)
                    {
                        if (ce.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_UNAVAILABLE) ||
                            ce.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_SERVER_DOWN))
                        {
                            return true;
                        }

                        return false;
                    }
                }
                else if (!ConfigurationProvider.WebServiceSection.AdaxesProvider.Disabled)
                {
                    try
                    {
                        // The service's backend host and port form the server part of the Adaxes
                        // RootDSE path. The bound object is not kept; only whether binding throws
                        // matters.
                        Interop.Adsi.PersistentObjects.IAdmService service = AdmObjectFactory.GetNearestService(null);

                        AdsPath path = new AdsPath(
                            "Adaxes:",
                            service.Backend.DnsHostName + ":" + service.Backend.PortNumber,
                            "RootDSE");
                        AdmObjectFactory.GetObject<IADs>(
                            path, null, default(ADS_AUTHENTICATION_ENUM));
                    }
                    catch (COMException ce)
                    {
                        if (ce.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_UNAVAILABLE) ||
                            ce.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_DS_SERVER_DOWN))
                        {
                            return true;
                        }

                        return false;
                    }
                }
            }

            // Also reached when both the LDAP and Adaxes providers are disabled.
            return true;
        }
    }
}
