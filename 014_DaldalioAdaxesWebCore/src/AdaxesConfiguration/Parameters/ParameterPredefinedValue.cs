/*
 * Immutable pair of display text and a stored string value for a list parameter option, plus a
 * flag that marks it as the default choice.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterPredefinedValue
	{
		public ParameterPredefinedValue(
			string displayName,
			string value,
			bool isDefault)
		{
			this.displayName = displayName;
			this.value = value;
			// Nothing here stops several items in one list from having isDefault set.
			this.isDefault = isDefault;
		}

		#region Properties

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}

		public string Value
		{
			get
			{
				return value;
			}
		}

		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}

		#endregion

		private readonly string displayName;
		private readonly string value;
		private readonly bool isDefault;
	}
}
