/*
 * Immutable record of one criteria validation warning: the message, the part of the item that
 * caused it, and optionally the index of the offending value.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Directory.Criteria
{
    public class CriteriaItemValidationResult
    {
        public string Warning { get; }

        public CriteriaItemErrorSource Source { get; }

        public int? SourceValueIndex { get; }

        public CriteriaItemValidationResult(string warning, CriteriaItemErrorSource source, int? sourceValueIndex = null)
        {
            this.Warning = warning;
            this.Source = source;
            this.SourceValueIndex = sourceValueIndex;
        }
    }
}
