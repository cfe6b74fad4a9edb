using System.Configuration;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Represents an xml element of type "reportType"
    /// </summary>
    public class ReportTypeElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets report id
        /// </summary>
        [ConfigurationProperty("id", IsRequired = true, IsKey = true)]
        public string Id
        {
            get { return (string)base["id"]; }
            set { base["id"] = value; }
        }

        /// <summary>
        /// Gets or sets report title resource ID
        /// </summary>
        [ConfigurationProperty("titleResourceKey", IsRequired = true)]
        public string TitleResourceKey
        {
            get { return (string)base["titleResourceKey"]; }
            set { base["titleResourceKey"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the report type is visible
        /// </summary>
        [ConfigurationProperty("visible", DefaultValue = true)]
        public bool Visible
        {
            get
            {
                object value = base["visible"];

                // A missing "visible" attribute reads as true, so report types are shown unless
                // explicitly hidden.
                return
                    value == null
                    ? true
                    : (bool)value;
            }
            set { base["visible"] = value; }
        }

        /// <summary>
        /// Gets a collection of element of type "subreportType"
        /// </summary>
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true), ConfigurationCollection(typeof(ReportSubtypeElementCollection))]
        public ReportSubtypeElementCollection Subtypes
        {
            // Subtype elements sit directly under the reportType element, with no wrapper, because
            // this is the default collection keyed by the empty name.
            get { return (ReportSubtypeElementCollection)base[string.Empty]; }
        }
    }

    /// <summary>
    /// Represents a collection of xml elements of type "reportType"
    /// </summary>
    public class ReportTypeElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Called by the configuration system for each reportType element it reads.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new ReportTypeElement();
        }

        /// <summary>
        /// Elements are keyed by Id, so two report types with the same id cannot both be added.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ReportTypeElement)element).Id;
        }

        public void Add(ReportTypeElement item)
        {
            BaseAdd(item);
        }

        public void Clear()
        {
            BaseClear();
        }

        public ReportTypeElement Get(string key)
        {
            // Null or empty keys are rejected before lookup; an unknown key returns null rather
            // than throwing.
            ExceptionHelper.ThrowIfNullOrEmpty(key, "key");
            return (ReportTypeElement)BaseGet(key);
        }

        public void Remove(ReportTypeElement item)
        {
            // Removing an element that is not in the collection does nothing.
            if (BaseIndexOf(item) >= 0)
            {
                BaseRemove(item);
            }
        }
    }
}
