// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the Microsoft Graph resource #microsoft.graph.employeeOrgData; IParsable, serialized and deserialized by Kiota under its Microsoft Graph JSON names.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Kiota.Abstractions.Serialization;
using Microsoft.Kiota.Abstractions.Store;

namespace Microsoft.Graph.Beta.Models
{
    public class EmployeeOrgData : IAdditionalDataHolder, IBackedModel, IParsable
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

        public string CostCenter
        {
            get { return BackingStore.Get<string>("costCenter"); }
            set { BackingStore.Set("costCenter", value); }
        }

        public string Division
        {
            get { return BackingStore.Get<string>("division"); }
            set { BackingStore.Set("division", value); }
        }

        public EmployeeOrgData()
        {
            BackingStore = BackingStoreFactorySingleton.Instance.CreateBackingStore();
            AdditionalData = new Dictionary<string, object>();
            OdataType = "#microsoft.graph.employeeOrgData";
        }

        public static EmployeeOrgData CreateFromDiscriminatorValue(IParseNode parseNode)
        {
            _ = parseNode ?? throw new ArgumentNullException(nameof(parseNode));
            return new EmployeeOrgData();
        }

        public virtual IDictionary<string, Action<IParseNode>> GetFieldDeserializers()
        {
            return new Dictionary<string, Action<IParseNode>>
            {
                { "@odata.type", n => { OdataType = n.GetStringValue(); } },
                { "costCenter", n => { CostCenter = n.GetStringValue(); } },
                { "division", n => { Division = n.GetStringValue(); } },
            };
        }

        public virtual void Serialize(ISerializationWriter writer)
        {
            _ = writer ?? throw new ArgumentNullException(nameof(writer));
            writer.WriteStringValue("@odata.type", OdataType);
            writer.WriteStringValue("costCenter", CostCenter);
            writer.WriteStringValue("division", Division);
            writer.WriteAdditionalData(AdditionalData);
        }
    }
}
