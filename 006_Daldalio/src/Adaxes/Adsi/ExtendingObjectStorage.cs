using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Keeps the bound extending object for this instance. Later calls refresh only the requested
    /// properties. A null result is not kept, so the next call binds again and may then create the
    /// object.
    /// </summary>
    internal abstract class ExtendingObjectStorage
    {
        protected readonly AdmObject User;

        private AdmObject? extendingObjectInner;

        protected ExtendingObjectStorage(AdmObject user)
        {
            ExceptionHelper.ThrowIfNull(user, nameof(user));

            User = user;
        }

        protected abstract string[] GetPropertiesToLoad();

        protected AdmObject? FetchExtendingObject(bool createIfNotExist)
        {
            var propertiesToLoad = GetPropertiesToLoad();

            // Binding to extending object has been performed before
            if (extendingObjectInner != null)
            {
                // We should reload extending object with properties the caller wants to fetch:
                // Reload() method does not delete propty values from cache

                extendingObjectInner.GetInfoEx(propertiesToLoad, 0);
                return extendingObjectInner;
            }

            extendingObjectInner = (AdmObject?)User.FetchExtendingObject(
                propertiesToLoad, createIfNotExist);

            return extendingObjectInner;
        }
    }
}
