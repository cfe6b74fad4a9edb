/*
 * Chooses the concrete ParameterValue<T> type to deserialize for the abstract ParameterBaseValue,
 * based on the ParameterType found in the JSON "Type" property.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Utils.Json;
using System;

namespace Daldalio.Adaxes.Web.Common.Utils
{
	public class ParametersJsonConverter : AbstractClassConverter<ParameterBaseValue, ParameterType>
	{
		/// <summary>
		/// Name of the JSON property the base converter reads to get the ParameterType
		/// discriminator.
		/// </summary>
		protected override string PropertyName => "Type";

		/// <summary>
		/// Text, SecureText and Date map to string, Boolean to a string array, and AdaxesUser to an
		/// array of object references. Number, File and any unlisted type fall back to object.
		/// </summary>
		protected override Type TryDetermineType(ParameterType typeId)
		{
			switch (typeId)
			{
				case ParameterType.Text:
				case ParameterType.SecureText:
					return typeof(ParameterValue<string>);
				case ParameterType.Number:
					return typeof(ParameterValue<object>);
				case ParameterType.Boolean:
					return typeof(ParameterValue<string[]>);
				case ParameterType.File:
					return typeof(ParameterValue<object>);
				case ParameterType.Date:
					return typeof(ParameterValue<string>);
				case ParameterType.AdaxesUser:
					return typeof(ParameterValue<DirectoryObjectReference[]>);
				default:
					return typeof(ParameterValue<object>);
			}
		}
	}
}
