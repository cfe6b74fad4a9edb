/*
 * Redirection condition for a specific user: an operator from the business-rules interop enum and
 * a reference to that user's directory object.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

public class UserRedirectionConditionDto : RedirectionConditionDtoBase
{
	public override RedirectionConditionType Type => RedirectionConditionType.SpecificUser;

	public ADM_ISOPERATOR_ENUM Operator { get; set; }

	public DirectoryObjectReferenceDto User { get; set; }
}
