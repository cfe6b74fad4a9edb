/*
 * Holds which user account options an editor shows, read once from the "accountOptions" parameter
 * as a flag set, and answers for each option whether it is visible.
 */
namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System.Configuration;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Web;

    public class AccountOptionsEditorConfigurationOptions : ValueEditorConfigurationOptions
    {
        private Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM accountOptionsVisibility;

        public AccountOptionsEditorConfigurationOptions(KeyValueConfigurationCollection parameters)
        {
            this.accountOptionsVisibility = GetEnumValue<Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM>(
                "accountOptions",
                parameters,
                Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);
        }

        public bool IsOptionVisible(ADS_USER_FLAG_ENUM option)
        {
            // Any shared bit is enough, so a combined option counts as visible if just one of its
            // flags is stored.
            return (this.accountOptionsVisibility & option) != 0;
        }
    }
}
