using System;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors
{
    /// <summary>
    /// General information about domain.
    /// </summary>
    [CLSCompliant(false)]
    [Serializable]
    internal abstract class DomainDirectoryInfo
    {
        /// <summary>
        /// Plain data holder; setters do no validation, so any field may be null or default until
        /// filled.
        /// </summary>
        private string domainName;
        private Sid sid;
        private Guid guid;
        /// <summary>
        /// Serializable, so renaming these fields changes the serialized shape.
        /// </summary>
        private string defaultNamingContext;
        private string forestName;

        /// <summary>
        /// Domain NetBIOS name.
        /// </summary>
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        /// <summary>
        /// Domain SID.
        /// </summary>
        public Sid Sid
        {
            get { return sid; }
            set { sid = value; }
        }

        /// <summary>
        /// Domain GUID.
        /// </summary>
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        /// <summary>
        /// Default naming context.
        /// </summary>
        public string DefaultNamingContext
        {
            get { return defaultNamingContext; }
            set { defaultNamingContext = value; }
        }

        /// <summary>
        /// The Active Directory forest name of domain.
        /// </summary>
        public string ForestName
        {
            get { return forestName; }
            set { forestName = value; }
        }
    }
}
