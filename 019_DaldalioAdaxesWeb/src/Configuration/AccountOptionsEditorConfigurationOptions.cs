/*
 * Reads the "accountOptions" parameter as ADS_USER_FLAG_ENUM flags, falling back to 0. It then
 * reports whether the result is empty and whether an option is visible.
 */
using System.Configuration;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Configuration
{
   public class AccountOptionsEditorConfigurationOptions : ValueEditorConfigurationOptions
   {
      private ADS_USER_FLAG_ENUM accountOptionsVisibility;

      public AccountOptionsEditorConfigurationOptions(KeyValueConfigurationCollection parameters)
      {
         accountOptionsVisibility = GetEnumValue<ADS_USER_FLAG_ENUM>(
            "accountOptions",
            parameters,
            0
         );
      }

      public bool IsEmpty()
      {
         return accountOptionsVisibility == 0;
      }

      public bool IsOptionVisible(ADS_USER_FLAG_ENUM option)
      {
         // An option counts as visible when any of its bits is also set in the configured flags.
         return (option & accountOptionsVisibility) != 0;
      }
   }
}
