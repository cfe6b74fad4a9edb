/*
 * Wraps an array of directory object references with the shared warnings array from
 * ExchangeBaseParameter. The constructor stores the array reference without copying or validating
 * it, so null, empty or duplicate entries pass through, and the property setter can swap it
 * afterwards.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeDirectoryObjectReferencesParameter : ExchangeBaseParameter
    {
        #region private fields

        private DirectoryObjectReferenceDto[] directoryObjectsReferences;

        #endregion private fields

        public ExchangeDirectoryObjectReferencesParameter(DirectoryObjectReferenceDto[] directoryObjectsReferences, string[] warnings)
            : base(warnings)
        {
            this.directoryObjectsReferences = directoryObjectsReferences;
        }

        #region public properties

        public DirectoryObjectReferenceDto[] DirectoryObjectsReferences
        {
            get => directoryObjectsReferences;
            set { directoryObjectsReferences = value; }
        }

        #endregion public properties
    }
}
