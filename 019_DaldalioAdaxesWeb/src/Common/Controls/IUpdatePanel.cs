/*
 * Update panel with two partial-rendering state flags and an Update call.
 */
namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IUpdatePanel

	public interface IUpdatePanel : IControl
	{
		bool IsInPartialRendering { get; }
		bool IsUpdating { get; }

		void Update();
	}

	#endregion
}
