/*
 * Describes an action that activates, modifies or deactivates an Office 365 account. The operation
 * kind is serialized as an integer XML attribute. The account settings (location, sign-in block,
 * licenses and their service assignments) live in the inherited property list and are loaded into
 * and saved from an AdmO365AccountProperties object. Value-reference resolution, command creation
 * and execution each load these properties and, for activation, force the modification flags to
 * match the values, before saving them back. Operation names start from a template picked by
 * operation kind, tense and capitalization. For specific formats with modifications, grouped
 * location, sign-in and license details follow, as plain text or as enclosed additional data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Provides information about the action of modifying an O365 account.
	/// </summary>
	[DirectorySerializable]
	[XmlSchemaProvider("GetSchema")]
	[ComVisible(true)]
	public class ModifyO365AccountAction : SetPropertiesAction, IAdmModifyO365AccountAction2
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyO365AccountAction"/> class.
		/// </summary>
		public ModifyO365AccountAction()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyO365AccountAction"/> class.
		/// </summary>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">if set to <c>true</c> [pipelined].</param>
		public ModifyO365AccountAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{ }

		/// <summary>
		/// Gets the operation.
		/// </summary>
		/// <value>The operation.</value>
		[DirectorySerializableMember("adm-O365AccountOperationType")]
		public ADM_O365ACCOUNT_OPERATION_ENUM Operation
		{
			// Selects both the template family used for the operation name and the activation-only
			// flag adjustments.
			get { return operation; }
			set { operation = value; }
		}


		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <value>
		/// The properties.
		/// </value>
		[Obsolete("Property Properties is deprecated, use IAdmModifyO365AccountAction.Properties2" +
			"instead.")]
		public IAdmO365AccountProperties Properties
		{
			// The getter loads licenses from registered SKUs through InitLicenses instead of from
			// registered licenses; the setter goes through Properties2.
			get { return DeserializeO365AccountPropertiesOld(PropertyList, false); }
			set { Properties2 = value; }
		}

		/// <summary>
		/// Gets or sets the properties2.
		/// </summary>
		/// <value>
		/// The properties2.
		/// </value>
		public IAdmO365AccountProperties Properties2
		{
			// Each read builds a new properties object from PropertyList; the list is written only
			// by this setter, so edits to a returned object need to be assigned back.
			get { return DeserializeO365AccountProperties(PropertyList, false); }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Converts any interface implementation into the concrete type so it can be saved
				// into the list.
				AdmO365AccountProperties properties =
					AdmO365AccountProperties.ToAdmO365AccountProperties(value);

				// replace empty initial password with unicode password control to be able to clear
				// the password
				if (string.IsNullOrEmpty(properties.InitialPassword))
				{
					properties.InitialPassword = "%unicodePwd%";
				}

				properties.SaveToPropertyList(PropertyList, false);
			}
		}

		/// <summary>
		/// Checks for the interface existence.
		/// </summary>
		public void PingIAdmModifyO365AccountAction2()
		{
			// This method is used by Com+ Automations to check for interface
			// existence for late bindings.
		}

		/// <summary>
		/// Gets the XML type qualified name.
		/// </summary>
		/// <value>The XML type qualified name.</value>
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get { return XsdTypeName; }
		}

		/// <summary>
		/// Gets the current version.
		/// </summary>
		/// <value>The current version.</value>
		protected override string CurrentVersion
		{
			get { return Version; }
		}

		/// <summary>
		/// This method is used to provide the XML-schema that represents the
		/// complex type for the <see cref="ModifyO365AccountAction"/>.
		/// </summary>
		/// <param name="schemas">An <see cref="XmlSchemaSet"/> of schemas instances.</param>
		/// <returns>
		/// An <see cref="XmlQualifiedName"/> of the complex type provided by the method.
		/// </returns>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			// Registers the shared core schema and returns the qualified type name that the
			// XmlSchemaProvider attribute expects.
			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return XsdTypeName;
		}

		/// <summary>
		/// This method is used by <b>System.XMl</b> serialization infrastructure and
		/// helps to serialize the class using the information provided with overloaded members.
		/// </summary>
		/// <param name="reader">An XML reader.</param>
		public override void ReadXml(System.Xml.XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			// The integer is cast straight to the enum, so an unknown value is stored as is and
			// only fails later, when a name template is chosen.
			operation = (ADM_O365ACCOUNT_OPERATION_ENUM)
				XmlSerializationHelper.ReadIntAttribute(reader, OperationAttr, null, false);

			base.ReadXml(reader);
		}

		/// <summary>
		/// This method is used by <b>System.XMl</b> serialization infrastructure and
		/// helps to serialize the class using the information provided with overloaded members.
		/// </summary>
		/// <param name="writer">An XML writer.</param>
		public override void WriteXml(System.Xml.XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// XmlWriter requires attributes to be written before any child content of the element,
			// so this comes before base.WriteXml.
			XmlSerializationHelper.WriteIntAttribute(writer, OperationAttr, null, (int)operation);

			base.WriteXml(writer);
		}

		internal override string GetOperationNameImpl(BuildOperationNameContext context,
			AdmPropertyList propertyListCopy)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			if (propertyListCopy == null)
			{
				throw new ArgumentNullException("propertyListCopy");
			}

			// Entry removal is enabled only on the caller's copy, so the action's own PropertyList
			// is left untouched.
			AdmO365AccountProperties properties =
				DeserializeO365AccountProperties(propertyListCopy, true);
			return GetModifyO365AccountOperationName(properties, context);
		}

		protected override void ResolveContainedInPropertyListValueReferences(IAdmTop targetObject,
			IPropertyValueRetriever customRetriver, List<string> warnings)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			if (warnings == null)
			{
				throw new ArgumentNullException("warnings");
			}

			AdmO365AccountProperties properties =
				DeserializeO365AccountProperties(PropertyList, true);

			// Recorded before resolution because afterwards an empty literal location cannot be
			// told apart from a reference that resolved to empty.
			bool locationValueReferencePresent =
				ValueReferenceExpression.ContainsValueReferences(properties.Location);

			// Saving the adjusted flags first means the list that base resolution works on already
			// carries the activation rules.
			properties = AdjustPropertiesToOperationType(properties);
			properties.SaveToPropertyList(PropertyList, false);

			// In deferred mode, some value references may not be resolved here and will be lost.
			// To avoid loss in this case, reset back the Modification Enable flags
			// if the value is set to empty.
			base.ResolveContainedInPropertyListValueReferences(targetObject,
				customRetriver, warnings);

			// Re-read because base resolution has replaced the references in PropertyList with
			// their values.
			properties = DeserializeO365AccountProperties(PropertyList, true);

			// check location
			if (locationValueReferencePresent && string.IsNullOrEmpty(properties.Location))
			{
				warnings.Add(ActionNameTemplates.ResolveValRefsInO365AccountLocationIsEmpty);

				// Only activation drops an empty resolved location; for the other operations the
				// flag is kept, so the location is applied as empty.
				if (Operation == ADM_O365ACCOUNT_OPERATION_ENUM.ADM_O365ACCOUNTOPERATION_ACTIVATE)
				{
					properties.LocationModificationEnabled = false;
				}
			}

			properties.SaveToPropertyList(PropertyList, false);
		}

		protected override object ExecuteAction(IAdmTop targetObject,
			AdmPropertyList propertyListCopy)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			if (propertyListCopy == null)
			{
				throw new ArgumentNullException("propertyListCopy");
			}

			// Workaround to fix the situation when activating an O365 account having Signin-Blocked
			// property set to true. 
			// When saving the property, Modification Enable flag was not set. This resulted in
			// doing nothing on the property which was left at its original value.
			// Setting the property to false and its Modification Enable flag to true fixes this.
			AdmO365AccountProperties properties =
				DeserializeO365AccountProperties(propertyListCopy, true);
			if (Operation == ADM_O365ACCOUNT_OPERATION_ENUM.ADM_O365ACCOUNTOPERATION_ACTIVATE &&
				!properties.SignInBlockedModificationEnabled)
			{
				properties.SignInBlocked = false;
				properties.SignInBlockedModificationEnabled = true;
			}

			// The adjusted properties go back into the copy, which base.ExecuteAction then applies
			// to the target.
			properties.SaveToPropertyList(propertyListCopy, true);

			return base.ExecuteAction(targetObject, propertyListCopy);
		}

		public override ICommand ToCommand(IAdmTop targetObject, CommandSender sender,
			ClientContext context)
		{
			if (targetObject == null)
			{
				throw new ArgumentNullException("targetObject");
			}

			// Reads without removing entries so this action stays reusable; only the new command's
			// list receives the adjusted properties.
			AdmO365AccountProperties properties =
				DeserializeO365AccountProperties(PropertyList, false);
			properties = AdjustPropertiesToOperationType(properties);

			IAdmObject pipelinedObject =
				AdsiHelper.GetPipelined<IAdmObject>((IAdmObject)targetObject, false);

			// The new action keeps this instance's client context and pipelined setting, plus the
			// operation and custom description copied below.
			ModifyO365AccountAction command =
				new ModifyO365AccountAction(ClientContext, Pipelined);

			command.Operation = Operation;
			command.CustomDescription = CustomDescription;

			properties.SaveToPropertyList(command.PropertyList, true);

			return new Command(command, pipelinedObject, sender, context);
		}

		private static AdmO365AccountProperties DeserializeO365AccountProperties(
			IAdmPropertyList propertyList, bool removePropertyEntries)
		{
			AdmO365AccountProperties properties = new AdmO365AccountProperties();

			IAdmO365License[] licenses = AdmO365ContainerHelper.GetAllRegisteredLicenses(true);

			properties.Licenses = licenses;

			properties.LoadFromPropertyList(propertyList, removePropertyEntries);

			return properties;
		}

		[Obsolete("Method DeserializeO365AccountPropertiesOld is deprecated, use" +
			"DeserializeO365AccountProperties instead.")]
		private static AdmO365AccountProperties DeserializeO365AccountPropertiesOld(
			IAdmPropertyList propertyList, bool removePropertyEntries)
		{
			AdmO365AccountProperties properties = new AdmO365AccountProperties();

			IAdmO365SkuInfo[] skus = AdmO365ContainerHelper.GetRegisteredSkus(true);

			properties.InitLicenses(skus);

			properties.LoadFromPropertyList(propertyList, removePropertyEntries);

			return properties;
		}

		private AdmO365AccountProperties AdjustPropertiesToOperationType(
			AdmO365AccountProperties properties)
		{
			// For activation, a non-empty location is always applied, and each license's
			// modification flag is set to match Assigned. Example: Assigned=false with the flag on
			// turns the flag off, so activation only assigns licenses and never removes them.
			// Other operations pass through unchanged.
			if (operation == ADM_O365ACCOUNT_OPERATION_ENUM.ADM_O365ACCOUNTOPERATION_ACTIVATE)
			{
				if (!string.IsNullOrEmpty(properties.Location))
				{
					properties.LocationModificationEnabled = true;
				}
				foreach (IAdmO365License license in properties.Licenses)
				{
					if (license.Assigned && !license.AssignedModificationEnabled)
					{
						license.AssignedModificationEnabled = true;
					}
					else if (!license.Assigned && license.AssignedModificationEnabled)
					{
						license.AssignedModificationEnabled = false;
					}
				}
			}

			return properties;
		}

		private string GetModifyO365AccountOperationName(AdmO365AccountProperties properties,
			BuildOperationNameContext context)
		{
			// Computed first because it is either returned alone or used as the prefix of the
			// detailed name.
			string basicOerationNameForLicense = GetModifyO365AccountGeneralOperationName(context);

			// Applying the same adjustment here makes the name describe what command creation and
			// resolution would actually apply.
			properties = AdjustPropertiesToOperationType(properties);

			if (context.FormatWrapper.IsGeneral)
			{
				return basicOerationNameForLicense;
			}

			// A specific format with nothing to change still gets only the general name.
			if (!properties.ContainsModifications)
			{
				return basicOerationNameForLicense;
			}

			// this formatter creates metadata for building operation names for modified objects
			DescriptionItemGroup generalInfo =
				new DescriptionItemGroup(ActionNameTemplates.General);

			if (properties.LocationModificationEnabled)
			{
				generalInfo.Items.Add(FormatLocationModification(properties.Location, context));
			}

			if (properties.SignInBlockedModificationEnabled)
			{
				generalInfo.Items.Add(
					FormatSignInBlockedModification(properties.SignInBlocked, context));
			}

			DescriptionItemGroup licensesInfo =
				new DescriptionItemGroup(ActionNameTemplates.O365Licenses);

			// Revoking all licenses replaces the per-license items entirely.
			if (properties.RevokeAllLicenses)
			{
				licensesInfo.Items.Add(ActionNameTemplates.O365RevokeAllLicenses);
			}
			else
			{
				foreach (IAdmO365License license in properties.Licenses)
				{
					if (license.AssignedModificationEnabled)
					{
						// An enabled-for-modification license is described by its assign or remove
						// template; any service changes follow in parentheses, as "item
						// (services)".
						string sourceTemplate = license.Assigned
							?
							ActionNameTemplates.O365EnableLicenseTemplate
							:
							ActionNameTemplates.O365DisableLicenseTemplate;

						string itemValue = string.Format(CultureInfo.CurrentCulture, sourceTemplate,
							context.Formatter.EnclosePropertyName(license.Sku.DisplayName));

						string serviceModificationDescription =
							BuildServiceModificationsDescription(license, context);

						string completeItemValue;
						if (string.IsNullOrEmpty(serviceModificationDescription))
						{
							completeItemValue = itemValue;
						}
						else
						{
							completeItemValue = string.Format(CultureInfo.CurrentCulture,
								"{0} ({1})", itemValue, serviceModificationDescription);
						}

						licensesInfo.Items.Add(completeItemValue);
					}
				}
			}

			StringBuilder descriptionBuilder = new StringBuilder();

			// format output for additional data
			if (context.FormatWrapper.IsSpecificInfoInAdditionalData)
			{
				if (generalInfo.Items.Count > 0)
				{
					descriptionBuilder.Append(generalInfo.FormatAdditionalDataGroup(
						context.Formatter));
				}

				if (licensesInfo.Items.Count > 0)
				{
					descriptionBuilder.Append(licensesInfo.FormatAdditionalDataGroup(
						context.Formatter));
				}

				return string.Format(CultureInfo.CurrentCulture, "{0} {1}",
					basicOerationNameForLicense, context.Formatter.EncloseAdditionalData(
					descriptionBuilder.ToString()));
			}

			// Format output for text data
			if (generalInfo.Items.Count > 0)
			{
				descriptionBuilder.Append(generalInfo.FormatItems(context.Formatter));
			}
			if (licensesInfo.Items.Count > 0)
			{
				if (descriptionBuilder.Length > 0)
				{
					descriptionBuilder.Append(context.Formatter.GetSeparator());
				}
				descriptionBuilder.Append(licensesInfo.FormatItems(context.Formatter));
			}

			// If neither group got any items, the result ends with ": " and nothing after it.
			return string.Format(CultureInfo.CurrentCulture, "{0}: {1}",
				basicOerationNameForLicense, descriptionBuilder);
		}

		private static string FormatLocationModification(string location,
			BuildOperationNameContext context)
		{
			// An empty location is described as clearing the property; any other value is
			// described as setting it.
			if (string.IsNullOrEmpty(location))
			{
				return string.Format(CultureInfo.CurrentCulture,
					ActionNameTemplates.ClearPropertyPresentSpecific,
					context.Formatter.EnclosePropertyName(ActionNameTemplates.Office365Location));
			}

			return string.Format(CultureInfo.CurrentCulture,
				ActionNameTemplates.SetPropertyPresentSpecific,
				context.Formatter.EnclosePropertyName(ActionNameTemplates.Office365Location),
				context.Formatter.EnclosePropertyValue(location));
		}

		private static string FormatSignInBlockedModification(bool signInValue,
			BuildOperationNameContext context)
		{
			// True means sign-in is blocked.
			string status = signInValue
				? ActionNameTemplates.O365SignInStatusBlocked
				: ActionNameTemplates.O365SignInStatusAllowed;

			return string.Format(CultureInfo.CurrentCulture,
				ActionNameTemplates.SetPropertyPresentSpecific,
				context.Formatter.EnclosePropertyName(ActionNameTemplates.O365SignInStatus),
				context.Formatter.EnclosePropertyValue(status));
		}

		private string GetModifyO365AccountGeneralOperationName(BuildOperationNameContext context)
		{
			string objectName;
			// An empty or null name from the context is shown as the not-available text.
			if (string.IsNullOrEmpty(context.ObjectName))
			{
				objectName = Strings.NotAvailable;
			}
			else
			{
				objectName = context.ObjectName;
			}
			// The specific flag is removed so that template selection depends only on the
			// continuous and capitalized bits.
			ADM_ACTIONNAMEFORMAT_ENUM format = context.FormatWrapper.ConvertToGeneralFormat();

			string operationNameTemplate = GetModifyO365AccountGeneralOperationNameTemplate(format);

			return string.Format(CultureInfo.CurrentCulture, operationNameTemplate, objectName);
		}

		private string GetModifyO365AccountGeneralOperationNameTemplate(
			ADM_ACTIONNAMEFORMAT_ENUM format)
		{
			ActionNameFormatWrapper formatWrapper = new ActionNameFormatWrapper(format);

			// An operation value outside the three known kinds throws ArgumentOutOfRangeException.
			switch (operation)
			{
				case ADM_O365ACCOUNT_OPERATION_ENUM.ADM_O365ACCOUNTOPERATION_ACTIVATE:
					return GetActivateO365AccountOperationNameTemplate(formatWrapper);

				case ADM_O365ACCOUNT_OPERATION_ENUM.ADM_O365ACCOUNTOPERATION_MODIFY:
					return GetModifyO365AccountPropertiesOperationNameTemplate(formatWrapper);

				case ADM_O365ACCOUNT_OPERATION_ENUM.ADM_O365ACCOUNTOPERATION_DEACTIVATE:
					return GetDeactivateO365AccountOperationNameTemplate(formatWrapper);

				default:
					throw new ArgumentOutOfRangeException("format");
			}
		}

		private static string GetActivateO365AccountOperationNameTemplate(
			ActionNameFormatWrapper formatWrapper)
		{
			// IsPresent is true exactly when the continuous bit is clear, so one of the two
			// branches always returns a template.
			if (formatWrapper.IsContinuous)
			{
				if (formatWrapper.IsCapitalized)
				{
					return ActionNameTemplates.ActivateO365AccountContinuousCapitalized;
				}
				else
				{
					return ActionNameTemplates.ActivateO365AccountContinuous;
				}
			}
			else if (formatWrapper.IsPresent)
			{
				if (formatWrapper.IsCapitalized)
				{
					return ActionNameTemplates.ActivateO365AccountPresentCapitalized;
				}
				else
				{
					return ActionNameTemplates.ActivateO365AccountPresent;
				}
			}

			throw new ArgumentException(Strings.ErrorActionNameFormatInvalid);
		}

		private static string GetModifyO365AccountPropertiesOperationNameTemplate(
			ActionNameFormatWrapper formatWrapper)
		{
			if (formatWrapper.IsContinuous)
			{
				if (formatWrapper.IsCapitalized)
				{
					return ActionNameTemplates.ModifyO365AccountContinuousCapitalized;
				}
				else
				{
					return ActionNameTemplates.ModifyO365AccountContinuous;
				}
			}
			else if (formatWrapper.IsPresent)
			{
				if (formatWrapper.IsCapitalized)
				{
					return ActionNameTemplates.ModifyO365AccountPresentCapitalized;
				}
				else
				{
					return ActionNameTemplates.ModifyO365AccountPresent;
				}
			}

			throw new ArgumentException(Strings.ErrorActionNameFormatInvalid);
		}

		private static string GetDeactivateO365AccountOperationNameTemplate(
			ActionNameFormatWrapper formatWrapper)
		{
			if (formatWrapper.IsContinuous)
			{
				if (formatWrapper.IsCapitalized)
				{
					return ActionNameTemplates.DeactivateO365AccountContinuousCapitalized;
				}
				else
				{
					return ActionNameTemplates.DeactivateO365AccountContinuous;
				}
			}
			else if (formatWrapper.IsPresent)
			{
				if (formatWrapper.IsCapitalized)
				{
					return ActionNameTemplates.DeactivateO365AccountPresentCapitalized;
				}
				else
				{
					return ActionNameTemplates.DeactivateO365AccountPresent;
				}
			}

			throw new ArgumentException(Strings.ErrorActionNameFormatInvalid);
		}

		/// <summary>
		/// Returns null when there is no license, no service list, or no service with modification
		/// enabled; the caller then leaves out the parentheses.
		/// </summary>
		private static string BuildServiceModificationsDescription(IAdmO365License license,
			BuildOperationNameContext context)
		{
			if (license == null)
			{
				return null;
			}

			// The cast throws InvalidCastException for a license that does not implement
			// IAdmO365License2.
			IAdmO365ServiceAssignment[] serviceAssignments =
				((IAdmO365License2)license).Services;
			if (serviceAssignments == null || serviceAssignments.Length == 0)
			{
				return null;
			}

			// Both lists are created lazily, so null means no service of that kind was found.
			List<IAdmO365ServiceAssignment> enableAssignments = null;
			List<IAdmO365ServiceAssignment> disableAssignments = null;

			foreach (IAdmO365ServiceAssignment serviceAssignment in serviceAssignments)
			{
				if (serviceAssignment != null && serviceAssignment.AssignedModificationEnabled)
				{
					if (serviceAssignment.Assigned)
					{
						if (enableAssignments == null)
						{
							enableAssignments = new List<IAdmO365ServiceAssignment>();
						}
						enableAssignments.Add(serviceAssignment);
					}
					else
					{
						if (disableAssignments == null)
						{
							disableAssignments = new List<IAdmO365ServiceAssignment>();
						}
						disableAssignments.Add(serviceAssignment);
					}
				}
			}

			if (enableAssignments == null && disableAssignments == null)
			{
				return null;
			}

			// Example: services A and B enabled and C disabled give "<enable prefix> A and B,
			// <disable prefix> C".
			StringBuilder buider = new StringBuilder();
			if (enableAssignments != null)
			{
				buider.Append(ActionNameTemplates.O365EnableServicesPrefix);
				buider.Append(' ');
				BuildServiceModificationsDescription(enableAssignments, context, buider);
			}

			if (disableAssignments != null)
			{
				if (enableAssignments != null)
				{
					buider.Append(", ");
				}

				buider.Append(ActionNameTemplates.O365DisableServicesPrefix);
				buider.Append(' ');
				BuildServiceModificationsDescription(disableAssignments, context, buider);
			}

			return buider.ToString();
		}

		private static void BuildServiceModificationsDescription(
			List<IAdmO365ServiceAssignment> services, BuildOperationNameContext context,
			StringBuilder builder)
		{
			// Joins names in list style: with three items, i=1 appends ", " and i=2 appends " and
			// ", giving "A, B and C"; two items give "A and B"; one item gives "A".
			for (int i = 0; i < services.Count; ++i)
			{
				if (i > 0)
				{
					// Use "and" before last element
					if (i == services.Count - 1)
					{
						builder.Append(' ');
						builder.Append(Strings.And);
						builder.Append(' ');
					}
					else
					{
						builder.Append(", ");
					}
				}

				IAdmO365ServiceAssignment service = services[i];

				// Each display name is enclosed as a property value by the context's formatter.
				builder.Append(context.Formatter.EnclosePropertyValue(
					service.Service.ServiceDisplayName));
			}
		}

		private static readonly XmlQualifiedName XsdTypeName = new XmlQualifiedName(
			"ModifyO365AccountAction", "http://vendor.example/adaxes");

		private ADM_O365ACCOUNT_OPERATION_ENUM operation;

		private const string Version = "1.0";

		private const string OperationAttr = "operation";
	}
}
