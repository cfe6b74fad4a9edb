namespace Daldalio.Adaxes.BusinessRules
{
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

/// <summary>
/// Represents a condition that checks account or password expiration.
/// </summary>
/// <remarks>
/// This condition checks the <c>accountExpires</c> or <c>adm-PasswordExpires</c>
/// property of a user.
/// </remarks>
/// <seealso cref="ConditionBase"/>
/// <seealso cref="IAdmCondition"/>
[Guid("C50D8F74-2469-45A4-A054-D9EE00CF2D5D")]
[DirectorySerializable]
public class AccountPasswordExpirationCondition : ConditionBase, IAdmAccountPasswordExpirationCondition
{

#region Constructors

/// <summary>
/// Initializes a new instance of the <see cref="AccountPasswordExpirationCondition"/> class.
/// </summary>
public AccountPasswordExpirationCondition()
{}

/// <summary>
/// Initializes a new instance of the <see cref="AccountPasswordExpirationCondition"/>
/// with specified parameters.
/// </summary>
/// <param name="clientContext">
/// Client context. The value may be <c>null</c>, if <mref location="ClientContext.Default"/>
/// will be used.
/// </param>
/// <param name="pipelined">
/// Check Lorverio SDK help for COM-interop <c>Pipelined</c> explanation.
/// </param>
public AccountPasswordExpirationCondition(ClientContext clientContext, bool pipelined)
	: base (clientContext, pipelined)
{}

#endregion

#region Public properties

#region IAdmAccountPasswordExpirationCondition's implementation

/// <summary>
/// Gets or sets the expiration type. Possible values are those of
/// <see cref="ADM_EXPIRATIONTYPE_ENUM"/> enumeration.
/// </summary>
[DirectorySerializableMember("adm-ExpirationType")]
public ADM_EXPIRATIONTYPE_ENUM ExpirationType
{
	get
	{
		return expirationType;
	}
	set
	{
		expirationType = value;
	}
}

/// <summary>
/// Gets or sets the expiration operator. Possible values are
/// those of <see cref="ADM_EXPIRATIONOPERATOR_ENUM"/> enumeration.
/// </summary>
[DirectorySerializableMember("adm-ExpirationOperator")]
public ADM_EXPIRATIONOPERATOR_ENUM ExpirationOperator
{
	get
	{
		return expirationOperator;
	}
	set
	{
		expirationOperator = value;
	}
}

/// <summary>
/// Gets or sets the operator that used with <see cref="PeriodValue"/>. Possible
/// values are those of <see cref="ADM_PERIODCOMPARISONOPERATOR_ENUM"/> enumeration.
/// It has meaning only with <see cref="ExpirationOperator"/> equals
/// <see cref="ADM_EXPIRATIONOPERATOR_ENUM.adm_WillExipre"/> or
/// <see cref="ADM_EXPIRATIONOPERATOR_ENUM.adm_Expired"/>.
/// </summary>
[DirectorySerializableMember("adm-PeriodOperator")]
public ADM_PERIODCOMPARISONOPERATOR_ENUM PeriodOperator
{
	// Only the two period-based operators (will expire, expired) use a period operator; for every
	// other operator this reports less-than, so Equals and GetHashCode ignore whatever stale value
	// is stored.
	get
	{
		// The stored periodOperator is kept unchanged by the setter; only the getter masks it, so
		// switching back to a period-based operator restores the earlier value.
		if ((expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASEXPIRED) ||
			(expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED) ||
			(expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES) ||
			(expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES))
		{
			return ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN;
		}
		return periodOperator;
	}
	set
	{
		periodOperator = value;
	}
}

/// <summary>
/// Gets or sets the expiration period value (in days). It has meaning only
/// with <see cref="ExpirationOperator"/> equals
/// <see cref="ADM_EXPIRATIONOPERATOR_ENUM.adm_WillExipre"/> or
/// <see cref="ADM_EXPIRATIONOPERATOR_ENUM.adm_Expired"/>.
/// </summary>
[DirectorySerializableMember("adm-PeriodValue")]
public int PeriodValue
{
	get
	{
		// As with PeriodOperator, operators that take no period report 0, so two conditions
		// differing only in an unused stored period still compare equal.
		if ((expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASEXPIRED) ||
			(expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED) ||
			(expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES) ||
			(expirationOperator ==
				ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES))
		{
			return 0;
		}
		return periodValue;
	}
	set
	{
		periodValue = value;
	}
}

#endregion

#endregion

#region ConditionBase's overriden

	/// <summary>
/// Gets condition description starting with "checks that...".
/// </summary>
public override string WhatIsChecked
{
	get
	{
		return ConditionNameTemplates.AccountPwdExpirationConditionWhatIsChecked;
	}
}

/// <override>See base class for comments.</override>
public override string GetDescription(string objectName)
{
	return GetDescriptionImpl(false);
}

/// <override>See base class for comments.</override>
public override string GetDescriptionXml(string objectName)
{
	return GetDescriptionImpl(true);
}

/// <override>See base class for comments.</override>
public override bool Test(ICommand command)
{
	if (command == null)
	{
		throw new ArgumentNullException("command");
	}
	if (command.TargetObject == null)
	{
		throw new ArgumentException(
			string.Format(System.Globalization.CultureInfo.CurrentCulture,
				Strings.ErrorTestConditionTargetObjectIsNullTemplate,
				GetType().FullName));
	}
	if (!(command.TargetObject is IADsUser))
	{
		throw new InappropriateObjectTypeException(
			Strings.ErrorAccountStatusConditionTestCantCastToUser);
	}
	string propertyValue;
	switch (ExpirationType)
	{
	case ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_ACCOUNT:
		propertyValue = "accountExpires";
		break;

	case ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_PASSWORD:
		propertyValue = "adm-PasswordExpires";
		break;

	// An unknown expiration type makes the condition false instead of throwing.
	default:
		return false;
	}
	return Test(command, propertyValue);
}

/// <override>See base class for comments.</override>
protected override string[] GetInvolvedProperties()
{
	// Reports only accountExpires even when the password expiration type is selected.
	return new string[]{ "accountExpires" };
}

#endregion

#region Other overridees

/// <summary>
/// Determines whether this instance is equals to the specified object.
/// </summary>
/// <param name="obj"> The specified <see cref="T:System.Object"/>.</param>
/// <returns>
/// <c>true</c> if the passed object is the same instance, or is a
/// <see cref="AccountPasswordExpirationCondition"/> that the base class considers
/// equal and that has the same expiration and period settings; otherwise <c>false</c>.
/// </returns>
public override bool Equals(object obj)
{
	if (obj == null)
	{
		return false;
	}
	if (obj == this)
	{
		return true;
	}

	AccountPasswordExpirationCondition other =
		obj as AccountPasswordExpirationCondition;
	if (other == null)
	{
		return false;
	}

	// Compares the masked property values, not the fields, so settings that cannot matter for the
	// current operator do not affect equality.
	return base.Equals (other) &&
		(ExpirationType == other.ExpirationType) &&
		(ExpirationOperator == other.ExpirationOperator) &&
		(PeriodOperator == other.PeriodOperator) &&
		(PeriodValue == other.PeriodValue);
}

/// <summary>
/// Serves as a hash function for a AccountPasswordExpirationCondition.
/// </summary>
/// <returns>
/// A hash code for this AccountPasswordExpirationCondition, suitable for use in hashing
/// algorithms and data structures like a hash table.
/// </returns>
public override int GetHashCode()
{
	// The constant is mixed in alongside the base hash; it uses the masked property values,
	// consistent with Equals.
	return base.GetHashCode() ^ unchecked ((int)0xB4D6FFAC) ^
		ExpirationType.GetHashCode() ^ ExpirationOperator.GetHashCode() ^
		PeriodOperator.GetHashCode() ^ PeriodValue.GetHashCode();
}

#endregion

#region Private methods

/// <summary>
/// One builder for both outputs: when forXml is true each fragment is XML-encoded before it is put
/// into the template, and the finished text is wrapped as a formatted-message document.
/// </summary>
private string GetDescriptionImpl(bool forXml)
{
	XmlEncoder xmlEncoder = forXml ? new XmlEncoder() : null;

	// Chooses the template from the raw operator field; only will-expire and expired include a
	// period value.
	bool useTriplet = (expirationOperator ==
			ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE) ||
		(expirationOperator ==
			ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED);

	string expirationTypeText = GetExpirationTypeAsString();
	if (xmlEncoder != null)
	{
		expirationTypeText = xmlEncoder.XmlElementTextEncode(expirationTypeText);
	}

	string expirationOperatorText = GetExpirationOperatorAsString();
	if (xmlEncoder != null)
	{
		expirationOperatorText = xmlEncoder.XmlElementTextEncode(expirationOperatorText);
	}

	string description;
	if (useTriplet)
	{
		string periodOperatorText = GetPeriodOperatorAsString();
		// An empty operator text is left unencoded so the emptiness test below still sees it as
		// empty.
		if (!string.IsNullOrEmpty(periodOperatorText) && (xmlEncoder != null))
		{
			periodOperatorText = xmlEncoder.XmlElementTextEncode(periodOperatorText);
		}
		string periodValueText = GetPeriodValueAsString();
		if (xmlEncoder != null)
		{
			periodValueText = xmlEncoder.XmlElementTextEncode(periodValueText);
		}
		// Exact-day (and any unknown period operator) yields an empty operator text, so the
		// shorter template without a period operator is used.
		if (string.IsNullOrEmpty(periodOperatorText))
		{
			string template =
				ConditionNameTemplates.AccountPwdExpirationConditionDescrWithoutPeriodOperatorTemplate;

			description = string.Format(System.Globalization.CultureInfo.CurrentCulture,
				template, expirationTypeText, expirationOperatorText, periodValueText);
		}
		else
		{
			string template =
				ConditionNameTemplates.AccountPwdExpirationConditionDescrWithPeriodTemplate;

			description = string.Format(System.Globalization.CultureInfo.CurrentCulture,
				template, expirationTypeText, expirationOperatorText, periodOperatorText, periodValueText);
		}
	}
	else
	{
		string template = ConditionNameTemplates.AccountPwdExpirationConditionDescrTemplate;

		description = string.Format(System.Globalization.CultureInfo.CurrentCulture,
			template, expirationTypeText, expirationOperatorText);
	}
	if (forXml)
	{
		description = FormattedMessageXml.BuildDocument(description);
	}

	if (xmlEncoder != null)
	{
		xmlEncoder.Close();
	}

	return description;
}

private string GetExpirationTypeAsString()
{
	switch (expirationType)
	{
	case ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_ACCOUNT:
		return ConditionNameTemplates.AccountPwdExpirationConditionAccount;

	case ADM_EXPIRATIONTYPE_ENUM.ADM_EXPIRATIONTYPE_PASSWORD:
		return ConditionNameTemplates.AccountPwdExpirationConditionPassword;
	}
	return string.Empty;
}

private string GetExpirationOperatorAsString()
{
	switch (expirationOperator)
	{
	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE:
		return ConditionNameTemplates.AccountPwdExpirationConditionWillExpire;

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED:
		return ConditionNameTemplates.AccountPwdExpirationConditionExpired;

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASEXPIRED:
		return ConditionNameTemplates.AccountPwdExpirationConditionHasExpired;

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED:
		return ConditionNameTemplates.AccountPwdExpirationConditionHasNotExpired;

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES:
		return ConditionNameTemplates.AccountPwdExpirationConditionNeverExpires;

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES:
		return ConditionNameTemplates.AccountPwdExpirationConditionNotNeverExpires;
	}

	return string.Empty;
}

private string GetPeriodOperatorAsString()
{
	switch (periodOperator)
	{
	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN:
		return ConditionNameTemplates.AccountPwdExpirationConditionLessThan;

	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN:
		return ConditionNameTemplates.AccountPwdExpirationConditionMoreThan;

	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_EXACTLY:
		return string.Empty;
	}
	return string.Empty;
}

private string GetPeriodValueAsString()
{
	string daysTemplate;
	string singularDayText;

	switch (expirationOperator)
	{
	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE:
		daysTemplate = ConditionNameTemplates.AccountPwdExpirationConditionDaysTemplate;
		singularDayText = ConditionNameTemplates.AccountPwdExpirationConditionDay;
		break;

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED:
		daysTemplate = ConditionNameTemplates.AccountPwdExpirationConditionDaysAgoTemplate;
		singularDayText = ConditionNameTemplates.AccountPwdExpirationConditionDayAgo;
		break;

	default:
		return string.Empty;
	}

	// A period of exactly 1 uses the singular text in place of the days template; 0 and negative
	// values go through the template.
	if (periodValue == 1)
	{
		return singularDayText;
	}

	return string.Format(System.Globalization.CultureInfo.CurrentCulture, daysTemplate,
		periodValue);
}

// expirationPropertyName is one of:
// - accountExpires
// - adm-PasswordExpires
private bool Test(ICommand command, string expirationPropertyName)
{
	object[] pvalues = GetPropertyValues(command, expirationPropertyName);
	IADsLargeInteger expirationPropertyValue = null;
	if ((pvalues != null) && (pvalues.Length > 0))
	{
		expirationPropertyValue = pvalues[0] as IADsLargeInteger;
	}
	// A missing, empty or non-large-integer value becomes 0 so every test below gets a non-null
	// value; for adm-PasswordExpires that 0 stays as it is and is handled as unspecified by each
	// test.
	if (expirationPropertyValue == null)
	{
		expirationPropertyValue = new AdsLargeInteger(0);
	}

	// An absent or unspecified accountExpires is treated as long.MaxValue, which IsNever
	// recognises, so a missing account expiry counts as never expiring rather than being converted
	// by AdsiConvert.ToDateTime to the minimum DateTime and read as long expired.
	if (AdsLargeInteger.IsUnspecified(expirationPropertyValue) &&
		StringComparer.OrdinalIgnoreCase.Equals(expirationPropertyName, "accountExpires"))
	{
		// special case: if still unspecified, use:
		// - Max Long for Account Expire property; do not modify Utils.AdsiConvert.ToDateTime()
		// that returns min DateTime value
		expirationPropertyValue = new AdsLargeInteger(long.MaxValue);
	}

	// Reads the public ExpirationOperator; any value outside the six known operators makes the
	// condition false.
	switch (ExpirationOperator)
	{
	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_WILLEXPIRE:
		return TestWillExpire(expirationPropertyValue);

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRED:
		return TestExpired(expirationPropertyValue);

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASEXPIRED:
		return TestHasExpired(expirationPropertyValue);

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_HASNOTEXPIRED:
		return TestHasNotExpired(expirationPropertyValue);

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_NEVEREXPIRES:
		return TestNeverExpires(expirationPropertyValue);

	case ADM_EXPIRATIONOPERATOR_ENUM.ADM_EXPIRATIONOPERATOR_EXPIRES:
		// NotNeverExpires is the plain negation, so an unspecified or already-expired value makes
		// it true.
		return !TestNeverExpires(expirationPropertyValue);
	}
	return false;
}

private bool TestWillExpire(IADsLargeInteger expirationPropertyValue)
{
	if ((AdsLargeInteger.IsNever(expirationPropertyValue)) ||
		(AdsLargeInteger.IsUnspecified(expirationPropertyValue)))
	{
		return false;
	}

	DateTime expirationDate = AdsiConvert.ToDateTime(expirationPropertyValue);
	DateTime currentDate = DateTime.Now;
	// Dates already in the past never count as "will expire", whatever the period operator.
	if (expirationDate < currentDate)
	{
		return false;
	}

	TimeSpan timespan = expirationDate.Subtract(currentDate);
	switch (PeriodOperator)
	{
	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN:
		// TotalDays is fractional, so with a period of 7, an expiry 6.9 days away passes less-than
		// and 7.1 days away passes more-than; exactly 7.0 passes neither.
		return timespan.TotalDays < PeriodValue;

	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN:
		return timespan.TotalDays > PeriodValue;

	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_EXACTLY:
		// Exact-day compares calendar dates only: with a period of 3, an expiration at any time on
		// today's date plus 3 days matches. This reads the field directly, which here equals
		// PeriodValue because the operator is will-expire.
		return currentDate.Date.AddDays(periodValue) == expirationDate.Date;
	}
	return false;
}

private bool TestExpired(IADsLargeInteger expirationPropertyValue)
{
	if ((AdsLargeInteger.IsNever(expirationPropertyValue)) ||
		(AdsLargeInteger.IsUnspecified(expirationPropertyValue)))
	{
		return false;
	}

	DateTime expirationDate = AdsiConvert.ToDateTime(expirationPropertyValue);
	DateTime currentDate = DateTime.Now;
	// Future dates never count as "expired"; the span below is therefore never negative.
	if (expirationDate > currentDate)
	{
		return false;
	}

	TimeSpan timespan = currentDate.Subtract(expirationDate);
	switch (PeriodOperator)
	{
	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_LESSTHAN:
		return timespan.TotalDays < PeriodValue;

	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_MORETHAN:
		return timespan.TotalDays > PeriodValue;

	case ADM_PERIODCOMPARISONOPERATOR_ENUM.ADM_EXPIRATIONCOMPARISONOPERATOR_EXACTLY:
		// Exact-day looks back: with a period of 2, only an expiration on the calendar date two
		// days before today matches.
		return currentDate.Date.AddDays(-periodValue) == expirationDate.Date;
	}
	return false;
}

private static bool TestHasExpired(IADsLargeInteger expirationPropertyValue)
{
	if ((AdsLargeInteger.IsNever(expirationPropertyValue)) ||
		(AdsLargeInteger.IsUnspecified(expirationPropertyValue)))
	{
		return false;
	}

	DateTime expirationDate =
		AdsiConvert.ToDateTime(expirationPropertyValue);

	return (expirationDate < DateTime.Now);
}

private static bool TestHasNotExpired(IADsLargeInteger expirationPropertyValue)
{
	// Never-expiring counts as not expired, but an unspecified value counts as neither expired nor
	// not expired, so both HasExpired and HasNotExpired return false for it.
	if (AdsLargeInteger.IsNever(expirationPropertyValue))
	{
		return true;
	}
	if (AdsLargeInteger.IsUnspecified(expirationPropertyValue))
	{
		return false;
	}

	DateTime expirationDate =
		AdsiConvert.ToDateTime(expirationPropertyValue);

	return expirationDate > DateTime.Now;
}

private static bool TestNeverExpires(IADsLargeInteger expirationPropertyValue)
{
	return AdsLargeInteger.IsNever(expirationPropertyValue);
}

private ADM_EXPIRATIONTYPE_ENUM expirationType;
private ADM_EXPIRATIONOPERATOR_ENUM expirationOperator;
private ADM_PERIODCOMPARISONOPERATOR_ENUM periodOperator;
private int periodValue;

#endregion

} // class AccountPasswordExpirationCondition

} // namespace Daldalio.Lorverio.BusinessRules
