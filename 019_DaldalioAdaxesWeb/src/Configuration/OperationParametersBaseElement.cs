using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Base of the per-operation parameter elements of the configuration.
    /// </summary>
    public abstract class OperationParametersBaseElement : ConfigurationElement
    {
        /// <summary>Returns a copy of this element that shares no state with it.</summary>
        public abstract object GetDeepCopy();

        /// <summary>Tells whether the element holds the default parameters.</summary>
        public abstract bool IsDefault();

        /// <summary>Returns an element with the default parameters.</summary>
        public abstract object GetDefault();

        /// <summary>Copies the parameters onto the given element.</summary>
        public abstract void CopyTo(object destination);
    }
}
