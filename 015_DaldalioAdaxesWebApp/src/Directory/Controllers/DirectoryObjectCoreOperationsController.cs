/*
 * Exposes web endpoints under the directory/objects route that read, create, modify and delete
 * directory objects. Each write endpoint first checks its arguments and the
 * ConfigurationRestrictor permissions. It then loads the target or parent object through
 * GetAdmTopWrapperAsync, wraps the request in an operation object and hands it to
 * OperationExecutor. Creation also reads the schema to require a structural class and a
 * naming-property value. For users and computers it appends default property modifications to a
 * copy of the request's property list before the operation is built. Modification maps a change of
 * the class's RDN attribute onto a "name" change and checks every property against the restrictor
 * before running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Core;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Directory.Controllers;
using Daldalio.Adaxes.Web.Common.Directory.Operations;
using Daldalio.Adaxes.Web.Common.Extensions;
using Daldalio.Adaxes.Web.Common.Import;
using Daldalio.Adaxes.Web.Common.Import.Operations;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Common.VirtualAttributes;

using Daldalio.Adaxes.Web.App.Resources;
using ExecutionContext = Daldalio.Adaxes.Web.Common.Core.ExecutionContext;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    /// <summary>
    /// The controller that implements AD object creation, modification and deletion operations web methods.
    /// </summary>
    [VersionedRoutePrefix("directory/objects")]
    public class DirectoryObjectCoreOperationsController : DirectoryObjectOperationsController
    {
        /// <summary>
        /// Supplies the Adaxes service whose schema CreateObject uses to look up the class being
        /// created; GetObject passes the whole context to the base overload.
        /// </summary>
        private readonly ExecutionContext executionContext;
        /// <summary>
        /// Passed unchanged into the create and modify operations, which receive any Photo value
        /// from the request model.
        /// </summary>
        private readonly UserImageProperties userImageProperties;
        /// <summary>
        /// Used to turn COM errors from schema access into the application's exception form and to
        /// encode the computer password for unicodePwd.
        /// </summary>
        private readonly IAdsiConvert adsiConvert;
        private readonly IDirectorySchemaUtils schemaUtils;
        /// <summary>
        /// ModifyObject reads the RDN type from this service's schema, and both create and modify
        /// operations receive it.
        /// </summary>
        private readonly IAdaxesService adaxesService;
        private readonly IResourceProvider resourceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryObjectCoreOperationsController" /> class.
        /// </summary>
        /// <param name="admObjectProvider">The adm object provider.</param>
        /// <param name="configurationRestrictor">The configuration restrictor.</param>
        /// <param name="operationExecutor">The operation executor.</param>
        /// <param name="userImageProperties">Properties for working with user images.</param>
        /// <param name="executionContext">The execution context.</param>
        /// <param name="adsiConvert">The ADSI convert.</param>
        /// <param name="schemaUtils">The directory schema utils.</param>
        /// <param name="adaxesService">The Adaxes service.</param>
        /// <param name="resourceProvider">The resource provider.</param>
        public DirectoryObjectCoreOperationsController(
            IAdmObjectProvider admObjectProvider,
            IAppConfigurationRestrictor configurationRestrictor,
            IDirectoryOperationExecutor operationExecutor,
            ExecutionContext executionContext,
            UserImageProperties userImageProperties,
            IAdsiConvert adsiConvert,
            IDirectorySchemaUtils schemaUtils,
            IAdaxesService adaxesService,
            IResourceProvider resourceProvider)
            : base(admObjectProvider, configurationRestrictor, operationExecutor)
        {
            // All six dependencies are required; a missing one fails construction at once rather
            // than at the first request that needs it.
            if (executionContext == null)
            {
                throw new ArgumentNullException("executionContext");
            }

            if (userImageProperties == null)
            {
                throw new ArgumentNullException("userImageProperties");
            }

            if (adsiConvert == null)
            {
                throw new ArgumentNullException("adsiConvert");
            }

            if (schemaUtils == null)
            {
                throw new ArgumentNullException("schemaUtils");
            }

            if (adaxesService == null)
            {
                throw new ArgumentNullException("adaxesService");
            }

            if (resourceProvider == null)
            {
                throw new ArgumentNullException("resourceProvider");
            }

            this.executionContext = executionContext;
            this.userImageProperties = userImageProperties;
            this.adsiConvert = adsiConvert;
            this.schemaUtils = schemaUtils;
            this.adaxesService = adaxesService;
            this.resourceProvider = resourceProvider;
        }

        /// <summary>
        /// Gets an AD object using the specified key.
        /// </summary>
        /// <param name="key">The key of the requested object.</param>
        /// <param name="fetchParametersData">The client-specified data that indicates how to fetch the directory object.</param>
        /// <returns>
        /// An <see cref="DirectoryObject" /> that represents the requested AD object.
        /// </returns>
        /// <exception cref="ObjectNotFoundException">AD object is not found.</exception>
        /// <exception cref="AdsiException">ADSI error occurred while requesting AD object.</exception>
        [HttpGet]
        public Task<DirectoryObject> GetObject(
            DirectoryObjectKey key,
            [FromUri] DirectoryObjectFetchParametersClientData fetchParametersData)
        {
            // Only the key is required; fetchParametersData may be null and is passed on as is to
            // the base overload, together with the injected execution context.
            EnsureThatNotNull(key, "key");
            return GetObject(key, fetchParametersData, this.executionContext);
        }

        /// <summary>
        /// Creates an AD object using the specified key.
        /// </summary>
        /// <param name="key">The key of the creation context object.</param>
        /// <param name="createObjectModel">Parameters of AD object being created.</param>
        /// <returns>
        /// An <see cref="OperationResult" /> that represents the result of object creation.
        /// </returns>
        /// <exception cref="WebApiException">Specified object type is not allowed for creation.</exception>
        /// <exception cref="ArgumentException">Invalid arguments.</exception>
        /// <exception cref="AdsiException">ADSI error occurred while requesting AD object.</exception>
        [HttpPut]
        public async Task<OperationResult> CreateObject(DirectoryObjectKey key, CreateDirectoryObjectModel createObjectModel)
        {
            // Checks run in a fixed order before any directory object is loaded, so a bad or
            // forbidden request fails without a lookup of the parent.
            EnsureThatNotNull(key, "key");
            EnsureThatNotNull(createObjectModel, "createObjectModel");

            // Without a type, neither the restrictor check nor the schema lookup below could run,
            // so this is reported as a 400.
            if (string.IsNullOrEmpty(createObjectModel.ObjectType))
            {
                throw new WebApiException(Strings.ErrorCreateObjectNoType, HttpStatusCode.BadRequest);
            }

            // First the create operation as a whole must be allowed, then this particular class; a
            // forbidden class gives 405 rather than 400.
            EnsureOperationIsAllowed(ConfigurationRestrictor.Create);

            if (!ConfigurationRestrictor.Create.IsAllowedFor(createObjectModel.ObjectType))
            {
                throw new WebApiException(
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorCreateObjectOfTypeTemplate, createObjectModel.ObjectType),
                    HttpStatusCode.MethodNotAllowed);
            }

            string namingProperty;

            // Only COM errors from schema access are normalized here; the WebApiException thrown
            // inside the try is not a COMException and passes out unchanged.
            try
            {
                var adsiSchemaObject = this.schemaUtils.GetObjectClassByName(this.executionContext.AdaxesService.Schema, createObjectModel.ObjectType);

                // Abstract and auxiliary classes cannot be instantiated on their own, so only
                // structural classes get past this check.
                if (adsiSchemaObject.Abstract || adsiSchemaObject.Auxiliary)
                {
                    throw new WebApiException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorCreateObjectTypeNotStructural, createObjectModel.ObjectType),
                        HttpStatusCode.BadRequest);
                }

                // The schema's naming property is the attribute whose value becomes the new
                // object's relative name. For example, if it is "cn", the request must carry a cn
                // modification.
                namingProperty = (string)adsiSchemaObject.NamingProperties;
            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
                throw this.adsiConvert.NormalizeException(exception);
            }

            // Takes the first value of the first modification whose name matches the naming
            // property, ignoring case; later matches are not looked at.
            string newObjectName = null;
            foreach (var modification in createObjectModel.Properties)
            {
                if (namingProperty.Equals(modification.PropertyName, StringComparison.OrdinalIgnoreCase))
                {
                    newObjectName = (string)((object[])modification.Values)[0];
                    break;
                }
            }

            // Covers both a missing naming-property modification and a first value that is an
            // empty string.
            if (string.IsNullOrEmpty(newObjectName))
            {
                throw new WebApiException(Strings.ErrorCreateObjectNoNewObjectName, HttpStatusCode.BadRequest);
            }

            // Copying to a list lets the default helpers below append entries; the model's own
            // Properties are not changed.
            var propertiesList = createObjectModel.Properties.ToList();

            // The C# string switch compares case-sensitively, so only the exact values "user" and
            // "computer" receive default modifications. Any other type goes through with the
            // client's properties alone.
            switch (createObjectModel.ObjectType)
            {
                case "user":
                    this.SetDefaultUserModifications(propertiesList);
                    break;
                case "computer":
                    // The computer branch relies on the bound model being a CreateComputerModel,
                    // since it reads the pre-Windows 2000 and join-permission fields.
                    var createComputerModel = (CreateComputerModel)createObjectModel;
                    await this.SetDefaultComputerModifications(createComputerModel, propertiesList);
                    break;
            }

            // The key names the container in which the object is created, so the parent is what
            // gets loaded here.
            var parentAdmObject = await GetAdmTopWrapperAsync(key);
            // The extended property list is wrapped back into a ModifyDirectoryObjectModel, and
            // the request's O365 and Photo data are carried over unchanged.
            var operation = new CreateDirectoryObjectOperation(
                parentAdmObject,
                new ModifyDirectoryObjectModel(propertiesList.ToArray(), createObjectModel.O365, createObjectModel.Photo),
                this.userImageProperties,
                newObjectName,
                createObjectModel.ObjectType,
                this.schemaUtils,
                this.adaxesService,
                this.resourceProvider);
            var operationResult = await OperationExecutor.ExecuteOperationAsync(operation);
            return operationResult;
        }

        /// <summary>
        /// Deletes an AD object using the specified key.
        /// </summary>
        /// <param name="key">The key of the AD object being deleted.</param>
        /// <returns>
        /// An <see cref="OperationResult" /> that represents the result of the AD object deleting.
        /// </returns>
        /// <exception cref="ObjectNotFoundException">AD object is not found.</exception>
        /// <exception cref="AdsiException">ADSI error occurred while deleting object.</exception>
        [HttpDelete]
        public async Task<OperationResult> DeleteObject(DirectoryObjectKey key)
        {
            // Deletion needs only the key and the Delete permission; the object is loaded before
            // the operation so a missing object is reported before anything runs.
            EnsureThatNotNull(key, "key");

            EnsureOperationIsAllowed(ConfigurationRestrictor.Delete);

            var admObject = await GetAdmTopWrapperAsync(key);

            var operation = new DeleteDirectoryObjectOperation(admObject);
            var operationResult = await OperationExecutor.ExecuteOperationAsync(operation);

            return operationResult;
        }

        /// <summary>
        /// Modifies an AD object using the specified key.
        /// </summary>
        /// <param name="key">The key of the AD object being modified.</param>
        /// <param name="modifyObjectModel">Parameters of the modification.</param>
        /// <returns>
        /// An <see cref="OperationResult" /> that represents the result of the modification.
        /// </returns>
        /// <exception cref="ObjectNotFoundException">AD object is not found.</exception>
        /// <exception cref="WebApiException">Specified modification is not allowed.</exception>
        /// <exception cref="AdsiException">ADSI error occurred while modification.</exception>
        [HttpPatch]
        public async Task<OperationResult> ModifyObject(DirectoryObjectKey key, ModifyDirectoryObjectModel modifyObjectModel)
        {
            EnsureThatNotNull(key, "key");
            // A missing body is answered as "no modifications" with 400 instead of the
            // ArgumentNullException-style check used for the key.
            if (modifyObjectModel == null)
            {
                throw new WebApiException(Strings.NoModificationsError, HttpStatusCode.BadRequest);
            }

            // The restrictor is read once into a local and reused for every permission check
            // below.
            var appConfigurationFacade = this.ConfigurationRestrictor;
            EnsureOperationIsAllowed(appConfigurationFacade.Modify);

            // The object is loaded before the property checks because both the RDN lookup and the
            // permission checks depend on its class.
            var admObject = await GetAdmTopWrapperAsync(key);

            // Runs only when the request has no explicit "name" change. The first modification of
            // the class's RDN attribute is then replaced in place with a "name" modification that
            // has the same type and values. For example, if the class's RDN type is "cn", then [cn
            // = "X"] becomes [name = "X"]. This edits the model's own array.
            if (!this.IsPropertyNameModification(modifyObjectModel.Properties))
            {
                var namingProperty = this.schemaUtils.GetObjectClassRdnType(this.adaxesService.Schema, admObject.Class);
                for (int i = 0; i < modifyObjectModel.Properties.Length; i++)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(modifyObjectModel.Properties[i].PropertyName, namingProperty))
                    {
                        modifyObjectModel.Properties[i] = new DirectoryPropertyModification(
                            "name",
                            modifyObjectModel.Properties[i].PropertyType,
                            (object[])modifyObjectModel.Properties[i].Values);
                        break;
                    }
                }
            }

            // Every modification must pass; the first disallowed one aborts the whole request
            // before the operation is built. Because of the rewrite above, a change to the RDN
            // attribute is checked as "name".
            foreach (var modification in modifyObjectModel.Properties)
            {
                if (!appConfigurationFacade.Modify.IsPropertyModificationAllowed(
                    admObject.Class,
                    modification.PropertyName,
                    false))
                {
                    string message;
                    // A refused "name" change gets the specific rename message; any other property
                    // gets the generic template filled with its name.
                    if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName, "name"))
                    {
                        message = Strings.ErrorObjectCannotBeRenamed;
                    }
                    else
                    {
                        message = string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Strings.PropertyModificationNotAllowedTemplate,
                            modification.PropertyName);
                    }

                    throw new WebApiException(message, HttpStatusCode.MethodNotAllowed);
                }
            }

            // O365 data is checked separately from directory properties and is rejected only when
            // the request actually carries it.
            if (modifyObjectModel.O365 != null && !appConfigurationFacade.Modify.IsO365PropertiesModificationAllowed())
            {
                throw new WebApiException(Strings.ErrorOperationIsNotAvailable, HttpStatusCode.MethodNotAllowed);
            }

            // A NotSupportedException raised while building or running the operation is reported
            // to the client as 400 with its own message.
            try
            {
                var operation = new ModifyDirectoryObjectOperation(
                    admObject,
                    modifyObjectModel,
                    userImageProperties,
                    schemaUtils,
                    adaxesService,
                    resourceProvider);
                var operationResult = await OperationExecutor.ExecuteOperationAsync(operation);
                return operationResult;
            }
            catch (NotSupportedException exception)
            {
                throw new WebApiException(
                    exception.Message,
                    HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// Determines whether array of properties modifications has property name modification.
        /// </summary>
        /// <param name="modifications">The array of properties modifications.</param>
        /// <returns>
        /// <c>true</c> if array of properties modifications has property name modification; otherwise, <c>false</c>.
        /// </returns>
        private bool IsPropertyNameModification(DirectoryPropertyModification[] modifications)
        {
            // Matching ignores case, so "Name" or "NAME" also count as a rename request.
            foreach (var modification in modifications)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(modification.PropertyName, "name"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the computer-specific defaults to the creation list in a fixed order: an optional
        /// initial password, an optional join-permission entry, then the userAccountControl trust
        /// flags.
        /// </summary>
        private async Task SetDefaultComputerModifications(CreateComputerModel createComputerModel, IList<DirectoryPropertyModification> properties)
        {
            if (createComputerModel.IsPreWindows2000Computer)
            {
                // Only the first "cn" entry, matched ignoring case, is used, and only its first
                // value.
                var cnProperty = properties.FirstOrDefault(x => x.PropertyName.Equals("cn", StringComparison.OrdinalIgnoreCase));
                if (cnProperty != null)
                {
                    var cnPropertyValues = cnProperty.Values;
                    if (cnPropertyValues != null && cnPropertyValues.Length > 0)
                    {
                        var cnValue = (string)cnPropertyValues[0];
                        // The initial password of a pre-Windows 2000 computer account is derived
                        // from its cn. Example: cn "WS01" gives "ws01" before conversion to the
                        // unicodePwd octet form. Without a cn value, no password is added.
                        var unicodePwdValue = cnValue.ToLowerInvariant();

                        properties.Add(
                            new DirectoryPropertyModification(
                                "unicodePwd",
                                DirectoryPropertyType.Octet,
                                new object[] { this.adsiConvert.ConvertPasswordToUnicodePwd(unicodePwdValue) }));
                    }
                }
            }

            // The entry is added whenever the client sent the field. When
            // PrincipalKeyCanJoinComputer is null, it is added with a single null value instead of
            // a SID.
            if (createComputerModel.HasPrincipalKeyCanJoinComputerValue)
            {
                byte[] principalSidArray = null;

                if (createComputerModel.PrincipalKeyCanJoinComputer != null)
                {
                    Sid sid;
                    // A SID key already carries the SID, so no directory lookup is needed. Any
                    // other key is loaded, and its first objectSid value is parsed from its string
                    // form.
                    var sidDirectoryObjectKey = createComputerModel.PrincipalKeyCanJoinComputer as SidDirectoryObjectKey;
                    if (sidDirectoryObjectKey != null)
                    {
                        sid = sidDirectoryObjectKey.ObjectSid;
                    }
                    else
                    {
                        var principalAdmObject = await this.AdmObjectProvider.GetObjectAsync(createComputerModel.PrincipalKeyCanJoinComputer);
                        var objectSidPropertyValues = principalAdmObject.GetPropertyValues("objectSid");
                        // A value that cannot be parsed as a SID is reported as 500, naming the
                        // principal by its display name.
                        if (!Sid.TryParse(objectSidPropertyValues[0] as string, out sid))
                        {
                            throw new WebApiException(
                                string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.PrincipalKeyCanJoinComputerErrorSid, principalAdmObject.GetDisplayName()),
                                HttpStatusCode.InternalServerError);
                        }
                    }

                    // The buffer is sized exactly to the SID's binary length, and GetBinaryForm
                    // fills it from offset 0; the bytes form the Octet value.
                    principalSidArray = new byte[sid.BinaryLength];
                    sid.GetBinaryForm(principalSidArray, 0);
                }

                properties.Add(
                    new DirectoryPropertyModification(
                        "adm-UserOrGroupThatCanJoinComputerToDomain",
                        DirectoryPropertyType.Octet,
                        new object[] { principalSidArray }));
            }

            // Runs even when neither block above applies, so every created computer passes through
            // the trust-flag check.
            this.EnsureUserAccountControlComputerFlagsSet(properties);
        }

        private void SetDefaultUserModifications(IList<DirectoryPropertyModification> properties)
        {
            // The property name is matched ignoring case; a client-supplied userAccountControl,
            // with or without a mask, is left alone.
            var userAccountControlProperty = properties.
                FirstOrDefault(x => x.PropertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase));

            if (userAccountControlProperty == null)
            {
                // The default has value 0 and a mask of only ADS_UF_ACCOUNTDISABLE. The entry
                // therefore governs that single bit, which it leaves clear; no other bit is
                // covered.
                var userAccountControlValue = 0;
                properties.Add(new DirectoryPropertyModification(
                    "userAccountControl",
                    DirectoryPropertyType.Int,
                    new object[] { userAccountControlValue },
                    (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE));
            }
        }

        /// <summary>
        /// Makes sure the new computer's userAccountControl includes a trust-account flag. If it
        /// has none, ADS_UF_PASSWD_NOTREQD and ADS_UF_WORKSTATION_TRUST_ACCOUNT are added through
        /// an appended modification, and any existing userAccountControl entry stays in the list
        /// alongside it.
        /// </summary>
        private void EnsureUserAccountControlComputerFlagsSet(IList<DirectoryPropertyModification> properties)
        {
            var userAccountControlProperty = properties.
                FirstOrDefault(x => x.PropertyName.Equals("userAccountControl", StringComparison.OrdinalIgnoreCase));

            int userAccountControlValue;
            int? userAccountControlMask;

            // With no client entry, value 0 and mask 0 are used. The check below then finds no
            // flag, and the appended entry ends up with a mask of exactly the two added flags.
            if (userAccountControlProperty == null)
            {
                userAccountControlValue = 0;
                userAccountControlMask = 0;
            }
            else
            {
                var propertyValue = userAccountControlProperty.Values;
                // An entry with no values is left as is and no flags are appended.
                if (propertyValue == null || propertyValue.Length == 0)
                {
                    return;
                }

                try
                {
                    // Unboxing succeeds only for a boxed int; any other value type ends the method
                    // without changes.
                    userAccountControlValue = (int)propertyValue[0];
                }
                catch (InvalidCastException)
                {
                    return;
                }

                userAccountControlMask = userAccountControlProperty.Mask;
            }

            // For example, a client value with ADS_UF_SERVER_TRUST_ACCOUNT set and no mask counts
            // as already flagged, so nothing is added.
            if (IsAnyComputerFlagSet(userAccountControlValue, userAccountControlMask))
            {
                // No need to modify flags.
                return;
            }

            userAccountControlValue |= (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD | (int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT;
            // When a mask exists it is widened by the two added flags, so they fall inside it;
            // without a mask the full value is sent as is.
            if (userAccountControlMask.HasValue)
            {
                properties.Add(
                    new DirectoryPropertyModification(
                        "userAccountControl",
                        DirectoryPropertyType.Int,
                        new object[] { userAccountControlValue },
                        userAccountControlMask.Value | (int)ADS_USER_FLAG_ENUM.ADS_UF_PASSWD_NOTREQD | (int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT));
            }
            else
            {
                properties.Add(
                    new DirectoryPropertyModification(
                        "userAccountControl",
                        DirectoryPropertyType.Int,
                        new object[] { userAccountControlValue }));
            }
        }

        /// <summary>
        /// Tests the workstation and server trust flags in turn. A null mask means every bit of the
        /// value counts. Otherwise a flag counts only when it is set in both mask and value; for
        /// example, a value with ADS_UF_WORKSTATION_TRUST_ACCOUNT set but a mask of 0 gives false.
        /// </summary>
        private bool IsAnyComputerFlagSet(int userAccountControlValue, int? userAccountControlMask)
        {
            if (!userAccountControlMask.HasValue ||
                 (userAccountControlMask.Value & (int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != 0)
            {
                if ((userAccountControlValue & (int)ADS_USER_FLAG_ENUM.ADS_UF_WORKSTATION_TRUST_ACCOUNT) != 0)
                {
                    return true;
                }
            }

            // Same test as above for the server trust flag, so either flag alone is enough to
            // return true.
            if (!userAccountControlMask.HasValue ||
                 (userAccountControlMask.Value & (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
            {
                if ((userAccountControlValue & (int)ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) != 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
