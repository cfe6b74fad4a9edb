/*
 * Holds configuration entries written as "add" child elements, each keyed by its property name, so
 * entries with the same property name share one key.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Daldalio.Adaxes.Web.Configuration
{
    [ConfigurationCollection(typeof(PropertyNameElement))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = Constants.XmlClassCoupling)]
    public class UsernamePropertiesCollection : ConfigurationElementCollection<string, PropertyNameElement>
    {
        protected override string ElementName
        {
            get { return "add"; }
        }

        protected override string GetElementKey(PropertyNameElement element)
        {
            Contract.Ensures(Contract.Result<string>() != null);
            // A null element is rejected with ArgumentNullException before its property name is
            // read.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return element.PropertyName;
        }
    }
}
