/*
 * Defines the web interface action that resets a target object's multifactor authentication, typed
 * as ActionType.ResetMultifactorAuthentication and sent to the client as a
 * ResetMultiFactorAuthenticationActionDto.
 */
namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	using System.Collections.Generic;
	using System.Xml.Serialization;
	using Adsi;
	using Models.WebApp.WebInterfaceConfiguration.Actions;
	using Utils;

	#region Class ResetMultifactorAuthenticationAction

	public class ResetMultifactorAuthenticationAction : TargetObjectAction
	{
		public ResetMultifactorAuthenticationAction() { }
		public ResetMultifactorAuthenticationAction(System.Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled) { }

		/// <summary>
		/// The type is fixed by the class, so it is kept out of the XML form.
		/// </summary>
		[XmlIgnore]
		public override ActionType ActionType
		{
			get
			{
				return ActionType.ResetMultifactorAuthentication;
			}
		}

		/// <summary>
		/// Copies the shared action settings into a new DTO; customCommandsInfo is not read here.
		/// Target selection and access control convert themselves through their own ToDto.
		/// </summary>
		public override ActionDtoBase ToDto(Dictionary<System.Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			var res = new ResetMultiFactorAuthenticationActionDto();
			res.Id = Id;
			res.DisplayName = DisplayName;
			res.Enabled = Enabled;
			res.Description = Description;
			res.Confirmation = Confirmation;
			res.CustomConfirmationEnabled = IsCustomConfirmationEnabled;
			res.IconIndex = IconIndex;
			res.ObjectSelection = TargetObjectSelection.ToDto();
			res.AccessControl = AccessControl.ToDto();
			return res;
		}
	}

	#endregion
}
