/*
 * Abstract base for property pattern items that carry a property name. The name is set only
 * through the protected constructor and is marked Required for data-annotation validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto
{
	public abstract class PropertyPatternItemDto
	{
		protected PropertyPatternItemDto(string propertyName)
		{
			this.propertyName = propertyName;
		}

		#region Properties

		[Required]
		public string PropertyName { get => propertyName; }

		#endregion Properties

		private readonly string propertyName;
	}
}
