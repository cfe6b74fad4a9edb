using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Builds value-reference resolution contexts for one report's arguments (its parameters and
    /// recipient).
    /// </summary>
    internal class ResolveReportValueReferenceContextFactory : IResolveValueReferenceContextFactory
    {
        readonly IAdmReportArguments arguments;

        public ResolveReportValueReferenceContextFactory(IAdmReportArguments arguments)
        {
            this.arguments = arguments;
        }

        #region IResolveValueReferenceContextFactory Members

        /// <summary>
        /// Resolution is possible only when report arguments were supplied.
        /// </summary>
        public bool CanResolveValueReferences()
        {
            return arguments != null;
        }

        /// <summary>
        /// Call only when CanResolveValueReferences is true.
        /// </summary>
        public ResolveValueReferenceContext CreateContext()
        {
            return new ResolveReportValueReferenceContext(arguments);
        }

        #endregion
    }
}
