/*
 * Stores, persists and runs a pipeline action that either turns on Lync for a directory object
 * with a pool, SIP address, telephony mode, line URIs and policies, or turns Lync off. The
 * settings are kept in two forms: as XML attributes and child elements through the WriteXml and
 * ReadXml overrides, and as directory attribute strings through the Lync* string properties, which
 * pack policies into small XML fragments. LineUri and LineServerUri have their value references
 * resolved in ResolveContainedValueReferences, while SipAddress is resolved inside ExecuteAction.
 * ExecuteAction then calls LyncEnable3 or LyncDisable on the target's IAdmLyncOps3. The display
 * data builds a localized description and lists parameters only when enabling, filtered by
 * telephony mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Represents an action that enables an Lync functionality or changes Lync settings
	/// for a user, if Lync is succesfully enabled for this user, or disables Lync
	/// for this user (in the last case, other Lync settings are not used).
	/// </summary>
	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider("GetSchema")]
	public class LyncEnableDisableAction : ActionBase, IAdmLyncEnableDisableAction3
	{
		#region Public/Protected Methods

		/// <summary>
		/// Creates a new instance of <see cref="LyncEnableDisableAction"/>
		/// with default properties.
		/// </summary>
		public LyncEnableDisableAction()
		{ }

		/// <summary>
		/// Creates a new instance of <see cref="LyncEnableDisableAction"/>
		/// with specified client context and "pipelined" flag.
		/// </summary>
		/// <param name="clientContext"> Client context to associate with a new instance. </param>
		/// <param name="pipelined">
		/// Specifies if the created instance is associated with a command.
		/// </param>
		public LyncEnableDisableAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{ }

		#endregion Public/Protected Methods

		#region Public Properties

		/// <summary>
		/// Determines if Lync should be enabled or disabled
		/// for the target user (<b>true</b> for enable, <b>false</b> for disable).
		/// </summary>
		[DirectorySerializableMember("adm-LyncEnable")]
		public bool Enable
		{
			// When false, ExecuteAction calls only LyncDisable, so none of the other settings
			// reach the target, and the display text lists no parameters.
			get { return enable; }
			set { enable = value; }
		}

		/// <summary>
		/// Gets or sets the name of Lync server pool to host the user's home server.
		/// </summary>
		[DirectorySerializableMember("adm-LyncPool")]
		public string Pool
		{
			// WriteXml omits a null or empty pool, and the enable description then shows the
			// not-available text in its place.
			get { return pool; }
			set { pool = value; }
		}

		/// <summary>
		/// Gets or sets the SIP URI for the user.
		/// </summary>
		[DirectorySerializableMember("adm-LyncSipAddress")]
		public string SipAddress
		{
			// May contain value references; ExecuteAction overwrites this property with the
			// resolved text, so after one execution it holds the resolved address instead of the
			// original template.
			get { return sipAddress; }
			set { sipAddress = value; }
		}

		/// <summary>
		/// Gets or sets the telephony mode that is enabled for Lync user.
		/// </summary>
		[DirectorySerializableMember("adm-LyncTelephonyOptions")]
		public ADM_LYNCTELEPHONYMODE_ENUM TelephonyOptions
		{
			// The mode only decides which of LineUri, LineServerUri, VoicePolicy and
			// DialPlanPolicy appear in the display text; ExecuteAction passes all of them to
			// LyncEnable3 whatever the mode.
			get { return telephonyOptions; }
			set { telephonyOptions = value; }
		}

		/// <summary>
		/// Gets or sets the telephone number assigned to this user.
		/// </summary>
		[DirectorySerializableMember("adm-LyncLineUri")]
		public string LineUri
		{
			get { return lineUri; }
			set { lineUri = value; }
		}

		/// <summary>
		/// Gets or sets the Microsoft Lync Server VoIP (Voice over IP) URI
		/// that host the user's enterprise voice settings.
		/// </summary>
		[DirectorySerializableMember("adm-LyncLineServerUri")]
		public string LineServerUri
		{
			get { return lineServerUri; }
			set { lineServerUri = value; }
		}

		/// <summary>
		/// Indicates whether PowerShell is available on the system.
		/// </summary>
		public bool PowerShellInstalled
		{
			get { return PowerShellHelper.PowerShellInstalled; }
		}

		/// <summary>
		/// Gets or sets Lync policies to apply when enabling a user.
		/// </summary>
		public IAdmLyncPolicy[] Policies
		{
			// This is the same array the LyncPolicies string property serializes; a null array and
			// an empty one are both left out of XML, and reading them back yields null.
			get { return policies; }
			set { policies = value; }
		}

		// Dummy method to implement IAdmLyncEnableDisableAction2 interface
		public void PingIAdmLyncEnableDisableAction2()
		{ }

		/// <summary>
		/// Gets or sets "Voice Policy" for the user.
		/// </summary>
		public IAdmLyncPolicy VoicePolicy
		{
			get { return voicePolicy; }
			set { voicePolicy = value; }
		}

		/// <summary>
		/// Gets or sets "Dial Plan" for the user.
		/// </summary>
		public IAdmLyncPolicy DialPlanPolicy
		{
			get { return dialPlanPolicy; }
			set { dialPlanPolicy = value; }
		}

		// Dummy method to implement IAdmLyncEnableDisableAction3 interface
		public void PingIAdmLyncEnableDisableAction3()
		{ }

		#endregion Public Properties

		#region ActionBase Overrides

		/// <summary>
		/// Checks whether the operation, in which this action takes part, has the given type.
		/// </summary>
		/// <param name="targetObjectArg"> The operation target object. </param>
		/// <param name="typeArg"> The operation type to check. </param>
		/// <returns> <b>true</b> if the operation has the given type, <b>false</b> otherwise. </returns>
		public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
		{
			// Matches any of the three names case-insensitively without looking at Enable, so
			// "disable for lync" is accepted even for an enabling action, unlike
			// BuildOperationTypes.
			return string.Compare("enable or disable for lync", typeArg, StringComparison.OrdinalIgnoreCase) == 0
				|| string.Compare("enable for lync", typeArg, StringComparison.OrdinalIgnoreCase) == 0
				|| string.Compare("disable for lync", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
		}

		#endregion ActionBase Overrides

		#region SerializableActionBase Overrides

		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// The attributes go before base.WriteXml and the child elements, because an XmlWriter
			// accepts attributes only while the element's start tag is still open.
			XmlSerializationHelper.WriteBoolAttribute(writer, attrEnable, null, Enable);
			XmlSerializationHelper.WriteIntAttribute(writer, attrTelephonyOptions, null, (int)TelephonyOptions);

			base.WriteXml(writer);

			// Null and empty strings get no element at all; ReadXmlPrepare resets these properties
			// to string.Empty, so a missing element reads back as empty.
			if (!string.IsNullOrEmpty(Pool))
			{
				writer.WriteElementString(tagPool, XmlSerializationHelper.AdaxesCoreNamespace, Pool);
			}

			if (!string.IsNullOrEmpty(SipAddress))
			{
				writer.WriteElementString(tagSipAddress, XmlSerializationHelper.AdaxesCoreNamespace, SipAddress);
			}

			if (!string.IsNullOrEmpty(LineUri))
			{
				writer.WriteElementString(tagLineUri, XmlSerializationHelper.AdaxesCoreNamespace, LineUri);
			}

			if (!string.IsNullOrEmpty(LineServerUri))
			{
				writer.WriteElementString(tagLineServerUri, XmlSerializationHelper.AdaxesCoreNamespace, LineServerUri);
			}

			// Each policy is written as an empty element carrying its type and identity as
			// attributes; see WritePolicy.
			if (VoicePolicy != null)
			{
				WritePolicy(writer, VoicePolicy, tagVoicePolicy);
			}

			if (DialPlanPolicy != null)
			{
				WritePolicy(writer, DialPlanPolicy, tagDialPlanPolicy);
			}

			// Goes straight to the field; the helper writes a "policies" wrapper only when the
			// array holds at least one element.
			if (policies != null)
			{
				SerializePoliciesToXml(policies, writer);
			}
		}

		/// <summary>
		/// Provides the XML schema of this type.
		/// </summary>
		/// <param name="schemas"> A set of schemas that define the type. </param>
		/// <returns> The qualified name of the type. </returns>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			// Referenced by the XmlSchemaProvider attribute, which makes the XML serializer call
			// this static method for the schema and type name.
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			// Adds the shared core schema, which is expected to define xsdTypeQualifiedName; the
			// method returns that name rather than building a schema here.
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return xsdTypeQualifiedName;
		}

		protected override void ReadXmlPrepare(out object state)
		{
			// Runs before attributes and sub-elements are read. It clears the values that WriteXml
			// may omit, so a reused instance does not keep stale strings or policies.
			base.ReadXmlPrepare(out state);

			Pool = string.Empty;
			SipAddress = string.Empty;
			LineUri = string.Empty;
			LineServerUri = string.Empty;
			Policies = null;
		}

		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);

			// Enable and TelephonyOptions are always written by WriteXml, so both are read back
			// here as attributes on the action element.
			Enable = XmlSerializationHelper.ReadBoolAttribute(reader, attrEnable, null, true);

			int telephonyOptionsInt = XmlSerializationHelper.ReadIntAttribute(reader, attrTelephonyOptions, null, true);
			// The integer is checked against the defined enum values before the cast, so an
			// out-of-range number throws instead of becoming an undefined mode.
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_LYNCTELEPHONYMODE_ENUM), telephonyOptionsInt);
			TelephonyOptions = (ADM_LYNCTELEPHONYMODE_ENUM)telephonyOptionsInt;
		}

		protected override bool ReadXmlSubElement(XmlReader reader, object state)
		{
			// The base class gets the first chance to consume the element; each branch below
			// returns true only after it has read its own element.
			if (base.ReadXmlSubElement(reader, state))
			{
				return true;
			}

			if (reader.IsStartElement(tagPool, XmlSerializationHelper.AdaxesCoreNamespace))
			{
				Pool = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagSipAddress, XmlSerializationHelper.AdaxesCoreNamespace))
			{
				SipAddress = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagLineUri, XmlSerializationHelper.AdaxesCoreNamespace))
			{
				LineUri = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagLineServerUri, XmlSerializationHelper.AdaxesCoreNamespace))
			{
				LineServerUri = reader.ReadString();
				return true;
			}

			if (reader.IsStartElement(tagVoicePolicy, XmlSerializationHelper.AdaxesCoreNamespace))
			{
				VoicePolicy = ReadPolicy(reader, tagVoicePolicy);
				return true;
			}

			if (reader.IsStartElement(tagDialPlanPolicy, XmlSerializationHelper.AdaxesCoreNamespace))
			{
				DialPlanPolicy = ReadPolicy(reader, tagDialPlanPolicy);
				return true;
			}

			// Matched by name alone, with no namespace argument, in the same way
			// SerializePoliciesToXml writes the wrapper with WriteStartElement(tagPolicies).
			if (reader.IsStartElement(tagPolicies))
			{
				// The helper reads every child "policy" element and then moves past the wrapper's
				// end tag, leaving the reader where the caller expects it.
				Policies = DeserializePoliciesFromXml(reader);
				return true;
			}

			// Returning false tells the caller this element belongs to no known member.
			return false;
		}

		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return xsdTypeQualifiedName; }
		}

		protected override string CurrentVersion
		{
			get { return currentVersion; }
		}

		#endregion SerializableActionBase Overrides

		#region Protected Methods

		protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
		{
			if (operationTypes == null)
			{
				throw new ArgumentNullException("operationTypes");
			}
			// The generic name is always added, followed by exactly one direction-specific name
			// chosen by Enable; for example, Enable = false gives "enable or disable for lync" and
			// "disable for lync".
			operationTypes.Add("enable or disable for lync");
			operationTypes.Add(Enable ? "enable for lync" : "disable for lync");
		}

		protected override object ExecuteAction(IAdmTop targetObject)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			// The base check runs before the cast, so checks on the target happen before any Lync
			// call is made.
			CheckTargetObject(targetObject, false);

			// Lync calls are made only through IAdmLyncOps3; a target without it fails with
			// InvalidCastException, and the message names the interface.
			IAdmLyncOps3 lyncOps = targetObject as IAdmLyncOps3;
			if (lyncOps == null)
			{
				throw new InvalidCastException(string.Format(
					CultureInfo.CurrentCulture, Resources.Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
					typeof(IAdmLyncOps3)));
			}

			// SipAddress is resolved here without a custom retriever. Its warnings become
			// execution log events instead of joining the list used by
			// ResolveContainedValueReferences.
			if (!string.IsNullOrEmpty(SipAddress))
			{
				ValueReferencesHelper referencesHelper = new ValueReferencesHelper
				(Resources.Strings.ErrorInvalidReferenceInLyncSipAddressTemplate,
					 Resources.Strings.ErrorInvalidReferencesInLyncSipAddressTemplate,
					 Resources.Strings.ErrorEmptyLyncSipAddressAfterResolvingReferencesTemplate);

				SipAddress = referencesHelper.ResolveValueReference(SipAddress, targetObject, null);

				// Each warning becomes its own Warning log entry and is raised through
				// OnExecutionEventOccur, so execution goes on after invalid references.
				if (referencesHelper.Warnings.Length > 0)
				{
					foreach (string warning in referencesHelper.Warnings)
					{
						AdmExecutionLogEntry entry = new AdmExecutionLogEntry(
							1, MessageType.Warning, warning, null);
						OnExecutionEventOccur(new ExecutionEventOccurEventArgs(entry));
					}
				}
			}

			if (Enable)
			{
				// Passes every setting, including ones the telephony mode may not use and a null
				// Policies array; checking them is left to LyncEnable3.
				lyncOps.LyncEnable3(
					Pool,
					SipAddress,
					TelephonyOptions,
					LineUri,
					LineServerUri,
					Policies,
					VoicePolicy,
					DialPlanPolicy);
			}
			else
			{
				// Disabling takes no arguments, so pool, SIP, telephony and policy settings are
				// ignored on this path.
				lyncOps.LyncDisable();
			}

			// The action produces no result object; only the call's side effects and any warnings
			// matter.
			return null;
		}

		protected override void ResolveContainedValueReferences(IAdmTop targetObject,
			IPropertyValueRetriever customRetriever, List<string> warnings)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			if (warnings == null)
			{
				throw new ArgumentNullException("warnings");
			}

			// The base class resolves its own references first; the two URIs below are then
			// resolved with the caller's customRetriever, and their warnings are added to the
			// shared list.
			base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);

			// Null or empty URIs are skipped, so no "empty after resolving" error is produced for
			// a value that was never set.
			if (!string.IsNullOrEmpty(LineUri))
			{
				ValueReferencesHelper referencesHelper = new ValueReferencesHelper
				(Resources.Strings.ErrorInvalidReferenceInLyncLineUriTemplate,
					 Resources.Strings.ErrorInvalidReferencesInLyncLineUriTemplate,
					 Resources.Strings.ErrorEmptyLyncLineUriAfterResolvingReferencesTemplate);

				// Overwrites LineUri in place with the resolved text; any later resolution sees
				// the resolved value and not the original template.
				LineUri = referencesHelper.ResolveValueReference(LineUri, targetObject, customRetriever);

				if (referencesHelper.Warnings.Length > 0)
				{
					warnings.AddRange(referencesHelper.Warnings);
				}
			}

			if (!string.IsNullOrEmpty(LineServerUri))
			{
				ValueReferencesHelper referencesHelper = new ValueReferencesHelper
				(Resources.Strings.ErrorInvalidReferenceInLyncLineServerUriTemplate,
					 Resources.Strings.ErrorInvalidReferencesInLyncLineServerUriTemplate,
					 Resources.Strings.ErrorEmptyLyncLineServerUriAfterResolvingReferencesTemplate);

				LineServerUri = referencesHelper.ResolveValueReference(LineServerUri, targetObject, customRetriever);

				if (referencesHelper.Warnings.Length > 0)
				{
					warnings.AddRange(referencesHelper.Warnings);
				}
			}
		}

		#endregion Protected Methods

		#region DisplayData


		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");

			string operationName;
			// Picks one of three name forms: the actor's own account, a named user (used only when
			// ObjTypeFormat is off), or a generic template filled with the target's display name.
			if (context.IsTargetObjectOwnAccount)
			{
				operationName = Enable
					? Resources.ActionNameTemplates.LyncEnableOwnAccountCapitalized
					: Resources.ActionNameTemplates.LyncDisableOwnAccountCapitalized;
			}
			else if (!context.ObjTypeFormat && context.IsTargetObjectOfType("user"))
			{
				string template = Enable
					? Resources.ActionNameTemplates.LyncEnableUserAccountCapitalizedTemplate
					: Resources.ActionNameTemplates.LyncDisableUserAccountCapitalizedTemplate;

				// Gets the user's display name without extra options for the user-specific
				// template.
				string objectName = context.DisplayDataHelper.GetObjectDisplayName(
									context.TargetObject, ObjectDisplayNameOptions.None);

				operationName = string.Format(CultureInfo.CurrentCulture, template, objectName);
			}
			else
			{
				string template = Enable
					? Resources.ActionNameTemplates.LyncEnablePresentCapitalizedTemplate
					: Resources.ActionNameTemplates.LyncDisablePresentCapitalizedTemplate;

				operationName = string.Format(
					CultureInfo.CurrentCulture, template, context.GetTargetObjectDisplayName());
			}

			if (Enable)
			{
				StringBuilder parametersStr = new StringBuilder();
				// When enabling, the name gets a parenthesized list: pool and SIP always, then
				// optional telephony details and policies, for example "(pool, SIP, telephony,
				// line URI, policy1, policy2)".
				parametersStr.Append("(");

				// canBeUnavailable is true, so an empty pool or SIP address still shows as the
				// not-available text rather than being dropped.
				string poolValue = PrepareValueForOperationName(context, Pool, canBeUnavailable: true);

				string poolTemplate = Resources.ActionNameTemplates.LyncEnablePoolInfoTemplate;
				string poolStr = string.Format(
					CultureInfo.CurrentCulture, poolTemplate, poolValue);
				parametersStr.Append(poolStr);

				string sipAddressValue = PrepareValueForOperationName(context, SipAddress, canBeUnavailable: true);

				string sipAddressTemplate = Resources.ActionNameTemplates.LyncEnableSipUriInfoTemplate;
				string sipAddressStr = string.Format(
					CultureInfo.CurrentCulture, sipAddressTemplate, sipAddressValue);
				// The SIP part and the telephony part get their ", " separators here, while each
				// policy string already starts with its own.
				parametersStr.AppendFormat(CultureInfo.CurrentCulture, ", {0}", sipAddressStr);

				string telephonyStr = GetTelephonyInfoForOperationName(context);
				if (telephonyStr != null)
				{
					parametersStr.AppendFormat(CultureInfo.CurrentCulture, ", {0}", telephonyStr);
				}
				// GetPoliciesInfoForOperationName returns each entry with a leading ", ", so it is
				// appended without adding a separator.
				string policiesStr = GetPoliciesInfoForOperationName(context);
				if (policiesStr != null)
				{
					parametersStr.Append(policiesStr);
				}

				parametersStr.Append(")");

				// The parameter list follows the operation name after one space; with Enable
				// false, the bare name from above is used as it is.
				operationName += " " + parametersStr.ToString();
			}

			context.ResultBuilder.SetPrimaryItem(operationName);
		}

		#endregion DisplayData

		#region Properties

		/// <summary>
		/// Gets or sets XML serialized list of Lync policies to apply when enabling a user.
		/// </summary>
		[DirectorySerializableMember("adm-LyncPolicies")]
		public string LyncPolicies
		{
			// The getter serializes the shared policies field to an XML string each time it is
			// read, returning null when there are none; the setter replaces the field with
			// whatever the string parses to.
			get { return SerializePoliciesToXml(policies); }
			set { policies = DeserializePoliciesFromXml(value); }
		}

		/// <summary>
		/// Gets or sets XML serialized "Voice Policy" for the user.
		/// </summary>
		[DirectorySerializableMember("adm-LyncVoicePolicy")]
		public string LyncVoicePolicy
		{
			// The fragment's root element is tagVoicePolicy, which DeserializePolicyFromXml
			// searches for when the string is read back.
			get { return SerializePolicyToXml(voicePolicy, tagVoicePolicy); }
			set { voicePolicy = DeserializePolicyFromXml(value, tagVoicePolicy); }
		}

		/// <summary>
		/// Gets or sets XML serialized "Dial Plan" for the user.
		/// </summary>
		[DirectorySerializableMember("adm-LyncDialPlanPolicy")]
		public string LyncDialPlanPolicy
		{
			get { return SerializePolicyToXml(dialPlanPolicy, tagDialPlanPolicy); }
			set { dialPlanPolicy = DeserializePolicyFromXml(value, tagDialPlanPolicy); }
		}

		#endregion Properties

		#region Private Methods

		/// <summary>
		/// Returns null for null or empty values unless canBeUnavailable is set, in which case the
		/// unencoded not-available text is used. Non-empty values are encoded, and both kinds are
		/// then passed through EnclosePropertyValue.
		/// </summary>
		private static string PrepareValueForOperationName(BuildDisplayDataContext context, string value, bool canBeUnavailable = false)
		{
			string preparedValue;
			if (string.IsNullOrEmpty(value))
			{
				if (!canBeUnavailable)
				{
					return null;
				}
				// This resource text skips EncodeText and goes straight to EnclosePropertyValue.
				preparedValue = Resources.Strings.NotAvailable;
			}
			else
			{
				preparedValue = context.Formatter.EncodeText(value);
			}

			return context.Formatter.EnclosePropertyValue(preparedValue);
		}

		private string GetTelephonyInfoForOperationName(BuildDisplayDataContext context)
		{
			// Note: we should print the information in the Lync wizard order to allow the operator
			// to understand its information.

			ADM_LYNCTELEPHONYMODE_ENUM telephonyType = TelephonyOptions;
			// Mode NONE adds no telephony part at all; the caller checks for null and then adds no
			// separator.
			if (telephonyType == ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_NONE)
			{
				return null;
			}

			StringBuilder telephonyInfoStr = new StringBuilder();

			string telephonyName = GetTelephonyTypeName(TelephonyOptions);
			string telephonyNameStr = PrepareValueForOperationName(context, telephonyName);
			string telephonyNameTemplate = Resources.ActionNameTemplates.LyncEnableTelephonyTemplate;
			string proprertyStr = string.Format(
				CultureInfo.CurrentCulture, telephonyNameTemplate, telephonyNameStr);
			telephonyInfoStr.Append(proprertyStr);

			// Audio/video disabled shows only the mode name; line URIs and policies are never
			// listed for it.
			if (telephonyType == ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_AVDISABLED)
			{
				// Nothing else for this type.
				return telephonyInfoStr.ToString();
			}

			// Line URI
			string lineUriStr = PrepareValueForOperationName(context, LineUri);
			// The line URI appears only if it is set, since this call does not use
			// canBeUnavailable.
			if (lineUriStr != null)
			{
				string lineUriTemplate = Resources.ActionNameTemplates.LyncEnableLineUriTemplate;
				proprertyStr = string.Format(
					CultureInfo.CurrentCulture, lineUriTemplate, lineUriStr);
				telephonyInfoStr.AppendFormat(CultureInfo.CurrentCulture, ", {0}", proprertyStr);
			}

			// Line Server URI, if needed.
			if (telephonyType == ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROL ||
				telephonyType == ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROLONLY)
			{
				// The line server URI is listed only for the two remote call control modes; for
				// example, PC2PC with both URIs set lists only the line URI.
				string lineServerUriStr = PrepareValueForOperationName(context, LineServerUri);
				if (lineServerUriStr != null)
				{
					string lineServerUriTemplate = Resources.ActionNameTemplates.LyncEnableLineServerUriTemplate;
					proprertyStr = string.Format(
						CultureInfo.CurrentCulture, lineServerUriTemplate, lineServerUriStr);
					telephonyInfoStr.AppendFormat(CultureInfo.CurrentCulture, ", {0}", proprertyStr);
				}
			}

			// If enterprice voice, policies.
			if (telephonyType == ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_ENTVOICE)
			{
				// Voice policy.
				if (VoicePolicy != null)
				{
					// The voice and dial plan policies are listed only for enterprise voice, each
					// prefixed with ", ", in the order voice and then dial plan.
					string policyInfoStr = GetPolicyInfoForOperationName(VoicePolicy, context);
					telephonyInfoStr.AppendFormat(CultureInfo.CurrentCulture, ", {0}", policyInfoStr);
				}
				// Dial plan policy.
				if (DialPlanPolicy != null)
				{
					string policyInfoStr = GetPolicyInfoForOperationName(DialPlanPolicy, context);
					telephonyInfoStr.AppendFormat(CultureInfo.CurrentCulture, ", {0}", policyInfoStr);
				}
			}

			return telephonyInfoStr.ToString();
		}

		private static string GetTelephonyTypeName(ADM_LYNCTELEPHONYMODE_ENUM telephonyType)
		{
			switch (telephonyType)
			{
				case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_AVDISABLED:
					return Resources.ActionNameTemplates.LyncTelephonyNameAvdisabled;
				case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_PC2PC:
					return Resources.ActionNameTemplates.LyncTelephonyNamePcToPc;
				case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_ENTVOICE:
					return Resources.ActionNameTemplates.LyncTelephonyNameEntVoice;
				case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROL:
					return Resources.ActionNameTemplates.LyncTelephonyNameRemoteCallControl;
				case ADM_LYNCTELEPHONYMODE_ENUM.ADM_LYNCTELEPHONYMODE_REMOTECALLCONTROLONLY:
					return Resources.ActionNameTemplates.LyncTelephonyNameRemoteCallControlOnly;
			}
			// A value outside the listed cases, NONE included, maps to the not-available text
			// instead of throwing.
			return Resources.Strings.NotAvailable;
		}

		private string GetPoliciesInfoForOperationName(BuildDisplayDataContext context)
		{
			// The caller checks for null here; a null or empty array adds nothing to the parameter
			// list.
			if (policies.IsNullOrEmpty())
			{
				return null;
			}

			// Note: we should print policies in the Lync wizard order to allow the operator
			// to understand its information.

			StringBuilder policiesStr = new StringBuilder();

			foreach (IAdmLyncPolicy policy in policies)
			{
				string policyStr = GetPolicyInfoForOperationName(policy, context);

				// Every element gets a leading ", ", including null elements, which add just ", "
				// because GetPolicyInfoForOperationName returns an empty string for them.
				policiesStr.AppendFormat(CultureInfo.CurrentCulture, ", {0}", policyStr);
			}

			return policiesStr.ToString();
		}

		private static string GetPolicyInfoForOperationName(IAdmLyncPolicy policy, BuildDisplayDataContext context)
		{
			if (policy == null)
			{
				return string.Empty;
			}

			string policyTypeStr = GetPolicyTypeName(policy.Type);
			// An empty identity gives null here, and string.Format renders a null argument as
			// empty, so the result is "Type: " followed by nothing.
			string identityStr = PrepareValueForOperationName(context, policy.Identity);

			return string.Format(CultureInfo.CurrentCulture, "{0}: {1}", policyTypeStr, identityStr);
		}

		private static string GetPolicyTypeName(ADM_LYNCPOLICY_ENUM policyType)
		{
			switch (policyType)
			{
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CONFERENCING:
					return Resources.ActionNameTemplates.LyncPolicyNameConferencing;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENTVERSION:
					return Resources.ActionNameTemplates.LyncPolicyNameClientVersion;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PIN:
					return Resources.ActionNameTemplates.LyncPolicyNamePin;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_EXTERNALACCESS:
					return Resources.ActionNameTemplates.LyncPolicyNameExternalAccess;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_ARCHIVING:
					return Resources.ActionNameTemplates.LyncPolicyNameArchiving;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_LOCATION:
					return Resources.ActionNameTemplates.LyncPolicyNameLocation;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_MOBILITY:
					return Resources.ActionNameTemplates.LyncPolicyNameMobility;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_PERSISTENTCHAT:
					return Resources.ActionNameTemplates.LyncPolicyNamePersistentChat;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_CLIENT:
					return Resources.ActionNameTemplates.LyncPolicyNameClient;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_VOICE:
					return Resources.ActionNameTemplates.LyncPolicyNameVoice;
				case ADM_LYNCPOLICY_ENUM.ADM_LYNCPOLICY_DIALPLAN:
					return Resources.ActionNameTemplates.LyncPolicyNameDialPlan;
			}

			// An unlisted policy type shows the not-available text instead of a blank name.
			return Resources.Strings.NotAvailable;
		}

		private static string SerializePolicyToXml(IAdmLyncPolicy policy, string xmlTag)
		{
			if (policy == null)
			{
				return null;
			}

			// Produces a single element with no XML declaration and no indentation, so the string
			// can be stored directly as a directory attribute value.
			using (MemoryStream ms = new MemoryStream())
			{
				XmlWriterSettings ws = new XmlWriterSettings();
				ws.Encoding = Encoding.UTF8;
				ws.OmitXmlDeclaration = true;
				ws.Indent = false;
				ws.CheckCharacters = false;

				byte[] resultBytes;
				using (XmlWriter writer = XmlWriter.Create(ms, ws))
				{
					WritePolicy(writer, policy, xmlTag);
				}
				// The bytes are read only after the writer's using block has ended, because
				// disposing the writer flushes the buffered XML into the stream.
				resultBytes = ms.ToArray();

				return Encoding.UTF8.GetString(resultBytes);
			}
		}

		private static string SerializePoliciesToXml(IAdmLyncPolicy[] policies)
		{
			if (policies.IsNullOrEmpty())
			{
				return null;
			}

			using (MemoryStream ms = new MemoryStream())
			{
				// Unlike SerializePolicyToXml, these settings keep the default XML declaration in
				// front of the "policies" element.
				XmlWriterSettings ws = new XmlWriterSettings();
				ws.Encoding = Encoding.UTF8;
				ws.Indent = false;
				ws.CheckCharacters = false;

				byte[] resultBytes;
				using (XmlWriter writer = XmlWriter.Create(ms, ws))
				{
					SerializePoliciesToXml(policies, writer);
				}
				resultBytes = ms.ToArray();

				return Encoding.UTF8.GetString(resultBytes);
			}
		}

		private static void SerializePoliciesToXml(IAdmLyncPolicy[] policies, XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Nothing to do if policies are empty.
			if (policies.IsNullOrEmpty())
			{
				return;
			}

			// The wrapper is written only for a non-empty array; DeserializePoliciesFromXml
			// returns null when the wrapper has no "policy" child.
			writer.WriteStartElement(tagPolicies);

			foreach (IAdmLyncPolicy policy in policies)
			{
				// Null entries are skipped, so a deserialized array can be shorter than the array
				// that was written.
				if (policy != null)
				{
					WritePolicy(writer, policy, tagPolicy);
				}
			}

			writer.WriteEndElement();
		}

		private static IAdmLyncPolicy DeserializePolicyFromXml(string xml, string xmlTag)
		{
			if (xml.IsNullOrEmpty())
			{
				return null;
			}

			using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			{
				XmlReaderSettings rs = new XmlReaderSettings();
				rs.ValidationType = ValidationType.None;
				rs.IgnoreComments = true;
				rs.CheckCharacters = false;

				using (XmlReader reader = XmlReader.Create(ms, rs))
				{
					// The reader is moved onto the first element with this tag, which is the
					// fragment's root in strings made by SerializePolicyToXml. If it is not found,
					// ReadPolicy sees no matching start element and returns null.
					reader.ReadToDescendant(xmlTag);
					return ReadPolicy(reader, xmlTag);
				}
			}
		}

		private static IAdmLyncPolicy[] DeserializePoliciesFromXml(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return null;
			}

			using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			{
				XmlReaderSettings rs = new XmlReaderSettings();
				rs.ValidationType = ValidationType.None;
				rs.IgnoreComments = true;
				rs.CheckCharacters = false;

				using (XmlReader reader = XmlReader.Create(ms, rs))
				{
					// Looks for the "policies" wrapper, even when it is preceded by an XML
					// declaration, before the shared reader-based overload takes over.
					reader.ReadToDescendant(tagPolicies);
					return DeserializePoliciesFromXml(reader);
				}
			}
		}

		private static IAdmLyncPolicy[] DeserializePoliciesFromXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// The reader must be on the wrapper's start tag; otherwise nothing is consumed and
			// null is returned.
			if (!reader.IsStartElement(tagPolicies))
			{
				return null;
			}

			// An empty wrapper has no "policy" child and yields null, matching the way WriteXml
			// and LyncPolicies treat an empty array.
			if (!reader.ReadToDescendant(tagPolicy))
			{
				return null;
			}

			List<IAdmLyncPolicy> policies = new List<IAdmLyncPolicy>();
			do
			{
				// ReadPolicy reads only attributes and does not move the reader, so
				// ReadToNextSibling does the advancing and stops at the wrapper's end tag when no
				// sibling is left.
				IAdmLyncPolicy policy = ReadPolicy(reader, tagPolicy);
				policies.Add(policy);
			}
			while (reader.ReadToNextSibling(tagPolicy));

			// Go to next element after policies.
			reader.Read();

			// The list always holds at least one entry at this point, since the first "policy"
			// element was found before the loop.
			return policies.Count > 0 ? policies.ToArray() : null;
		}

		private static void WritePolicy(XmlWriter writer, IAdmLyncPolicy policy, string xmlTag)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			if (policy == null)
			{
				throw new ArgumentNullException("policy");
			}

			// Each policy is an empty element: type as an integer attribute and identity as a
			// string attribute, with no child content.
			writer.WriteStartElement(xmlTag);
			XmlSerializationHelper.WriteIntAttribute(writer, attrPolicyType, null, (int)policy.Type);
			writer.WriteAttributeString(attrPolicyIdentity, policy.Identity);
			writer.WriteEndElement();
		}

		private static IAdmLyncPolicy ReadPolicy(XmlReader reader, string xmlTag)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// The object is created before the element check, but it is returned only when the
			// reader really is on the expected tag.
			AdmLyncPolicy policy = new AdmLyncPolicy();

			if (!reader.IsStartElement(xmlTag))
			{
				return null;
			}

			int policyTypeInt = XmlSerializationHelper.ReadIntAttribute(
				reader, attrPolicyType, XmlSerializationHelper.AdaxesCoreNamespace, true);
			// The type integer is checked against the defined policy types before the cast, so an
			// unknown value throws instead of creating an undefined type.
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_LYNCPOLICY_ENUM), policyTypeInt);
			policy.Type = (ADM_LYNCPOLICY_ENUM)policyTypeInt;

			policy.Identity = XmlSerializationHelper.ReadStringAttribute(
				reader, attrPolicyIdentity, XmlSerializationHelper.AdaxesCoreNamespace, true);

			return policy;
		}

		#endregion

		#region Data Fields

		/// <summary>
		/// These backing fields are shared by the public properties, both XML paths and the display
		/// code; policies, voicePolicy and dialPlanPolicy are read and written directly by the
		/// string-serialized properties.
		/// </summary>
		private bool enable;
		private string pool;
		private string sipAddress;
		private ADM_LYNCTELEPHONYMODE_ENUM telephonyOptions;
		private string lineUri;
		private string lineServerUri;
		private IAdmLyncPolicy[] policies;
		private IAdmLyncPolicy voicePolicy;
		private IAdmLyncPolicy dialPlanPolicy;

		/// <summary>
		/// The qualified type name returned both by GetSchema and by the XsdTypeQualifiedName
		/// override.
		/// </summary>
		private static readonly XmlQualifiedName xsdTypeQualifiedName =
			new XmlQualifiedName("LyncEnableDisableAction", XmlSerializationHelper.AdaxesCoreNamespace);

		/// <summary>
		/// Reported through CurrentVersion to the base serialization class.
		/// </summary>
		private const string currentVersion = "1.0";

		/// <summary>
		/// Attribute names: the first two go on the action element, the last two on each policy
		/// element.
		/// </summary>
		private const string attrEnable = "lyncEnable";
		private const string attrTelephonyOptions = "lyncTelephonyOptions";
		private const string attrPolicyType = "type";
		private const string attrPolicyIdentity = "identity";

		/// <summary>
		/// Child element names used by WriteXml and ReadXmlSubElement; "policies" wraps repeated
		/// "policy" elements, and the voice and dial plan tags name the single policy elements.
		/// </summary>
		private const string tagPool = "lyncPool";
		private const string tagSipAddress = "lyncSipAddress";
		private const string tagLineUri = "lyncLineUri";
		private const string tagLineServerUri = "lyncLineServerUri";
		private const string tagPolicies = "policies";
		private const string tagPolicy = "policy";
		private const string tagVoicePolicy = "lyncVoicePolicy";
		private const string tagDialPlanPolicy = "lyncDialPlanPolicy";

		private const string xsdType = "LyncEnableDisableAction";
		#endregion
	}
}
