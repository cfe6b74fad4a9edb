/*
 * Describes the user type for the module. It sets the entity type, the structural class and the
 * types to fetch. It maps each user property to a directory attribute through a value processor,
 * maps the same properties to attribute names for criteria items, and supplies the factory that
 * creates ADUser objects. Both mapping methods first let the base add its entries and then assign
 * by property name, so an entry here replaces any base entry with the same key. The nested factory
 * receives this descriptor and adds the object class it accepts.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
	/// <summary>
	/// User descriptor. It adds the personal, contact and logon properties of a user to the
	/// account set; each maps to the directory attribute of the same meaning.
	/// </summary>
	internal class ADUserTypeDescriptor : ADAccountTypeDescriptor
	{
		/// <summary>
		/// This is the runtime type of the objects that the factory returns.
		/// </summary>
		public override Type ADEntityType => typeof(ADUser);

		public override string StructuralObjectClass => "user";

		/// <summary>
		/// A new list is built on each read, so a caller that changes it does not change what later
		/// callers get. Because the list holds "user" and not "top", CriteriaBuilder searches this
		/// type only and not all types.
		/// </summary>
		public override List<string> FetchObjectTypes => new List<string> { StructuralObjectClass };

		/// <summary>
		/// Users are persons of class user; the objectCategory condition leaves out contacts and
		/// the objectClass condition leaves out inetOrgPerson-only entries of other classes.
		/// </summary>
		public override string FetchObjectLdapFilter =>
			FilterBuilder.CombineWithAnd(FilterBuilder.Create("objectCategory", "person"), FilterBuilder.Create("objectClass", "user"));

		/// <summary>
		/// The base entries go in first, and indexer assignment then overwrites a duplicate key
		/// instead of throwing as Add would.
		/// </summary>
		protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
		{
			base.AddProperties(container);
			// Each descriptor pairs a property name and its .NET type with a processor bound to
			// the attribute it reads and writes, plus flags. The attribute name often differs from
			// the property name, as with "l" for City.
			var city = new ADPropertyDescriptor(ADUser.CityPropertyName, typeof(string),
				new StringPropertyValueProcessor("l"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[city.PropertyName] = city;
			var company = new ADPropertyDescriptor(ADUser.CompanyPropertyName, typeof(string),
				new StringPropertyValueProcessor("company"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[company.PropertyName] = company;
			// Country is the only string property here whose processor is not a
			// StringPropertyValueProcessor; no attribute name is passed, so any mapping lives
			// inside that processor.
			var country = new ADPropertyDescriptor(ADUser.CountryPropertyName, typeof(string),
				new CountryPropertyValueProcessor(), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[country.PropertyName] = country;
			var department = new ADPropertyDescriptor(ADUser.DepartmentPropertyName, typeof(string),
				new StringPropertyValueProcessor("department"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[department.PropertyName] = department;
			var division = new ADPropertyDescriptor(ADUser.DivisionPropertyName, typeof(string),
				new StringPropertyValueProcessor("division"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[division.PropertyName] = division;
			var emailAddress = new ADPropertyDescriptor(ADUser.EmailAddressPropertyName, typeof(string),
				new StringPropertyValueProcessor("mail"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[emailAddress.PropertyName] = emailAddress;
			var employeeID = new ADPropertyDescriptor(ADUser.EmployeeIDPropertyName, typeof(string),
				new StringPropertyValueProcessor("employeeID"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[employeeID.PropertyName] = employeeID;
			var employeeNumber = new ADPropertyDescriptor(ADUser.EmployeeNumberPropertyName, typeof(string),
				new StringPropertyValueProcessor("employeeNumber"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[employeeNumber.PropertyName] = employeeNumber;
			var fax = new ADPropertyDescriptor(ADUser.FaxPropertyName, typeof(string),
				new StringPropertyValueProcessor("facsimileTelephoneNumber"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[fax.PropertyName] = fax;
			// GivenName and Surname are the only properties in this method that carry
			// LoadByDefault; every other one has only HasGetter and HasSetter.
			var givenName = new ADPropertyDescriptor(ADUser.GivenNamePropertyName, typeof(string),
				new StringPropertyValueProcessor("givenName"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[givenName.PropertyName] = givenName;
			var homeDirectory = new ADPropertyDescriptor(ADUser.HomeDirectoryPropertyName, typeof(string),
				new StringPropertyValueProcessor("homeDirectory"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[homeDirectory.PropertyName] = homeDirectory;
			var homeDrive = new ADPropertyDescriptor(ADUser.HomeDrivePropertyName, typeof(string),
				new StringPropertyValueProcessor("homeDrive"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[homeDrive.PropertyName] = homeDrive;
			var homePhone = new ADPropertyDescriptor(ADUser.HomePhonePropertyName, typeof(string),
				new StringPropertyValueProcessor("homePhone"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[homePhone.PropertyName] = homePhone;
			var initials = new ADPropertyDescriptor(ADUser.InitialsPropertyName, typeof(string),
				new StringPropertyValueProcessor("initials"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[initials.PropertyName] = initials;
			var logonWorkstations = new ADPropertyDescriptor(ADUser.LogonWorkstationsPropertyName, typeof(string),
				new StringPropertyValueProcessor("userWorkstations"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[logonWorkstations.PropertyName] = logonWorkstations;
			// Manager holds a DN. Its processor is tied to the ADPrincipal type descriptor, and
			// the cast throws InvalidCastException if GetTypeDescriptor returns a descriptor of
			// another class.
			var manager = new ADPropertyDescriptor(ADUser.ManagerPropertyName, typeof(string),
				new DNPropertyValueProcessor("manager", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[manager.PropertyName] = manager;
			var mobilePhone = new ADPropertyDescriptor(ADUser.MobilePhonePropertyName, typeof(string),
				new StringPropertyValueProcessor("mobile"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[mobilePhone.PropertyName] = mobilePhone;
			var office = new ADPropertyDescriptor(ADUser.OfficePropertyName, typeof(string),
				new StringPropertyValueProcessor("physicalDeliveryOfficeName"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[office.PropertyName] = office;
			var officePhone = new ADPropertyDescriptor(ADUser.OfficePhonePropertyName, typeof(string),
				new StringPropertyValueProcessor("telephoneNumber"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[officePhone.PropertyName] = officePhone;
			var organization = new ADPropertyDescriptor(ADUser.OrganizationPropertyName, typeof(string),
				new StringPropertyValueProcessor("o"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[organization.PropertyName] = organization;
			// OtherName is backed by middleName, not by an attribute of a similar name.
			var otherName = new ADPropertyDescriptor(ADUser.OtherNamePropertyName, typeof(string),
				new StringPropertyValueProcessor("middleName"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[otherName.PropertyName] = otherName;
			var pOBox = new ADPropertyDescriptor(ADUser.POBoxPropertyName, typeof(string),
				new StringPropertyValueProcessor("postOfficeBox"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[pOBox.PropertyName] = pOBox;
			var postalCode = new ADPropertyDescriptor(ADUser.PostalCodePropertyName, typeof(string),
				new StringPropertyValueProcessor("postalCode"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[postalCode.PropertyName] = postalCode;
			var profilePath = new ADPropertyDescriptor(ADUser.ProfilePathPropertyName, typeof(string),
				new StringPropertyValueProcessor("profilePath"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[profilePath.PropertyName] = profilePath;
			var scriptPath = new ADPropertyDescriptor(ADUser.ScriptPathPropertyName, typeof(string),
				new StringPropertyValueProcessor("scriptPath"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[scriptPath.PropertyName] = scriptPath;
			// This is the only non-string property here. Its processor gets a flag of
			// ADS_USER_FLAG_ENUM instead of an attribute name, and it has no entry in
			// AddCriteriaItemAdjustments, so criteria on it get no mapping from this descriptor.
			var smartcardLogonRequired = new ADPropertyDescriptor(ADUser.SmartcardLogonRequiredPropertyName, typeof(bool),
				new UserAccountControlPropertyValueProcessor(ADS_USER_FLAG_ENUM.ADS_UF_SMARTCARD_REQUIRED, false), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[smartcardLogonRequired.PropertyName] = smartcardLogonRequired;
			var state = new ADPropertyDescriptor(ADUser.StatePropertyName, typeof(string),
				new StringPropertyValueProcessor("st"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[state.PropertyName] = state;
			var streetAddress = new ADPropertyDescriptor(ADUser.StreetAddressPropertyName, typeof(string),
				new StringPropertyValueProcessor("streetAddress"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[streetAddress.PropertyName] = streetAddress;
			// Surname uses "sn", and together with GivenName it is loaded by default.
			var surname = new ADPropertyDescriptor(ADUser.SurnamePropertyName, typeof(string),
				new StringPropertyValueProcessor("sn"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[surname.PropertyName] = surname;
			var title = new ADPropertyDescriptor(ADUser.TitlePropertyName, typeof(string),
				new StringPropertyValueProcessor("title"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[title.PropertyName] = title;
		}

		/// <summary>
		/// Each descriptor creates its own factory and passes itself in, so the factory can reach
		/// this type's settings.
		/// </summary>
		protected override ADEntityFactory CreateObjectFactory() => new ADUserFactory(this);

		/// <summary>
		/// These entries rename a property in a criteria item to the attribute that the criteria
		/// search uses. They are keyed by the same property names as AddProperties, and the base
		/// entries are added first and then overwritten on duplicates.
		/// </summary>
		protected override void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
		{
			base.AddCriteriaItemAdjustments(container);
			// A new property added to AddProperties needs an entry here as well, or a criteria
			// item naming it gets no attribute mapping from this descriptor.
			container[ADUser.CityPropertyName] = new SimpleCriteriaItemAdjustment("l");
			container[ADUser.CompanyPropertyName] = new SimpleCriteriaItemAdjustment("company");
			// Criteria on Country use the "c" attribute directly, while reading and writing go
			// through CountryPropertyValueProcessor.
			container[ADUser.CountryPropertyName] = new SimpleCriteriaItemAdjustment("c");
			container[ADUser.DepartmentPropertyName] = new SimpleCriteriaItemAdjustment("department");
			container[ADUser.DivisionPropertyName] = new SimpleCriteriaItemAdjustment("division");
			container[ADUser.EmailAddressPropertyName] = new SimpleCriteriaItemAdjustment("mail");
			container[ADUser.EmployeeIDPropertyName] = new SimpleCriteriaItemAdjustment("employeeID");
			container[ADUser.EmployeeNumberPropertyName] = new SimpleCriteriaItemAdjustment("employeeNumber");
			container[ADUser.FaxPropertyName] = new SimpleCriteriaItemAdjustment("facsimileTelephoneNumber");
			container[ADUser.GivenNamePropertyName] = new SimpleCriteriaItemAdjustment("givenName");
			container[ADUser.HomeDirectoryPropertyName] = new SimpleCriteriaItemAdjustment("homeDirectory");
			container[ADUser.HomeDrivePropertyName] = new SimpleCriteriaItemAdjustment("homeDrive");
			container[ADUser.HomePhonePropertyName] = new SimpleCriteriaItemAdjustment("homePhone");
			container[ADUser.InitialsPropertyName] = new SimpleCriteriaItemAdjustment("initials");
			container[ADUser.LogonWorkstationsPropertyName] = new SimpleCriteriaItemAdjustment("userWorkstations");
			// Manager criteria compare the raw "manager" attribute, so the value has to be in the
			// form that attribute stores.
			container[ADUser.ManagerPropertyName] = new SimpleCriteriaItemAdjustment("manager");
			container[ADUser.MobilePhonePropertyName] = new SimpleCriteriaItemAdjustment("mobile");
			container[ADUser.OfficePropertyName] = new SimpleCriteriaItemAdjustment("physicalDeliveryOfficeName");
			container[ADUser.OfficePhonePropertyName] = new SimpleCriteriaItemAdjustment("telephoneNumber");
			container[ADUser.OrganizationPropertyName] = new SimpleCriteriaItemAdjustment("o");
			container[ADUser.OtherNamePropertyName] = new SimpleCriteriaItemAdjustment("middleName");
			container[ADUser.POBoxPropertyName] = new SimpleCriteriaItemAdjustment("postOfficeBox");
			container[ADUser.PostalCodePropertyName] = new SimpleCriteriaItemAdjustment("postalCode");
			container[ADUser.ProfilePathPropertyName] = new SimpleCriteriaItemAdjustment("profilePath");
			container[ADUser.ScriptPathPropertyName] = new SimpleCriteriaItemAdjustment("scriptPath");
			container[ADUser.StatePropertyName] = new SimpleCriteriaItemAdjustment("st");
			container[ADUser.StreetAddressPropertyName] = new SimpleCriteriaItemAdjustment("streetAddress");
			// The attribute names match the ones given to the processors in AddProperties, such as
			// "sn" here.
			container[ADUser.SurnamePropertyName] = new SimpleCriteriaItemAdjustment("sn");
			container[ADUser.TitlePropertyName] = new SimpleCriteriaItemAdjustment("title");
		}

		/// <summary>
		/// Factory that creates <see cref="ADUser"/>.
		/// </summary>
		private class ADUserFactory : ADAccountFactory
		{
			/// <summary>
			/// The descriptor passed in is the ADUserTypeDescriptor that creates this factory.
			/// </summary>
			public ADUserFactory(ADObjectTypeDescriptor typeDescriptor)
				: base(typeDescriptor)
			{
			}

			/// <summary>
			/// Only the object is built here, from its path; this method sets no property values.
			/// </summary>
			public override ADEntity CreateInstance(Adsi.AdsPath adsPath)
			{
				return new ADUser(adsPath);
			}

			/// <summary>
			/// This adds the class also named by StructuralObjectClass. The base method is not
			/// called here, so this override contributes only "user".
			/// </summary>
			protected override void AddAppropriateObjectTypes(HashSet<string> container)
			{
				container.Add("user");
			}
		}
	}
}
