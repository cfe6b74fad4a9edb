/*
 * Models tenant company information as fifteen named properties that typed accessors read back.
 * The parameterless constructor registers every key with a converter. Plain strings use the string
 * converter and the two notification email lists use the strings converter. The sync flag, the
 * last sync time and the object id get an explicit null converter. The value constructor chains to
 * it, assigns all fifteen values and then calls MarkAllPropertiesAsUnmodified. Registration,
 * assignment and lookup all use the same constant keys, so the three must stay in step.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class CompanyInformationPropertySet : PSPropertySet
	{
		/// <summary>
		/// Each constant is both the dictionary key and the name handed to PSProperty, so renaming
		/// one changes both.
		/// </summary>
		private const string CityName = "City";
		private const string CountryName = "Country";
		private const string CountryLetterCodeName = "CountryLetterCode";
		private const string DirectorySynchronizationEnabledName = "DirectorySynchronizationEnabled";
		private const string DisplayNameName = "DisplayName";
		private const string InitialDomainName = "InitialDomain";
		private const string LastDirSyncTimeName = "LastDirSyncTime";
		private const string MarketingNotificationEmailsName = "MarketingNotificationEmails";
		private const string ObjectIdName = "ObjectId";
		private const string PostalCodeName = "PostalCode";
		private const string PreferredLanguageName = "PreferredLanguage";
		private const string StateName = "State";
		private const string StreetName = "Street";
		private const string TechnicalNotificationEmailsName = "TechnicalNotificationEmails";
		private const string TelephoneNumberName = "TelephoneNumber";

		public CompanyInformationPropertySet()
		{
			Properties.Add(CityName, new PSProperty(CityName, StringPSPropertyConverter.Instance));
			Properties.Add(CountryName, new PSProperty(CountryName, StringPSPropertyConverter.Instance));
			Properties.Add(CountryLetterCodeName, new PSProperty(CountryLetterCodeName, StringPSPropertyConverter.Instance));
			// Passes null explicitly as the converter, as do LastDirSyncTime and ObjectId; these
			// three hold bool, DateTime and Guid values rather than strings.
			Properties.Add(DirectorySynchronizationEnabledName, new PSProperty(DirectorySynchronizationEnabledName, null));
			Properties.Add(DisplayNameName, new PSProperty(DisplayNameName, StringPSPropertyConverter.Instance));
			Properties.Add(InitialDomainName, new PSProperty(InitialDomainName, StringPSPropertyConverter.Instance));
			Properties.Add(LastDirSyncTimeName, new PSProperty(LastDirSyncTimeName, null));
			// The email lists use the strings converter, matching the string[] accessors below;
			// TechnicalNotificationEmails is registered the same way.
			Properties.Add(MarketingNotificationEmailsName, new PSProperty(MarketingNotificationEmailsName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(ObjectIdName, new PSProperty(ObjectIdName, null));
			Properties.Add(PostalCodeName, new PSProperty(PostalCodeName, StringPSPropertyConverter.Instance));
			Properties.Add(PreferredLanguageName, new PSProperty(PreferredLanguageName, StringPSPropertyConverter.Instance));
			Properties.Add(StateName, new PSProperty(StateName, StringPSPropertyConverter.Instance));
			Properties.Add(StreetName, new PSProperty(StreetName, StringPSPropertyConverter.Instance));
			Properties.Add(TechnicalNotificationEmailsName, new PSProperty(TechnicalNotificationEmailsName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(TelephoneNumberName, new PSProperty(TelephoneNumberName, StringPSPropertyConverter.Instance));
		}

		/// <summary>
		/// Chains to this() so every key exists before the indexer assignments; the parameters
		/// follow the alphabetical order of the keys, from city to telephoneNumber.
		/// </summary>
		public CompanyInformationPropertySet(
			string city,
			string country,
			string countryLetterCode,
			bool directorySynchronizationEnabled,
			string displayName,
			string initialDomain,
			DateTime lastDirSyncTime,
			string[] marketingNotificationEmails,
			Guid objectId,
			string postalCode,
			string preferredLanguage,
			string state,
			string street,
			string[] technicalNotificationEmails,
			string telephoneNumber) : this()
		{
			Properties[CityName].Value = city;
			Properties[CountryName].Value = country;
			Properties[CountryLetterCodeName].Value = countryLetterCode;
			Properties[DirectorySynchronizationEnabledName].Value = directorySynchronizationEnabled;
			Properties[DisplayNameName].Value = displayName;
			Properties[InitialDomainName].Value = initialDomain;
			Properties[LastDirSyncTimeName].Value = lastDirSyncTime;
			// The two email arrays are assigned without any check, so a null or empty array goes
			// in as given.
			Properties[MarketingNotificationEmailsName].Value = marketingNotificationEmails;
			Properties[ObjectIdName].Value = objectId;
			Properties[PostalCodeName].Value = postalCode;
			Properties[PreferredLanguageName].Value = preferredLanguage;
			Properties[StateName].Value = state;
			Properties[StreetName].Value = street;
			Properties[TechnicalNotificationEmailsName].Value = technicalNotificationEmails;
			Properties[TelephoneNumberName].Value = telephoneNumber;
			// Called after all fifteen assignments; a value set after this call would be outside
			// its effect.
			MarkAllPropertiesAsUnmodified();
		}


		public string City
		{
			get { return Properties[CityName].GetValueAs<string>(); }
		}

		public string Country
		{
			get { return Properties[CountryName].GetValueAs<string>(); }
		}

		public string CountryLetterCode
		{
			get { return Properties[CountryLetterCodeName].GetValueAs<string>(); }
		}

		public bool DirectorySynchronizationEnabled
		{
			// Read as a non-nullable bool, just as LastDirSyncTime is read as DateTime and
			// ObjectId as Guid, whereas RolePropertySet reads its flags and id as nullable types.
			get { return Properties[DirectorySynchronizationEnabledName].GetValueAs<bool>(); }
		}

		public string DisplayName
		{
			get { return Properties[DisplayNameName].GetValueAs<string>(); }
		}

		public string InitialDomain
		{
			get { return Properties[InitialDomainName].GetValueAs<string>(); }
		}

		public DateTime LastDirSyncTime
		{
			get { return Properties[LastDirSyncTimeName].GetValueAs<DateTime>(); }
		}

		public string[] MarketingNotificationEmails
		{
			// Typed as string[], the same type the value constructor assigns.
			get { return Properties[MarketingNotificationEmailsName].GetValueAs<string[]>(); }
		}

		public Guid ObjectId
		{
			get { return Properties[ObjectIdName].GetValueAs<Guid>(); }
		}

		public string PostalCode
		{
			get { return Properties[PostalCodeName].GetValueAs<string>(); }
		}

		public string PreferredLanguage
		{
			get { return Properties[PreferredLanguageName].GetValueAs<string>(); }
		}

		public string State
		{
			get { return Properties[StateName].GetValueAs<string>(); }
		}

		public string Street
		{
			get { return Properties[StreetName].GetValueAs<string>(); }
		}

		public string[] TechnicalNotificationEmails
		{
			get { return Properties[TechnicalNotificationEmailsName].GetValueAs<string[]>(); }
		}

		public string TelephoneNumber
		{
			get { return Properties[TelephoneNumberName].GetValueAs<string>(); }
		}
	}
}
