/*
 * Turns forest and domain functional level enum values into display names. Both Format overloads
 * map each matching level to a constant from the shared Names class, so the two kinds of level
 * produce identical text for the same server release. Any other value, including a number cast to
 * the enum that has no case here, falls through to the default and yields Strings.Unknown rather
 * than throwing.
 */
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Directory
{
   public static class FunctionalLevelFormatter
   {
      public static string Format(ForestFunctionalLevel level)
      {
         // The order of the cases does not matter; each enum member is tested for equality and
         // returns at once.
         switch (level)
         {
            case ForestFunctionalLevel.Level2008:
               return Names.Level2008;
            case ForestFunctionalLevel.Level2008R2:
               return Names.Level2008R2;
            case ForestFunctionalLevel.Level2012:
               return Names.Level2012;
            case ForestFunctionalLevel.Level2012R2:
               return Names.Level2012R2;
            case ForestFunctionalLevel.Level2016:
               return Names.Level2016;
            case ForestFunctionalLevel.Level2025:
               return Names.Level2025;
            // Unlisted members and out-of-range values land here, so callers always receive a
            // non-null string.
            default:
               return Strings.Unknown;
         }
      }

      public static string Format(DomainFunctionalLevel level)
      {
         switch (level)
         {
            case DomainFunctionalLevel.Level2008:
               return Names.Level2008;
            case DomainFunctionalLevel.Level2008R2:
               return Names.Level2008R2;
            case DomainFunctionalLevel.Level2012:
               return Names.Level2012;
            case DomainFunctionalLevel.Level2012R2:
               return Names.Level2012R2;
            case DomainFunctionalLevel.Level2016:
               return Names.Level2016;
            case DomainFunctionalLevel.Level2025:
               return Names.Level2025;
            default:
               return Strings.Unknown;
         }
      }

      /// <summary>
      /// Keeping the names in one nested class lets both overloads return the same instances and
      /// keeps the text identical between forest and domain levels.
      /// </summary>
      private static class Names
      {
         public const string Level2008 = "Windows Server 2008";
         public const string Level2008R2 = "Windows Server 2008 R2";
         public const string Level2012 = "Windows Server 2012";
         public const string Level2012R2 = "Windows Server 2012 R2";
         public const string Level2016 = "Windows Server 2016";
         public const string Level2025 = "Windows Server 2025";
      }
   }
}
