// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.organization; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class Organization : global::Microsoft.Graph.Beta.Models.DirectoryObject, IParsable
    {
        public List<global::Microsoft.Graph.Beta.Models.AssignedPlan> AssignedPlans
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.AssignedPlan>>("assignedPlans"); }
            set { BackingStore.Set("assignedPlans", value); }
        }

        public List<string> BusinessPhones
        {
            get { return BackingStore.Get<List<string>>("businessPhones"); }
            set { BackingStore.Set("businessPhones", value); }
        }

        public string City
        {
            get { return BackingStore.Get<string>("city"); }
            set { BackingStore.Set("city", value); }
        }

        public string Country
        {
            get { return BackingStore.Get<string>("country"); }
            set { BackingStore.Set("country", value); }
        }

        public string CountryLetterCode
        {
            get { return BackingStore.Get<string>("countryLetterCode"); }
            set { BackingStore.Set("countryLetterCode", value); }
        }

        public string DisplayName
        {
            get { return BackingStore.Get<string>("displayName"); }
            set { BackingStore.Set("displayName", value); }
        }

        public List<string> MarketingNotificationEmails
        {
            get { return BackingStore.Get<List<string>>("marketingNotificationEmails"); }
            set { BackingStore.Set("marketingNotificationEmails", value); }
        }

        public DateTimeOffset? OnPremisesLastSyncDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("onPremisesLastSyncDateTime"); }
            set { BackingStore.Set("onPremisesLastSyncDateTime", value); }
        }

        public bool? OnPremisesSyncEnabled
        {
            get { return BackingStore.Get<bool?>("onPremisesSyncEnabled"); }
            set { BackingStore.Set("onPremisesSyncEnabled", value); }
        }

        public string PostalCode
        {
            get { return BackingStore.Get<string>("postalCode"); }
            set { BackingStore.Set("postalCode", value); }
        }

        public string PreferredLanguage
        {
            get { return BackingStore.Get<string>("preferredLanguage"); }
            set { BackingStore.Set("preferredLanguage", value); }
        }

        public string State
        {
            get { return BackingStore.Get<string>("state"); }
            set { BackingStore.Set("state", value); }
        }

        public string Street
        {
            get { return BackingStore.Get<string>("street"); }
            set { BackingStore.Set("street", value); }
        }

        public List<string> TechnicalNotificationMails
        {
            get { return BackingStore.Get<List<string>>("technicalNotificationMails"); }
            set { BackingStore.Set("technicalNotificationMails", value); }
        }

        public string TenantType
        {
            get { return BackingStore.Get<string>("tenantType"); }
            set { BackingStore.Set("tenantType", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.VerifiedDomain> VerifiedDomains
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.VerifiedDomain>>("verifiedDomains"); }
            set { BackingStore.Set("verifiedDomains", value); }
        }

        public Organization() : base()
        {
            OdataType = "#microsoft.graph.organization";
        }

        public static new Organization CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new Organization();
        }

        /// <summary>
        /// The Microsoft Graph beta organization resource has many more properties than this stub
        /// maps here and in its base types, such as createdDateTime, provisionedPlans and
        /// privacyProfile. This stub has no property for them, so their values in a parsed answer
        /// never reach a typed member of this class.
        /// </summary>
        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "assignedPlans", n => { AssignedPlans = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.AssignedPlan>(global::Microsoft.Graph.Beta.Models.AssignedPlan.CreateFromDiscriminatorValue)?.ToList(); } },
                { "businessPhones", n => { BusinessPhones = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "city", n => { City = n.GetStringValue(); } },
                { "country", n => { Country = n.GetStringValue(); } },
                { "countryLetterCode", n => { CountryLetterCode = n.GetStringValue(); } },
                { "displayName", n => { DisplayName = n.GetStringValue(); } },
                { "marketingNotificationEmails", n => { MarketingNotificationEmails = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "onPremisesLastSyncDateTime", n => { OnPremisesLastSyncDateTime = n.GetDateTimeOffsetValue(); } },
                { "onPremisesSyncEnabled", n => { OnPremisesSyncEnabled = n.GetBoolValue(); } },
                { "postalCode", n => { PostalCode = n.GetStringValue(); } },
                { "preferredLanguage", n => { PreferredLanguage = n.GetStringValue(); } },
                { "state", n => { State = n.GetStringValue(); } },
                { "street", n => { Street = n.GetStringValue(); } },
                { "technicalNotificationMails", n => { TechnicalNotificationMails = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "tenantType", n => { TenantType = n.GetStringValue(); } },
                { "verifiedDomains", n => { VerifiedDomains = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.VerifiedDomain>(global::Microsoft.Graph.Beta.Models.VerifiedDomain.CreateFromDiscriminatorValue)?.ToList(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.AssignedPlan>("assignedPlans", AssignedPlans);
            writer.WriteCollectionOfPrimitiveValues<string>("businessPhones", BusinessPhones);
            writer.WriteStringValue("city", City);
            writer.WriteStringValue("country", Country);
            writer.WriteStringValue("countryLetterCode", CountryLetterCode);
            writer.WriteStringValue("displayName", DisplayName);
            writer.WriteCollectionOfPrimitiveValues<string>("marketingNotificationEmails", MarketingNotificationEmails);
            writer.WriteDateTimeOffsetValue("onPremisesLastSyncDateTime", OnPremisesLastSyncDateTime);
            writer.WriteBoolValue("onPremisesSyncEnabled", OnPremisesSyncEnabled);
            writer.WriteStringValue("postalCode", PostalCode);
            writer.WriteStringValue("preferredLanguage", PreferredLanguage);
            writer.WriteStringValue("state", State);
            writer.WriteStringValue("street", Street);
            writer.WriteCollectionOfPrimitiveValues<string>("technicalNotificationMails", TechnicalNotificationMails);
            writer.WriteStringValue("tenantType", TenantType);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.VerifiedDomain>("verifiedDomains", VerifiedDomains);
        }
    }
}
