using System;

namespace Daldalio.Adaxes.Web.UI.Core
{
	/// <summary>
	/// Indicates that the property value is either a direct reference to a user interface
	/// element (such as a generic dialog) or a programmatic identifier of a user interface
	/// element (such as a program id).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ElementReferenceAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ElementReferenceAttribute"/> class.
		/// </summary>
		public ElementReferenceAttribute()
		{
		}
	}
}
