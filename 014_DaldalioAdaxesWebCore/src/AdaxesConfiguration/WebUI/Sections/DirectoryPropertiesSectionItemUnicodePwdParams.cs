using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Parameter for password properties.
	/// </summary>
	public class DirectoryPropertiesSectionItemUnicodePwdParams : DirectoryPropertiesSectionItemParams
	{
		/// <summary>
		/// Each flag controls one link on the password editor, and the three are independent of one
		/// another.
		/// </summary>
		private bool isGenerateLinkVisible;
		private bool isSpelloutLinkVisible;
		private bool isViewPasswordPolicyLinkVisible;

		/// <summary>
		/// Initializes a new instance of <see cref="DirectoryPropertiesSectionItemUnicodePwdParams"/> class.
		/// </summary>
		/// <param name="isGenerateLinkVisible">Whether "Generate Password" link is visible.</param>
		/// <param name="isSpelloutLinkVisible">Whether "Spell out Password" link is visible.</param>
		/// <param name="isViewPasswordPolicyLinkVisible">Whether "View Password Policy" link is visible.</param>
		public DirectoryPropertiesSectionItemUnicodePwdParams(bool isGenerateLinkVisible,
				bool isSpelloutLinkVisible,  bool isViewPasswordPolicyLinkVisible)
		{
			this.isGenerateLinkVisible = isGenerateLinkVisible;
			this.isSpelloutLinkVisible = isSpelloutLinkVisible;
			this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
		}

		/// <summary>
		/// Gets type of the parameters.
		/// </summary>
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			// Must match the id that DirectoryPropertyParametersJsonConverter maps back to this
			// class.
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.AdmDirPropsParamsUnicodePwd; }
		}

		/// <summary>
		/// Gets a value that indicates whether "Generate Password" link is visible.
		/// </summary>
		public bool IsGenerateLinkVisible
		{
			get { return isGenerateLinkVisible; }
		}

		/// <summary>
		/// Gets a value that indicates whether "Spell out Password" link is visible.
		/// </summary>
		public bool IsSpelloutLinkVisible
		{
			get { return isSpelloutLinkVisible; }
		}

		/// <summary>
		/// Gets a value that indicates whether "View Password Policy" link is visible.
		/// </summary>
		public bool IsViewPasswordPolicyLinkVisible
		{
			get { return isViewPasswordPolicyLinkVisible; }
		}
	}
}
