using System;
using System.Xml.Serialization;

namespace Daldalio.Spml2Library.Messages.Core
{
    /// <summary>
    /// Abstract base class for SPML messages with a required PSO identifier.
    /// </summary>
	[Serializable]
    public abstract class RequestWithPsoId : Request
    {
        private PsoIdentifier psoId;
        
		/// <summary>
		/// Standard default constructor.
		/// </summary>
		protected RequestWithPsoId()
        {
			// The default constructor creates an empty identifier so that PsoId is never null,
			// even before deserialization sets it.
			this.psoId = new PsoIdentifier();
		}
        
		/// <summary>
		/// Constructs an instance of <see cref="RequestWithPsoId"/>.
		/// </summary>
		/// <param name="psoId">The <see cref="PsoIdentifier"/> object associated with the request. Must not be null.</param>
		protected RequestWithPsoId(PsoIdentifier psoId)
			: this(psoId, null, ExecutionMode.None)
		{
		}

		/// <summary>
		/// Constructs an instance of <see cref="RequestWithPsoId"/>.
		/// </summary>
		/// <param name="psoId">The <see cref="PsoIdentifier"/> object associated with the request. Must not be null.</param>
		/// <param name="requestId">The request id.</param>
		/// <param name="executionMode">The <see cref="ExecutionMode"/> of the request.</param>
		protected RequestWithPsoId(PsoIdentifier psoId, string requestId, ExecutionMode executionMode)
            : base(requestId, executionMode)
        {
			// The protected constructors do not check for null, so a subclass that passes null
			// ends up with a null PsoId. Only the setter guards.
			this.psoId = psoId;
		}
        #region Properties
		/// <summary>
		/// Gets or sets the <see cref="PsoIdentifier"/> object associated with the request. 
		/// Must not be null.
		/// </summary>
		[XmlElement("psoID")]
		public PsoIdentifier PsoId
		{
			get { return this.psoId; }
			set
			{
				// Prevents a null psoID from being set on a request after construction.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				this.psoId = value;
			}
		}
        #endregion
    }
}
