
/*
 * Base view contract for pages that show the current user and a pending request count.
 */
namespace Daldalio.Adaxes.Web
{
	public interface ISkeletonView : IViewBase
	{
		void DisplayMyPendingRequestCount(int count);
		void SetCurrentUserInfo(string userName, string userAdsPath);
	}
}
