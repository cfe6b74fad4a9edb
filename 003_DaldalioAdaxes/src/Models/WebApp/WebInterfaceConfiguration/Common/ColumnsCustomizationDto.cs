/*
 * Column customization with an override flag, plus a computed hash of the customized columns that
 * goes into the serialized output.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public class ColumnsCustomizationDto
	{
		public bool OverrideDefaults
		{
			get;
			set;
		}

		public Models.Common.ColumnsDto CustomizedValue
		{
			get;
			set;
		}

		/// <summary>
		/// Written as "$$tagHash"; with no setter it is not read back, and it is 0 when there is no
		/// customized value.
		/// </summary>
		[JsonPropertyName("$$tagHash")]
		public int TagHash
		{
			get
			{
				if (CustomizedValue == null)
				{
					return 0;
				}
				return Models.Common.ColumnsDto.CalculateHash(CustomizedValue);
			}
		}
	}
}
