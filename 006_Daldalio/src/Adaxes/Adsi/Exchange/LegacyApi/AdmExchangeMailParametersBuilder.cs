using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
	/// <summary>
	/// Represents a base class for classes that build mail related parameters.
	/// </summary>
	abstract class AdmExchangeMailParametersBuilder
	{
		#region Data members

		// Operation context
		private GetMailParametersOperation operation;
		private IAdmPropertyList targetObjectAsPropertyList;

		// Queried mail-related properties
		private AdmExchangeMailParameters mailParameters;
		private IAdmObjectReferenceConverter objectReferenceProvider;
		private ISecurityDescriptorProvider securityDescriptorProvider;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmExchangeMailParametersBuilder"/> class.
		/// </summary>
		/// <param name="operation">The mail parameters get operation.</param>
		/// <param name="objectReferenceProvider">The object reference provider.</param>
		/// <param name="securityDescriptorProvider">The security descriptor provider.</param>
		protected AdmExchangeMailParametersBuilder(GetMailParametersOperation operation,
			IAdmObjectReferenceConverter objectReferenceProvider,
			ISecurityDescriptorProvider securityDescriptorProvider)
		{
			this.operation = operation;
			this.objectReferenceProvider = objectReferenceProvider;
			this.securityDescriptorProvider = securityDescriptorProvider;

			this.mailParameters = AdmExchangeMailParameters.Create(this.operation.MailParametersType,
				this.operation.RecipientVersion);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the mail parameters.
		/// </summary>
		public AdmExchangeMailParameters MailParameters { get { return this.mailParameters; } }

		#endregion

		#region Protected properties

		/// <summary>
		/// Gets the target object properties.
		/// </summary>
		protected IAdmPropertyList TargetObjectAsPropertyList
		{
			get { return this.targetObjectAsPropertyList; }
		}

		/// <summary>
		/// Gets the operation.
		/// </summary>
		protected GetMailParametersOperation Operation
		{
			get { return this.operation; }
		}

		/// <summary>
		/// Gets the security descriptor provider.
		/// </summary>
		protected ISecurityDescriptorProvider SecurityDescriptorProvider
		{
			get { return this.securityDescriptorProvider; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Builds the mail parameters.
		/// </summary>
		public virtual void BuildMailParameters()
		{
			List<string> propertiesToFetch = new List<string>();
			this.AddPropertiesToFetch(propertiesToFetch);
			// One fetch for every attribute the builder and its subclasses need; later reads come
			// from the property cache, so an attribute missing from AddPropertiesToFetch is read
			// as absent and gets its default value.
			this.operation.TargetObject.GetInfoEx(propertiesToFetch.ToArray(), 0);

			this.targetObjectAsPropertyList = (IAdmPropertyList)this.operation.TargetObject;

			// Must run after GetInfoEx and after the property list is assigned, and before any
			// GetObjectReference... call, because it fills the converter that those calls consult.
			this.ResolveContainingDNs();

			this.mailParameters.Alias =
				AdsiHelper.GetAttributeValue<string>(this.targetObjectAsPropertyList, "mailNickname", null);
			// An invalid or missing alias becomes a warning only; the value is still stored so the
			// rest of the parameters can be built.
			try
			{
				AliasValidator.ValidateAlias(this.mailParameters.Alias);
			}
			catch (Exception ex)
			{
				this.Operation.AddWarning(ex.Message);
			}

			this.mailParameters.CustomAttributesInternal.LoadFromPropertyList(this.targetObjectAsPropertyList);

			this.mailParameters.SimpleDisplayName =
				AdsiHelper.GetAttributeValue<string>(this.targetObjectAsPropertyList, "displayNamePrintable", null);
			// As with the alias, a failed validation is reported as a warning and building carries
			// on.
			try
			{
				SimpleDisplayNameValidator.Validate(this.mailParameters.SimpleDisplayName);
			}
			catch (Exception ex)
			{
				this.Operation.AddWarning(ex.Message);
			}

			this.mailParameters.EmailAddressesInternal = this.GetEmailAddresses();
			this.mailParameters.GrantSendOnBehalfToInternal =
				this.GetObjectReferencesFromPropertyValues("publicDelegates");

			// Send-as is read from the security descriptor rather than from the attribute cache; a
			// failure there is stored on the parameters and does not stop the other settings.
			this.PopulateSendAsParameters();

			this.mailParameters.EmailAddressPolicyEnabled = this.IsEmailAddressPolicyGenerationEnabled();

			this.mailParameters.HiddenFromExchangeAddressList =
				AdsiHelper.GetAttributeValue<bool>(this.targetObjectAsPropertyList, "msExchHideFromAddressLists", false);

			this.PopulateDeliveryOptionsSettings();
			this.PopulateMessageDeliveryRestrictions();
			this.PopulateMessageSizeRestrictionsSettings();

			string legacyDN =
				AdsiHelper.GetAttributeValue<string>(this.targetObjectAsPropertyList, "legacyExchangeDN", null);
			// The administrative group is set only when legacyExchangeDN is present and not empty;
			// otherwise it keeps the value given by Create.
			if (!string.IsNullOrEmpty(legacyDN))
			{
				this.mailParameters.AdministrativeGroupInternal = LegacyDNParser.GetAdministrativeGroupName(legacyDN);
			}
		}

		/// <summary>
		/// Diagnoses whether a recipient has enabled email address policy generation.
		/// </summary>
		/// <param name="excludedPolicies">The list of excluded policies from a recipient object.</param>
		/// <param name="includedPolicies">The list of included policies from a recipient object.</param>
		/// <returns><b>true</b> if user has email address policy generation enabled,
		/// otherwise <b>false</b>.</returns>
		public static bool IsEmailAddressPolicyGenerationEnabled(string[] excludedPolicies,
			string[] includedPolicies)
		{
			// if the msExchPoliciesExcluded attribute has the bstrMessageRecipientPolicyIdentifier value,
			// then the email address policy generation is disabled
			if (excludedPolicies != null)
			{
				foreach (string policyGuid in excludedPolicies)
				{
					// A match anywhere in the value counts, case-insensitively, so entries that
					// carry extra text around the GUID are still recognised.
					if (policyGuid.IndexOf("{26491cfc-9e50-4857-861b-0cb8df22b5d7}",
							StringComparison.OrdinalIgnoreCase) >= 0)
					{
						// The exclusion check runs first, so a GUID found in both lists disables
						// policy generation.
						return false;
					}
				}
			}

			// else if the msExchPoliciesIncluded attribute has the bstrMessageRecipientPolicyIdentifier value,
			// then the email address policy generation is enabled
			if (includedPolicies != null)
			{
				foreach (string policyGuid in includedPolicies)
				{
					if (policyGuid.IndexOf("{26491cfc-9e50-4857-861b-0cb8df22b5d7}",
							StringComparison.OrdinalIgnoreCase) >= 0)
					{
						return true;
					}
				}
			}

			// Null or empty lists, or lists without the GUID, count as disabled.
			return false;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Adds property names to be retrieved for an object.
		/// </summary>
		/// <param name="container">The property name container.</param>
		protected virtual void AddPropertiesToFetch(List<string> container)
		{
		    // Some names appear twice; a duplicate name asks for the same attribute again and has
		    // no further effect on the fetch.
		    container.AddRange(
		            new[]
		            {
		                "mailNickname",
		                "homeMDB",
		                "displayNamePrintable",
		                "msExchHideFromAddressLists",
		                "legacyExchangeDN",
		                "msExchPoliciesIncluded",
		                "msExchPoliciesExcluded",
		                "extensionAttribute1",
		                "extensionAttribute2",
		                "extensionAttribute3",
		                "extensionAttribute4",
		                "extensionAttribute5",
		                "extensionAttribute6",
		                "extensionAttribute7",
		                "extensionAttribute8",
		                "extensionAttribute9",
		                "extensionAttribute10",
		                "extensionAttribute11",
		                "extensionAttribute12",
		                "extensionAttribute13",
		                "extensionAttribute14",
		                "extensionAttribute15",
		                "proxyAddresses",
		                "publicDelegates",
		                "altRecipient",
		                "deliverAndRedirect",
		                "msExchRecipLimit",
		                "submissionContLength",
		                "delivContLength",
		                "msExchRequireAuthToSendTo",
		                "authOrig",
		                "dLMemSubmitPerms",
		                "unauthOrig",
		                "dLMemRejectPerms",
		                "publicDelegates",
		                "delivContLength",
		                "submissionContLength"
		            });
        }

		/// <summary>
		/// Returns the object reference defined by the specified property.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <returns>
		/// The object reference defined by the specified property.
		/// </returns>
		protected AdmObjectReference GetObjectReferenceFromPropertyValue(string propertyName)
		{
			string objectDN = AdsiHelper.GetAttributeValue<string>(
				this.targetObjectAsPropertyList, propertyName, null);
			if (string.IsNullOrEmpty(objectDN))
			{
				return null;
			}
			return this.CreateObjectReferenceFromDN(objectDN);
		}

		/// <summary>
		/// Returns the object reference defined by the given property and with its type equals the given type.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="objectReferenceType">The type of one <see cref="ExchangeConfigurationObjectReferenceType"/>.</param>
		/// <returns>
		/// The object reference defined by the given property.
		/// </returns>
		protected AdmObjectReference GetObjectReferenceFromPropertyValue(
			string propertyName, ExchangeConfigurationObjectReferenceType objectReferenceType)
		{
			string objectDN = AdsiHelper.GetAttributeValue<string>(
				this.targetObjectAsPropertyList, propertyName, null);
			if (string.IsNullOrEmpty(objectDN))
			{
				return null;
			}
			return CreateObjectReferenceFromDN(objectDN, objectReferenceType);
		}

		/// <summary>
		/// Returns the object references defined by the specified property.
		/// </summary>
		/// <param name="propertyNames">The property names.</param>
		/// <returns>
		/// The object reference defined by the specified property.
		/// </returns>
		protected AdmObjectReferenceModificationCollection GetObjectReferencesFromPropertyValues(params string[] propertyNames)
		{
			// Null is returned only when no property names are given. Names that have no values
			// produce an empty collection, which still overrides old values.
			if (propertyNames == null || propertyNames.Length == 0)
			{
				return null;
			}

			// DNs are merged case-insensitively, so a DN listed under both attributes, for example
			// authOrig and dLMemSubmitPerms, yields one reference.
			HashSet<string> objectDNs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (string propertyName in propertyNames)
			{
				string[] objectDNsForPropertyName = AdsiHelper.GetAttributeValues<string>(
					this.targetObjectAsPropertyList, propertyName);
				if (objectDNsForPropertyName != null && objectDNsForPropertyName.Length > 0)
				{
					objectDNs.UnionWith(objectDNsForPropertyName);
				}
			}

			List<AdmObjectReference> objectReferences = new List<AdmObjectReference>(objectDNs.Count);
			foreach (string objectDN in objectDNs)
			{
				AdmObjectReference objectRef = this.CreateObjectReferenceFromDN(objectDN);
				objectReferences.Add(objectRef);
			}

			AdmObjectReferenceModificationCollection objectRefs = new AdmObjectReferenceModificationCollection();
			// The collection replaces existing values rather than adding to them, since it holds
			// the object's full current state.
			objectRefs.OverrideOldValues = true;
			objectRefs.Init(objectReferences.ToArray());
			return objectRefs;
		}

		/// <summary>
		/// Creates an instance of the <see cref="AdmObjectReference"/> class from the specified distinguished name.
		/// </summary>
		/// <param name="objectDN">The object distinguished name.</param>
		/// <returns>
		/// An instance of the <see cref="AdmObjectReference"/> class from the specified object reference.
		/// </returns>
		protected AdmObjectReference CreateObjectReferenceFromDN(string objectDN)
		{
			AdmObjectReference objectRef;
			// A reference already resolved by ResolveContainingDNs is used first; only unresolved
			// DNs fall back to a reference built from the DN alone.
			if (this.objectReferenceProvider.TryGetObjectReference(objectDN, out objectRef))
			{
				return objectRef;
			}

			return AdmObjectReference.CreateFromDN(objectDN);
		}

		/// <summary>
		/// Creates an instance of the <see cref="AdmObjectReference"/> class from the specified distinguished name
		/// and the type of one <see cref="ExchangeConfigurationObjectReferenceType"/>.
		/// </summary>
		/// <param name="objectDN">The object distinguished name.</param>
		/// <param name="objectReferenceType">The type of one <see cref="ExchangeConfigurationObjectReferenceType"/>.</param>
		/// <returns>
		/// An instance of the <see cref="AdmObjectReference"/> class from the specified object reference.
		/// </returns>
		protected static AdmObjectReference CreateObjectReferenceFromDN(
			string objectDN, ExchangeConfigurationObjectReferenceType objectReferenceType)
		{
			AdmExchangeConfigurationObjectReference objectReference =
				new AdmExchangeConfigurationObjectReference(objectReferenceType);

			try
			{
				// The identifier is the value of the leaf RDN. For example,
				// "CN=Policy1,CN=Policies,..." gives "Policy1".
				DN dn = new DN(objectDN);
				objectReference.UnknownObjectId = dn.Leaf.Value;
			}
			catch (InvalidDNException)
			{
				// A string that cannot be parsed as a DN is kept whole as the identifier instead
				// of raising an error.
				objectReference.UnknownObjectId = objectDN;
			}

			return objectReference;
		}

		/// <summary>
		/// Returns a positive integer value from the specified property.
		/// </summary>
		/// <param name="ldapPropertyName">The property LDAP name.</param>
		/// <param name="propertyDisplayName">The display name for property.</param>
		/// <returns>
		/// The attribute value if found; otherwise <b>null</b>.
		/// </returns>
		protected int? GetPositiveIntValueFromProperty(string ldapPropertyName,
			string propertyDisplayName)
		{
			int? value = AdsiHelper.GetAttributeValue<int?>(
				this.targetObjectAsPropertyList, ldapPropertyName, null);
			if (!value.HasValue)
			{
				return null;
			}
			// A negative value adds a warning and is returned as null, the same result as an unset
			// attribute. Zero passes as a valid value.
			if (value.Value < 0)
			{
				string warning = string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					AdsiStrings.WarningValueCannotBeNegativeTemplate, propertyDisplayName);
				this.Operation.AddWarning(warning);
				return null;
			}
			
			return value;
		}

		/// <summary>
		/// Returns a size value in kilobytes form the specified property in kilobytes.
		/// </summary>
		/// <param name="ldapPropertyName">The property LDAP name.</param>
		/// <param name="propertyDisplayName">The display name for property.</param>
		/// <param name="minValue">The minimum value.</param>
		/// <param name="maxValue">The maximum value.</param>
		/// <returns>
		/// The attribute value if found; otherwise <b>null</b>.
		/// </returns>
		protected AdmByteQuantifiedSize GetSizeKBValueFromProperty(string ldapPropertyName,
			string propertyDisplayName, int minValue, int maxValue)
		{
			int? value = AdsiHelper.GetAttributeValue<int?>(
				this.targetObjectAsPropertyList, ldapPropertyName, null);
			if (!value.HasValue)
			{
				return null;
			}
			if (value.Value < 0)
			{
				string warning = string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					AdsiStrings.WarningValueCannotBeNegativeTemplate, propertyDisplayName);
				this.Operation.AddWarning(warning);
				return null;
			}

			// The attribute is stored in kilobytes, so 10240 becomes a size of 10 MB.
			AdmByteQuantifiedSize result = AdmByteQuantifiedSize.CreateFromKBytes(value.Value);
			// The bounds are inclusive. An out-of-range value is reported with all three sizes
			// shown, then returned as null.
			if (value.Value < minValue ||
				value.Value > maxValue)
			{
				string warning = string.Format(
					System.Globalization.CultureInfo.CurrentCulture,
					AdsiStrings.WarningIntValueRangeTemplate,
					result.ToExactString(), propertyDisplayName,
					AdmByteQuantifiedSize.CreateFromKBytes(minValue).ToExactString(),
					AdmByteQuantifiedSize.CreateFromKBytes(maxValue).ToExactString());
				this.Operation.AddWarning(warning);
				return null;
			}

			return result;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns the proxy email addresses.
		/// </summary>
		/// <returns>
		/// The proxy email addresses.
		/// </returns>
		private AdmExchangeProxyAddressModificationCollection GetEmailAddresses()
		{
			AdmExchangeProxyAddressModificationCollection proxyAddresses =
				new AdmExchangeProxyAddressModificationCollection();
			proxyAddresses.OverrideOldValues = true;

			string[] proxyAddressStrings = AdsiHelper.GetAttributeValues<string>(
				this.targetObjectAsPropertyList, "proxyAddresses");
			if (proxyAddressStrings != null)
			{
				var proxyAddressList = new List<AdmExchangeProxyAddress>(
					proxyAddressStrings.Length);
				int primarySMTPAddressCount = 0;
				foreach (string proxyAddressString in proxyAddressStrings)
				{
					AdmExchangeProxyAddress proxyAddress =
						AdmExchangeProxyAddress.Parse(proxyAddressString);
					// Only the primary SMTP entry is validated and counted. Invalid entries of
					// other types are kept without a warning.
					if (proxyAddress.IsPrimary
						&& proxyAddress.AddressType == ADM_EXCHANGE_ADDRTYPE_ENUM.ADM_EXCHANGE_ADDRTYPE_SMTP)
					{
						primarySMTPAddressCount++;
						string error;
						if (!proxyAddress.IsValid(out error))
						{
							string warning = string.Format(
								System.Globalization.CultureInfo.CurrentCulture,
								AdsiStrings.WarningPrimarySmtpAddressNotValidTemplate, proxyAddressString);
							this.Operation.AddWarning(warning);
						}
					}

					proxyAddressList.Add(proxyAddress);
				}

				// The sort runs after parsing and before Init, so the collection holds the
				// addresses in comparer order rather than attribute order.
				proxyAddressList.Sort(new ExchangeProxyAddressProtocolBaseComparer());
				proxyAddresses.Init(proxyAddressList.ToArray());

				// The count checks run only when proxyAddresses has values; an unset attribute
				// gives an empty collection with no warning.
				if (primarySMTPAddressCount == 0)
				{
					this.Operation.AddWarning(AdsiStrings.WarningNoPrimarySmtpAddress);
				}
				else if (primarySMTPAddressCount > 1)
				{
					this.Operation.AddWarning(AdsiStrings.WarningMultipleSmtpAddresses);
				}
			}

			return proxyAddresses;
		}

		private bool IsEmailAddressPolicyGenerationEnabled()
		{
			string[] excludedPolicies = AdsiHelper.GetAttributeValues<string>(
				this.targetObjectAsPropertyList, "msExchPoliciesExcluded");
			string[] includedPolicies = AdsiHelper.GetAttributeValues<string>(
				this.targetObjectAsPropertyList, "msExchPoliciesIncluded");
			return IsEmailAddressPolicyGenerationEnabled(
				excludedPolicies, includedPolicies);
		}

		private void PopulateDeliveryOptionsSettings()
		{
			AdmExchangeDeliveryOptions deliveryOptions = this.mailParameters.MailFlowSettingsInternal.DeliveryOptionsInternal;

			// Forwarding is read only for the adxmailUser parameter type; for other types these
			// options keep their defaults.
			if (this.operation.MailParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.adxmailUser)
			{
				deliveryOptions.DeliverToMailboxAndForward =
					AdsiHelper.GetAttributeValue<bool>(
						this.targetObjectAsPropertyList, "deliverAndRedirect", false);
				deliveryOptions.ForwardingAddressInternal =
					this.GetObjectReferenceFromPropertyValue("altRecipient");
			}

			deliveryOptions.RecipientLimitsInternal = this.GetPositiveIntValueFromProperty(
				"msExchRecipLimit", ExchangeParameterNames.RecipientsLimit);
		}

		private void PopulateMessageDeliveryRestrictions()
		{
			AdmExchangeMessageDeliveryRestrictions restrictions = this.mailParameters.MailFlowSettingsInternal.MessageDeliveryRestrictionsInternal;

			restrictions.AcceptMessagesOnlyFromInternal = this.GetObjectReferencesFromPropertyValues(
				"authOrig", "dLMemSubmitPerms");

			restrictions.RejectMessagesFromInternal = this.GetObjectReferencesFromPropertyValues(
				"unauthOrig", "dLMemRejectPerms");

			restrictions.RequireSenderAuthentication =
				AdsiHelper.GetAttributeValue<bool>(
				this.targetObjectAsPropertyList, "msExchRequireAuthToSendTo", false);
		}

		private void PopulateMessageSizeRestrictionsSettings()
		{
			AdmExchangeMessageSizeRestrictions restrictions = this.mailParameters.MailFlowSettingsInternal.MessageSizeRestrictionsInternal;

			restrictions.MaxReceiveSizeInternal = this.GetSizeKBValueFromProperty(
				"delivContLength", ExchangeParameterNames.ReceivingMessageSizeLimit,
				0,
				2097151);
			restrictions.MaxSendSizeInternal = this.GetSizeKBValueFromProperty(
				"submissionContLength", ExchangeParameterNames.SendingMessageSizeLimit,
				0,
				2097151);
		}

		private void PopulateSendAsParameters()
		{
			try
			{
				var securityDescriptor = this.SecurityDescriptorProvider.GetADObjectSecurityDescriptor(this.operation.TargetObject);
				this.MailParameters.SendAsInternal = securityDescriptor.BuildSendAsParameter();
			}
			catch (Exception ex)
			{
				// The exception is kept for the caller instead of being added as a warning, and
				// SendAsInternal stays unset.
				this.MailParameters.GetSendAsException =
					ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorReadSendAsParameter, ex);
			}
		}

		private void ResolveContainingDNs()
		{
            // Only these link attributes are queued for conversion in bulk. Attributes read later
            // through CreateObjectReferenceFromDN but not listed here still resolve, one by one,
            // through the AdmObjectReference.CreateFromDN fallback.
            var propertyNames = new[] { "altRecipient", "msExchModeratedByLink", "msExchBypassModerationLink", "unauthOrig", "dLMemRejectPerms", "authOrig", "dLMemSubmitPerms", "publicDelegates" };
		    foreach (string propertyName in propertyNames)
			{
				IADsPropertyEntry propEntry;
				try
				{
					propEntry = (IADsPropertyEntry)this.targetObjectAsPropertyList.Item(propertyName);
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					continue;
				}
				// Only DN-valued entries are queued; values of any other ADs type are not passed
				// to the converter.
				if (propEntry.ADsType != ADSTYPEENUM.ADSTYPE_DN_STRING)
				{
					continue;
				}
				string[] values = AdsPropertyEntry.ExtractRawValues<string>(propEntry);
				if (values == null || values.Length == 0)
				{
					continue;
				}
				foreach (string value in values)
				{
					this.objectReferenceProvider.AddApiSpecificObjectId(value);
				}
			}

			// A single conversion call for every queued DN, made before any reference is read, so
			// later lookups through TryGetObjectReference find ready results instead of resolving
			// each DN separately.
			this.objectReferenceProvider.ConvertAllToObjectReferences();
		}

		#endregion
	}
}
