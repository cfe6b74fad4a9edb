/*
 * Parameters for a password property item. They hold three flags, one each for the generate link,
 * the spell-out link and the view-password-policy link.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;


	public class DirectoryPropertiesSectionItemUnicodePwdParams :
		DirectoryPropertiesSectionItemParams
	{
		/// <summary>
		/// Set only in the constructor and exposed through read-only properties, so they cannot
		/// change after construction.
		/// </summary>
		private bool isGenerateLinkVisible;
		private bool isSpelloutLinkVisible;
		private bool isViewPasswordPolicyLinkVisible;


		public DirectoryPropertiesSectionItemUnicodePwdParams(
			bool isGenerateLinkVisible,
			bool isSpelloutLinkVisible,
			bool isViewPasswordPolicyLinkVisible)
		{
			this.isGenerateLinkVisible = isGenerateLinkVisible;
			this.isSpelloutLinkVisible = isSpelloutLinkVisible;
			this.isViewPasswordPolicyLinkVisible = isViewPasswordPolicyLinkVisible;
		}


		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMS_UNICODE_PWD; }
		}


		public bool IsGenerateLinkVisible
		{
			get { return isGenerateLinkVisible; }
		}


		public bool IsSpelloutLinkVisible
		{
			get { return isSpelloutLinkVisible; }
		}


		public bool IsViewPasswordPolicyLinkVisible
		{
			get { return isViewPasswordPolicyLinkVisible; }
		}
	}
}
