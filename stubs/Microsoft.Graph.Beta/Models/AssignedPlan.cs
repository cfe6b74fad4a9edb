// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.assignedPlan; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    /// <summary>
    /// A service plan assignment kept in a Kiota backing store and read or written through
    /// GetFieldDeserializers and Serialize. Unlike the Microsoft Graph class, it has no
    /// AssignedDateTime, so an assignedDateTime key gets no typed property and is never written.
    /// </summary>
    public class AssignedPlan : IAdditionalDataHolder, IBackedModel, IParsable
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

        public string CapabilityStatus
        {
            get { return BackingStore.Get<string>("capabilityStatus"); }
            set { BackingStore.Set("capabilityStatus", value); }
        }

        public string Service
        {
            get { return BackingStore.Get<string>("service"); }
            set { BackingStore.Set("service", value); }
        }

        public Guid? ServicePlanId
        {
            get { return BackingStore.Get<Guid?>("servicePlanId"); }
            set { BackingStore.Set("servicePlanId", value); }
        }

        public AssignedPlan()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
            OdataType = "#microsoft.graph.assignedPlan";
        }

        public static AssignedPlan CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new AssignedPlan();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.type", n => { OdataType = n.GetStringValue(); } },
                { "capabilityStatus", n => { CapabilityStatus = n.GetStringValue(); } },
                { "service", n => { Service = n.GetStringValue(); } },
                { "servicePlanId", n => { ServicePlanId = n.GetGuidValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.type", OdataType);
            writer.WriteStringValue("capabilityStatus", CapabilityStatus);
            writer.WriteStringValue("service", Service);
            writer.WriteGuidValue("servicePlanId", ServicePlanId);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}
