// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.licenseDetails; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class LicenseDetails : global::Microsoft.Graph.Beta.Models.Entity, IParsable
    {
        public List<global::Microsoft.Graph.Beta.Models.ServicePlanInfo> ServicePlans
        {
            get { return BackingStore.Get<List<global::Microsoft.Graph.Beta.Models.ServicePlanInfo>>("servicePlans"); }
            set { BackingStore.Set("servicePlans", value); }
        }

        public Guid? SkuId
        {
            get { return BackingStore.Get<Guid?>("skuId"); }
            set { BackingStore.Set("skuId", value); }
        }

        public string SkuPartNumber
        {
            get { return BackingStore.Get<string>("skuPartNumber"); }
            set { BackingStore.Set("skuPartNumber", value); }
        }

        public LicenseDetails() : base()
        {
            OdataType = "#microsoft.graph.licenseDetails";
        }

        public static new LicenseDetails CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new LicenseDetails();
        }

        public override IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>(base.GetFieldDeserializers())
            {
                { "servicePlans", n => { ServicePlans = n.GetCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.ServicePlanInfo>(global::Microsoft.Graph.Beta.Models.ServicePlanInfo.CreateFromDiscriminatorValue)?.ToList(); } },
                { "skuId", n => { SkuId = n.GetGuidValue(); } },
                { "skuPartNumber", n => { SkuPartNumber = n.GetStringValue(); } },
            };
        }

        public override void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            base.Serialize(writer);
            writer.WriteCollectionOfObjectValues<global::Microsoft.Graph.Beta.Models.ServicePlanInfo>("servicePlans", ServicePlans);
            writer.WriteGuidValue("skuId", SkuId);
            writer.WriteStringValue("skuPartNumber", SkuPartNumber);
        }
    }
}
