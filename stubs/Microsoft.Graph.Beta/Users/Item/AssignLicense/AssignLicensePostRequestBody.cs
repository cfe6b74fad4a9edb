// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the body of the assignLicense action; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Users.Item.AssignLicense
{
    public class AssignLicensePostRequestBody : IAdditionalDataHolder, IBackedModel, IParsable
    {
        public IBackingStore BackingStore { get; private set; }

        public IDictionary<string, object> AdditionalData
        {
            get { return BackingStore.Get<IDictionary<string, object>>("AdditionalData"); }
            set { BackingStore.Set("AdditionalData", value); }
        }

        public List<global::Microsoft.Graph.Beta.Models.AssignedLicense> AddLicenses
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.AssignedLicense>>("addLicenses"); }
            set { BackingStore.Set("addLicenses", value); }
        }

        public List<Guid?> RemoveLicenses
        {
            get { return BackingStore.Get<List<Guid?>>("removeLicenses"); }
            set { BackingStore.Set("removeLicenses", value); }
        }

        public AssignLicensePostRequestBody()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
        }

        public static AssignLicensePostRequestBody CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new AssignLicensePostRequestBody();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "addLicenses", n => { AddLicenses = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.AssignedLicense>(global::Microsoft.Graph.Beta.Models.AssignedLicense.CreateFromDiscriminatorValue)?.ToList(); } },
                { "removeLicenses", n => { RemoveLicenses = n.GetCollectionOfPrimitiveValues<Guid?>()?.ToList(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.AssignedLicense>("addLicenses", AddLicenses);
            writer.WriteCollectionOfPrimitiveValues<Guid?>("removeLicenses", RemoveLicenses);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}
