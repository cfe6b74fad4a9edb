/*
 * Represents a sign-in configuration object that reads and writes its password self-service and
 * target-selection settings through AdmWebUICommonSignInConfigurationHelper. It exposes one static
 * AdmObjectTypeInfo that pairs the pipelined type with the interface, creates its pipelined
 * counterpart on request, and refuses deletion.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Exceptions;
namespace Daldalio.Adaxes.Management.WebUI
{
	public class AdmWebUICommonSignInConfiguration : AdmWebUIConfiguration,
		IAdmWebUICommonSignInConfiguration
	{
		public AdmWebUICommonSignInConfiguration()
			: base()
		{
		}

		public AdmWebUICommonSignInConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		/// <summary>
		/// The only constructor that passes isBuiltInConfiguration on to the base class.
		/// </summary>
		internal AdmWebUICommonSignInConfiguration(AdmObjectInfo objectInfo, AdmSearchResult entry,
			bool isBuiltInConfiguration)
			: base(objectInfo, entry, isBuiltInConfiguration)
		{
		}

		/// <summary>
		/// Each get and set calls the helper and passes this instance; no value is kept in a field
		/// here.
		/// </summary>
		public IAdmWebUIPasswordSelfServiceSettings PasswordSelfServiceSettings
		{
			get
			{
				return AdmWebUICommonSignInConfigurationHelper.GetPasswordSelfServiceSettings(this);
			}
			set
			{
				AdmWebUICommonSignInConfigurationHelper.SetPasswordSelfServiceSettings(this, value);
			}
		}

		public IAdmWebUISignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings
		{
			get
			{
				return AdmWebUICommonSignInConfigurationHelper.GetSignInTargetWebUISelectionSettings(this);
			}
			set
			{
				AdmWebUICommonSignInConfigurationHelper.SetSignInTargetWebUISelectionSettings(this, value);
			}
		}

		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return objectTypeInfo;
			}
		}
		/// <summary>
		/// Static, so all instances share one type description, which pairs
		/// AdmWebUICommonSignInConfigurationPipelined with IAdmWebUICommonSignInConfiguration.
		/// </summary>
		private static AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmWebUICommonSignInConfigurationPipelined),
			typeof(IAdmWebUICommonSignInConfiguration)
		);

		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmWebUICommonSignInConfigurationPipelined(this);
		}

		/// <summary>
		/// Always throws UnwillingToPerformException, whatever the value of deleteSubtree.
		/// </summary>
		protected override void DeleteEntry(bool deleteSubtree)
		{
			throw new UnwillingToPerformException(Strings.ErrorObjectCannotBeDeleted);
		}
	}
}
