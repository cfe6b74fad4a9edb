using Daldalio.Adaxes.Models;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	///   Represents information about a value reference template to resolve.
	/// </summary>
	public class ResolvingTemplateInfo
	{
		/// <summary>
		///   The value reference template.
		/// </summary>
		[Required]
		public string Template { get; set; }

		/// <summary>
		///   The directory property name that's used to resolve the template.
		/// </summary>
		public string PropertyName { get; set; }

		/// <summary>
		///   The type of resulting value of the resolved template.
		/// </summary>
		public DirectoryValueType ResultType { get; set; }
	}
}
