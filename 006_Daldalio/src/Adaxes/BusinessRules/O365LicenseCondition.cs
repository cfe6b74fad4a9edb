/*
 * Implements a business-rule condition that checks a command's target against the Office 365
 * licenses of its matching account. Test builds a case-insensitive set of enabled service names
 * from the tenant tied to the target, then decides by condition type: any service enabled, none
 * enabled, or a per-service list of required or disallowed states joined by AND or OR. That
 * per-service list is built lazily from the registered services and is stored in the directory as
 * names prefixed with '+' or '-'. The same list drives the plain and XML descriptions. A nested
 * accessor lets the account lookup read the target's properties through the condition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.BusinessRules;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessRules
{
	[ComVisible(true), Guid("05F03C6F-F08F-4D30-B56E-34215CD74790")]
	[DirectorySerializable]
	public class O365LicenseCondition : ConditionBase, IAdmO365LicenseCondition
	{
		private ADM_O365ACCOUNT_CONDITION_TYPE_ENUM conditionType;
		private ADM_LOGICALOPERATION_ENUM logicalOperator;
		/// <summary>
		/// Stays null until ServiceRequirementsList first builds it; both setters replace it, so it
		/// is not reused across loads.
		/// </summary>
		private List<AdmO365ServiceStateRequirement> serviceRequirementsList;
		/// <summary>
		/// Serialized entries start with one of these two characters: '+' means the service must be
		/// enabled and '-' means it must not be.
		/// </summary>
		private const char EnabledServiceStatePrefix = '+';
		private const char DisabledServiceStatePrefix = '-';

		private IO365ApiFactory apiFactory;

		public O365LicenseCondition()
			: this((IO365ApiFactory)O365ApiFactory.Instance, null, false)
		{ }

		public O365LicenseCondition(ClientContext clientContext, bool pipelined)
			: this((IO365ApiFactory)O365ApiFactory.Instance, clientContext, pipelined)
		{ }

		/// <summary>
		/// Lets a caller supply the API factory; the public constructors pass the shared
		/// O365ApiFactory instance.
		/// </summary>
		internal O365LicenseCondition(IO365ApiFactory apiFactory, ClientContext clientContext, bool pipelined)
			: base(clientContext, pipelined)
		{
			this.apiFactory = apiFactory;
		}

		[DirectorySerializableMember("adm-ConditionType", DefaultValue = ADM_O365ACCOUNT_CONDITION_TYPE_ENUM.ADM_O365ACCOUNT_CONDITION_TYPE_IsEnabled)]
		public ADM_O365ACCOUNT_CONDITION_TYPE_ENUM ConditionType
		{
			get
			{
				return this.conditionType;
			}
			set
			{
				this.conditionType = value;
			}
		}

		[DirectorySerializableMember("adm-ConditionLogicalOperation", DefaultValue = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)]
		public ADM_LOGICALOPERATION_ENUM LogicalOperator
		{
			get
			{
				return this.logicalOperator;
			}
			set
			{
				this.logicalOperator = value;
			}
		}

		public IAdmO365ServiceStateRequirement[] ServiceRequirements
		{
			get
			{
				// Each call returns a new array, so replacing its slots never changes the stored
				// list.
				var array = new IAdmO365ServiceStateRequirement[this.ServiceRequirementsList.Count];

				for (int i = 0; i < this.ServiceRequirementsList.Count; i++)
					array[i] = this.ServiceRequirementsList[i];

				return array;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				// Replaces the whole list with the converted non-null items. Registered services
				// missing from the input are dropped, not kept as disabled entries. An empty array
				// leaves an empty, non-null list, so no rebuilding happens later.
				this.serviceRequirementsList = new List<AdmO365ServiceStateRequirement>(value.Length);

				foreach (var item in value)
				{
					if (item == null)
						continue;

					this.serviceRequirementsList.Add(AdmO365ServiceStateRequirement.ToAdmRequirement(item));
				}
			}
		}

		protected override string[] GetInvolvedProperties()
		{
			return null;
		}

		#region Object

		/// <summary>
		/// Reading ServiceRequirementsList on either object may first build its list. The lists are
		/// compared item by item in order, so the same requirements in a different order count as
		/// unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(obj, this))
				return true;

			if (!base.Equals(obj))
				return false;

			O365LicenseCondition condition = obj as O365LicenseCondition;
			if (condition == null)
				return false;

			if (this.ConditionType != condition.ConditionType)
				return false;

			if (this.LogicalOperator != condition.LogicalOperator)
				return false;

			if (this.ServiceRequirementsList.Count != condition.ServiceRequirementsList.Count)
				return false;

			for (int i = 0; i < this.ServiceRequirementsList.Count; i++)
			{
				if (!(object.Equals(this.ServiceRequirementsList[i], condition.ServiceRequirementsList[i])))
					return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			int result = base.GetHashCode();

			// Combines the same fields Equals compares, using multiply-by-397-and-xor. The result
			// depends on list order, which keeps it consistent with Equals.
			result = (result * 397) ^ conditionType.GetHashCode();
			result = (result * 397) ^ logicalOperator.GetHashCode();

			foreach (var item in this.ServiceRequirementsList)
				result = (result * 397) ^ item.GetHashCode();

			return result;
		}

		#endregion

		#region ConditionBase

		public override string WhatIsChecked
		{
			get
			{
				return ConditionNameTemplates.O365LicenseConditionWhatIsChecked;
			}
		}

		public override string GetDescription(string objectName)
		{
			return this.GetDescriptionImpl(objectName, /*forXml=*/false);
		}

		public override string GetDescriptionXml(string objectName)
		{
			return FormattedMessageXml.BuildDocument(this.GetDescriptionImpl(objectName, /*forXml=*/true));
		}

		/// <summary>
		/// When no tenant or no account is found, the enabled set is empty, so IsEnabled yields
		/// false and IsNotEnabled yields true.
		/// </summary>
		public override bool Test(ICommand command)
		{
			if (command == null)
				throw new ArgumentNullException("command");

			HashSet<string> enabledServices = this.GetEnabledO365Services(command);

			switch (this.ConditionType)
			{
				case ADM_O365ACCOUNT_CONDITION_TYPE_ENUM.ADM_O365ACCOUNT_CONDITION_TYPE_IsEnabled:
					return (enabledServices.Count > 0);

				case ADM_O365ACCOUNT_CONDITION_TYPE_ENUM.ADM_O365ACCOUNT_CONDITION_TYPE_IsNotEnabled:
					return (enabledServices.Count == 0);

				case ADM_O365ACCOUNT_CONDITION_TYPE_ENUM.ADM_O365ACCOUNT_CONDITION_TYPE_ServiceSpecific:
					return this.TestServiceSpecificConditionType(enabledServices);

				default:
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
						ConditionNameTemplates.ErrorConditionTypeNotSupportedTemplate, this.ConditionType));
			}
		}

		#endregion

		[DirectorySerializableMember("adm-O365ServiceStateRequirements")]
		internal string[] ServiceRequirementsInternal
		{
			get
			{
				// Only enabled requirements that have a service are written. State true becomes
				// "+Name" and false becomes "-Name", so requirements for "A" (true) and "B"
				// (false) serialize as ["+A", "-B"].
				var values = new List<string>(this.ServiceRequirementsList.Count);

				foreach (var requirement in this.ServiceRequirementsList)
				{
					if (requirement.Enabled && requirement.Service != null)
					{
						char prefix = requirement.ServiceState ? EnabledServiceStatePrefix : DisabledServiceStatePrefix;
						values.Add(prefix + requirement.Service.ServiceName);
					}
				}

				return values.ToArray();
			}
			set
			{
				// The case-insensitive sets collapse names that differ only in case. Entries that
				// are null, a lone prefix character, or start with any other character are
				// skipped.
				var requiredServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				var disallowedServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

				if (value != null)
				{
					foreach (var srvStateAsString in value)
					{
						if (srvStateAsString == null || srvStateAsString.Length <= 1)
						{
							continue;
						}

						switch (srvStateAsString[0])
						{
							case EnabledServiceStatePrefix:
								requiredServices.Add(srvStateAsString.Substring(1));
								break;

							case DisabledServiceStatePrefix:
								disallowedServices.Add(srvStateAsString.Substring(1));
								break;
						}
					}
				}

				// Clearing the field makes the next access rebuild the list from the registered
				// services, which are then marked against the parsed sets. With input
				// {"+A","-B","+Z"} and registered A, B, C: A becomes required, B disallowed, C
				// disabled, and Z is appended as required.
				this.serviceRequirementsList = null;

				foreach (AdmO365ServiceStateRequirement item in this.ServiceRequirementsList)
				{
					if (item.Service != null)
					{
						// The required set is checked first, so a registered name listed as both
						// "+A" and "-A" ends up required. Matched names are removed so only
						// unregistered names remain for the loops below.
						if (requiredServices.Contains(item.Service.ServiceName))
						{
							item.Enabled = true;
							item.ServiceState = true;
							requiredServices.Remove(item.Service.ServiceName);
						}
						else if (disallowedServices.Contains(item.Service.ServiceName))
						{
							item.Enabled = true;
							item.ServiceState = false;
							disallowedServices.Remove(item.Service.ServiceName);
						}
						else
						{
							item.Enabled = false;
							item.ServiceState = false;
						}
					}
				}

				// Names that match no registered service still get an entry, built from the name
				// alone, so they survive the next save.
				foreach (var itemAsString in requiredServices)
				{
					var item = new AdmO365ServiceStateRequirement(new AdmO365Service(itemAsString, false, false), false);
					item.Enabled = true;
					item.ServiceState = true;

					this.ServiceRequirementsList.Add(item);
				}

				foreach (var itemAsString in disallowedServices)
				{
					var item = new AdmO365ServiceStateRequirement(new AdmO365Service(itemAsString, false, false), false);
					item.Enabled = true;
					item.ServiceState = false;

					this.ServiceRequirementsList.Add(item);
				}
			}
		}

		/// <summary>
		/// On first access, creates one requirement per registered service as returned by
		/// AdmO365ContainerHelper. Every later read returns the same list until a setter replaces
		/// it.
		/// </summary>
		private List<AdmO365ServiceStateRequirement> ServiceRequirementsList
		{
			get
			{
				if (this.serviceRequirementsList == null)
				{
					var registeredServices = AdmO365ContainerHelper.GetRegisteredServices(false);
					this.serviceRequirementsList = new List<AdmO365ServiceStateRequirement>(registeredServices.Length);

					foreach (var service in registeredServices)
					{
						var item = new AdmO365ServiceStateRequirement(service, true);
						this.serviceRequirementsList.Add(item);
					}
				}

				return this.serviceRequirementsList;
			}
		}

		private string GetDescriptionImpl(string objectName, bool forXml)
		{
			var xmlEncoder = new XmlEncoder();
			// The finally block closes the encoder on every path, including the early returns in
			// the switch.
			try
			{
				// The name is encoded only for XML output; the plain text keeps it as given.
				if (forXml && !string.IsNullOrEmpty(objectName))
					objectName = xmlEncoder.XmlElementTextEncode(objectName);

				switch (this.ConditionType)
				{
					case ADM_O365ACCOUNT_CONDITION_TYPE_ENUM.ADM_O365ACCOUNT_CONDITION_TYPE_IsEnabled:
						return GetIsLicensedDescription(objectName);

					case ADM_O365ACCOUNT_CONDITION_TYPE_ENUM.ADM_O365ACCOUNT_CONDITION_TYPE_IsNotEnabled:
						return GetIsNotLicensedDescription(objectName);

					case ADM_O365ACCOUNT_CONDITION_TYPE_ENUM.ADM_O365ACCOUNT_CONDITION_TYPE_ServiceSpecific:
						return this.GetServiceSpecificDescription(objectName, forXml, xmlEncoder);

					default:
						return Strings.NotAvailable;
				}
			}
			finally
			{
				xmlEncoder.Close();
			}
		}

		private static string GetIsLicensedDescription(string objectName)
		{
			// A null or empty name selects the template text that has no placeholder for a name.
			if (string.IsNullOrEmpty(objectName))
			{
				return ConditionNameTemplates.O365LicenseConditionIsLicensedNoName;
			}

			return string.Format(CultureInfo.CurrentCulture, ConditionNameTemplates.O365LicenseConditionIsLicensedWithNameTemplate, objectName);
		}

		private static string GetIsNotLicensedDescription(string objectName)
		{
			if (string.IsNullOrEmpty(objectName))
			{
				return ConditionNameTemplates.O365LicenseConditionIsNotLicensedNoName;
			}

			return string.Format(CultureInfo.CurrentCulture, ConditionNameTemplates.O365LicenseConditionIsNotLicensedWithNameTemplate, objectName);
		}

		private string GetServiceSpecificDescription(string objectName, bool forXml, XmlEncoder xmlEncoder)
		{
			var enabledServices = new List<IAdmO365Service>();
			var disabledServices = new List<IAdmO365Service>();

			// This reads the field directly rather than the property, so describing never builds
			// the list. A list that was never loaded gives two empty groups and therefore the
			// not-available text.
			if (this.serviceRequirementsList != null)
			{
				foreach (var srvState in this.serviceRequirementsList)
				{
					if (srvState.Enabled)
					{
						if (srvState.ServiceState)
						{
							enabledServices.Add(srvState.Service);
						}
						else
						{
							disabledServices.Add(srvState.Service);
						}
					}
				}
			}

			string enabledList = null;
			if (enabledServices.Count != 0)
			{
				enabledList = JoinServices(enabledServices,
					this.LogicalOperator,
					forXml,
					xmlEncoder,
					ConditionNameTemplates.O365LicenseConditionIsEnabledTemplate,
					ConditionNameTemplates.O365LicenseConditionAreEnabledTemplate);
			}

			string disabledList = null;
			if (disabledServices.Count != 0)
			{
				disabledList = JoinServices(disabledServices,
					this.LogicalOperator,
					forXml,
					xmlEncoder,
					ConditionNameTemplates.O365LicenseConditionIsDisabledTemplate,
					ConditionNameTemplates.O365LicenseConditionAreDisabledTemplate);
			}

			string licenseInfo;
			// With AND, enabled A and B, and disabled C, this joins the multi-service enabled
			// phrase for "A and B", the operator word, and the single-service disabled phrase for
			// "C".
			if (enabledList != null && disabledList != null)
			{
				StringBuilder builder = new StringBuilder();
				builder.Append(enabledList);
				builder.Append(' ');
				builder.Append(GetLogicalOperatorName(this.LogicalOperator));
				builder.Append(' ');
				builder.Append(disabledList);

				licenseInfo = builder.ToString();
			}
			else if (enabledList != null)
			{
				licenseInfo = enabledList;
			}
			else if (disabledList != null)
			{
				licenseInfo = disabledList;
			}
			else
			{
				return Strings.NotAvailable;
			}

			if (string.IsNullOrEmpty(objectName))
				return licenseInfo;

			return string.Format(CultureInfo.CurrentCulture, ConditionNameTemplates.O365LicenseConditionForTemplate, licenseInfo, objectName);
		}

		/// <summary>
		/// Joins display names with the operator word. For ["A","B","C"] with OR, the text is "A or
		/// B or C". That text fills the single-service template whenever there is one service or
		/// the operator is OR; only AND with two or more services uses the multi-service template.
		/// </summary>
		private static string JoinServices(List<IAdmO365Service> services,
			ADM_LOGICALOPERATION_ENUM logicalOperator,
			bool forXml,
			XmlEncoder xmlEncoder,
			string singleServiceTemplate,
			string multipleServiceTemplate)
		{
			string logicalOperatorName = GetLogicalOperatorName(logicalOperator);

			StringBuilder builder = new StringBuilder();

			for (int i = 0; i < services.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(' ');
					builder.Append(logicalOperatorName);
					builder.Append(' ');
				}

				string serviceDisplayName = services[i].ServiceDisplayName;
				// Each display name is encoded separately, so the operator words between them are
				// inserted unencoded.
				if (forXml)
					serviceDisplayName = xmlEncoder.XmlElementTextEncode(serviceDisplayName);

				builder.Append(serviceDisplayName);
			}

			if (services.Count == 1 || logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
				return string.Format(CultureInfo.CurrentCulture, singleServiceTemplate, builder);
			else
				return string.Format(CultureInfo.CurrentCulture, multipleServiceTemplate, builder);
		}

		/// <summary>
		/// Any operator other than OR or AND yields the not-available text, which then appears in
		/// the description.
		/// </summary>
		private static string GetLogicalOperatorName(ADM_LOGICALOPERATION_ENUM logicalOperator)
		{
			string result;
			switch (logicalOperator)
			{
				case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR:
					result = ConditionNameTemplates.LogicalOperatorOr;
					break;
				case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND:
					result = ConditionNameTemplates.LogicalOperatorAnd;
					break;
				default:
					result = Strings.NotAvailable;
					break;
			}

			return result;
		}

		private bool TestServiceSpecificConditionType(HashSet<string> enabledServices)
		{
			// The result stays null until the first enabled requirement, so a list with no enabled
			// requirements passes. AND starts at true and stops at the first unmet requirement; OR
			// starts at false and stops at the first met one.
			bool? result = null;
			bool isAnd = this.logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;

			foreach (var requirement in this.ServiceRequirementsList)
			{
				if (requirement.Enabled)
				{
					if (!result.HasValue)
						result = isAnd;
					
					bool meetsRequirement;
					// Membership ignores case because the enabled set uses OrdinalIgnoreCase. For
					// example, with OR, requirements "+A" and "-B", and enabled {B}, neither is
					// met and the result is false.
					if (requirement.ServiceState)
						meetsRequirement = enabledServices.Contains(requirement.Service.ServiceName);
					else
						meetsRequirement = !enabledServices.Contains(requirement.Service.ServiceName);

					if (isAnd)
					{
						if (meetsRequirement)
							continue;

						// In case of 'And' logical operator we break on 'false'
						result = false;
						break;
					}
					else
					{
						if (meetsRequirement)
						{
							// In case of 'Or' logical operator we break on 'true'
							result = true;
							break;
						}
					}
				}
			}

			return result.HasValue ? result.Value : true;
		}

		private HashSet<string> GetEnabledO365Services(ICommand command)
		{
			// Collects names of enabled services across every license of the account. A service
			// enabled under two licenses is counted once, ignoring case.
			var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			// Get tenant where we need to look for the user licenses
			O365Tenant tenant = O365TenantManager.Instance.GetAssociatedTenant(command.TargetObject);
			if (tenant == null)
			{
				// We could get a null tenant in case there's no active tenant
				return result;
			}

			// A tenant without credentials is an error here, whereas a missing tenant or a missing
			// account just means that no services are enabled.
			if (tenant.Credential == null)
			{
				throw new InvalidOperationException(
					string.Format(CultureInfo.CurrentCulture,
						ConditionNameTemplates.ErrorCheckO365LicenseConditionNoTenantCredentialsTemplate,
						tenant.Name));
			}

			var accountInfoProvider = new O365AccountInfoProvider(this.apiFactory, tenant);

			var accountePropertiesAccessor = new ConditionAssociatedObjectPropertyAccessor(this, command);

			var accountInfo = accountInfoProvider.GetO365Account(accountePropertiesAccessor);
			if (accountInfo == null)
			{
				// The user could be in your Active Directory but not synchronized with Office 365
				return result;
			}

			foreach (var license in accountInfo.Licenses)
			{
				foreach (var service in license.Services)
				{
					if (service.Enabled)
					{
						result.Add(service.ServiceName);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Supplies the target's identifying attributes to the account lookup. Most values are read
		/// through the condition's GetPropertyValues for this command, while the object path and
		/// the object come straight from the command's target.
		/// </summary>
		private class ConditionAssociatedObjectPropertyAccessor : AssociatedObjectPropertyAccessor
		{
			private ConditionBase condition;
			private ICommand command;

			public ConditionAssociatedObjectPropertyAccessor(ConditionBase condition, ICommand command)
			{
				this.command = command;
				this.condition = condition;
			}

			public override Adsi.AdsPath AdsPath
			{
				get
				{
					return this.command.TargetObject.ObjectInfo.Path;
				}
			}

			public override System.Collections.IList GetProxyAddresses()
			{
				return this.condition.GetPropertyValues(this.command, "proxyAddresses");
			}

			public override string GetMail()
			{
				return this.GetPropertyValue<string>("mail");
			}

			public override string GetUserPrincipalName()
			{
				return this.GetPropertyValue<string>("userPrincipalName");
			}

			public override string GetSamAccountName()
			{
				return this.GetPropertyValue<string>("sAMAccountName");
			}

			public override string GetDisplayName()
			{
				return this.GetPropertyValue<string>("displayName");
			}

			public override string GetName()
			{
				return this.GetPropertyValue<string>("name");
			}

			public override Guid? GetO365ObjectId()
			{
				// The ID is stored as raw bytes. Passing an array that is not 16 bytes long to the
				// Guid constructor throws ArgumentException.
				byte[] value = this.GetPropertyValue<byte[]>("adm-O365ObjectId");
				if (value == null)
					return null;

				return new Guid(value);
			}

			public override void SaveO365ObjectId(Guid? newValue)
			{
				byte[] value = null;
				// A null ID stays a null value, so the Put below writes an empty value for the
				// attribute.
				if (newValue != null)
					value = ((Guid)newValue).ToByteArray();

				try
				{
					// Binds a separate object for the target and commits only the adm-O365ObjectId
					// attribute through SetInfoEx.
					var targetObj = Adsi.AdmObjectBinder.BindToObject(this.command.TargetObject.ObjectInfo.Path, null, false, null);
					((Interop.Adsi.IADs)targetObj).Put("adm-O365ObjectId", value);
					((Interop.Adsi.IAdmTop)targetObj).SetInfoEx(new object[] { "adm-O365ObjectId" });
				}
				catch (COMException)
				{
					// May throw "Access is denied" if the account doesn't have the permissions to write to it
					// We swallow it as storing the Office 365 object ID is not critical for the scenario.
				}
			}

			public override Adsi.IAdmObject GetAdmObject()
			{
				return (Adsi.IAdmObject)this.command.TargetObject;
			}

			/// <summary>
			/// Only the first value is used. A missing or empty value gives default(T), which is
			/// null for string and byte[]. A value of another type makes the cast throw
			/// InvalidCastException.
			/// </summary>
			private T GetPropertyValue<T>(string propertyName)
			{
				object[] values = this.condition.GetPropertyValues(this.command, propertyName);
				if (values == null || values.Length == 0)
					return default(T);

				return (T)values[0];
			}
		}
	}
}
