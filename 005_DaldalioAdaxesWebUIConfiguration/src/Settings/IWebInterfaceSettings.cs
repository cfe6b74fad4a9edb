
/*
 * Declares a settings contract over untyped current and default configuration objects with a
 * read-only configuration type. It offers load, save, modification check, copy and reset
 * operations.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    interface IWebInterfaceSettings
    {
        object ConfigurationObject
        {
            get;
            set;
        }

        object DefaultConfigurationObject
        {
            get;
            set;
        }

        string ConfigurationType
        {
            get;
        }

        bool IsModified();

        void Load();

        void Save();

        void CopyTo(object copy);

        void ResetToDefault();
    }
}
