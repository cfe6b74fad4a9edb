/*
 * Holds the domain and object class a value is shown for, plus whether links should be suppressed.
 * One constructor derives both from a directory object's info, taking the domain from its path.
 * The others take the values directly and require a non-empty class.
 */
using System;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    public class ValueViewContext
    {
        private readonly string objectDomain;
        private readonly string objectClass;
        private readonly bool doNotUseLinks;

        public ValueViewContext(DirectoryObjectInfo objectInfo)
        {
            if (objectInfo == null)
            {
                throw new ArgumentNullException("objectInfo");
            }

            this.objectClass = objectInfo.ObjectType;
            // DoNotUseLinks stays false when the context is built this way.
            this.objectDomain = AdsiHelper.GetObjectDomain(objectInfo.Path);
        }

        public ValueViewContext(string objectDomain, string objectClass)
            : this(objectDomain, objectClass, false)
        { }

        public ValueViewContext(string objectDomain, string objectClass, bool doNotUseLinks)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectClass, "objectClass");

            // The domain is not checked here and may be null or empty.
            this.objectDomain = objectDomain;
            this.objectClass = objectClass;
            this.doNotUseLinks = doNotUseLinks;
        }

        public bool DoNotUseLinks
        {
            get { return this.doNotUseLinks; }
        }

        public string ObjectDomain
        {
            get { return this.objectDomain; }
        }

        public string ObjectClass
        {
            get { return this.objectClass; }
        }
    }
}
