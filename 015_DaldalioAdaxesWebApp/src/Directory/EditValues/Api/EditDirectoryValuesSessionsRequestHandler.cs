/*
 * Serves the REST operations on an edit-values session for a directory object, dispatched through
 * MediatR: creating it, changing property values and the property set, uploading files, and
 * prolonging or deleting it. Every handler except creation finds the session through GetSession,
 * which turns a missing session into an item-not-found error. Binary values are stored twice, once
 * in the session and once in private blob storage for the authenticated user under the same blob
 * id. On the way out, PrepareValuesForClient replaces them with previews that carry a
 * storage-based id. On the way in, PrepareValuesForService maps those ids back to session blob ids
 * or loads the bytes. Because of that pairing, prolonging or deleting a session repeats the step
 * for each of its blobs in blob storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using MediatR;

using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.RangeableCollections.Dto;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.EditValues.Dto;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.PropertyValues;
using Daldalio.Adaxes.Web.Core.Utils.Binary;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences;


namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api
{
    [ServiceRegistration(typeof(IRequestHandler<CreateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>))]
    [ServiceRegistration(typeof(IRequestHandler<SetPropertyValuesRequest, SetPropertyValuesResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<InitM365AccountPropertiesRequest, SetPropertyValuesResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<ResetPropertyModificationsRequest, SetPropertyValuesResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<UploadFileRequest, string>))]
    [ServiceRegistration(typeof(IRequestHandler<UpdateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>))]
    [ServiceRegistration(typeof(IRequestHandler<ProlongEditDirectoryValuesSessionRequest, ProlongEditDirectoryValuesSessionResultDto>))]
    [ServiceRegistration(typeof(IRequestHandler<DeleteEditDirectoryValuesSessionRequest>))]
    public class EditDirectoryValuesSessionsRequestHandler : AppDirectoryObjectRequestHandlerBase,
        IRequestHandler<CreateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>,
        IRequestHandler<SetPropertyValuesRequest, SetPropertyValuesResultDto>,
        IRequestHandler<InitM365AccountPropertiesRequest, SetPropertyValuesResultDto>,
        IRequestHandler<ResetPropertyModificationsRequest, SetPropertyValuesResultDto>,
        IRequestHandler<UploadFileRequest, string>,
        IRequestHandler<UpdateEditDirectoryValuesSessionRequest, EditDirectoryValuesSessionDto>,
        IRequestHandler<ProlongEditDirectoryValuesSessionRequest, ProlongEditDirectoryValuesSessionResultDto>,
        IRequestHandler<DeleteEditDirectoryValuesSessionRequest>
    {
        // Creates sessions, looks them up by id and removes them; the sessions hold the values
        // being edited and their binary blobs.
        private readonly IEditDirectoryValuesSessionProvider sessionProvider;
        // Holds a private copy of each session blob, keyed by the session's blob id and the
        // authenticated user, so the previews sent to clients can be resolved.
        private readonly IBlobStorage blobStorage;
        private readonly IValueReferenceUtils valueRefs;
        private readonly IBinaryUtils binaryUtils;
        // Read once in the constructor and used as the owner for every private blob storage call.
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

        public async Task<EditDirectoryValuesSessionDto> Handle(
            CreateEditDirectoryValuesSessionRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            IDirectoryObject directoryObject;

            // In CreateChild mode the object does not exist yet, so request.DirectoryObject must
            // describe an unbound child; any other reference is rejected as an invalid request.
            if (request.Mode == EditDirectoryValuesMode.CreateChild)
            {
                DirectoryObjectRequestHandlerBase.ChildDirectoryObjectInfo unboundChildInfo;
                if (!DirectoryObjectRequestHandlerBase.IsUnboundChild(request.DirectoryObject, out unboundChildInfo))
                    throw new InvalidRequestException();

                directoryObject = await this.GetUnboundChildAsync(unboundChildInfo);
            }
            else
            {
                directoryObject = await this.GetDirectoryObjectAsync<IDirectoryObject>(request.DirectoryObject);
            }

            var session = await this.sessionProvider.CreateSession(new CreateSessionParams
            {
                DirectoryObject         = directoryObject,
                Mode                    = request.Mode,
                Properties              = request.Properties,
                InitialValues           = request.InitialValues,
                CopyFrom                = request.CopyFrom,
                AllowNonSuitableProperties = request.AllowNonSuitableProperties,
            });

            // Only sessions that implement the second interface report value failures; for others
            // ValueFailures stays null.
            var session2 = session as IEditDirectoryValuesSession2;

            // Unlike the update response further down, creation also returns the missing required
            // properties and the object's class and directory type.
            return new EditDirectoryValuesSessionDto
            {
                Id = session.Id,
                ExpiresAt = session.ExpiresAtUtc,
                Properties = session.GetProperties(),
                MissingRequiredProperties = session.GetMissingRequiredProperties(),
                Values = this.PrepareValuesForClient(session.GetValues(), session),
                ValueFailures = session2?.GetValueFailures(),

                ObjectType = directoryObject.Class,
                DirectoryType = directoryObject.DirectoryType,
            };
        }

        public async Task<SetPropertyValuesResultDto> Handle(
            SetPropertyValuesRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var session = await this.GetSession(request.Id);

            // The request's own array is changed in place; entries may be replaced by their
            // resolved form.
            var valuesToSet = request.Body.Values;

            // References are resolved and de-duplicated first, so any blob values they produce
            // also pass through the service preparation below.
            if (request.Body.ValueRefsAllowed)
            {
                for (var i = 0; i < valuesToSet.Length; i++)
                {
                    valuesToSet[i] = this.ResolveValueReferences(valuesToSet[i]);
                }
            }

            valuesToSet = await this.PrepareValuesForService(valuesToSet, session);

            var result = await session.SetValues(valuesToSet);
            // The session reports the values it changed; their blobs become previews before they
            // reach the client.
            result.UpdatedValues = this.PrepareValuesForClient(result.UpdatedValues, session);

            return result;
        }

        public async Task<SetPropertyValuesResultDto> Handle(
            InitM365AccountPropertiesRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var session = await this.GetSession(request.Id);

            var result = await session.InitM365AccountProperties(request.Body.Usn);
            result.UpdatedValues = this.PrepareValuesForClient(result.UpdatedValues, session);

            return result;
        }

        public async Task<SetPropertyValuesResultDto> Handle(
            ResetPropertyModificationsRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var session = await this.GetSession(request.Id);

            var result = await session.ResetModifications(request.Body.Properties);
            result.UpdatedValues = this.PrepareValuesForClient(result.UpdatedValues, session);

            return result;
        }

        public async Task<string> Handle(
            UploadFileRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            var session = await this.GetSession(request.Id);

            // The whole upload is buffered in memory. The session first registers the bytes and
            // issues the blob id, then the same bytes are stored privately under that id.
            using (var stream = new MemoryStream())
            {
                await request.File.CopyToAsync(stream, cancellationToken);
                var bytes = stream.ToArray();
                var blobId = session.AddBlobValue(bytes);

                this.blobStorage.AddPrivate(blobId, bytes, false, this.authUserInfo);

                // The returned id uses the storage source, which PrepareValuesForService later
                // recognises and maps back to this session blob.
                return BinaryDataSourceStorage.CreateId(blobId).ToString();
            }
        }

        public async Task<EditDirectoryValuesSessionDto> Handle(
            UpdateEditDirectoryValuesSessionRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            
            var session = await this.GetSession(request.Id);
            
            // A null property list leaves the session's properties unchanged, but the session is
            // prolonged either way.
            if (request.Properties != null)
            {
                await session.SetProperties(request.Properties);
            }

            session.Prolong();

            var session2 = session as IEditDirectoryValuesSession2;

            return new EditDirectoryValuesSessionDto
            {
                Id = session.Id,
                ExpiresAt = session.ExpiresAtUtc,
                Properties = session.GetProperties(),
                Values = this.PrepareValuesForClient(session.GetValues(), session),
                ValueFailures = session2?.GetValueFailures(),
            };
        }

        public async Task<ProlongEditDirectoryValuesSessionResultDto> Handle(
            ProlongEditDirectoryValuesSessionRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var session = await this.GetSession(request.Id);

            // Each session blob's private storage entry is prolonged together with the session, so
            // the previews stay resolvable as long as the session lives.
            session.Prolong();

            var blobsIds = session.GetAllBlobIds();
            foreach (var blobId in blobsIds)
            {
                this.blobStorage.ProlongPrivate(blobId, this.authUserInfo);
            }

            return new ProlongEditDirectoryValuesSessionResultDto
            {
                ExpiresAt = session.ExpiresAtUtc,
            };
        }

        public async Task Handle(
            DeleteEditDirectoryValuesSessionRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var session = await this.GetSession(request.Id);

            // The blob ids come from the session, so the blobs are deleted before the session is
            // removed.
            var blobIds = session.GetAllBlobIds();
            foreach (var blobId in blobIds)
            {
                this.blobStorage.DeletePrivate(blobId, this.authUserInfo);
            }

            await this.sessionProvider.RemoveSession(request.Id);
        }
        
        // Changes the array in place and returns it; a null array gives null. Values typed
        // BinaryBlob are expected to hold a BinaryBlobDto, and an entry with no values is skipped.
        private PropertyValuesDto[] PrepareValuesForClient(
            PropertyValuesDto[] input,
            IEditDirectoryValuesSession session)
        {
            if (input == null)
            {
                return null;
            }
            
            for (var i = 0; i < input.Length; i++)
            {
                var propValues = input[i];
                if (propValues.Values != null)
                {
                    for (var j = 0; j < propValues.Values.Length; j++)
                    {
                        var value = propValues.Values[j];
                        if (value.Type == DirectoryValueType.BinaryBlob)
                        {
                            value.Value = this.PrepareBinaryBlobForClient(
                                (BinaryBlobDto)value.Value,
                                session);
                        }
                    }
                }
            }
            
            return input;
        }

        private BinaryBlobDto PrepareBinaryBlobForClient(
            BinaryBlobDto value,
            IEditDirectoryValuesSession session)
        {
            // A blob without an id has nothing to preview and is returned unchanged.
            if (string.IsNullOrEmpty(value.Id))
            {
                return value;
            }

            // If the user's blob storage does not hold this session blob yet, it is copied there
            // from the session, so the preview id built below points at existing data.
            if (!this.blobStorage.HasPrivate(value.Id, this.authUserInfo))
            {
                var bytes = session.GetBlobValue(value.Id);
                this.blobStorage.AddPrivate(value.Id, bytes, false, this.authUserInfo);
            }

            return this.binaryUtils.CreateBlobPreview(
                value, BinaryDataSourceStorage.CreateId(value.Id));
        }
        
        // Changes the DTOs in place. A blob whose id is missing or does not parse is left as is,
        // as are non-blob values. A storage-source id whose blob the session knows becomes the
        // plain session blob id. For example, the string returned by an upload for blob X parses
        // with source "Storage", yields X, and since the session holds X, blob.Id becomes X. Any
        // other parsed id is cleared, and its bytes are loaded unless the client already sent
        // Data.
        private async Task<PropertyValuesDto[]> PrepareValuesForService(
            PropertyValuesDto[] valuesToSet,
            IEditDirectoryValuesSession session)
        {
            foreach (var propValues in valuesToSet)
            {
                var values = propValues.Values;
                if (values == null)
                {
                    continue;
                }
                
                foreach (var value in values)
                {
                    if (!(value.Value is BinaryBlobDto blob) || 
                        string.IsNullOrEmpty(blob.Id) || 
                        !BinaryDataProviderId.TryParse(blob.Id, out var dataProviderId))
                    {
                        continue;
                    }
                    
                    if (dataProviderId.SourceId == "Storage")
                    {
                        var blobId = BinaryDataSourceStorage.ExtractBlobId(dataProviderId);
                        
                        if (session.HasBlobValue(blobId))
                        {
                            blob.Id = blobId;
                            continue;
                        }
                    }
                    
                    // From here the service gets the value as raw data and not as a reference to
                    // an existing blob.
                    blob.Id = null;

                    try
                    {
                        if (blob.Data is null)
                        {
                            blob.Data = await this.binaryDataProvider.GetDataAsync(dataProviderId, false);
                        }
                    }
                    catch (BinaryDataNotExistException exc)
                    {
                        // A provider id that points at no data is reported to the client as an
                        // invalid request.
                        throw new InvalidRequestException(exc.Message);
                    }
                }
            }
            
            return valuesToSet;
        }

        // Each value is resolved against the authenticated user for this property, and then the
        // duplicates the resolution may create are removed; a null or empty value list is returned
        // as is.
        private PropertyValuesDto ResolveValueReferences(PropertyValuesDto propValues)
        {
            if (propValues.Values == null || propValues.Values.Length == 0)
                return propValues;

            for (var i = 0; i < propValues.Values.Length; i++)
            {
                var value = propValues.Values[i];
                propValues.Values[i] = this.valueRefs.ResolveOnAuthUser(value, propValues.PropertyName);
            }

            // The loop bound is read again on each pass because RemoveValueDuplicates may shrink
            // Values.
            for (var i = 0; i < propValues.Values.Length; i++)
            { 
                propValues = this.RemoveValueDuplicates(propValues, i);
            }

            return propValues;
        }

        // Among the value at valueIndex and the later values of the same type and equal content,
        // only the one with the highest USN is kept; on a tie the earlier one wins, because the
        // comparison is strict. For example, [A usn 1, B, A usn 5, A usn 3] at index 0 marks
        // indexes 0 and 3 for removal and leaves [B, A usn 5]. Usns must have at least as many
        // entries as Values.
        private PropertyValuesDto RemoveValueDuplicates(PropertyValuesDto propValues, int valueIndex)
        {
            List<int> valuesToRemove = null;

            var value = propValues.Values[valueIndex];
            var indexToSave = valueIndex;
            
            for (var i = valueIndex + 1; i < propValues.Values.Length; i++)
            {
                var nextValue = propValues.Values[i];
                if (nextValue.Type != value.Type || !Equals(value.Value, nextValue.Value))
                    continue;

                if (valuesToRemove == null)
                    valuesToRemove = new List<int>();

                if (propValues.Usns[i] > propValues.Usns[indexToSave])
                {
                    valuesToRemove.Add(indexToSave);
                    indexToSave = i;
                }
                else
                {
                    valuesToRemove.Add(i);
                }
            }

            // With no duplicates the arrays are left untouched.
            if (valuesToRemove == null)
            {
                return propValues;
            }

            var length = propValues.Values.Length - valuesToRemove.Count;
            var values = new DirectoryValueDto[length];
            var usns = new int[length];
            // Errors is rebuilt only when it was present, so a null Errors stays null.
            DirectoryValueFormatErrorDto[] errors = null;
            
            if (propValues.Errors != null)
            {
                errors = new DirectoryValueFormatErrorDto[length];
            }
            
            var targetIndex = 0;
            for (var i = 0; i < propValues.Values.Length; i++)
            {
                if (valuesToRemove.Contains(i))
                {
                    continue;
                }

                values[targetIndex] = propValues.Values[i];
                usns[targetIndex] = propValues.Usns[i];
                
                if (errors != null)
                {
                    errors[targetIndex] = propValues.Errors[i];
                }

                targetIndex++;
            }

            // All three arrays are replaced together, so they stay aligned index by index.
            propValues.Values = values;
            propValues.Usns = usns;
            propValues.Errors = errors;
            
            return propValues;
        }
        
        // Turns the provider's session-not-found exception into an item-not-found error, keeping
        // its message.
        private async Task<IEditDirectoryValuesSession> GetSession(string id)
        {
            try
            {
                return await this.sessionProvider.GetSession(id);
            }
            catch (SessionNotFoundException exc)
            {
                throw new ItemNotFoundException(exc.Message);
            }
        }
    }
}
