// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.group; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class Group : global::Microsoft.Graph.Beta.Models.DirectoryObject, IParsable
    {
        public bool? AllowExternalSenders
        {
            get { return BackingStore.Get<bool?>("allowExternalSenders"); }
            set { BackingStore.Set("allowExternalSenders", value); }
        }

        public bool? AutoSubscribeNewMembers
        {
            get { return BackingStore.Get<bool?>("autoSubscribeNewMembers"); }
            set { BackingStore.Set("autoSubscribeNewMembers", value); }
        }

        public string Classification
        {
            get { return BackingStore.Get<string>("classification"); }
            set { BackingStore.Set("classification", value); }
        }

        public DateTimeOffset? CreatedDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("createdDateTime"); }
            set { BackingStore.Set("createdDateTime", value); }
        }

        public string Description
        {
            get { return BackingStore.Get<string>("description"); }
            set { BackingStore.Set("description", value); }
        }

        public string DisplayName
        {
            get { return BackingStore.Get<string>("displayName"); }
            set { BackingStore.Set("displayName", value); }
        }

        public DateTimeOffset? ExpirationDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("expirationDateTime"); }
            set { BackingStore.Set("expirationDateTime", value); }
        }

        public List<string> GroupTypes
        {
            get { return BackingStore.Get<List<string>>("groupTypes"); }
            set { BackingStore.Set("groupTypes", value); }
        }

        public bool? HideFromAddressLists
        {
            get { return BackingStore.Get<bool?>("hideFromAddressLists"); }
            set { BackingStore.Set("hideFromAddressLists", value); }
        }

        public bool? HideFromOutlookClients
        {
            get { return BackingStore.Get<bool?>("hideFromOutlookClients"); }
            set { BackingStore.Set("hideFromOutlookClients", value); }
        }

        public bool? IsSubscribedByMail
        {
            get { return BackingStore.Get<bool?>("isSubscribedByMail"); }
            set { BackingStore.Set("isSubscribedByMail", value); }
        }

        public bool? IsAssignableToRole
        {
            get { return BackingStore.Get<bool?>("isAssignableToRole"); }
            set { BackingStore.Set("isAssignableToRole", value); }
        }

        public string Mail
        {
            get { return BackingStore.Get<string>("mail"); }
            set { BackingStore.Set("mail", value); }
        }

        public bool? MailEnabled
        {
            get { return BackingStore.Get<bool?>("mailEnabled"); }
            set { BackingStore.Set("mailEnabled", value); }
        }

        public string MailNickname
        {
            get { return BackingStore.Get<string>("mailNickname"); }
            set { BackingStore.Set("mailNickname", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.DirectoryObject> Members
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.DirectoryObject>>("members"); }
            set { BackingStore.Set("members", value); }
        }

        public string MembershipRule
        {
            get { return BackingStore.Get<string>("membershipRule"); }
            set { BackingStore.Set("membershipRule", value); }
        }

        public string OnPremisesDomainName
        {
            get { return BackingStore.Get<string>("onPremisesDomainName"); }
            set { BackingStore.Set("onPremisesDomainName", value); }
        }

        public DateTimeOffset? OnPremisesLastSyncDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("onPremisesLastSyncDateTime"); }
            set { BackingStore.Set("onPremisesLastSyncDateTime", value); }
        }

        public string OnPremisesSecurityIdentifier
        {
            get { return BackingStore.Get<string>("onPremisesSecurityIdentifier"); }
            set { BackingStore.Set("onPremisesSecurityIdentifier", value); }
        }

        public bool? OnPremisesSyncEnabled
        {
            get { return BackingStore.Get<bool?>("onPremisesSyncEnabled"); }
            set { BackingStore.Set("onPremisesSyncEnabled", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.DirectoryObject> Owners
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.DirectoryObject>>("owners"); }
            set { BackingStore.Set("owners", value); }
        }

        public string PreferredDataLocation
        {
            get { return BackingStore.Get<string>("preferredDataLocation"); }
            set { BackingStore.Set("preferredDataLocation", value); }
        }

        public string PreferredLanguage
        {
            get { return BackingStore.Get<string>("preferredLanguage"); }
            set { BackingStore.Set("preferredLanguage", value); }
        }

        public List<string> ProxyAddresses
        {
            get { return BackingStore.Get<List<string>>("proxyAddresses"); }
            set { BackingStore.Set("proxyAddresses", value); }
        }

        public DateTimeOffset? RenewedDateTime
        {
            get { return BackingStore.Get<DateTimeOffset?>("renewedDateTime"); }
            set { BackingStore.Set("renewedDateTime", value); }
        }

        public bool? SecurityEnabled
        {
            get { return BackingStore.Get<bool?>("securityEnabled"); }
            set { BackingStore.Set("securityEnabled", value); }
        }

        public string Theme
        {
            get { return BackingStore.Get<string>("theme"); }
            set { BackingStore.Set("theme", value); }
        }

        public int? UnseenCount
        {
            get { return BackingStore.Get<int?>("unseenCount"); }
            set { BackingStore.Set("unseenCount", value); }
        }

        public string Visibility
        {
            get { return BackingStore.Get<string>("visibility"); }
            set { BackingStore.Set("visibility", value); }
        }

        public Group() : base()
        {
            OdataType = "#microsoft.graph.group";
        }

        public static new Group CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new Group();
        }

        /// <summary>
        /// The public Group deserializes many more properties than this stub's map lists. Kiota's
        /// JSON parse node stores any incoming property whose name is not a key here in
        /// AdditionalData, so such fields stay reachable only as untyped entries.
        /// </summary>
        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "allowExternalSenders", n => { AllowExternalSenders = n.GetBoolValue(); } },
                { "autoSubscribeNewMembers", n => { AutoSubscribeNewMembers = n.GetBoolValue(); } },
                { "classification", n => { Classification = n.GetStringValue(); } },
                { "createdDateTime", n => { CreatedDateTime = n.GetDateTimeOffsetValue(); } },
                { "description", n => { Description = n.GetStringValue(); } },
                { "displayName", n => { DisplayName = n.GetStringValue(); } },
                { "expirationDateTime", n => { ExpirationDateTime = n.GetDateTimeOffsetValue(); } },
                { "groupTypes", n => { GroupTypes = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "hideFromAddressLists", n => { HideFromAddressLists = n.GetBoolValue(); } },
                { "hideFromOutlookClients", n => { HideFromOutlookClients = n.GetBoolValue(); } },
                { "isSubscribedByMail", n => { IsSubscribedByMail = n.GetBoolValue(); } },
                { "isAssignableToRole", n => { IsAssignableToRole = n.GetBoolValue(); } },
                { "mail", n => { Mail = n.GetStringValue(); } },
                { "mailEnabled", n => { MailEnabled = n.GetBoolValue(); } },
                { "mailNickname", n => { MailNickname = n.GetStringValue(); } },
                { "members", n => { Members = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.DirectoryObject>(global::Microsoft.Graph.Beta.Models.DirectoryObject.CreateFromDiscriminatorValue)?.ToList(); } },
                { "membershipRule", n => { MembershipRule = n.GetStringValue(); } },
                { "onPremisesDomainName", n => { OnPremisesDomainName = n.GetStringValue(); } },
                { "onPremisesLastSyncDateTime", n => { OnPremisesLastSyncDateTime = n.GetDateTimeOffsetValue(); } },
                { "onPremisesSecurityIdentifier", n => { OnPremisesSecurityIdentifier = n.GetStringValue(); } },
                { "onPremisesSyncEnabled", n => { OnPremisesSyncEnabled = n.GetBoolValue(); } },
                { "owners", n => { Owners = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.DirectoryObject>(global::Microsoft.Graph.Beta.Models.DirectoryObject.CreateFromDiscriminatorValue)?.ToList(); } },
                { "preferredDataLocation", n => { PreferredDataLocation = n.GetStringValue(); } },
                { "preferredLanguage", n => { PreferredLanguage = n.GetStringValue(); } },
                { "proxyAddresses", n => { ProxyAddresses = n.GetCollectionOfPrimitiveValues<string>()?.ToList(); } },
                { "renewedDateTime", n => { RenewedDateTime = n.GetDateTimeOffsetValue(); } },
                { "securityEnabled", n => { SecurityEnabled = n.GetBoolValue(); } },
                { "theme", n => { Theme = n.GetStringValue(); } },
                { "unseenCount", n => { UnseenCount = n.GetIntValue(); } },
                { "visibility", n => { Visibility = n.GetStringValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteBoolValue("allowExternalSenders", AllowExternalSenders);
            writer.WriteBoolValue("autoSubscribeNewMembers", AutoSubscribeNewMembers);
            writer.WriteStringValue("classification", Classification);
            writer.WriteDateTimeOffsetValue("createdDateTime", CreatedDateTime);
            writer.WriteStringValue("description", Description);
            writer.WriteStringValue("displayName", DisplayName);
            writer.WriteDateTimeOffsetValue("expirationDateTime", ExpirationDateTime);
            writer.WriteCollectionOfPrimitiveValues<string>("groupTypes", GroupTypes);
            writer.WriteBoolValue("hideFromAddressLists", HideFromAddressLists);
            writer.WriteBoolValue("hideFromOutlookClients", HideFromOutlookClients);
            writer.WriteBoolValue("isSubscribedByMail", IsSubscribedByMail);
            writer.WriteBoolValue("isAssignableToRole", IsAssignableToRole);
            writer.WriteStringValue("mail", Mail);
            writer.WriteBoolValue("mailEnabled", MailEnabled);
            writer.WriteStringValue("mailNickname", MailNickname);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.DirectoryObject>("members", Members);
            writer.WriteStringValue("membershipRule", MembershipRule);
            writer.WriteStringValue("onPremisesDomainName", OnPremisesDomainName);
            writer.WriteDateTimeOffsetValue("onPremisesLastSyncDateTime", OnPremisesLastSyncDateTime);
            writer.WriteStringValue("onPremisesSecurityIdentifier", OnPremisesSecurityIdentifier);
            writer.WriteBoolValue("onPremisesSyncEnabled", OnPremisesSyncEnabled);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.DirectoryObject>("owners", Owners);
            writer.WriteStringValue("preferredDataLocation", PreferredDataLocation);
            writer.WriteStringValue("preferredLanguage", PreferredLanguage);
            writer.WriteCollectionOfPrimitiveValues<string>("proxyAddresses", ProxyAddresses);
            writer.WriteDateTimeOffsetValue("renewedDateTime", RenewedDateTime);
            writer.WriteBoolValue("securityEnabled", SecurityEnabled);
            writer.WriteStringValue("theme", Theme);
            writer.WriteIntValue("unseenCount", UnseenCount);
            writer.WriteStringValue("visibility", Visibility);
        }
    }
}
