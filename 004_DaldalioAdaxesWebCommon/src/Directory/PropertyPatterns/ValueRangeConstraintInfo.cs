/*
 * Holds a list of allowed or denied property values, converted from their ADSI form, plus the deny
 * flag. It checks whether another value-range constraint has the same flag and the same values in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	public class ValueRangeConstraintInfo : PropertyPatternConstraintInfo
	{
		private ReadOnlyCollection<object> values;
		private bool areValuesDenied;

		public ValueRangeConstraintInfo( string propertyName,
			IAdmValueRangeConstraintInfo constraintInfo,
			IDirectoryPropertyValueConverter propertyValueConverter )
			: base( constraintInfo )
		{
			if ( constraintInfo == null )
			{
				throw new ArgumentNullException( "constraintInfo" );
			}
			if ( propertyValueConverter == null )
			{
				throw new ArgumentNullException( "propertyValueConverter" );
			}

			// Each raw value goes through the converter with the ADSI type passed as unknown. With
			// no raw values, one placeholder object is stored instead, so Values is never empty.
			var convertedValues = new List<object>();
			if ( constraintInfo.Values != null )
			{
				// Values is cast to object[], so a non-array value fails here with an
				// InvalidCastException.
				foreach ( var adsiValue in ( ( object[] ) constraintInfo.Values ) )
				{
					convertedValues.Add(
						propertyValueConverter.FromAdsiValue(
						propertyName, Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_UNKNOWN, adsiValue ) );
	}
			}
			else
			{
				convertedValues.Add( new object() );
			}
			this.values = new ReadOnlyCollection<object>( convertedValues );
			this.areValuesDenied = constraintInfo.AreValuesDenied;
		}

		public ReadOnlyCollection<object> Values
		{
			get
			{
				return this.values;
			}
		}

		public bool AreValuesDenied
		{
			get
			{
				return this.areValuesDenied;
			}
		}

		public override bool IsSimilar( PropertyPatternConstraintInfo newConstraint )
		{
			if ( newConstraint == null )
			{
				throw new ArgumentNullException( "newConstraint" );
			}

			ValueRangeConstraintInfo other = newConstraint as ValueRangeConstraintInfo;
			if ( other == null )
			{
				return false; // can't compare
			}

			if ( this.AreValuesDenied != other.AreValuesDenied )
			{
				return false;
			}

			if ( this.Values.Count != other.Values.Count )
	{
		return false;
	}
			
			// Values are compared position by position, so lists holding the same values in a
			// different order are not similar.
			for ( int i = 0; i < this.Values.Count; i++ )
			{
				// StringComparer.Ordinal compares strings case-sensitively; for non-string values
				// it falls back to the values' own Equals.
				if ( !StringComparer.Ordinal.Equals( this.Values[i], other.Values[i] ) )
				{
					return false;
				}
			}

			return true;
		}
	}
}
