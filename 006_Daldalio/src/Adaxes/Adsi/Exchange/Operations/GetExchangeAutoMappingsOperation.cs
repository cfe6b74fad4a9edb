using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets exchange auto mappings for specified object according to the trustees list.
    /// </summary>
    internal class GetExchangeAutoMappingsOperation : MailParametersOperationBase
    {
        /// <summary>
        /// Trustees which should be checked for auto mapping status
        /// </summary>
        private readonly IList<AdmObjectReference> trustees;

        /// <summary>
        /// Resulting array with checking results
        /// </summary>
        private bool[] result;

        /// <param name="targetObject">Object which should get full access AutoMapping flag value.</param>
        /// <param name="trustees">Trustees list.</param>
        public GetExchangeAutoMappingsOperation(IAdmObject targetObject, IList<AdmObjectReference> trustees)
            : base(targetObject)
        {
            // Stored as given; the result array is expected to hold one flag for each trustee in
            // this list.
            this.trustees = trustees;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            string format = ActionNameTemplates.GetAutoMappingStatusesTemplate;
            string objectDisplayName = BuildTargetObjectDisplayName();

            return string.Format(CultureInfo.CurrentCulture, format, objectDisplayName);
        }

        /// <summary>
        /// Trustees.
        /// </summary>
        public IList<AdmObjectReference> Trustees
        {
            get { return trustees; }
        }

        /// <summary>
        /// Array with checking results.
        /// </summary>
        public bool[] Result
        {
            get { return result; }
            // Set by the Exchange interface; stays null until the operation has run.
            set { result = value; }
        }
    }
}
