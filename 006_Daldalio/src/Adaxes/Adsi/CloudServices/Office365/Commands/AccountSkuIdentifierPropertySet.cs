/*
 * Identifies a license SKU by two string properties, account name and SKU part number, both using
 * the string converter. The value constructor chains to the key-registering constructor before
 * assigning. The static converter lets a whole identifier travel as a single PSObject.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
	internal class AccountSkuIdentifierPropertySet : PSPropertySet
	{
		/// <summary>
		/// Single-valued, so one identifier maps to one PSObject and back, and null passes through
		/// as null.
		/// </summary>
		public static readonly PropertySetPSPropertyConverter<AccountSkuIdentifierPropertySet> PropertySetConverter =
			new PropertySetPSPropertyConverter<AccountSkuIdentifierPropertySet>(isMultiValued: false);

		public AccountSkuIdentifierPropertySet()
		{
			Properties.Add(AccountNameName, new PSProperty(AccountNameName, StringPSPropertyConverter.Instance));
			Properties.Add(SkuPartNumberName, new PSProperty(SkuPartNumberName, StringPSPropertyConverter.Instance));
		}

		public AccountSkuIdentifierPropertySet(
			string accountName,
			string skuPartNumber) : this()
		{
			Properties[AccountNameName].Value = accountName;
			Properties[SkuPartNumberName].Value = skuPartNumber;
			MarkAllPropertiesAsUnmodified();
		}


		public string AccountName
		{
			get { return Properties[AccountNameName].GetValueAs<string>(); }
		}

		public string SkuPartNumber
		{
			get { return Properties[SkuPartNumberName].GetValueAs<string>(); }
		}


		private const string AccountNameName = "AccountName";
		private const string SkuPartNumberName = "SkuPartNumber";
	}
}
