/*
 * Translates between the MsDsBehaviorVersion values read from the directory and this library's
 * domain and forest functional-level enums, using stateless switch statements that share only one
 * error-code constant. The two directions treat unlisted input differently: the To methods fail a
 * Debug.Assert, which runs only in DEBUG builds, and then return the 2016 level, while the From
 * methods throw the exception ComExceptionBuilder creates for AdsBadParameterErrorCode. The two
 * domain overloads differ only in how they treat Windows2000, which one of them splits using the
 * domain's NT mixed-mode flag.
 */
using System;
using Daldalio.Lorverio.Directory;
using Daldalio.Lorverio.Directory.ServerInfo;
using Daldalio.Lorverio.Interop.Adsi.PersistentObjects;

namespace Daldalio.Lorverio.Adsi
{
	/// <summary>
	/// Helper class for handling of conversion between functional levels and MsDs-Behavior-Versions.
	/// </summary>
	internal static class MsDsBehaviorVersionConverter
	{

		/// <summary>
		/// Converts MsDs-Behavior-Version into domain functional level.
		/// </summary>
		/// <param name="behaviorVersion">The MsDs-Behavior-Version of the domain.</param>
		/// <returns>The domain functional level.</returns>
		public static ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM ConvertToDomainFunctionalLevel( MsDsBehaviorVersion behaviorVersion )
		{
			// Without the mixed-mode flag this overload cannot tell a native Windows2000 domain
			// from a mixed one, so Windows2000 always maps to
			// ADM_DOMAIN_FUNCTIONAL_LEVEL_WINDOWS2000 and ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED is
			// never returned; callers that hold the flag should use the two-argument overload.
			switch ( behaviorVersion ) {
				case MsDsBehaviorVersion.Windows2000:
					return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_WINDOWS2000;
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
				default:
					// An unlisted version, such as an integer cast to MsDsBehaviorVersion that
					// matches no member, asserts only in debug builds; in release builds the
					// method returns the 2016 level with no signal, so callers get the highest
					// listed level rather than an error.
					System.Diagnostics.Debug.Assert( false, "Unknown MsDs-Behavior-Version" );
					return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2016;
			}
		}


		/// <summary>
		/// Converts MsDs-Behavior-Version into domain functional level with distinction between 
		/// Windows2000 and Windows2000 mixed. In AD MsDs-Behavior-Version Windows2000 reflects
		/// domain functional level Windows2000 mixed.
		/// </summary>
		/// <param name="behaviorVersion">The MsDs-Behavior-Version of the domain.</param>
		/// <param name="ntMixedMode">The NT-mixed-domain option on the domain object. Value "0" indicates native mode, "1" indicates mixed mode.</param>
		/// <returns>The domain functional level.</returns>
		public static ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM ConvertToDomainFunctionalLevel( MsDsBehaviorVersion behaviorVersion, int ntMixedMode )
		{
			switch ( behaviorVersion ) {
				case MsDsBehaviorVersion.Windows2000:
					// Only Windows2000 consults ntMixedMode, and only the exact value 0 counts as
					// native: (Windows2000, 0) gives WINDOWS2000, (Windows2000, 1) or any other
					// nonzero value gives 2000MIXED, and (Windows2003, 1) still gives 2003 because
					// later versions ignore the flag.
					if ( ntMixedMode == 0 ) {
						//0 indicates native mode, 1 indicates mixed mode
						return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_WINDOWS2000;
					} else {
						return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED;
					}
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
				// Unlisted versions get the same debug-assert-then-2016 fallback as the
				// single-argument overload, whatever ntMixedMode holds.
				default:
					System.Diagnostics.Debug.Assert( false, "Unknown MsDs-Behavior-Version" );
					return ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2016;
			}
		}


		/// <summary>
		/// Converts domain functional level into MsDs-Behavior-Version.
		/// </summary>
		/// <param name="domainFunctionalLevel">The domain functional level.</param>
		/// <returns>The MsDs-Behavior-Version of the domain.</returns>
		public static MsDsBehaviorVersion ConvertFromDomainFunctionalLevel( ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM domainFunctionalLevel )
		{
			switch ( domainFunctionalLevel ) {
				// Both Windows2000 levels collapse to the one Windows2000 version, so the round
				// trip loses information: converting 2000MIXED here and back with the
				// single-argument ConvertToDomainFunctionalLevel yields WINDOWS2000, and
				// recovering mixed mode needs the ntMixedMode value from the domain object.
				case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_2000MIXED:
				case ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_WINDOWS2000:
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
				default:
					// There is no fallback in this direction: any level not listed, including an
					// out-of-range integer cast to the enum, throws the exception
					// ComExceptionBuilder creates for AdsBadParameterErrorCode.
					throw new ComExceptionBuilder( AdsBadParameterErrorCode, null ).CreateException();
			}
		}


		/// <summary>
		/// Converts MsDs-Behavior-Version into forest functional level.
		/// </summary>
		/// <param name="behaviorVersion">The MsDs-Behavior-Version of the domain.</param>
		/// <returns>The forest functional level.</returns>
		public static ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ConvertToForestFunctionalLevel( MsDsBehaviorVersion behaviorVersion )
		{
			// Forest levels have no mixed-mode variant, so each of the eight listed versions maps
			// to one distinct forest level, and ConvertFromForestFunctionalLevel maps every one of
			// them back to the same version.
			switch ( behaviorVersion ) {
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
				default:
					// Same fallback as the domain conversions: a debug-only assertion, then the
					// 2016 forest level.
					System.Diagnostics.Debug.Assert( false, "Unknown MsDs-Behavior-Version" );
					return ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2016;
			}
		}


		/// <summary>
		/// Converts forest functional level into MsDs-Behavior-Version.
		/// </summary>
		/// <param name="forestFunctionalLevel">The forest functional level.</param>
		/// <returns>The MsDs-Behavior-Version of the domain.</returns>
		public static MsDsBehaviorVersion ConvertFromForestFunctionalLevel( ADM_FOREST_FUNCTIONAL_LEVEL_ENUM forestFunctionalLevel )
		{
			switch ( forestFunctionalLevel ) {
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
				default:
					throw new ComExceptionBuilder( AdsBadParameterErrorCode, null ).CreateException();
			}
		}


		/// <summary>
		/// The literal 0x80005008 exceeds int.MaxValue, so it is cast in an unchecked context,
		/// which keeps its bits and makes it a negative int that can be passed where an int error
		/// code is expected.
		/// </summary>
		private const int AdsBadParameterErrorCode = unchecked( (int)0x80005008 );

	}
}
