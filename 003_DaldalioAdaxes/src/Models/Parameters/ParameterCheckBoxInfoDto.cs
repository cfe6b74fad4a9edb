/*
 * Describes a check-box parameter: shared fields go to the base constructor, and the three-state
 * flag is kept here, read-only, with Type fixed to Check.
 */
namespace Daldalio.Adaxes.Models.Parameters
{
	public class ParameterCheckBoxInfoDto : ParameterInfoDtoBase
	{
		private readonly bool threeStateCheck;

		public ParameterCheckBoxInfoDto(string id, string name, string displayName, object defaultValue, string hint, string helpText, bool threeStateCheck)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.threeStateCheck = threeStateCheck;
		}

		public override ParameterType Type => ParameterType.Check;

		public bool ThreeStateCheck => threeStateCheck;
	}
}
