// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.licenseUnitsDetail; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class LicenseUnitsDetail : IAdditionalDataHolder, IBackedModel, IParsable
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

        public int? Enabled
        {
            get { return BackingStore.Get<int?>("enabled"); }
            set { BackingStore.Set("enabled", value); }
        }

        public int? Warning
        {
            get { return BackingStore.Get<int?>("warning"); }
            set { BackingStore.Set("warning", value); }
        }

        public LicenseUnitsDetail()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
            OdataType = "#microsoft.graph.licenseUnitsDetail";
        }

        public static LicenseUnitsDetail CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new LicenseUnitsDetail();
        }

        /// <summary>
        /// Unlike the Microsoft Graph beta client, whose licenseUnitsDetail also maps lockedOut and
        /// suspended, this stub reads only enabled and warning. Kiota's JSON parse node puts other
        /// properties, those two included, into AdditionalData, and Serialize writes them back from
        /// there.
        /// </summary>
        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.type", n => { OdataType = n.GetStringValue(); } },
                { "enabled", n => { Enabled = n.GetIntValue(); } },
                { "warning", n => { Warning = n.GetIntValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.type", OdataType);
            writer.WriteIntValue("enabled", Enabled);
            writer.WriteIntValue("warning", Warning);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}
