/*
 * Abstract base for the legacy search parameter types. It holds the directory object key to search
 * under, the object types to search and a LogicalOperator.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.App.Core.LegacyConverter
{
    public abstract class SearchParams
    {
        private DirectoryObjectKey searchRoot;
        private string[] searchObjectTypes;
        private LogicalOperator compareOperator;

        /// <summary>
        /// None of the setters validate their input, so null values are stored as given.
        /// </summary>
        public DirectoryObjectKey SearchRoot
        {
            get { return searchRoot; }
            set { searchRoot = value; }
        }

        /// <summary>
        ///     List of types of objects that are searched(e.g.: computer,user).
        /// </summary>
        public string[] SearchObjectTypes
        {
            get { return searchObjectTypes; }
            set { searchObjectTypes = value; }
        }

        public LogicalOperator CompareOperator
        {
            get { return compareOperator; }
            set { compareOperator = value; }
        }
    }
}
