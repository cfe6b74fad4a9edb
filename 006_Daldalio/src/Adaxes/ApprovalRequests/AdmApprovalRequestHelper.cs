/*
 * Reads and writes the directory attributes of an approval request: GUID-valued object references,
 * processing state, approver lists, operation descriptions, display data and operation reasons.
 * Each method casts the same request object between its COM interfaces (IADs, IAdmObject and the
 * IAdmApprovalRequest variants) to reach attribute Get and Put. ProcessRequest is the only method
 * here that commits with SetInfoEx. The other setters only Put values and leave the commit to the
 * caller. Target resolution falls back from the stored target GUID to the target of the waiting
 * queued command. Descriptions fall back from the action's custom description to generated
 * operation names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.DisplayData;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.ApprovalRequests
{
	internal static class AdmApprovalRequestHelper
	{
		#region attributes

		/// <summary>
		/// Bind to the object specified by GUID attribute.
		/// </summary>
		/// <param name="request">The approval request.</param>
		/// <param name="attrName">Name of the attribute with the object GUID.</param>
		public static IAdmTop GetObjectByGuidAttribute(IAdmApprovalRequest request, string attrName)
		{
			IAdmObject requestObj = (IAdmObject) request;
			IADs iAds = (IADs) requestObj;

			// The attribute value is cast straight to byte[]. The empty GUID, which
			// SetGuidAttributeByObject writes for a null object, means "no object" and is returned
			// as null without binding.
			Guid objGuid = new Guid((byte[]) iAds.Get(attrName));
			if (objGuid.Equals(Guid.Empty))
			{
				return null;
			}

			try
			{
				return AdmObjectBinder.BindToObject(objGuid, requestObj.ObjectInfo.ClientContext, requestObj.Pipelined);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// On this one error code, and only when the request's recorded operation types
				// include "restore deleted object", the GUID is looked up among deleted objects
				// and bound from that search result. Any other error, or no deleted match,
				// rethrows the original exception.
				if (ex.ErrorCode == ComHresult.FromWin32(8240) && IsOperationOfType(request, "restore deleted object"))
				{
					AdmSearchResult result = DeletedObjectsHelper.FindDeletedObjectByGuid(objGuid);
					if (result != null)
					{
						return AdmObjectBinder.BindToObject(result, requestObj.ObjectInfo.ClientContext, requestObj.Pipelined);
					}
				}

				throw;
			}
		}

		/// <summary>
		/// Sets object specified by parameter to the "adm-TargetObjectGuid" attribute.
		/// And the type to the "adm-TargetObjectType"
		/// </summary>
		public static void SetTargetObject(IAdmApprovalRequest request, IAdmTop obj)
		{
			SetGuidAttributeByObject(request, obj, "adm-TargetObjectGuid");

			// The type attribute is written only for a non-null object, so clearing the target
			// changes the GUID but leaves adm-TargetObjectType as it was.
			if (obj != null)
			{
				request.Put("adm-TargetObjectType", AdsiHelper.GetObjectClassName(obj));
			}
		}

		/// <summary>
		/// Sets object specified by parameter to specified GUID attribute.
		/// </summary>
		public static void SetGuidAttributeByObject(IAdmApprovalRequest request, IAdmTop obj, string attrName)
		{
			// A null object is stored as the empty GUID, which GetObjectByGuidAttribute reads back
			// as null.
			Guid objectGuid = (obj != null) ? ((IAdmObject) obj).ObjectInfo.ObjectGuid : Guid.Empty;

			request.Put(attrName, objectGuid.ToByteArray());
		}

		#endregion

		/// <summary>
		/// Returns creation date for specified approval request.
		/// </summary>
		public static DateTime GetRequestCreationDate(IAdmObject request)
		{
			return AdsiConvert.ToDateTime((IADsLargeInteger) ((IADs) request).Get("adm-ApprovalRequestCreationTime"));
		}

		/// <summary>
		/// Returns processing date for specified approval request.
		/// </summary>
		public static DateTime GetRequestProcessingDateUtc(IAdmObject request)
		{
			return AdsiConvert.ToDateTimeUtc((IADsLargeInteger) ((IADs) request).Get("adm-ApprovalRequestProcessingTime"));
		}

		/// <summary>
		/// Sets information about action processing.
		/// </summary>
		public static void ProcessRequest(IAdmApprovalRequest request, ADM_APPROVALSTATE_ENUM state, string reason, IAdmObject processedBy = null)
		{
			// Every attribute Put below is also added to this list, so the single SetInfoEx at the
			// end writes exactly these properties in one commit.
			var changedProps = new List<string>();

			request.Put("adm-ApprovalState", (int) state);
			changedProps.Add("adm-ApprovalState");

			// A null or empty reason leaves any reason already stored in the attribute untouched
			// rather than clearing it.
			if (!string.IsNullOrEmpty(reason))
			{
				request.Put("adm-DenialOrCancelingReason", reason);
				changedProps.Add("adm-DenialOrCancelingReason");
			}

			IAdmObject requestObj = (IAdmObject) request;

			// When no processor is passed, the user of the client context's access token is
			// recorded instead. With neither a processor nor a context, the processed-by
			// attributes are left unchanged.
			if (processedBy == null && requestObj.ObjectInfo.ClientContext != null)
			{
				processedBy = requestObj.ObjectInfo.ClientContext.AccessToken.GetUser();
			}

			if (processedBy != null)
			{
				AdsiHelper.SetObjectGuidAndDomainAttributes(requestObj, processedBy, "adm-ProcessedByGuid", "adm-ProcessedByObjectDomain");
				changedProps.Add("adm-ProcessedByGuid");
				changedProps.Add("adm-ProcessedByObjectDomain");
			}

			// The processing time is stamped in UTC just before the commit, which matches
			// GetRequestProcessingDateUtc reading it back with ToDateTimeUtc.
			IADsLargeInteger uctNow = AdsiConvert.ToAdsLargeInteger(DateTime.UtcNow);
			request.Put("adm-ApprovalRequestProcessingTime", uctNow);
			changedProps.Add("adm-ApprovalRequestProcessingTime");

			request.SetInfoEx(changedProps.ToArray());
		}

		/// <summary>
		/// Returns approvers info for specified request.
		/// </summary>
		public static IAdmRequestApproversInfo GetApproversInfo(IAdmApprovalRequest request)
		{
			// Each of the four flags is read in its own try block. A COMException with this
			// specific code makes that flag false, and any other error propagates.
			bool managerOfTrustee;
			try
			{
				managerOfTrustee = (bool) request.Get("adm-ManagerOfTrusteeIsApprover");
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode == -2147463155)
				{
					managerOfTrustee = false;
				}
				else
				{
					throw;
				}
			}

			bool ownerOfRequestor;
			try
			{
				ownerOfRequestor = (bool) request.Get("adm-OwnerOfRequestorOUIsApprover");
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode == -2147463155)
				{
					ownerOfRequestor = false;
				}
				else
				{
					throw;
				}
			}

			bool managerOfTargetObject;
			try
			{
				managerOfTargetObject = (bool) request.Get("adm-ManagerOfTargetObjectIsApprover");
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode == -2147463155)
				{
					managerOfTargetObject = false;
				}
				else
				{
					throw;
				}
			}

			bool ownerOfTargetObject;
			try
			{
				ownerOfTargetObject = (bool) request.Get("adm-OwnerOfTargetObjectOUIsApprover");
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode == -2147463155)
				{
					ownerOfTargetObject = false;
				}
				else
				{
					throw;
				}
			}

			// The four GUID lists come from GetGuidValues, which returns an empty array when
			// reading an attribute fails with the tolerated code. The info object shares the
			// request's client context and pipelined mode.
			IAdmObject requestObj = (IAdmObject) request;
			return new RequestApproversInfo(requestObj.ObjectInfo.ClientContext, requestObj.Pipelined,
				GetGuidValues(request, "adm-GroupApproversGuid"), GetGuidValues(request, "adm-TrusteeApproversGuid"),
				GetGuidValues(request, "adm-ManagersOfTargetObjectGuid"), GetGuidValues(request, "adm-OwnersOfTargetObjectOUGuid"),
				managerOfTrustee, ownerOfRequestor, managerOfTargetObject, ownerOfTargetObject);
		}

		/// <summary>
		/// Sets approvers info for specified request.
		/// </summary>
		public static void SetApproversInfo(IAdmApprovalRequest request, IAdmRequestApproversInfo info)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Each approver collection is flattened into one GUID byte array per member, the
			// multi-valued form GetGuidValues reads back. An empty collection gives an empty
			// array.
			Byte[][] approverGroups = new Byte[info.ApproverGroups.Count][];
			for (int i = 0; i < info.ApproverGroups.Count; i++)
			{
				approverGroups[i] = (Byte[]) info.ApproverGroups.GetObjectGuid(i);
			}

			request.Put("adm-GroupApproversGuid", approverGroups);

			Byte[][] approverTrustees = new Byte[info.ApproverTrustees.Count][];
			for (int i = 0; i < info.ApproverTrustees.Count; i++)
			{
				approverTrustees[i] = (Byte[]) info.ApproverTrustees.GetObjectGuid(i);
			}

			request.Put("adm-TrusteeApproversGuid", approverTrustees);

			request.Put("adm-ManagerOfTrusteeIsApprover", info.ManagerOfTrusteeIsApprover);

			// The info must also implement IAdmRequestApproversInfo2, because the owner and
			// manager flags and the cached manager and owner lists are read only through that
			// interface.
			IAdmRequestApproversInfo2 info2 = (IAdmRequestApproversInfo2) info;

			request.Put("adm-OwnerOfRequestorOUIsApprover", info2.OwnerOfRequestorOUIsApprover);
			request.Put("adm-ManagerOfTargetObjectIsApprover", info2.ManagerOfTargetObjectIsApprover);
			request.Put("adm-OwnerOfTargetObjectOUIsApprover", info2.OwnerOfTargetObjectOUIsApprover);

			Byte[][] managersOfTargetObject = new Byte[info2.CachedManagersOfTargetObject.Count][];
			for (int i = 0; i < info2.CachedManagersOfTargetObject.Count; i++)
			{
				managersOfTargetObject[i] = (Byte[]) info2.CachedManagersOfTargetObject.GetObjectGuid(i);
			}

			request.Put("adm-ManagersOfTargetObjectGuid", managersOfTargetObject);

			Byte[][] ownersOfTargetObjectOU = new Byte[info2.CachedOwnersOfTargetObjectOU.Count][];
			for (int i = 0; i < info2.CachedOwnersOfTargetObjectOU.Count; i++)
			{
				ownersOfTargetObjectOU[i] = (Byte[]) info2.CachedOwnersOfTargetObjectOU.GetObjectGuid(i);
			}

			request.Put("adm-OwnersOfTargetObjectOUGuid", ownersOfTargetObjectOU);
		}

		public static string[] GetTypeNamesOfOperationToApprove(IAdmObject admObject)
		{
			// An absent attribute yields an empty array instead of null, so callers can enumerate
			// the result directly.
			return AdsiHelper.GetAttributeValues<string>(admObject, "adm-TypeNamesOfOperationToApprove") ?? Array.Empty<string>();
		}

		public static void SetTypeNamesOfOperationToApprove(IAdmObject admObject, string[] value)
		{
			// Null and empty arrays both Put null rather than an empty array.
			if (value == null || value.Length == 0)
			{
				((IADs) admObject).Put("adm-TypeNamesOfOperationToApprove", null);
			}
			else
			{
				((IADs) admObject).Put("adm-TypeNamesOfOperationToApprove", value);
			}
		}

		/// <summary>
		/// Picks a description in this order: the stored description attribute when no action is
		/// recorded, then the action's custom description, then an operation name generated for the
		/// target. formatForXml selects the XML form at each step, and a custom description is
		/// XML-encoded and wrapped by FormattedMessageXml. The result is null when an action
		/// without a custom description exists but no target resolves.
		/// </summary>
		public static string BuildDescriptionOfOperationToApprove(IAdmObject requestObj, bool formatForXml)
		{
			IAdmApprovalRequest4 request = (IAdmApprovalRequest4) requestObj;
			IAdmAction action = request.ActionToApprove;

			if (action == null)
			{
				if (!formatForXml)
				{
					return request.DescriptionOfOperationToApprove;
				}

				return request.DescriptionOfOperationToApproveXml;
			}

			string customDescription = (action as IAdmAction2)?.CustomDescription;

			if (!string.IsNullOrEmpty(customDescription))
			{
				if (!formatForXml)
				{
					return customDescription;
				}

				XmlEncoder encoder = new XmlEncoder();
				return FormattedMessageXml.BuildDocument(encoder.XmlElementTextEncode(customDescription));
			}

			var targetObject = GetTargetObject(requestObj);
			if (targetObject == null)
			{
				return null;
			}
			ADM_ACTIONNAMEFORMAT_ENUM formatOptions = ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE;

			if (formatForXml)
			{
				return action.GetOperationNameXml(targetObject, formatOptions);
			}

			return action.GetOperationName(targetObject, formatOptions);
		}

		public static OperationDisplayDataDto BuildOperationDisplayData(IAdmObject requestObj)
		{
			IAdmObject request = requestObj.AsNonPipelined();
			IAdmApprovalRequest4 request4 = (IAdmApprovalRequest4) request;
			ICommandAction commandAction = request4.ActionToApprove as ICommandAction;
			IAdmObject targetObject = GetTargetObject(request);

			// Without a command action or a resolvable target, the stored XML description becomes
			// the primary item. The target is still added as a related object when one was found.
			if (commandAction == null || targetObject == null)
			{
				OperationDisplayDataBuilder builder = new OperationDisplayDataBuilder();
				builder.SetPrimaryItem(request4.DescriptionOfOperationToApproveXml);
				if (targetObject != null)
				{
					builder.AddRelatedObject(targetObject, RelatedObjectType.TargetObject);
				}

				return builder.GetResult();
			}

			return BuildOperationDisplayData(commandAction, targetObject);
		}

		public static OperationDisplayDataDto BuildOperationDisplayData(ICommandAction action, IAdmObject obj)
		{
			// A custom description replaces the generated display data and is XML-encoded as the
			// primary item. The related object is the target itself when it is bound. Otherwise it
			// is the parent, bound from the target's path with the same client context and
			// pipelined mode.
			if (!string.IsNullOrEmpty(((IAdmAction2) action).CustomDescription))
			{
				OperationDisplayDataBuilder builder = new OperationDisplayDataBuilder();
				XmlEncoder encoder = new XmlEncoder();
				builder.SetPrimaryItem(encoder.XmlElementTextEncode(((IAdmAction2) action).CustomDescription));

				if (obj.ObjectInfo.Bound)
				{
					builder.AddRelatedObject(obj, RelatedObjectType.TargetObject);
				}
				else
				{
					IAdmObject parent = AdmObjectBinder.BindToParent(
						obj.ObjectInfo.Path, obj.ObjectInfo.ClientContext,
						obj.Pipelined);
					builder.AddRelatedObject(parent, RelatedObjectType.Parent);
				}

				return builder.GetResult();
			}
			else
			{
				return action.GetOperationDisplayData(obj);
			}
		}

		/// <summary>
		/// Uses the same custom-description precedence as BuildDescriptionOfOperationToApprove, but
		/// for a command action already in hand, and always produces XML.
		/// </summary>
		public static string GetOperationNameXml2(ICommandAction action, IAdmObject obj)
		{
			if (!string.IsNullOrEmpty(((IAdmAction2) action).CustomDescription))
			{
				XmlEncoder encoder = new XmlEncoder();
				return FormattedMessageXml.BuildDocument(encoder.XmlElementTextEncode(((IAdmAction2) action).CustomDescription));
			}

			return action.GetOperationNameXml(obj, ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
		}

		public static IAdmObject GetTargetObject(IAdmObject request)
		{
			// The request's TargetObject is tried first. A null result, or a COMException with
			// either of the two listed codes, falls through to the target of the queued command.
			IAdmObject requestObj = request.AsNonPipelined();

			try
			{
				IAdmObject result = (IAdmObject) ((IAdmApprovalRequest) requestObj).TargetObject;
				if (result != null)
				{
					return result;
				}
			}
			catch (COMException ex)
				when (ex.ErrorCode == -2147463155 || ex.ErrorCode == ComHresult.FromWin32(8240))
			{
				//Ignore errors - e.g. can be generated for NewUser command without an existing target object.
			}

			return GetTargetObjectFromCommand(requestObj);
		}

		public static void SetDisplayData(IAdmObject request, OperationDisplayDataDto displayData)
		{
			// Display data is stored as a JSON string. Like the other setters here, this only Puts
			// the value and commits nothing.
			string serializedData = JsonSerializationHelper.Serialize(displayData);
			((IADs) request).Put("adm-DisplayDataOfOperationToApprove", serializedData);
		}

		public static OperationReasonInfo GetOperationReason(IAdmObject admObject)
		{
			string json = AdsiHelper.GetAttributeValue<string>(
				admObject, "adm-ReasonOfOperationToApprove");

			// A missing or empty attribute returns null instead of attempting to parse JSON.
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			return OperationReasonInfo.FromJson(json);
		}

		public static void SetOperationReason(
			IAdmObject admObject, OperationReasonInfo reason)
		{
			// A null reason Puts null, the counterpart of GetOperationReason returning null for an
			// empty attribute.
			string json = reason?.ToJson();
			((IADs) admObject).Put("adm-ReasonOfOperationToApprove", json);
		}

		private static IAdmObject GetTargetObjectFromCommand(IAdmObject request)
		{
			var commandGuid = AdsiHelper.GetGuidAttributeValue(
				request, "adm-WaitingCommandGuid");

			// Without a waiting command GUID there is no queued command to take a target from.
			if (!commandGuid.HasValue)
			{
				return null;
			}

			ICommand command;
			// Any COMException while fetching the command from the queue at the request's path is
			// reported as no target.
			try
			{
				command = CommandQueue.GetCommand(request.ObjectInfo.Path, commandGuid.Value);
			}
			catch (COMException)
			{
				return null;
			}

			// The client context is assigned on the object returned by Clone, not on
			// command.TargetObject itself.
			IAdmObject result = (IAdmObject) ((ICloneable) command.TargetObject).Clone();
			result.ObjectInfo.ClientContext = request.ObjectInfo.ClientContext;
			return result;
		}

		private static Guid[] GetGuidValues(IAdmApprovalRequest request, string attrName)
		{
			object[] rawValues = null;

			try
			{
				// GetEx returns the values as an object array. The tolerated error code leaves
				// rawValues null, which produces an empty result.
				rawValues = (object[]) ((IADs) request).GetEx(attrName);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (ex.ErrorCode != -2147463155)
				{
					throw;
				}
			}

			List<Guid> resultTmp;
			if (rawValues == null)
			{
				resultTmp = new List<Guid>();
			}
			else
			{
				resultTmp = new List<Guid>(rawValues.Length);
				// The foreach casts every element to byte[], and new Guid requires each to be
				// exactly 16 bytes.
				foreach (byte[] raw in rawValues)
				{
					resultTmp.Add(new System.Guid(raw));
				}
			}

			return resultTmp.ToArray();
		}

		static bool IsOperationOfType(IAdmApprovalRequest request, string operationType)
		{
			// A null request, an empty type name, a request without IAdmApprovalRequest3, or an
			// empty type list all give false. Matching uses an ordinal, case-insensitive
			// comparison.
			if (request == null || string.IsNullOrEmpty(operationType))
				return false;

			IAdmApprovalRequest3 request3 = request as IAdmApprovalRequest3;
			if (request3 == null)
				return false;

			string[] operationTypes = request3.TypeNamesOfOperationToApprove;
			if (operationTypes == null || operationTypes.Length == 0)
				return false;

			foreach (string recordedType in operationTypes)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(recordedType, operationType))
				{
					return true;
				}
			}
			return false;
		}
	}
}
