/*
 * Counts password self-service requests; calls increment the count and read it back.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    public interface IPasswordSelfServiceRequestCounter
    {
        void Increment();
        int GetCount();
    }
}
