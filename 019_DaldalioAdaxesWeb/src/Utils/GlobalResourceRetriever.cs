/*
 * Keeps one process-wide GlobalResourceRetriever in a static field that other code reads and
 * replaces through Instance. Subclasses supply the lookup from a resource key to a string through
 * GetResource.
 */
using System.Web;
using System.Web.SessionState;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Utils
{
    public abstract class GlobalResourceRetriever
    {
        #region protected fields
        protected const char ResourceKeySeparator = ',';
        #endregion

        #region static  properties
        /// <summary>
        /// There is no default or lazy creation: Instance returns null until some code assigns it,
        /// and each set replaces it for all callers.
        /// </summary>
        public static GlobalResourceRetriever Instance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }
        #endregion

        #region abstract methods
        public abstract string GetResource(string resourceKey);
        #endregion

        #region protected methods
        protected GlobalResourceRetriever()
        {
        }
        #endregion

        #region private fields
        private static GlobalResourceRetriever instance;
        #endregion
    }
}
