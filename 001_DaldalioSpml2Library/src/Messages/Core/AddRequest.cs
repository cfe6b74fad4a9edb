namespace Daldalio.Spml2Library.Messages.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Xml.Serialization;

    using Daldalio.Spml2Library.Utils;
    
    /// <summary>
    /// Represents an addRequest element of the Core schema.
    /// </summary>
    [XmlRoot(ElementName, Namespace = SpmlSchema.Core)]
    public class AddRequest : BatchableRequest
    {
        /// <summary>
        /// Defines the name of the corresponding XML element.
        /// </summary>
        public const string ElementName = "addRequest";

        /// <summary>
        /// Required: the constructor and the setter both reject null.
        /// </summary>
        private Extensible data;

        private PsoIdentifier psoId;

        private Collection<CapabilityData> capabilityData;

        private PsoIdentifier containerId;

        private string targetId;

        private ReturnData returnData;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddRequest"/> class.
        /// </summary>
        public AddRequest() { this.returnData = ReturnData.Everything; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddRequest"/> class.
        /// </summary>
        /// <param name="containerId">PSO ID of the container in which a new PSO is to be created.</param>
        /// <param name="data">The new PDS.</param>
        /// <param name="targetId">Identifier of the provider to which the operation shall be directed.</param>
        public AddRequest(PsoIdentifier containerId, Extensible data, string targetId)
            : this(containerId, null, data, targetId, ReturnData.Everything, null, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddRequest"/> class.
        /// </summary>
        /// <param name="containerId">PSO ID of the container in which a new PSO is to be created.</param>
        /// <param name="data">The new PDS.</param>
        /// <param name="targetId">Identifier of the provider to which the operation shall be directed.</param>
        /// <param name="returnData">Determines which data elements shall be returned in response.</param>
        public AddRequest(PsoIdentifier containerId, Extensible data, string targetId, ReturnData returnData)
            : this(containerId, null, data, targetId, returnData, null, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddRequest"/> class.
        /// </summary>
        /// <param name="containerId">PSO ID of the container in which a new PSO is to be created.</param>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="data">The new PDS.</param>
        /// <param name="targetId">Identifier of the provider to which the operation shall be directed.</param>
        public AddRequest(PsoIdentifier containerId, PsoIdentifier psoId, Extensible data, string targetId)
            : this(containerId, psoId, data, targetId, ReturnData.Everything, null, null, ExecutionMode.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddRequest"/> class.
        /// </summary>
        /// <param name="containerId">PSO ID of the container in which a new PSO is to be created.</param>
        /// <param name="psoId">The <see cref="PsoIdentifier"/>.</param>
        /// <param name="data">The new PDS.</param>
        /// <param name="targetId">Identifier of the provider to which the operation shall be directed.</param>
        /// <param name="returnData">Determines which data elements shall be returned in response.</param>
        /// <param name="capabilityData">A list of <see cref="CapabilityData"/> objects.</param>
        /// <param name="requestId">The request ID.</param>
        /// <param name="executionMode">The <see cref="ExecutionMode"/>.</param>
        public AddRequest(
                PsoIdentifier containerId, 
                PsoIdentifier psoId,
                Extensible data, 
                string targetId, 
                ReturnData returnData, 
                IList<CapabilityData> capabilityData, 
                string requestId,
                ExecutionMode executionMode)
            : base(requestId, executionMode)
        {
            // The data check runs before any field is set, so a null PDS leaves no half-built
            // request.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            this.ContainerId = containerId;
            this.PsoId = psoId;
            this.data = data;

            // The list is copied, so the caller's later changes do not reach the request; null
            // stays null until the getter creates an empty one.
            if (capabilityData != null)
            {
                this.capabilityData = new Collection<CapabilityData>();

                foreach (CapabilityData cap in capabilityData)
                {
                    this.capabilityData.Add(cap);
                }
            }

            this.TargetId = targetId;
            this.ReturnData = returnData;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == this)
            {
                return true;
            }

            if (obj == null)
            {
                return false;
            }

            AddRequest request = obj as AddRequest;

            if (request == null)
            {
                return false;
            }

            if (!base.Equals(obj))
            {
                return false;
            }

            CollectionEqualityComparer<CapabilityData> comparer = new CollectionEqualityComparer<CapabilityData>();

            // Capability data is compared as collections through the getter, so null and empty
            // count as equal.
            if (!comparer.AreEquivalent(this.CapabilityData, request.CapabilityData))
            {
                return false;
            }

            // The target ID is compared ordinally; both PSO IDs and the data use their own Equals.
            return object.Equals(this.PsoId, request.PsoId)
                   && object.Equals(this.ContainerId, request.ContainerId)
                   && object.Equals(this.Data, request.Data)
                   && StringComparer.Ordinal.Equals(this.TargetId, request.TargetId)
                   && this.ReturnData == request.ReturnData;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Int32"/> hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            CollectionEqualityComparer<CapabilityData> comparer = new CollectionEqualityComparer<CapabilityData>();

            return base.GetHashCode()
                   ^ (this.PsoId == null ? 0 : this.PsoId.GetHashCode())
                   ^ (this.ContainerId == null ? 0 : this.ContainerId.GetHashCode())
                   ^ (this.Data == null ? 0 : this.Data.GetHashCode())
                   ^ (this.CapabilityData == null ? 0 : comparer.GetHashCode(this.CapabilityData))
                   ^ (this.TargetId == null ? 0 : StringComparer.Ordinal.GetHashCode(this.TargetId))
                   ^ this.ReturnData.GetHashCode()
                   ^ 1860837095;
        }

        /// <summary>
        /// Gets or sets the PSO ID of the new PSO.
        /// </summary>
        [XmlElement(ElementName = SpmlSchema.PsoIdentifier)]
        public PsoIdentifier PsoId
        {
            get
            {
                return this.psoId;
            }

            set
            {
                this.psoId = value;
            }
        }

        /// <summary>
        /// Gets or sets the PSO ID of the container in which a new PSO is to be created.
        /// </summary>
        [XmlElement(ElementName = SpmlSchema.ContainerIdentifier)]
        public PsoIdentifier ContainerId
        {
            get
            {
                return this.containerId;
            }

            set
            {
                this.containerId = value;
            }
        }

        /// <summary>
        /// Gets or sets the new PDS.
        /// </summary>
        /// <value>The new PDS.</value>
        /// <exception cref="T:System.ArgumentNullException">The value to set is null.</exception>
        [XmlElement(ElementName = SpmlSchema.Data)]
        public Extensible Data
        {
            get
            {
                return this.data;
            }

            set
            {
                // Keeps the rule from the constructor after construction, and also while
                // deserializing.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                this.data = value;
            }
        }

        /// <summary>
        /// Gets the list of <see cref="CapabilityData"/> objects.
        /// </summary>
        /// <value>The list of <see cref="CapabilityData"/> objects.</value>
        [XmlElement(ElementName = SpmlSchema.CapabilityData)]
        public Collection<CapabilityData> CapabilityData
        {
            get
            {
                // Lazily created so the serializer can add capabilityData elements.
                if (this.capabilityData == null)
                {
                    this.capabilityData = new Collection<CapabilityData>();
                }

                return this.capabilityData;
            }

            set
            {
                this.capabilityData = value;
            }
        }

        /// <summary>
        /// Gets or sets identifier of the provider to which the operation shall be directed.
        /// </summary>
        [XmlAttribute(SpmlSchema.TargetIdentifier)]
        public string TargetId
        {
            get
            {
                return this.targetId;
            }

            set
            {
                this.targetId = value;
            }
        }

        /// <summary>
        /// Gets or sets a value which determines which data elements shall be returned in response.
        /// </summary>
        /// <value>A <see cref="ReturnData"/> value.</value>
        [XmlAttribute(SpmlSchema.ReturnData)]
        [DefaultValue(ReturnData.Everything)]
        public ReturnData ReturnData
        {
            get
            {
                return this.returnData;
            }

            set
            {
                this.returnData = value;
            }
        }
    }
}
