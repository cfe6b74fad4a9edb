using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    /// <summary>
    /// Specifies whether the entire action execution or each next action will be executed after 
    /// the previous action executionier has been completed or interrupted by some error
    /// </summary>
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_ACTIONEXECUTIONOPTIONS_ENUM : int
    {
        /// <summary>
        /// The next actions will be executed synchronously 
        /// </summary>
        ADM_ACTIONEXECUTIONOPTIONS_SYNC = 0,
        /// <summary>
        /// The next actions will be executed asynchronously 
        /// </summary>
        ADM_ACTIONEXECUTIONOPTIONS_ASYNC = 1
    }
}
