namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.InteropServices;
    using Adaxes.Adsi;
    using Adaxes.Interop;
    using Adaxes.Interop.Adsi;
    using Ldap;
    using Spml2Library.Messages.Core;
    using Spml2Library.Profiles.Dsml;
    using Spml2Library.Profiles.Dsml.Schema;
    using SpmlWebService.Common;
    using SpmlWebService.Configuration;
    using SpmlWebService.Resources;
    using Strings = SpmlWebService.Resources.Strings;

    /// <summary>
    /// Executes SPML add requests.
    /// </summary>
    /// <exclude/>
    public class AddRequestExecutor : BaseExecutor
    {
        /// <summary>
        /// Executes request on target system.
        /// </summary>
        /// <param name="request">Request to execute</param>
        /// <returns>Response of target system</returns>
        protected override Response ExecuteImpl(Request request)
        {
            // Requests of any other type yield null so the caller can treat this executor as not
            // handling them; no failure response is built.
            if (!(request is AddRequest addRequest))
            {
                return null;
            }

            // Validation throws Spml2RequestExecutionException, which the base Execute turns into
            // a failure response, so nothing below runs on an invalid request or unsupported
            // target.
            ValidateRequest(request);
            ValidateTargetId(addRequest.TargetId);

            // If targetId is null (not defined) or 0-length string, try to get first
            // available targetId to execute operation on.
            if (string.IsNullOrEmpty(addRequest.TargetId))
            {
                var targets = SpmlTargetsInfo.Instance.GetTargets();
                // The request's TargetId is overwritten here, so the container check, the binds
                // and the returned PSO identifier all use this first target from then on.
                addRequest.TargetId = targets[0].TargetId; // use first target
            }

            // If targetId for request and containerId targetId specified they should be equal.
            if (addRequest.ContainerId != null && !string.IsNullOrEmpty(addRequest.ContainerId.TargetId))
            {
                // Ordinal comparison, so target identifiers differing only in case are rejected as
                // unequal.
                if (!StringComparer.Ordinal.Equals(addRequest.TargetId, addRequest.ContainerId.TargetId))
                {
                    string message = Spml2Library.Utils.ExceptionHelper.FormatMessage(
                        Strings.ErrorTargetIdsOfAddRequestAndContainerIdNotEqualTemplate,
                        addRequest.TargetId,
                        addRequest.ContainerId.TargetId);
                    return this.CreateFailureResponse(ErrorCode.NoSuchIdentifier, message, addRequest.RequestId);
                }
            }

            if (addRequest.Data == null)
            {
                return this.CreateFailureResponse(ErrorCode.MalformedRequest,
                    Strings.ErrorDataMustBeSpecified,
                    addRequest.RequestId);
            }

            // Get list of attributes to identify what object class should be used for object creation.
            Extensible psoData = addRequest.Data;
            // Only open-content DSML attributes are read; an empty list means there is nothing to
            // derive the object class or RDN from.
            IList<DsmlAttribute> attributes = psoData.GetOpenContentElements<DsmlAttribute>(false);
            if (attributes.Count == 0)
            {
                return this.CreateFailureResponse(ErrorCode.MalformedRequest,
                    Strings.ErrorAttributesAreNotSpecified,
                    addRequest.RequestId);
            }

            // Keys are case-insensitive, so "objectClass" and "objectclass" are the same key, and
            // BuildRdn and the schema lookups match names without regard to case.
            var attrDictionary = new Dictionary<string, Collection<DsmlValue>>(StringComparer.OrdinalIgnoreCase);
            foreach (DsmlAttribute attribute in attributes)
            {
                // Add throws on a duplicate key, including two attributes differing only in case;
                // the base Execute reports that as a customError.
                attrDictionary.Add(attribute.Name, attribute.Values);
            }

            if (!attrDictionary.ContainsKey("objectclass"))
            {
                return this.CreateFailureResponse(ErrorCode.MalformedRequest,
                    Strings.ErrorThereIsNoObjectClassAttrDefinedInRequest,
                    addRequest.RequestId);
            }

            // Only the first objectclass value is used; an objectclass attribute with no values
            // throws here and surfaces as a customError from the base Execute.
            string psoObjectClass = attrDictionary["objectclass"][0].StringValue;
            ObjectClassDefinition psoObjectClassDefinition = SpmlTargetsInfo.Instance.GetObjectClassDefinition(psoObjectClass);
            if (psoObjectClassDefinition == null)
            {
                string message = Spml2Library.Utils.ExceptionHelper.FormatMessage(Strings.ErrorObjectClassIsNotDefinedInSchemaTemplate, psoObjectClass);
                return this.CreateFailureResponse(ErrorCode.MalformedRequest, message, addRequest.RequestId);
            }

            try
            {
                var objAdded = CreateObject(addRequest, attrDictionary, psoObjectClass, psoObjectClassDefinition);
                var pso = CreatePsoFromObject(objAdded, addRequest.TargetId, addRequest.ReturnData, psoObjectClass);
                return new AddResponse(pso, addRequest.RequestId);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                string message = null;
                // Win32 8240 and the ADSI 0x80005001 HRESULT both mean the container could not be
                // found here, so they map to invalidContainment rather than the base class's
                // noSuchIdentifier.
                if (e.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT) || // LDAP object doesn't exist
                    e.ErrorCode == unchecked((int)0x80005001))   // invalid ADSI path
                {
                    message = Strings.ErrorContainerDoesNotExist;
                }

                if (e.ErrorCode == ComHresult.FromWin32(8247))
                {
                    message = Strings.ErorContainerIsNotValid;
                }

                // A non-empty message means a container error was matched above; that response is
                // returned before the already-exists check.
                if (!string.IsNullOrEmpty(message))
                {
                    return CreateFailureResponse(ErrorCode.InvalidContainment, message, addRequest.RequestId);
                }

                // Object already exists
                if (e.ErrorCode == ComHresult.FromWin32(Win32Error.ERROR_OBJECT_ALREADY_EXISTS))
                {
                    return CreateFailureResponse(ErrorCode.AlreadyExists, e.Message, addRequest.RequestId);
                }

                // Any other COM error is rethrown so the base Execute maps it to noSuchIdentifier
                // or a logged customError.
                throw;
            }
        }

        /// <summary>
        /// Creates a failure response message for the request.
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="errorMessage">Error message</param>
        /// <param name="requestId">The unique identifier of the request</param>
        /// <returns>Failure response</returns>
        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            // Overridden so failures come back as AddResponse rather than a plain Response.
            return new AddResponse(errorCode, errorMessage, requestId);
        }

        /// <summary>
        /// Builds RDN for object creation
        /// </summary>
        /// <param name="attributes">Attributes of PSO</param>
        /// <param name="objectClass">PSOs object class</param>
        /// <returns>RDN</returns>
        private static string BuildRdn(
            IDictionary<string, Collection<DsmlValue>> attributes, string objectClass)
        {
            // If objectClass is mapped to particular attribute, use it for RDN creation, in other
            // case use CN
            string rdnType = Configuration.ConfigurationProvider.WebServiceSection.ObjectClassToRdnTypeMap[objectClass] != null
                ? Configuration.ConfigurationProvider.WebServiceSection.ObjectClassToRdnTypeMap[objectClass].Value
                : "CN";

            // The RDN attribute must be among the request attributes, which also makes it an
            // attribute written in CreateObject; without it the object cannot be named.
            if (!attributes.ContainsKey(rdnType))
            {
                throw new Spml2RequestExecutionException(
                    ErrorCode.MalformedRequest,
                    Strings.ErrorRdnTypeAttributeIsNotSpecified);
            }

            // Only the first value of the RDN attribute is used; any further values are still
            // written by CreateObject.
            Rdn rdn = new Rdn(rdnType, attributes[rdnType][0].StringValue);
            return rdn.ToString();
        }

        /// <summary>
        /// Create Container object entity from specified Container Id or Pso Id.
        /// </summary>
        /// <param name="addRequest">SPML Add Request</param>
        /// <returns>Container object</returns>
        private static IADs BindToContainer(AddRequest addRequest)
        {
            string psoIdString = (addRequest.PsoId != null && addRequest.PsoId.Id != null) ? addRequest.PsoId.Id : null;
            string containerIdString = (addRequest.ContainerId != null && addRequest.ContainerId.Id != null) ? addRequest.ContainerId.Id : null;

            IADs container = null;
            if (!string.IsNullOrEmpty(psoIdString) || !string.IsNullOrEmpty(containerIdString))
            {
                // Create ADSIPath from PsoId or try to parse it as DN
                AdsPath psoDN = null;
                // An identifier that parses as an ADSI path must be a DS path; otherwise it falls
                // through to be tried as a plain DN.
                if (!string.IsNullOrEmpty(psoIdString) && AdsPath.TryParse(psoIdString, out psoDN))
                {
                    if (psoDN.PathType != AdsPathType.DN)
                    {
                        // ADSI path type isn't DS, throw exception
                        throw new Spml2RequestExecutionException(ErrorCode.UnsupportedIdentifierType,
                            Strings.ErrorUnsupportedPsoIdType);
                    }
                }
                else if (!string.IsNullOrEmpty(psoIdString) &&
                    psoDN == null &&
                    DN.IsValid(psoIdString))
                {
                    // PsoId is a DN, build ADSI path from it
                    psoDN = new AdsPath(
                        SpmlTargetsInfo.GetNamespacePrefix(),
                        null,
                        psoIdString);
                }

                // Create ADSIPath from ContainerId or even try to bind to it
                AdsPath containerADsPath = null;
                // Binding here already checks that the container exists; a missing one throws a
                // COMException that ExecuteImpl maps to invalidContainment.
                if (!string.IsNullOrEmpty(containerIdString))
                {
                    container = BindToObjectById(containerIdString, addRequest.TargetId);
                    containerADsPath = new AdsPath(container.ADsPath);
                }

                // If PsoId is defined it should denote child of ContainerId
                if (psoDN != null)
                {
                    // The PsoId names the new object itself, so its parent DN is the container it
                    // must be created in.
                    DN newPsoContainerDN = new DN(psoDN.DN);

                    if (containerADsPath != null)
                    {
                        DN containerDN = new DN(containerADsPath.DN);

                        // Check that new object parent Id is the same as ContainerId
                        if (!newPsoContainerDN.Parent.Equals(containerDN))
                        {
                            string message = Spml2Library.Utils.ExceptionHelper.FormatMessage(
                                Strings.ErrorPsoIdIsNotChildTemplate,
                                psoIdString,
                                containerIdString);
                            throw new Spml2RequestExecutionException(ErrorCode.InvalidIdentifier, message);
                        }
                    }
                    else
                    {
                        // Bind to containerId from new PsoId
                        // First of all, bind to Container object
                        container = BindToObjectById(newPsoContainerDN.Parent.ToString(), addRequest.TargetId);
                    }
                }
            }
            else
            {
                // Neither PsoId nor ContainerId is specified, get default container and bind to it
                string containerPath = GetDefaultContainerPath(addRequest.TargetId);
                // With neither identifier present the container comes from configuration or the
                // domain's default naming context.
                container = BindToObjectById(containerPath, addRequest.TargetId);
            }

            // May be null when a PsoId was given that is neither an ADSI path nor a valid DN and
            // there is no ContainerId; the cast in CreateObject then receives null.
            return container;
        }

        /// <summary>
        /// Creates object with specified attribute values.
        /// </summary>
        /// <param name="addRequest">SPML Add Request object</param>
        /// <param name="attributes">Attributes of new object</param>
        /// <param name="psoObjectClass">PSO Object Class</param>
        /// <param name="psoObjectClassDefinition">PSO ObjectClass definition</param>
        /// <returns>New object was created</returns>
        private static IADs CreateObject(
            AddRequest addRequest,
            IDictionary<string, Collection<DsmlValue>> attributes,
            string psoObjectClass,
            ObjectClassDefinition psoObjectClassDefinition)
        {
            IADsContainer containerObj = (IADsContainer)BindToContainer(addRequest);
            IADs container = (IADs)containerObj;
            AdsPath containerPath = new AdsPath(container.ADsPath);
            // The container's DN is read so it can be rebound by DN alone, keeping the namespace
            // and server of the bound path.
            string dn = (string)container.Get("distinguishedName");
            AdsPath containerDNPath = new AdsPath(
                containerPath.Namespace,
                containerPath.Server,
                dn);

            // Rebind to container by its DN without target identifier
            containerObj = (IADsContainer)BindToObjectById(containerDNPath.ToString(), null);

            IADs obj = null;

            try
            {
                var rdn = BuildRdn(attributes, psoObjectClass);
                // Create only builds the object locally; nothing reaches the directory until
                // SetInfo.
                obj = (IADs)containerObj.Create(psoObjectClass, rdn);

                // Put attributes to object
                foreach (var attribute in attributes)
                {
                    // Skip object class attribute
                    if (attribute.Key.Equals("objectclass", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    AttributeDefinition attrDef = null;
                    // MustContain is checked before MayContain; an attribute in neither list fails
                    // the whole request before SetInfo, so no partial object is written.
                    if (psoObjectClassDefinition.MustContain.Contains(attribute.Key))
                    {
                        attrDef = psoObjectClassDefinition.MustContain[attribute.Key];
                    }
                    else if (psoObjectClassDefinition.MayContain.Contains(attribute.Key))
                    {
                        attrDef = psoObjectClassDefinition.MayContain[attribute.Key];
                    }

                    if (attrDef == null)
                    {
                        string message = Spml2Library.Utils.ExceptionHelper.FormatMessage(
                            Strings.ErrorAttributeIsNotDefinedForObjectClassTemplate,
                            attribute.Key,
                            psoObjectClassDefinition.Name);
                        throw new Spml2RequestExecutionException(ErrorCode.MalformedRequest, message);
                    }

                    object[] values = new object[attribute.Value.Count];
                    for (int i = 0; i < attribute.Value.Count; i++)
                    {
                        // Values are converted with the schema type of the attribute, so a value
                        // that cannot be converted throws and nothing is saved.
                        values[i] = attribute.Value[i].GetValue(attrDef.Type);
                    }

                    obj.Put(attribute.Key, values);
                }

                // Save object.
                obj.SetInfo();
            }
            finally
            {
                // Only the rebound container is released here; the object bound by BindToContainer
                // and the returned obj are not released in this method.
                if (Marshal.IsComObject(containerObj))
                {
                    Marshal.ReleaseComObject(containerObj);
                }
            }

            return obj;
        }

        /// <summary>
        /// Gets path to default container in AD
        /// </summary>
        /// <param name="targetId">Target identifier</param>
        /// <returns>Default container path</returns>
        private static string GetDefaultContainerPath(string targetId)
        {
            // For DS providers individual container can be specified for target.
            if (!ConfigurationProvider.WebServiceSection.AdaxesProvider.Disabled)
            {
                var adaxesProviderSection = ConfigurationProvider.WebServiceSection.AdaxesProvider;
                // A per-target default container from configuration takes precedence over the
                // domain's default.
                if (adaxesProviderSection.DefaultContainerDNToTargetIdMap[targetId] != null)
                {
                    return adaxesProviderSection.DefaultContainerDNToTargetIdMap[targetId].Value;
                }

                // The all-domains target has no single domain to take a default container from, so
                // it is refused when no mapping exists.
                if (targetId.Equals("all domains", StringComparison.Ordinal))
                {
                    throw new Spml2RequestExecutionException(ErrorCode.UnsupportedIdentifierType);
                }
            }
            else if (!ConfigurationProvider.WebServiceSection.LdapProvider.Disabled &&
                     !string.IsNullOrEmpty(ConfigurationProvider.WebServiceSection.LdapProvider.DefaultContainerDN))
            {
                return ConfigurationProvider.WebServiceSection.LdapProvider.DefaultContainerDN;
            }

            // If appropriate section is missing, get default container from domain
            AdsPath rootDseOdPath = new AdsPath(SpmlTargetsInfo.GetNamespacePrefix(), targetId, "RootDSE");
            IADs rootDseObj = AdmObjectFactory.GetObject<IADs>(
                rootDseOdPath, null, default(ADS_AUTHENTICATION_ENUM));

            try
            {
                // The well-known GUID is combined with the domain's default naming context to
                // build the default container path; the GUID string is used as given.
                string distinguishedName = (string)rootDseObj.Get("defaultNamingContext");
                AdsPath defaultContainerOdPath = new AdsPath(
                    SpmlTargetsInfo.GetNamespacePrefix(),
                    targetId,
                    new WellKnownGuid("a9d1ca15768811d1aded00c04fd8d5cd", distinguishedName));

                return defaultContainerOdPath.ToString();
            }
            finally
            {
                // RootDSE is released even when reading defaultNamingContext fails.
                if (Marshal.IsComObject(rootDseObj))
                {
                    Marshal.ReleaseComObject(rootDseObj);
                }
            }
        }
    }
}
