/*
 * Maps directory behavior versions to and from domain and forest functional level enums, with one
 * case for each listed level from Windows2000 through Windows2025. Conversions toward the
 * functional level enums never fail, because any unlisted behavior version becomes the 2025 level.
 * Conversions back to behavior versions throw a COM exception carrying BadParameterErrorCode for
 * any unlisted enum value. Domain conversion has an overload that also reads the mixed-mode flag,
 * because only the Windows2000 version splits into mixed and native levels.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi.Utils;

internal static class MsDsBehaviorVersionConverter
{
	/// <summary>
	/// HRESULT put on the COMException that both reverse conversions throw when an enum value has
	/// no matching behavior version.
	/// </summary>
	private const int BadParameterErrorCode = -2147463160;

	/// <summary>
	/// Ignores mixed mode: Windows2000 always becomes 2000NATIVE, so this overload never yields
	/// 2000MIXED; use the two-argument overload when the domain's mixed-mode value is known.
	/// </summary>
	public static ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM ConvertToDomainFunctionalLevel(
		MsDsBehaviorVersion behaviorVersion)
	{
		// Each listed version maps to the level with the same year name, for example Windows2008R2
		// to ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2.
		switch (behaviorVersion)
		{
			case MsDsBehaviorVersion.Windows2000:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;
				
			case MsDsBehaviorVersion.Windows2003Interim:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM;
				
			case MsDsBehaviorVersion.Windows2003:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003;
				
			case MsDsBehaviorVersion.Windows2008:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008;
				
			case MsDsBehaviorVersion.Windows2008R2:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2;
				
			case MsDsBehaviorVersion.Windows2012:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012;
				
			case MsDsBehaviorVersion.Windows2012R2:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012R2;
				
			case MsDsBehaviorVersion.Windows2016:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2016;
			
			// Windows2025 is the last listed version and gives the same result as the default
			// branch.
			case MsDsBehaviorVersion.Windows2025:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025;
			
			// An unlisted or newer behavior version is treated as the highest known level, 2025,
			// rather than rejected.
			default:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025;
		}
	}

	/// <summary>
	/// Same mapping as the one-argument overload except for Windows2000, where the mixed-mode flag
	/// picks between the two 2000 levels.
	/// </summary>
	public static ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM ConvertToDomainFunctionalLevel(
		MsDsBehaviorVersion behaviorVersion,
		int ntMixedMode)
	{
		switch (behaviorVersion)
		{
			case MsDsBehaviorVersion.Windows2000:
				// Any nonzero flag counts as mixed: 1 gives 2000MIXED and 0 gives 2000NATIVE. For
				// later versions the flag is not read at all.
				return (ntMixedMode != 0) ? 
					ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED 
					: ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE;
				
			case MsDsBehaviorVersion.Windows2003Interim:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM;
				
			case MsDsBehaviorVersion.Windows2003:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003;
				
			case MsDsBehaviorVersion.Windows2008:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008;
				
			case MsDsBehaviorVersion.Windows2008R2:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2;
				
			case MsDsBehaviorVersion.Windows2012:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012;
				
			case MsDsBehaviorVersion.Windows2012R2:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012R2;
				
			case MsDsBehaviorVersion.Windows2016:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2016;
			
			case MsDsBehaviorVersion.Windows2025:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025;
			
			// As in the one-argument overload, unknown versions fall back to the 2025 level.
			default:
				return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025;
		}
	}

	/// <summary>
	/// Inverse of the domain conversions, though not a perfect round trip: both 2000 levels
	/// collapse into Windows2000, and converting back with the one-argument overload then gives
	/// 2000NATIVE.
	/// </summary>
	public static MsDsBehaviorVersion ConvertFromDomainFunctionalLevel(
		ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM domainFunctionalLevel)
	{
		switch (domainFunctionalLevel)
		{
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED:
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000NATIVE:
				return MsDsBehaviorVersion.Windows2000;
				
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003INTERIM:
				return MsDsBehaviorVersion.Windows2003Interim;
				
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2003:
				return MsDsBehaviorVersion.Windows2003;
				
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008:
				return MsDsBehaviorVersion.Windows2008;
				
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2008R2:
				return MsDsBehaviorVersion.Windows2008R2;
				
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012:
				return MsDsBehaviorVersion.Windows2012;
				
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2012R2:
				return MsDsBehaviorVersion.Windows2012R2;
				
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2016:
				return MsDsBehaviorVersion.Windows2016;
			
			case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2025:
				return MsDsBehaviorVersion.Windows2025;
				
			// Values outside the listed levels, such as a number cast to the enum, throw instead
			// of being mapped to a guess.
			default:
				throw new ComExceptionBuilder(BadParameterErrorCode).CreateException();
		}
	}

	/// <summary>
	/// Forest levels have no mixed-mode variant, so one overload covers every version, again
	/// sending unknown versions to the 2025 level.
	/// </summary>
	public static ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ConvertToForestFunctionalLevel(
		MsDsBehaviorVersion behaviorVersion)
	{
		switch (behaviorVersion)
		{
			case MsDsBehaviorVersion.Windows2000:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000;
				
			case MsDsBehaviorVersion.Windows2003Interim:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM;
				
			case MsDsBehaviorVersion.Windows2003:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003;
				
			case MsDsBehaviorVersion.Windows2008:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008;
				
			case MsDsBehaviorVersion.Windows2008R2:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008R2;
				
			case MsDsBehaviorVersion.Windows2012:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012;
				
			case MsDsBehaviorVersion.Windows2012R2:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012R2;
				
			case MsDsBehaviorVersion.Windows2016:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2016;
			
			case MsDsBehaviorVersion.Windows2025:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2025;
				
			default:
				return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2025;
		}
	}

	/// <summary>
	/// Inverse of ConvertToForestFunctionalLevel; each listed level maps back to exactly one
	/// version, so listed values round-trip unchanged.
	/// </summary>
	public static MsDsBehaviorVersion ConvertFromForestFunctionalLevel(
		ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestFunctionalLevel)
	{
		switch (forestFunctionalLevel)
		{
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2000:
				return MsDsBehaviorVersion.Windows2000;
				
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM:
				return MsDsBehaviorVersion.Windows2003Interim;
				
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003:
				return MsDsBehaviorVersion.Windows2003;
				
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008:
				return MsDsBehaviorVersion.Windows2008;
				
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2008R2:
				return MsDsBehaviorVersion.Windows2008R2;
				
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012:
				return MsDsBehaviorVersion.Windows2012;
				
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2012R2:
				return MsDsBehaviorVersion.Windows2012R2;
				
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2016:
				return MsDsBehaviorVersion.Windows2016;
			
			case ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2025:
				return MsDsBehaviorVersion.Windows2025;
				
			// Unlisted forest levels throw the same bad-parameter COM exception as the domain
			// conversion.
			default:
				throw new ComExceptionBuilder(BadParameterErrorCode).CreateException();
		}
	}
}
