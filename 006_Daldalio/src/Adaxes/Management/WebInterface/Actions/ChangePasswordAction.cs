/*
 * Action for changing a password, adding to the shared action settings a target object selection,
 * a customized parameter set and a customized message. Both customizations follow ActionBase's
 * pattern: an [XmlIgnore] read-only property for code and an "Internal" property for XmlSerializer
 * that share one field, which is never null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using System.Xml.Schema;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents a Change Password action settings.
	/// </summary>
	public class ChangePasswordAction : TargetObjectAction
	{
        [XmlElement("customMessageCustomization", Namespace = "http://daldalio.com/adaxes")]
        public CustomMessageCustomization CustomMessageCustomizationInternal
		{
            get { return this.customMessageCustomization; }
            // A null value, for example from a missing XML element, is replaced with fresh
            // settings so the field is never null.
            set { this.customMessageCustomization = value ?? new CustomMessageCustomization(); }
		}

        [XmlElement("parametersCustomization", Namespace = "http://daldalio.com/adaxes")]
        public ChangePasswordSettingsCustomization ParametersCustomizationInternal
		{
            get { return this.parametersCustomization; }
            // Same null replacement as the message customization, keeping ParametersCustomization
            // usable after deserialization.
            set { this.parametersCustomization = value ?? new ChangePasswordSettingsCustomization(); }
		}

		#region ActionBase Members

		/// <summary>
		/// Gets the type of the action. <seealso cref="ActionInfo.ActionType"/>
		/// </summary>
		[XmlIgnore]
		public override ActionType ActionType
		{
			get { return ActionType.ChangePassword; }
		}

        /// <summary>
        /// The shared fields come from FillDtoCore, then the target selection and both
        /// customizations are added with the same options.
        /// </summary>
        public override ActionDtoBase ToDto(Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo, WebInterfaceConvertToDtoOptions options)
        {
            var dto = new ChangePasswordActionDto();
            FillDtoCore(dto, options);
            dto.ObjectSelection = this.TargetObjectSelection.ToDto(options);
            dto.ParametersCustomization = this.ParametersCustomization.ToDto(options);
            dto.CustomMessageCustomization = this.CustomMessageCustomization.ToDto(options);
            return dto;
        }

        public override void FromDto(ActionDtoBase dto, Dictionary<Guid, AdmCustomCommandInfo> customCommandsInfo)
        {
            // The base copies the shared fields first. The cast that follows throws
            // InvalidCastException if the DTO is not a ChangePasswordActionDto.
            base.FromDto(dto, customCommandsInfo);
            var changePasswordDto = (ChangePasswordActionDto)dto;
            // A null part in the DTO leaves the current customization unchanged; otherwise it is
            // merged into the existing instance.
            if (changePasswordDto.ParametersCustomization != null)
                this.parametersCustomization.FromDto(changePasswordDto.ParametersCustomization);
            if (changePasswordDto.CustomMessageCustomization != null)
                this.customMessageCustomization.FromDto(changePasswordDto.CustomMessageCustomization);
        }

        #endregion
		/// <summary>
		/// Starts filled, so ToDto and FromDto can use it without a null check.
		/// </summary>
		private CustomMessageCustomization customMessageCustomization = new CustomMessageCustomization();

		[XmlIgnore]
		public CustomMessageCustomization CustomMessageCustomization
		{
			get { return this.customMessageCustomization; }
		}

        private ChangePasswordSettingsCustomization parametersCustomization = new ChangePasswordSettingsCustomization();

		[XmlIgnore]
		public ChangePasswordSettingsCustomization ParametersCustomization
		{
			get { return this.parametersCustomization; }
		}
    }
}
