namespace Daldalio.Adaxes.Web.Core.Common
{
    /// <summary>
    /// Helper for getting application restrictions.
    /// </summary>
    public interface IHostApplicationRestrictions
    {
        /// <summary>
        /// Indicates if report generation is allowed.
        /// </summary>
        bool IsReportGenerationAllowed(Guid reportId);

        /// <summary>
        /// Indicates if object of the specified type can be read.
        /// </summary>
        bool IsObjectTypeReadable(string objectType);
    }
}
