/*
 * Repeater control exposing a single settable data source.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IRepeater

	public interface IRepeater : IControl
	{
		object DataSource { get; set; }
	}

	#endregion
}
