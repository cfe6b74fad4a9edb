/*
 * Describes an account unlock action that needs nothing beyond the inherited target object
 * selection. FromDto comes from TargetObjectAction, and ToDto fills an UnlockAccountActionDto with
 * the common fields and that selection.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the action which unlocks a user account.
	/// </summary>
	public class UnlockAccountAction : TargetObjectAction
	{
		public UnlockAccountAction()
		{
		}

		public UnlockAccountAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get
			{
				return ActionType.UnlockAccount;
			}
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
		{
			UnlockAccountActionDto dto = new UnlockAccountActionDto();

			FillDtoCore(dto, options);

			// TargetObjectSelection cannot be null here, because the base setter replaces null
			// with an empty selection.
			dto.ObjectSelection = TargetObjectSelection.ToDto(options);

			return dto;
		}
	}
}
