/*
 * Describes a password-reset action on a target object. On top of the object selection it inherits
 * from TargetObjectAction, it carries two settings parts: the reset parameters and the custom
 * messages. Each part lives in one field, reached through a read-only public property and through
 * an Internal property that XmlSerializer reads and writes, so code and serialization always share
 * the same instance. ToDto copies the common fields, the selection and both parts into a
 * ResetPasswordActionDto. FromDto reads them back into the existing instances, and
 * AddChildContainers lists both parts after the base containers.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the action which resets user password.
	/// </summary>
	public class ResetPasswordAction : TargetObjectAction
	{
		/// <summary>
		/// Created up front and kept non-null, because the Internal setter swaps a null for a fresh
		/// instance, so the public getter can be used without a null check.
		/// </summary>
		private ResetPasswordSettingsCustomization parametersCustomization = new ResetPasswordSettingsCustomization();
		private CustomMessageCustomization customMessageCustomization = new CustomMessageCustomization();

		/// <summary>
		/// Creates a new instance of the action.
		/// </summary>
		public ResetPasswordAction()
		{
		}

		/// <summary>
		/// Creates a new instance of the action.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="displayName"></param>
		/// <param name="description"></param>
		/// <param name="confirmation"></param>
		/// <param name="enabled"></param>
		public ResetPasswordAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		/// <summary>
		/// Gets the parameters customization value.
		/// </summary>
		[XmlIgnore]
		public ResetPasswordSettingsCustomization ParametersCustomization 
		{
			get { return parametersCustomization; }
		}

		/// <summary>
		/// Gets the custom messages customization value.
		/// </summary>
		[XmlIgnore]
		public CustomMessageCustomization CustomMessageCustomization
		{
			get { return customMessageCustomization; }
		}

		/// <summary>
		/// Xml serialization purposes only.
		/// </summary>
		[XmlElement("parametersCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public ResetPasswordSettingsCustomization ParametersCustomizationInternal
		{
			get { return parametersCustomization; }
			// A null supplied by XmlSerializer or a caller becomes a new empty customization, so
			// ToDto and AddChildContainers can rely on a value.
			set { parametersCustomization = value ?? new ResetPasswordSettingsCustomization(); }
		}

		/// <summary>
		/// Xml serialization purposes only.
		/// </summary>
		[XmlElement("customMessageCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public CustomMessageCustomization CustomMessageCustomizationInternal
		{
			get { return customMessageCustomization; }
			set { customMessageCustomization = value ?? new CustomMessageCustomization(); }
		}

		[XmlIgnore]
		public override ActionType ActionType
		{
			get
			{
				return ActionType.ResetPassword;
			}
		}

		public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo,
			WebInterfaceConvertToDtoOptions options)
		{
			ResetPasswordActionDto dto = new ResetPasswordActionDto();

			FillDtoCore(dto, options);

			dto.ObjectSelection = TargetObjectSelection.ToDto(options);

			dto.ParametersCustomization = ParametersCustomization.ToDto(options);

			dto.CustomMessageCustomization = CustomMessageCustomization.ToDto(options);

			return dto;
		}

		public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
		{
			base.FromDto(dto, customCommandsInfo);

			// base.FromDto runs first, so the common fields and the object selection are applied
			// before this cast. The cast throws InvalidCastException for a DTO of another action
			// type.
			ResetPasswordActionDto resetPasswordActionDto = (ResetPasswordActionDto) dto;

			// A null part in the DTO leaves the current settings untouched. A present part is
			// copied into the existing instance rather than replacing it.
			if (resetPasswordActionDto.ParametersCustomization != null)
			{
				ParametersCustomization.FromDto(resetPasswordActionDto.ParametersCustomization);
			}

			if (resetPasswordActionDto.CustomMessageCustomization != null)
			{
				CustomMessageCustomization.FromDto(resetPasswordActionDto.CustomMessageCustomization);
			}
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			// Base containers come first, then the parameters and the message customization, so
			// the list order follows the inheritance chain.
			base.AddChildContainers(children);

			children.Add(parametersCustomization);
			children.Add(customMessageCustomization);
		}
	}
}
