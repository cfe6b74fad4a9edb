/*
 * Pairs an identifier value with an optional display name. ToString gives "value (displayName)",
 * e.g. "abc (Sales)", or just the value when the display name is null or empty.
 */
namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	public class ADObjectIdentifier
	{
		public ADObjectIdentifier(string value)
			: this(value, null)
		{ }

		public ADObjectIdentifier(string value, string displayName)
		{
			this.value = value;
			this.displayName = displayName;
		}

		public override string ToString()
		{
			if (string.IsNullOrEmpty(displayName) == false)
			{ return value + " (" + displayName + ")"; }
			return value;
		}

		public string Value
		{
			get
			{ return value; }
		}

		public string DisplayName
		{
			get
			{ return displayName; }
		}

		private readonly string value;
		private readonly string displayName;
	}
}
