/*
 * Holds the create operation's settings, which are saved as XML and exchanged with the web app as
 * a transfer object. A flag allows all object types; otherwise the specific type list applies,
 * which is kept free of empty and repeated names and is handed out only as a copy. ToDto and
 * FromDto run the shared base step first, then map the inverted flag, the type list and the
 * summary.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	[XmlRoot("create", Namespace = "http://daldalio.com/adaxes")]
	public class CreateOperation : OperationBase
	{
		private bool allObjectTypesEnabled;
		private string[] specificObjectTypes = GetDefaultSpecificObjectTypes();
		private OperationSummarySettings summary = new OperationSummarySettings();

		[XmlAttribute("allObjectTypesEnabled")]
		public bool AllObjectTypesEnabled
		{
			get
			{
				return allObjectTypesEnabled;
			}
			set
			{
				allObjectTypesEnabled = value;
			}
		}

		[XmlArray("specificObjectTypes")]
		[XmlArrayItem("add", typeof(string))]
		public string[] SpecificObjectTypes
		{
			get { return GetSpecificObjectTypes(); }
			set { SetSpecificObjectTypes(value); }
		}

		[XmlIgnore]
		public OperationSummarySettings Summary
		{
			// Creates and keeps a settings object when the field is null, so the DTO methods can
			// use it directly; SummaryInternal returns the raw field, which may be null, to the
			// XML serializer.
			get { return summary ?? (summary = new OperationSummarySettings()); }
			set { summary = value; }
		}

		[XmlElement("summary", Namespace = "http://daldalio.com/adaxes")]
		public OperationSummarySettings SummaryInternal
		{
			get { return summary; }
			set { summary = value; }
		}

		private string[] GetSpecificObjectTypes()
		{
			if (specificObjectTypes == null)
				return GetDefaultSpecificObjectTypes();
			// Returns a copy, so a caller changing the array does not change the stored list.
			return specificObjectTypes.ToArray();
		}

		private void SetSpecificObjectTypes(string[] values)
		{
			if (values == null)
			{
				specificObjectTypes = GetDefaultSpecificObjectTypes();
				return;
			}
			// Drops null and empty names and case-insensitive repeats, keeping the first spelling:
			// {"User", "", null, "user", "Group"} becomes {"User", "Group"}.
			specificObjectTypes = values.Where(item => !string.IsNullOrEmpty(item)).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
		}

		private static string[] GetDefaultSpecificObjectTypes()
		{
			return Array.Empty<string>();
		}

		public override OperationType OperationType
		{
			get { return OperationType.Create; }
		}

		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			var result = new CreateOperationDto();
			FillDtoCore(result);

			// The transfer object holds the opposite sense of the flag.
			result.AllowSpecificTypesOnly = !AllObjectTypesEnabled;
			result.SpecificObjectTypes = SpecificObjectTypes;
			result.Summary = (Models.WebApp.WebInterfaceConfiguration.Common.OperationSummarySettingsDto)Summary.ToDto();

			return result;
		}

		public override void FromDto(OperationDtoBase dto)
		{
			FromDtoCore(dto);

			var createOperationDto = (CreateOperationDto)dto;

			// Without a value, the flag and the type list both stay unchanged; with a value, a
			// null type list becomes empty through the setter.
			if (createOperationDto.AllowSpecificTypesOnly.HasValue)
			{
				AllObjectTypesEnabled = !createOperationDto.AllowSpecificTypesOnly.Value;
				SpecificObjectTypes = createOperationDto.SpecificObjectTypes?.ToArray();
			}

			if (createOperationDto.Summary != null)
				Summary.FromDto(createOperationDto.Summary);
		}
	}
}
