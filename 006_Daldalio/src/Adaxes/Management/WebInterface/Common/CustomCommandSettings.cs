/*
 * Stores the web interface's per-parameter settings for one custom command in XML and converts
 * them to and from DTOs. Each parameter entry keeps its flags and a raw default value, and that
 * value is written as a base64 string attribute. Both conversions look up the command's parameter
 * definitions by case-insensitive ID and pass default values through ParameterDtoConverter. ToDto
 * drops stored entries that have no matching parameter. FromDto keeps such entries but leaves
 * their default value null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    public class CustomCommandParameterSettings
    {
        [XmlAttribute("parameterId")]
        public string Id { get; set; }

        [XmlAttribute("isOverride")]
        public bool IsOverridden { get; set; }

        /// <summary>
        /// Not serialized directly. It round-trips through DefaultValueInternal, which holds it as
        /// a base64 string.
        /// </summary>
        [XmlIgnore]
        public object DefaultValue { get; set; }

        [XmlAttribute("isReadonly")]
        public bool IsReadonly { get; set; }

        [XmlAttribute("isVisible")]
        public bool IsVisible { get; set; }

        [XmlAttribute("defaultValue")]
        public string DefaultValueInternal
        {
            // A null default gives a null attribute string, so no attribute is written. Reading an
            // absent attribute then leaves DefaultValue null, and null survives a round trip.
            get => (DefaultValue != null) ? XmlSerializationHelper.SerializeObjectAsBase64(DefaultValue) : null;
            set => DefaultValue = value == null
                ? null
                : (object)XmlSerializationHelper.DeserializeObjectFromBase64(value);
        }
    }

    public class CustomCommandSettings
    {
        private CustomCommandParameterSettings[] parameters;

        /// <summary>
        /// The public accessor never returns null. Assigning null stores null, and the getter then
        /// returns a fresh empty array each time without caching it. A non-null assignment drops
        /// null elements: setting {a, null, b} stores {a, b}.
        /// </summary>
        [XmlIgnore]
        public CustomCommandParameterSettings[] Parameters
        {
            get => parameters ?? Array.Empty<CustomCommandParameterSettings>();
            set =>
                this.parameters = value != null
                    ? value.Where(item => item != null).ToArray()
                    : null;
        }

        [XmlArray("parameters", Namespace = "http://daldalio.com/adaxes")]
        [XmlArrayItem("parameter",
            Type = typeof(CustomCommandParameterSettings))]
        public CustomCommandParameterSettings[] ParametersInternal
        {
            // The path the XmlSerializer uses. Unlike Parameters, its getter caches an empty array
            // in the field, and its setter stores the value as given, without filtering nulls.
            get => parameters ?? (parameters = Array.Empty<CustomCommandParameterSettings>());
            set => parameters = value;
        }

        /// <summary>
        /// The interface argument is cast to the concrete AdmCustomCommandInfo, so any other
        /// implementation throws InvalidCastException here.
        /// </summary>
        public CustomCommandSettingsDto ToDto(IAdmCustomCommandInfo customCommandInfo)
        {
            if (customCommandInfo is null)
            {
                throw new ArgumentNullException(nameof(customCommandInfo));
            }

            return new CustomCommandSettingsDto
            {
                Parameters = CreateCustomCommandParametersSettings(
                    this.Parameters, (AdmCustomCommandInfo)customCommandInfo)
            };
        }

        /// <summary>
        /// If dto.Parameters is null, the existing Parameters stay unchanged. A null commandInfo, a
        /// missing parameter or a null DTO default all store a null DefaultValue while still
        /// keeping the entry and its flags.
        /// </summary>
        public void FromDto(CustomCommandSettingsDto dto, IAdmCustomCommandInfo commandInfo)
        {
            if (dto.Parameters != null)
            {
                var admParameters = new List<CustomCommandParameterSettings>(dto.Parameters.Length);

                foreach (var paramDto in dto.Parameters)
                {
                    object adminParam = null;

                    if (paramDto.DefaultValue != null)
                    {
                        // IDs match without regard to case. For example, a DTO id of "Param1"
                        // finds a definition with ID "PARAM1".
                        var parameter = commandInfo?.Parameters?.FirstOrDefault(
                            param => param.ID.Equals(paramDto.Id, StringComparison.OrdinalIgnoreCase));

                        if (parameter != null)
                        {
                            adminParam = ParameterDtoConverter.ToRawParameterValue(
                                paramDto.DefaultValue.GetValue(), parameter, true, ServiceContext.Instance);
                        }
                    }

                    admParameters.Add(
                        new CustomCommandParameterSettings
                        {
                            Id = paramDto.Id,
                            IsOverridden = paramDto.OverrideDefaults,
                            IsReadonly = paramDto.ReadOnly,
                            IsVisible = paramDto.Visible,
                            DefaultValue = adminParam
                        });
                }

                // Replaces the whole array through the filtering setter. Entries that the DTO no
                // longer lists are discarded.
                Parameters = admParameters.ToArray();
            }
        }

        /// <summary>
        /// Builds one DTO per stored setting whose ID still matches a parameter of the command.
        /// Settings for parameters that the command no longer has are skipped, so the result can be
        /// shorter than the input.
        /// </summary>
        private static CustomCommandParameterSettingsDto[] CreateCustomCommandParametersSettings(
            CustomCommandParameterSettings[] admParameterSettings,
            AdmCustomCommandInfo customCommandInfo)
        {
            var admParameters =
                new List<CustomCommandParameterSettingsDto>(admParameterSettings.Length);

            foreach (CustomCommandParameterSettings admParameter in admParameterSettings)
            {
                var parameter = customCommandInfo.Parameters?.FirstOrDefault(
                    param => param.ID.Equals(admParameter.Id, StringComparison.OrdinalIgnoreCase));

                if (parameter != null)
                {
                    // Converts the stored raw value into the DTO form for that parameter's
                    // definition. The stored value may be null when no default was saved.
                    object val = ParameterDtoConverter.FromRawParameterValue(
                        admParameter.DefaultValue, parameter, true, ServiceContext.Instance);
                    // The DTO value carries the parameter's type and name taken from the command
                    // definition, not from the stored settings.
                    ParameterValueDtoBase defaultValueDto = new ParameterValueDto<object>((ParameterType)parameter.Type, parameter.Name, val);

                    admParameters.Add(
                        new CustomCommandParameterSettingsDto
                        {
                            Id = admParameter.Id,
                            OverrideDefaults = admParameter.IsOverridden,
                            DefaultValue = defaultValueDto,
                            ReadOnly = admParameter.IsReadonly,
                            Visible = admParameter.IsVisible
                        });
                }
            }

            return admParameters.ToArray();
        }
    }
}
