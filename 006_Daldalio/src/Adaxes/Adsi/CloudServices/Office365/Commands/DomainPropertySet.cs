/*
 * Represents a domain as three properties: its name, its default flag and its status. The status
 * is mapped through an enum converter over O365DomainStatus. The value constructor chains to the
 * registering constructor, assigns all three values and calls MarkAllPropertiesAsUnmodified, and
 * the accessors read them back typed.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
    internal class DomainPropertySet : PSPropertySet
    {
		/// <summary>
		/// One converter is shared by every instance; IsDefault, by contrast, is registered with no
		/// converter.
		/// </summary>
		private static readonly EnumPSPropertyConverter StatusConverter = new EnumPSPropertyConverter(typeof(O365DomainStatus));

		public DomainPropertySet()
		{
			Properties.Add(NameName, new PSProperty(NameName, StringPSPropertyConverter.Instance));
			Properties.Add(IsDefaultName, new PSProperty(IsDefaultName));
			Properties.Add(StatusName, new PSProperty(StatusName, StatusConverter));
		}

		public DomainPropertySet(
			string name,
			bool isDefault,
			O365DomainStatus status) : this()
		{
			Properties[NameName].Value = name;
			Properties[IsDefaultName].Value = isDefault;
			Properties[StatusName].Value = status;
			MarkAllPropertiesAsUnmodified();
		}


		public string Name
		{
			get { return Properties[NameName].GetValueAs<string>(); }
		}

		public bool IsDefault
		{
			get { return Properties[IsDefaultName].GetValueAs<bool>(); }
		}

		public O365DomainStatus Status
		{
			get { return Properties[StatusName].GetValueAs<O365DomainStatus>(); }
		}


		private const string NameName = "Name";
		private const string IsDefaultName = "IsDefault";
		private const string StatusName = "Status";
	}
}
