using Daldalio.Adaxes.Models.Parameters;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;
/// <summary>
/// Represents parse value reference options DTO.
/// </summary>
public class ParseValueReferenceOptionsDto
{
	/// <summary>
	/// Gets or sets the list of user-defined parameters available in this expression
	/// </summary>
	public ParameterInfoDtoBase[] Parameters { get; set; }
}
