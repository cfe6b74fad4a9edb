/*
 * Checkbox parameter description that adds only a three-state flag to the base data; its Type is
 * always Check.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterCheckBoxInfo : ParameterInfo
	{
		public ParameterCheckBoxInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			bool threeStateCheck)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.threeStateCheck = threeStateCheck;
		}

		#region Properties

		public override ParameterType Type => ParameterType.Check;

		/// <summary>
		/// Only carried as data; this class does not check DefaultValue against it.
		/// </summary>
		public bool ThreeStateCheck
		{
			get
			{
				return threeStateCheck;
			}
		}

		#endregion

		private readonly bool threeStateCheck;
	}
}
