/*
 * Hidden field control holding a single string value.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IHiddenField

	public interface IHiddenField : IControl
	{
		string Value { get; set; }
	}

	#endregion
}
