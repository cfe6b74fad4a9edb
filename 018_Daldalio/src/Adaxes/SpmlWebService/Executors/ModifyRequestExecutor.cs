/*
 * Applies an SPML modify request to a directory object through ADSI. GetModifications keeps the
 * first DSML modification from each SPML modification. ExecuteImpl then binds the object named by
 * the PSO id, and ModifyObject stages every change with PutEx and commits them with a single
 * SetInfo. The returned PSO is built from the same bound object, which is released in a finally
 * block whether or not the update succeeded.
 */
namespace Daldalio.Adaxes.SpmlWebService.Executors
{
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.SpmlWebService.Common;
    using Daldalio.Adaxes.SpmlWebService.Configuration;
    using Daldalio.Adaxes.SpmlWebService.Resources;
    using Daldalio.Spml2Library.Messages;
    using Daldalio.Spml2Library.Messages.Core;
    using Daldalio.Spml2Library.Profiles.Dsml;
    using Daldalio.Spml2Library.Profiles.Dsml.Schema;
    using Daldalio.Spml2Library.Utils;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;

    public class ModifyRequestExecutor : BaseExecutor
    {
        protected override Response ExecuteImpl(Request request)
        {
            var modifyRequest = request as ModifyRequest;
            if (modifyRequest == null)
            {
                return null;
            }

            ValidateRequestWithPsoId(modifyRequest);

            var modifications = GetModifications(modifyRequest.Modifications);

            // Modifications that carry no DSML content are dropped, so a request made only of
            // those counts as empty and is rejected as malformed.
            if (modifications.Count == 0)
            {
                return CreateFailureResponse(ErrorCode.MalformedRequest, Strings.ErrorNoModification, modifyRequest.RequestId);
            }

            IADs targetObject = BindToObjectByPsoId(modifyRequest.PsoId);

            try
            {
                ModifyObject(targetObject, modifications);

                // The PSO is built only after SetInfo has run, using the object's class and the
                // requested return data.
                var pso = CreatePsoFromObject(targetObject, modifyRequest.PsoId.TargetId, modifyRequest.ReturnData, targetObject.Class);
                return new ModifyResponse(pso, modifyRequest.RequestId);
            }
            finally
            {
                // Runs on success and on any exception thrown by ModifyObject or
                // CreatePsoFromObject.
                if (Marshal.IsComObject(targetObject))
                {
                    Marshal.ReleaseComObject(targetObject);
                }
            }
        }

        protected override Response CreateFailureResponse(ErrorCode errorCode, string errorMessage, string requestId)
        {
            return new ModifyResponse(errorCode, errorMessage, requestId);
        }

        /// <summary>
        /// Only the first DsmlModification element of each Modification is taken, and any further
        /// ones in the same Modification are ignored. The result keeps the request order.
        /// </summary>
        private static IList<IOpenContentElement> GetModifications(
            Collection<Modification> collection)
        {
            IList<IOpenContentElement> modifications = new List<IOpenContentElement>();

            foreach (var modification in collection)
            {
                var contents = modification.GetOpenContentElements<DsmlModification>(false);
                if (contents.Count > 0)
                {
                    modifications.Add(contents[0]);
                }
            }

            return modifications;
        }

        private static void ModifyObject(
            IADs obj,
            IList<IOpenContentElement> modifications)
        {
            // The cast holds because GetModifications adds only DsmlModification elements.
            foreach (DsmlModification modification in modifications)
            {
                ADS_PROPERTY_OPERATION_ENUM operation;

                // Replace, Add and Delete map to the ADSI update, append and delete operations.
                // Any other mode throws, which aborts the whole request before anything is
                // committed.
                if (modification.Operation == ModificationMode.Replace)
                {
                    operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;
                }
                else if (modification.Operation == ModificationMode.Add)
                {
                    operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND;
                }
                else if (modification.Operation == ModificationMode.Delete)
                {
                    operation = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE;
                }
                else
                {
                    throw new Spml2RequestExecutionException(ErrorCode.UnsupportedOperation);
                }

                // The object's class must appear in the configured schema, otherwise the request
                // fails as an unsupported operation.
                var objectClassEntry = SpmlTargetsInfo.Instance.GetObjectClassDefinition(obj.Class);
                if (objectClassEntry == null)
                {
                    var msg = ExceptionHelper.FormatMessage(Strings.ErrorObjectClassIsNotDefinedInSchemaTemplate, obj.Class);
                    throw new Spml2RequestExecutionException(ErrorCode.UnsupportedOperation, msg);
                }

                AttributeDefinition attributeDefinition = null;
                // MustContain is checked before MayContain, so a name listed in both takes its
                // definition from MustContain. A name in neither is treated as a malformed
                // request.
                if (objectClassEntry.MustContain.Contains(modification.Name))
                {
                    attributeDefinition = objectClassEntry.MustContain[modification.Name];
                }
                else if (objectClassEntry.MayContain.Contains(modification.Name))
                {
                    attributeDefinition = objectClassEntry.MayContain[modification.Name];
                }

                if (attributeDefinition == null)
                {
                    var msg = ExceptionHelper.FormatMessage(Strings.ErrorAttributeIsNotDefinedForObjectClassTemplate, modification.Name, objectClassEntry.Name);
                    throw new Spml2RequestExecutionException(ErrorCode.MalformedRequest, msg);
                }

                var values = new object[modification.Values.Count];
                for (var i = 0; i < modification.Values.Count; ++i)
                {
                    // Each value is converted according to the attribute's schema type before it
                    // is handed to ADSI.
                    values[i] = modification.Values[i].GetValue(attributeDefinition.Type);
                }

                // PutEx only stages the change in the object's property cache, and nothing reaches
                // the directory until SetInfo.
                obj.PutEx(operation, modification.Name, values);
            }

            // One SetInfo commits all staged changes together, so an exception thrown earlier in
            // the loop leaves the directory object unchanged.
            obj.SetInfo();
        }
    }
}
