/*
 * Adds DelegateListLink to the common directory-object fields as a string array stored through the
 * shared strings converter. Its setter is internal, so only code in this assembly can assign it.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	using PowerShell;

	internal class ADUserPropertySet : ADObjectPropertySet
	{
		private const string DelegateListLinkName = "DelegateListLink";

		public ADUserPropertySet()
		{
			Properties.Add(DelegateListLinkName,
				new PSProperty(DelegateListLinkName, PrimitivesPSPropertyConverter.StringsConverter));
		}

		public string[] DelegateListLink
		{
			get
			{
				return Properties[DelegateListLinkName].GetValueAs<string[]>();
			}
			internal set
			{
				Properties[DelegateListLinkName].Value = value;
			}
		}
	}
}
