/*
 * Serves MediatR requests for edit-values sessions: creating, updating, prolonging and deleting a
 * session, setting or resetting its values, initialising M365 account properties and uploading
 * files. After creation, each request looks up its session by id, and a missing session becomes a
 * not-found error. Binary values travel in two forms: toward the client each blob is copied into
 * the authenticated user's private blob storage and replaced by a preview pointing there. Toward
 * the service, a storage id is mapped back to the session's own blob id, or the bytes are fetched
 * and the id cleared. Stored blobs are prolonged and deleted together with their session.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.EditValues.Dto;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IEditDirectoryValuesSessionProvider = Daldalio.Adaxes.Web.Core.Directory.PropertyValues.IEditDirectoryValuesSessionProvider;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api
{
    [ServiceRegistration(typeof(IRequestHandler<CreateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>))]
    [ServiceRegistration(typeof(IRequestHandler<SetPropertyValuesRequest, SetPropertyValuesResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<InitM365AccountPropertiesRequest, SetPropertyValuesResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<ResetPropertyModificationsRequest, SetPropertyValuesResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<UploadFileRequest, string>))]
    [ServiceRegistration(typeof(IRequestHandler<UpdateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>))]
    [ServiceRegistration(typeof(IRequestHandler<ProlongEditDirectoryValuesSessionRequest, ProlongEditDirectoryValuesSessionResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<DeleteEditDirectoryValuesSessionRequest>))]
    public class EditDirectoryValuesSessionsRequestHandler :
        DirectoryObjectRequestHandlerBase,
        IRequestHandler<CreateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>,
        IRequestHandler<SetPropertyValuesRequest, SetPropertyValuesResultDto>,
        IRequestHandler<InitM365AccountPropertiesRequest, SetPropertyValuesResultDto>,
        IRequestHandler<ResetPropertyModificationsRequest, SetPropertyValuesResultDto>,
        IRequestHandler<UploadFileRequest, string>,
        IRequestHandler<UpdateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>,
        IRequestHandler<ProlongEditDirectoryValuesSessionRequest, ProlongEditDirectoryValuesSessionResultDto>,
        IRequestHandler<DeleteEditDirectoryValuesSessionRequest>
    {
        private readonly IEditDirectoryValuesSessionProvider sessionProvider;
        private readonly IBlobStorage blobStorage;
        private readonly IValueReferenceUtils valueRefs;
        private readonly IBinaryUtils binaryUtils;
        // Read once in the constructor and passed to every private blob storage call made here.
        private readonly AuthenticatedUserAccountInfo authUserInfo;
        private readonly IBinaryDataProvider binaryDataProvider;

        public EditDirectoryValuesSessionsRequestHandler(
            IDirectoryObjectRequestHandlerContext context,
            IEditDirectoryValuesSessionProvider sessionProvider,
            IBlobStorage blobStorage,
            IValueReferenceUtils valueRefs,
            IAuthenticatedUserInfoProvider authUserInfoProvider,
            IBinaryUtils binaryUtils,
            IBinaryDataProvider binaryDataProvider)
            : base(context)
        {
            this.sessionProvider = sessionProvider;
            this.blobStorage = blobStorage;
            this.valueRefs = valueRefs;
            this.binaryUtils = binaryUtils;
            this.binaryDataProvider = binaryDataProvider;
            authUserInfo = authUserInfoProvider.GetAuthUserInfo();
        }

        // Loads the target object, opens a session on it with the request's options unchanged, and
        // returns the session's id, expiry, properties, missing required properties and current
        // values.
        public async Task<EditDirectoryValuesSessionDto> Handle(CreateEditDirectoryValuesSessionRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IDirectoryObject directoryObject;

            // Create mode needs an unbound child description rather than an existing object;
            // anything else is rejected as an invalid request.
            if (request.Mode == EditDirectoryValuesMode.CreateObject)
            {
                if (!IsUnboundChild(request.DirectoryObject, out ChildDirectoryObjectInfo childInfo))
                {
                    throw new InvalidRequestException();
                }

                directoryObject = await GetUnboundChildAsync(childInfo);
            }
            else
            {
                // Any other mode works on an existing object, loaded by its key.
                directoryObject = await GetDirectoryObjectAsync<IDirectoryObject>(request.DirectoryObject);
            }

            IEditDirectoryValuesSession session = await sessionProvider.CreateSession(new PropertyValues.CreateSessionParams
            {
                DirectoryObject = directoryObject,
                Mode = request.Mode,
                Properties = request.Properties,
                InitialValues = request.InitialValues,
                CopyFrom = request.CopyFrom,
                AllowNonSuitableProperties = request.AllowNonSuitableProperties
            });

            // Only a session that also implements IEditDirectoryValuesSession2 reports value
            // failures; for any other session ValueFailures stays null.
            IEditDirectoryValuesSession2 session2 = session as IEditDirectoryValuesSession2;

            var result = new EditDirectoryValuesSessionDto()
            {
                Id = session.Id,
                ExpiresAt = session.ExpiresAtUtc,
                Properties = session.GetProperties(),
                MissingRequiredProperties = session.GetMissingRequiredProperties(),
                Values = PrepareValuesForClient(session.GetValues(), session),
                ValueFailures = session2?.GetValueFailures(),
                ObjectType = directoryObject.Class,
                DirectoryType = directoryObject.DirectoryType
            };

            return result;
        }

        // Order matters: value references are resolved first, blob values are then converted for
        // the service, the session stores them, and its reply is converted back for the client.
        public async Task<SetPropertyValuesResultDto> Handle(SetPropertyValuesRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IEditDirectoryValuesSession session = await GetSession(request.Id);

            var valuesToSet = request.Body.Values;

            // when the client allows it, value references in the values are resolved on the authenticated user
            if (request.Body.ValueRefsAllowed)
            {
                for (int i = 0; i < valuesToSet.Length; i++)
                {
                    valuesToSet[i] = ResolveValueReferences(valuesToSet[i]);
                }
            }

            // Runs after reference resolution, so blob values produced by resolution are converted
            // too; the array is changed in place.
            valuesToSet = await PrepareValuesForService(valuesToSet, session);

            var result = await session.SetValues(valuesToSet);
            // Updated blob values become storage previews before the reply leaves.
            result.UpdatedValues = PrepareValuesForClient(result.UpdatedValues, session);
            return result;
        }

        // Lets the session initialise M365 account properties for the Usn from the body, then
        // converts the updated values for the client.
        public async Task<SetPropertyValuesResultDto> Handle(InitM365AccountPropertiesRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IEditDirectoryValuesSession session = await GetSession(request.Id);
            var result = await session.InitM365AccountProperties(request.Body.Usn);
            result.UpdatedValues = PrepareValuesForClient(result.UpdatedValues, session);
            return result;
        }

        // Lets the session drop the modifications of the named properties, then converts the
        // updated values for the client.
        public async Task<SetPropertyValuesResultDto> Handle(ResetPropertyModificationsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IEditDirectoryValuesSession session = await GetSession(request.Id);
            var result = await session.ResetModifications(request.Body.Properties);
            result.UpdatedValues = PrepareValuesForClient(result.UpdatedValues, session);
            return result;
        }

        // Reads the whole upload into memory and registers it with the session, which returns the
        // blob id. The same bytes are then put into private storage under that id. The client
        // receives a storage-source id built from it, which PrepareValuesForService later maps
        // back to the session's blob id.
        public async Task<string> Handle(UploadFileRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IEditDirectoryValuesSession session = await GetSession(request.Id);

            using (var stream = new MemoryStream())
            {
                await request.File.CopyToAsync(stream, cancellationToken);
                var data = stream.ToArray();
                string contentsId = session.AddBlobValue(data);
                blobStorage.AddPrivate(contentsId, data, false, authUserInfo);
                return BinaryDataSourceStorage.CreateId(contentsId).ToString();
            }
        }

        // Replaces the session's property set only when the request names properties, prolongs the
        // session, and returns its id, expiry, properties and current values.
        public async Task<EditDirectoryValuesSessionDto> Handle(UpdateEditDirectoryValuesSessionRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IEditDirectoryValuesSession session = await GetSession(request.Id);

            if (request.Properties != null)
            {
                await session.SetProperties(request.Properties);
            }

            session.Prolong();
            IEditDirectoryValuesSession2 session2 = session as IEditDirectoryValuesSession2;

            // Unlike the create reply, MissingRequiredProperties, ObjectType and DirectoryType are
            // left unset here.
            var result = new EditDirectoryValuesSessionDto()
            {
                Id = session.Id,
                ExpiresAt = session.ExpiresAtUtc,
                Properties = session.GetProperties(),
                Values = PrepareValuesForClient(session.GetValues(), session),
                ValueFailures = session2?.GetValueFailures()
            };

            return result;
        }

        // Extends the session and every blob it holds in private storage, and returns the new
        // expiry time.
        public async Task<ProlongEditDirectoryValuesSessionResultDto> Handle(ProlongEditDirectoryValuesSessionRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IEditDirectoryValuesSession session = await GetSession(request.Id);
            session.Prolong();

            // the stored blobs of the session live as long as the session itself
            foreach (var blobId in session.GetAllBlobIds())
            {
                blobStorage.ProlongPrivate(blobId, authUserInfo);
            }

            return new ProlongEditDirectoryValuesSessionResultDto() { ExpiresAt = session.ExpiresAtUtc };
        }

        // Blob ids come from the session, so its private blobs are deleted while it still exists,
        // and only then is the session removed.
        public async Task Handle(DeleteEditDirectoryValuesSessionRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IEditDirectoryValuesSession session = await GetSession(request.Id);

            foreach (var blobId in session.GetAllBlobIds())
            {
                blobStorage.DeletePrivate(blobId, authUserInfo);
            }

            await sessionProvider.RemoveSession(request.Id);
        }

        // Swaps every BinaryBlob-typed value of every property for a preview, changing the input
        // array in place and returning it; null input gives null. A value typed BinaryBlob must
        // hold a BinaryBlobDto, or the cast throws.
        PropertyValuesDto[] PrepareValuesForClient(PropertyValuesDto[] input, IEditDirectoryValuesSession session)
        {
            if (input == null)
            {
                return null;
            }

            for (int pvIndex = 0; pvIndex < input.Length; pvIndex++)
            {
                PropertyValuesDto pv = input[pvIndex];

                if (pv.Values != null)
                {
                    for (int vIndex = 0; vIndex < pv.Values.Length; vIndex++)
                    {
                        var v = pv.Values[vIndex];

                        if (v.Type == DirectoryValueType.BinaryBlob)
                        {
                            v.Value = PrepareBinaryBlobForClient((BinaryBlobDto)v.Value, session);
                        }
                    }
                }
            }

            return input;
        }

        // Returns a blob without an id unchanged. Otherwise its bytes are copied from the session
        // into private storage only when storage lacks them, so repeated calls reuse the stored
        // copy.
        BinaryBlobDto PrepareBinaryBlobForClient(BinaryBlobDto value, IEditDirectoryValuesSession session)
        {
            if (String.IsNullOrEmpty(value.Id))
            {
                return value;
            }

            if (!blobStorage.HasPrivate(value.Id, authUserInfo))
            {
                byte[] data = session.GetBlobValue(value.Id);
                blobStorage.AddPrivate(value.Id, data, false, authUserInfo);
            }

            // the client gets a preview that points to the blob in the storage
            BinaryDataProviderId providerData = BinaryDataSourceStorage.CreateId(value.Id);
            // The preview points at the storage entry under the same id, which is the form
            // PrepareValuesForService maps back.
            return binaryUtils.CreateBlobPreview(value, providerData);
        }

        // Rewrites blob values in place before they reach the session; ids that do not parse as a
        // data provider id are left as they are. Example: an upload returns
        // CreateId(contentsId).ToString(); when the client sends that id back, it parses with
        // source Storage, ExtractBlobId yields contentsId, the session holds it, and blob.Id
        // becomes contentsId, so the session reuses its own bytes.
        private async Task<PropertyValuesDto[]> PrepareValuesForService(PropertyValuesDto[] valuesToSet, IEditDirectoryValuesSession session)
        {
            foreach (var propValues in valuesToSet)
            {
                if (propValues.Values == null)
                {
                    continue;
                }

                foreach (var v in propValues.Values)
                {
                    BinaryBlobDto blob = v.Value as BinaryBlobDto;

                    // Non-blob values and blobs without an id go to the service unchanged.
                    if (blob == null || String.IsNullOrEmpty(blob.Id))
                    {
                        continue;
                    }

                    if (BinaryDataProviderId.TryParse(blob.Id, out BinaryDataProviderId providerData))
                    {
                        if (providerData.SourceId == "Storage")
                        {
                            string preAssignedId = BinaryDataSourceStorage.ExtractBlobId(providerData);
                            // A storage id whose blob the session does not hold falls through to
                            // the clearing and fetching below.
                            if (session.HasBlobValue(preAssignedId))
                            {
                                blob.Id = preAssignedId;
                                continue;
                            }
                        }

                        // we don't want service logic doing anything with this id, including caching it,
                        // so we clear this one before sending the value on
                        blob.Id = null;

                        // we also need to set contents - service operates with data arrays exclusively
                        try
                        {
                            // missing data is fetched from the blob's data source; a blob that doesn't exist is an invalid request
                            blob.Data ??= await binaryDataProvider.GetDataAsync(providerData, false);
                        }
                        catch (BinaryDataNotExistException ex)
                        {
                            throw new InvalidRequestException(ex.Message);
                        }
                    }
                }
            }

            return valuesToSet;
        }

        // Null or empty value lists are returned untouched. Otherwise each value is resolved
        // against the authenticated user in place, and then equal values are collapsed.
        private PropertyValuesDto ResolveValueReferences(PropertyValuesDto propValues)
        {
            if (propValues.Values == null || propValues.Values.Length == 0)
            {
                return propValues;
            }

            for (int i = 0; i < propValues.Values.Length; i++)
            {
                var v = propValues.Values[i];
                propValues.Values[i] = valueRefs.ResolveOnAuthUser(v, propValues.PropertyName);
            }

            // after reference resolution we can get duplicates of different references
            for (int i = 0; i < propValues.Values.Length; i++)
            {
                propValues = RemoveValueDuplicates(propValues, i);
            }

            return propValues;
        }

        // Among later values equal in type and value to the one at valueIndex, keeps the one with
        // the highest Usn; on a tie the earlier one stays. Equality uses object.Equals, so
        // reference types that do not override it match only the same instance. Usns, and Errors
        // when present, must be at least as long as Values. Example: Usns 3, 7, 7 for three equal
        // values from index 0: index 1 beats index 0 because 7 > 3, index 2 does not beat index 1
        // because 7 is not > 7, so indexes 0 and 2 are dropped.
        private PropertyValuesDto RemoveValueDuplicates(PropertyValuesDto propValues, int valueIndex)
        {
            List<int> dupIndexes = null;
            var value = propValues.Values[valueIndex];
            int keptIndex = valueIndex;

            for (int i = valueIndex + 1; i < propValues.Values.Length; i++)
            {
                var otherValue = propValues.Values[i];

                if (otherValue.Type == value.Type && object.Equals(value.Value, otherValue.Value))
                {
                    dupIndexes ??= new List<int>();

                    if (propValues.Usns[i] > propValues.Usns[keptIndex])
                    {
                        dupIndexes.Add(keptIndex);
                        keptIndex = i;
                    }
                    else
                    {
                        dupIndexes.Add(i);
                    }
                }
            }

            // With no duplicates, the same object is returned without copying.
            if (dupIndexes == null)
            {
                return propValues;
            }

            // Values, Usns and, when present, Errors are rebuilt together so they stay
            // index-aligned, and the kept entries keep their order.
            int newCount = propValues.Values.Length - dupIndexes.Count;
            var newValues = new DirectoryValueDto[newCount];
            var newUsns = new int[newCount];
            DirectoryValueFormatErrorDto[] newErrors = null;
            if (propValues.Errors != null)
            {
                newErrors = new DirectoryValueFormatErrorDto[newCount];
            }

            int dest = 0;
            for (int i = 0; i < propValues.Values.Length; i++)
            {
                if (!dupIndexes.Contains(i))
                {
                    newValues[dest] = propValues.Values[i];
                    newUsns[dest] = propValues.Usns[i];
                    if (newErrors != null)
                    {
                        newErrors[dest] = propValues.Errors[i];
                    }

                    dest++;
                }
            }

            propValues.Values = newValues;
            propValues.Usns = newUsns;
            propValues.Errors = newErrors;

            return propValues;
        }

        // Turns the provider's SessionNotFoundException into ItemNotFoundException with the same
        // message, so a missing session reaches the caller as not found.
        private async Task<IEditDirectoryValuesSession> GetSession(string id)
        {
            try
            {
                return await sessionProvider.GetSession(id);
            }
            catch (SessionNotFoundException ex)
            {
                throw new ItemNotFoundException(ex.Message);
            }
        }
    }
}
