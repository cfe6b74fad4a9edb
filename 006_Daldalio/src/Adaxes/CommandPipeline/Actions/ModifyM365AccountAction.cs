using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.CloudServices;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CloudServices;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Microsoft365;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.DisplayData;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// Implements a <see cref="SetPropertiesAction"/> extended with possibility to control Microsoft 365 account.
	/// </summary>
	/// <seealso cref="Daldalio.Adaxes.CommandPipeline.Actions.SetPropertiesAction" />
	/// <seealso cref="Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmModifyM365AccountAction" />
	[DirectorySerializable]
	[ComVisible(true)]
	[XmlSchemaProvider(@"GetSchema")]
	public class ModifyM365AccountAction : SetPropertiesAction, IAdmModifyM365AccountAction
	{
		private static readonly XmlQualifiedName xsdTypeName = new XmlQualifiedName("ModifyM365AccountAction", XmlSerializationHelper.AdaxesNamespace);

		private const string version = "1.0";

		private const string operationAttr = "operation";

		/// <summary>
		/// The operation (activate, modify or deactivate) is stored as an XML attribute and as the
		/// directory member named on Operation.
		/// </summary>
		private ADM_M365ACCOUNT_OPERATION_ENUM operation;

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyM365AccountAction"/> class.
		/// </summary>
		public ModifyM365AccountAction()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ModifyM365AccountAction"/> class.
		/// </summary>
		/// <param name="clientContext">The client context.</param>
		/// <param name="pipelined">if set to <c>true</c> [pipelined].</param>
		public ModifyM365AccountAction(ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{ }

		/// <summary>
		/// Gets or sets a value describing operation to be performed on the Microsoft 365 account.
		/// </summary>
		[DirectorySerializableMember("adm-O365AccountOperationType")]
		public ADM_M365ACCOUNT_OPERATION_ENUM Operation
		{
			get { return operation; }
			set { operation = value; }
		}

		/// <summary>
		/// Gets or sets account properties which should be changed in Microsoft 365.
		/// </summary>
		public IAdmM365AccountProperties Properties
		{
			// Entries are not removed from PropertyList, so reading this property leaves the
			// action's state unchanged.
			get { return DeserializeM365AccountProperties(PropertyList, false); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				AdmM365AccountProperties properties = AdmM365AccountProperties.ToAdmM365AccountProperties(value);
				// An empty initial password is replaced with a value reference to the user's
				// password property before saving.
				if (String.IsNullOrEmpty(properties.InitialPassword))
					properties.InitialPassword = "%unicodePwd%";

				properties.SaveToPropertyList(PropertyList, false);
			}
		}

		/// <summary>
		/// See <see cref="ActionBase.XsdTypeQualifiedName" />.
		/// </summary>
		protected override XmlQualifiedName XsdTypeQualifiedName
		{
			get
			{
				return xsdTypeName;
			}
		}

		/// <summary>
		/// See <see cref="ActionBase.CurrentVersion" />.
		/// </summary>
		protected override string CurrentVersion
		{
			get
			{
				return version;
			}
		}

		/// <summary>
		/// Gets schema XML for <see cref="ComplexTypeMappingAttribute.SchemaProviderMethodName"/>.
		/// </summary>
		/// <param name="schemas">The XML schema set.</param>
		/// <exception cref="ArgumentNullException"><paramref name="schemas" /> is <c>null</c>.</exception>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
				throw new ArgumentNullException("schemas");

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return xsdTypeName;
		}

		/// <summary>
		/// See <see cref="ActionBase.WriteXml" />.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");

			// The attribute is written before base.WriteXml because attributes must precede any
			// child elements the base writes.
			XmlSerializationHelper.WriteIntAttribute(writer, operationAttr, null, (int)operation);
			base.WriteXml(writer);
		}

		/// <summary>
		/// Reads data specific for the <paramref name="reader" /> type from the stream that the <paramref name="reader" />
		/// specifies.
		/// </summary>
		/// <param name="reader">The source of the data.</param>
		/// <param name="state">The optional state object.</param>
		protected override void ReadXmlAttributes(XmlReader reader, object state)
		{
			base.ReadXmlAttributes(reader, state);

			// The attribute is read as required; its integer is cast to the enum without a range
			// check.
			int operationValue = XmlSerializationHelper.ReadIntAttribute(reader, operationAttr, null, false);
			operation = (ADM_M365ACCOUNT_OPERATION_ENUM)operationValue;
		}

		/// <summary>
		/// <para>Updates the state of the action in relation to the value references.</para>
		/// <para>If the action does not have such property (e.g. <c>CreateObjectAction</c>) or none of the
		/// properties contains value references, the method does nothing.</para>
		/// </summary>
		/// <param name="targetObject">
		/// Represents the target object on which the action is going to be performed, or <c>null</c> if the
		/// target object is not available (e.g. because the action is executed on another server).
		/// </param>
		/// <param name="customRetriever">
		/// Represents the custom property value retriever by which the properties should be mapped to the
		/// retrieved values if the custom retriever is supplied. Can be <c>null</c>.
		/// </param>
		/// <param name="warnings">
		/// Represents the collection of warnings describing the reason why properties resolution worsened. Cannot be
		/// <c>null</c>.
		/// </param>
		/// <remarks>
		/// <para>Reasons, why resolving value references in action might fail:</para>
		/// <list type="bullet">
		/// <item><description><c>CreateObjectAction</c> contains value reference in object type</description></item>
		/// </list>
		/// </remarks>
		protected override void ResolveContainedInPropertyListValueReferences(
			IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
		{
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");
			if (warnings == null)
				throw new ArgumentNullException("warnings");

			// Whether Location held a value reference is recorded before resolution, because
			// afterwards the reference text is gone.
			AdmM365AccountProperties properties = DeserializeM365AccountProperties(PropertyList, true);
			bool locationWithValRef = ValueReferenceExpression.ContainsValueReferences(properties.Location);
			// Activation adjustments are saved into the list first, so the base resolver works on
			// the adjusted properties.
			properties = AdjustPropertiesToOperationType(properties);
			properties.SaveToPropertyList(PropertyList, false);
			base.ResolveContainedInPropertyListValueReferences(targetObject, customRetriever, warnings);
			// Re-reading after base resolution picks up the resolved values, and the removed
			// entries are written back below.
			properties = DeserializeM365AccountProperties(PropertyList, true);
			if (locationWithValRef && String.IsNullOrEmpty(properties.Location))
			{
				warnings.Add(ActionNameTemplates.ResolveValRefsInO365AccountLocationIsEmpty);
				// On activation, a location that resolved to empty is dropped from the changes
				// rather than sent as a cleared location.
				if (this.Operation == ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_ACTIVATE)
					properties.LocationModificationEnabled = false;
			}

			properties.SaveToPropertyList(PropertyList, false);
		}

		/// <summary>
		/// <para>Performs the action corresponding to the action node.</para><para> Prior to calling
		/// this method the ADSI property list of the <paramref name="propertyListCopy" /> <b>name</b>
		/// attribute should be set to the target object name.</para>
		/// </summary>
		/// <param name="targetObject"> The target object. Cannot be <c>null</c>. </param>
		/// <param name="propertyListCopy"> The copy of the action property list. Cannot be <c>null</c>. </param>
		/// <exception cref="ArgumentNullException"><paramref name="targetObject" />, or
		/// <paramref name="propertyListCopy" /> is <c>null</c>.</exception>
		/// <exception cref="ArgumentNullException">The <paramref name="targetObject" /> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">Thrown when:<list type="bullet"><item><description> -
		/// <b>name</b> attribute is missing or empty; or</description></item><item><description> -
		/// <paramref name="targetObject" /> does not support the <see cref="IAdmModifyObjectAction" />
		/// interface.</description></item></list></exception>
		protected override object ExecuteAction(IAdmTop targetObject, AdmPropertyList propertyListCopy)
		{
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");
			if (propertyListCopy == null)
				throw new ArgumentNullException("propertyListCopy");

			AdmM365AccountProperties properties = DeserializeM365AccountProperties(propertyListCopy, true);

			#region Update SignIn blocked status modification

			if (this.Operation == ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_ACTIVATE)
			{
				// Activation always unblocks sign-in unless the caller set the sign-in state
				// explicitly.
				if (!properties.SignInBlockedModificationEnabled)
				{
					properties.SignInBlocked = false;
					properties.SignInBlockedModificationEnabled = true;
				}
			}
			else if (this.Operation == ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_DEACTIVATE)
			{
				// workaround for legacy Office 365 accounts which do not contain the corresponding attributes
				var m365Account = targetObject as IAdmM365Account;

				// An account with no object ID is not deactivated: the method returns null and the
				// base action never runs.
				if (m365Account != null && String.IsNullOrEmpty(m365Account.GetMicrosoft365Properties().ObjectId))
					return null;
			}

			#endregion
			
			// Entries removed during deserialization are written back with the adjusted values
			// before the base action runs.
			properties.SaveToPropertyList(propertyListCopy, true);
			return base.ExecuteAction(targetObject, propertyListCopy);
		}

		/// <summary>
		/// See <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmAction.ToCommand"/>.
		/// </summary>
		/// <param name="targetObject">See <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmAction.ToCommand"/>.</param>
		/// <param name="sender">See <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmAction.ToCommand"/>.</param>
		/// <param name="context">See <see cref="Daldalio.Adaxes.Interop.Adsi.IAdmAction.ToCommand"/>.</param>
		public override ICommand ToCommand(IAdmTop targetObject, CommandSender sender, ClientContext context)
		{
			if (targetObject == null)
				throw new ArgumentNullException("targetObject");
			
			AdmM365AccountProperties properties = DeserializeM365AccountProperties(PropertyList, false);
			properties = AdjustPropertiesToOperationType(properties);
			// The command targets the pipelined form of the object, so its execution goes through
			// the pipeline.
			IAdmObject admTarget = AdsiHelper.GetPipelined<IAdmObject>((IAdmObject)targetObject, false);

			// The copy receives only the operation and custom description; its properties come
			// from the adjusted list written below.
			ModifyM365AccountAction action = new ModifyM365AccountAction(this.ClientContext, this.Pipelined)
			{
				Operation = this.Operation,
				CustomDescription = this.CustomDescription,
			};

			properties.SaveToPropertyList(action.PropertyList, true);
			return new Command(action, admTarget, sender, context);
		}

		/// <summary>
		/// See <see cref="ActionBase.BuildOperationDisplayData"/>.
		/// </summary>
		protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
		{
			BuildOperationDisplayDataCore(context);
		}

		/// <summary>
		/// See <see cref="ActionBase.CanOperationNameContainAdditionalData(Daldalio.Adaxes.Adsi.IAdmObject)"/>.
		/// </summary>
		protected override bool CanOperationNameContainAdditionalData(IAdmObject targetObject)
		{
			return true;
		}

		/// <summary>
		/// Licenses are filled with every registered license before loading, so the property list
		/// only sets state on known licenses.
		/// </summary>
		internal static AdmM365AccountProperties DeserializeM365AccountProperties(
			IAdmPropertyList propertyList, bool removePropertyEntries, bool enabledLicensesOnly = true)
		{
			AdmM365AccountProperties properties = new AdmM365AccountProperties();
			// By default only enabled licenses are loaded; display data passes false so that
			// disabled ones are also described.
			IAdmM365License[] allLicenses = AdmM365ContainerHelper.GetAllRegisteredLicenses(enabledLicensesOnly);
			properties.Licenses = allLicenses;
			properties.LoadFromPropertyList(propertyList, removePropertyEntries);

			return properties;
		}

		private AdmM365AccountProperties AdjustPropertiesToOperationType(AdmM365AccountProperties properties)
		{
			// Only activation is adjusted; for modify and deactivate the properties pass through
			// unchanged.
			if (operation == ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_ACTIVATE)
			{
				if (!String.IsNullOrEmpty(properties.Location))
					properties.LocationModificationEnabled = true;

				foreach (IAdmM365License license in properties.Licenses)
				{
					// On activation, a license's assigned state becomes a change exactly when the
					// license is assigned. Assigned licenses are always applied, and unassigned
					// ones are left alone.
					if (license.Assigned && !license.AssignedModificationEnabled)
						license.AssignedModificationEnabled = true;
					else if (!license.Assigned && license.AssignedModificationEnabled)
						license.AssignedModificationEnabled = false;
				}
			}
			return properties;
		}

		internal void BuildOperationDisplayDataCore(BuildDisplayDataContext context)
		{
			ExceptionHelper.ThrowIfNull(context, "context");
			// Deserialization here removes entries, so it runs on a copy to leave the action's own
			// list intact.
			AdmPropertyList propertyListCopy = CreatePropertyList();
			this.PropertyList.CopyTo(propertyListCopy);
			AdmM365AccountProperties properties = DeserializeM365AccountProperties(propertyListCopy, true, false);
			GetModifyM365AccountOperationName(properties, context);
		}

		private void GetModifyM365AccountOperationName(AdmM365AccountProperties properties, BuildDisplayDataContext context)
		{			
			string operationName = GetModifyM365AccountGeneralOperationName(context);
			properties = AdjustPropertiesToOperationType(properties);
			// With no changes, only the general operation name is shown, with no detail groups.
			if (!properties.ContainsModifications)
			{
				context.ResultBuilder.SetPrimaryItem(operationName);
				return;
			}
			OperationItemGroupDto generalPropertiesGroup = BuildGeneralPropertiesGroup(properties, context);
			if (generalPropertiesGroup.Items.Length > 0)
				context.ResultBuilder.AddDetailItemGroup(generalPropertiesGroup);

			ModifyM365LicensesFormatter.BuildDisplayData(properties, context);
			if (!context.ResultBuilder.IsDetailItemsSpecified)
			{
				context.ResultBuilder.SetPrimaryItem(operationName);
				return;
			}
			// In single-line mode a dash separator is appended so the detail items can follow on
			// the same line.
			if (!context.SingleLineFormat)
			{
				context.ResultBuilder.SetPrimaryItem(String.Format(CultureInfo.CurrentCulture, "{0}", operationName));
				return;
			}
			context.ResultBuilder.SetPrimaryItem(String.Format(CultureInfo.CurrentCulture, "{0} - ", operationName));
		}

		internal static OperationItemGroupDto BuildGeneralPropertiesGroup(
			AdmM365AccountProperties properties, BuildDisplayDataContext context)
		{
			OperationItemGroupBuilder generalGroup = context.ResultBuilder.CreateItemGroup(ActionNameTemplates.General);
			if (properties.LocationModificationEnabled)
				generalGroup.AddItem(FormatLocationModification(properties.Location, context));
			if (properties.SignInBlockedModificationEnabled)
				generalGroup.AddItem(FormatSignInBlockedModification(properties.SignInBlocked, context));

			return generalGroup.GetResult();
		}

		private static string FormatLocationModification(string location, BuildDisplayDataContext context)
		{
			if (String.IsNullOrEmpty(location))
			{
				return String.Format(CultureInfo.CurrentCulture,
					ActionNameTemplates.ClearPropertyPresentSpecific,
					context.Formatter.EnclosePropertyName(ActionNameTemplates.Office365Location));
			}
				
			return String.Format(CultureInfo.CurrentCulture,
				ActionNameTemplates.SetPropertyPresentSpecific,
				context.Formatter.EnclosePropertyName(ActionNameTemplates.Office365Location),
				context.Formatter.EnclosePropertyValue(location));
		}

		private static string FormatSignInBlockedModification(bool signInValue, BuildDisplayDataContext context)
		{
			string signInblockedValue = signInValue ?
				ActionNameTemplates.O365SignInStatusBlocked :
				ActionNameTemplates.O365SignInStatusAllowed;

			return String.Format(CultureInfo.CurrentCulture,
				ActionNameTemplates.SetPropertyPresentSpecific,
				context.Formatter.EnclosePropertyName(ActionNameTemplates.O365SignInStatus),
				context.Formatter.EnclosePropertyValue(signInblockedValue));
		}

		private string GetModifyM365AccountGeneralOperationName(BuildDisplayDataContext context)
		{
			string operationNameTemplate;
			switch (operation)
			{
				case ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_ACTIVATE:
					// The own-account text returns at once and takes no target name; the templates
					// set below are filled with the target display name.
					if (context.IsTargetObjectOwnAccount)
						return ActionNameTemplates.ActivateO365OwnAccountCapitalized;
					else if (!context.ObjTypeFormat)
						operationNameTemplate = ActionNameTemplates.ActivateO365AccountTargetObjectDefinedCapitalized;
					else
						operationNameTemplate = ActionNameTemplates.ActivateO365AccountPresentCapitalized;
					break;
				case ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_MODIFY:
					// For modify and deactivate, the "the user" text wins over the own-account
					// text when the object-type format applies to a user.
					if (context.ObjTypeFormat && context.IsTargetObjectOfType("user"))
						return ActionNameTemplates.ModifyO365AccountTheUserCapitalized;
					else if (context.IsTargetObjectOwnAccount)
						return ActionNameTemplates.ModifyO365OwnAccountCapitalized;
					else if (!context.ObjTypeFormat)
						operationNameTemplate = ActionNameTemplates.ModifyO365AccountTargetObjectDefinedCapitalized;
					else
						operationNameTemplate = ActionNameTemplates.ModifyO365AccountPresentCapitalized;
					break;
				case ADM_M365ACCOUNT_OPERATION_ENUM.ADM_M365ACCOUNT_OPERATION_DEACTIVATE:
					if (context.ObjTypeFormat && context.IsTargetObjectOfType("user"))
						return ActionNameTemplates.DeactivateO365AccountTheUserCapitalized;
					else if (context.IsTargetObjectOwnAccount)
						return ActionNameTemplates.DeactivateO365OwnAccountCapitalized;
					else if (!context.ObjTypeFormat)
						operationNameTemplate = ActionNameTemplates.DeactivateO365AccountTargetObjectDefinedCapitalized;
					else
						operationNameTemplate = ActionNameTemplates.DeactivateO365AccountPresentCapitalized;
					break;
				default:
					// Any value outside the three operations, for example one read from XML, fails
					// here when display text is built.
					throw new ArgumentOutOfRangeException(operationAttr);
			}

			return String.Format(CultureInfo.CurrentCulture, operationNameTemplate, context.GetTargetObjectDisplayName());
		}
	}

}
