/*
 * Keeps an integer count for each string key.
 */
namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public interface IApprovalRequestsStorage
    {
        bool TryGetValue(string key, out int count);

        void AddOrUpdate(string key, int count);

        bool Remove(string key);
    }
}
