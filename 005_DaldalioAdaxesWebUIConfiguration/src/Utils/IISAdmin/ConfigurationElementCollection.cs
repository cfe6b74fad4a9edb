/*
 * Supplies the base collection with a new, empty ConfigurationElement each time, ignoring the
 * requested tag name.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.IISAdmin
{
    class ConfigurationElementCollection : ConfigurationElementCollectionBase<ConfigurationElement>
    {
        protected override ConfigurationElement CreateNewElement(string elementTagName)
        {
            return new ConfigurationElement();
        }
    }
}
