/*
 * Page base that implements ISkeletonView and DisplayResult by forwarding each call to its master
 * page cast to Skeleton.
 */
namespace Daldalio.Adaxes.Web.UI.Core
{
    public class SkeletonPage 
        : PageBase, ISkeletonView
	{
        /// <summary>
        /// Each method repeats the cast, so a master page that is not a Skeleton raises
        /// InvalidCastException on the first call.
        /// </summary>
        public void DisplayMyPendingRequestCount(int count)
        {
            ((Skeleton)Master).DisplayMyPendingRequestCount(count);
        }

        public void SetCurrentUserInfo(string userName, string userAdsPath)
        {
            ((Skeleton)Master).SetCurrentUserInfo(userName, userAdsPath);
        }
        public override void DisplayResult(BatchOperationResult result)
        {
            ((Skeleton)Master).DisplayResult(result);
        }

        public  override void DisplayResult(OperationResult result)
        {
            ((Skeleton)Master).DisplayResult(result);
        }
	}
}
