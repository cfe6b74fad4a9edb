// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.verifiedDomain; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    /// <summary>
    /// Keeps every value of a verified domain in a backing store under its JSON name, so the
    /// getters, the setters, GetFieldDeserializers and Serialize all use one set of keys. Unlike
    /// the library's class, this stub has no id or capabilities properties, so those JSON fields
    /// have no deserializer here.
    /// </summary>
    public class VerifiedDomain : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public string OdataType
        {
            get { return BackingStore.Get<string>("@odata.type"); }
            set { BackingStore.Set("@odata.type", value); }
        }

        public bool? IsDefault
        {
            get { return BackingStore.Get<bool?>("isDefault"); }
            set { BackingStore.Set("isDefault", value); }
        }

        public bool? IsInitial
        {
            get { return BackingStore.Get<bool?>("isInitial"); }
            set { BackingStore.Set("isInitial", value); }
        }

        public string Name
        {
            get { return BackingStore.Get<string>("name"); }
            set { BackingStore.Set("name", value); }
        }

        public string Type
        {
            get { return BackingStore.Get<string>("type"); }
            set { BackingStore.Set("type", value); }
        }

        public VerifiedDomain()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
            OdataType = "#microsoft.graph.verifiedDomain";
        }

        public static VerifiedDomain CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new VerifiedDomain();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.type", n => { OdataType = n.GetStringValue(); } },
                { "isDefault", n => { IsDefault = n.GetBoolValue(); } },
                { "isInitial", n => { IsInitial = n.GetBoolValue(); } },
                { "name", n => { Name = n.GetStringValue(); } },
                { "type", n => { Type = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.type", OdataType);
            writer.WriteBoolValue("isDefault", IsDefault);
            writer.WriteBoolValue("isInitial", IsInitial);
            writer.WriteStringValue("name", Name);
            writer.WriteStringValue("type", Type);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}
