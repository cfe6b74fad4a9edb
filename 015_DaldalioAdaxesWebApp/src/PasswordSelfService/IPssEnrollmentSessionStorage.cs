/*
 * Stores password self-service enrollment sessions: adds them, and fetches or removes them by
 * their user-specific id.
 */
using Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService;

public interface IPssEnrollmentSessionStorage
{
    void Add(PssEnrollmentSession session);

    PssEnrollmentSession Get(UserSpecificItemId id);

    void Remove(UserSpecificItemId id);
}
