namespace Daldalio.Adaxes.Ldap.Filter.PropertyCriteria
{
	/// <summary>The types of operators on date time type properties.</summary>
	public enum DateTimePropertyCriterionOperator
	{
		/// <summary>Specifies that attribute value should not be checked.</summary>
		Never,
		/// <summary>Specifies that attribute value should be checked against current date-time value - 
		/// offset in ticks.</summary>
		LaterInPast,
		/// <summary>Specifies that attribute value should be checked against current date-time value + offset in 
		/// ticks.</summary>
		EarlierInPast
	}
}
