/*
 * Describes a parameter whose value is a directory object, carrying object-selection settings,
 * whether an empty choice is allowed and a list of predefined objects, with Type reported as
 * ADObject.
 */
using System;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Models.Parameters
{
	public class ParameterDirectoryObjectInfoDto : ParameterInfoDtoBase
	{
		private readonly SelectObjectParametersDto selectObjectParameters;
		private readonly bool allowEmptyValue;
		private readonly PredefinedDirectoryObjectDto[] predefinedObjects;

		public ParameterDirectoryObjectInfoDto(string id, string name, string displayName, object defaultValue, string hint, string helpText, SelectObjectParametersDto selectObjectParameters, bool allowEmptyValue, PredefinedDirectoryObjectDto[] predefinedObjects)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.selectObjectParameters = selectObjectParameters;
			this.allowEmptyValue = allowEmptyValue;
			// A null list becomes an empty array, so PredefinedObjects is never null and can be
			// enumerated without a check; selectObjectParameters gets no such default.
			this.predefinedObjects = predefinedObjects ?? Array.Empty<PredefinedDirectoryObjectDto>();
		}

		public override ParameterType Type => ParameterType.ADObject;

		public SelectObjectParametersDto SelectObjectParameters => selectObjectParameters;

		public bool AllowEmptyValue => allowEmptyValue;

		public PredefinedDirectoryObjectDto[] PredefinedObjects => predefinedObjects;
	}
}
