/*
 * Describes the convertMailbox operation together with the mailbox types it may convert to. A null
 * array is rejected through ExceptionHelper, and the same array is returned by AllowedTypes.
 */
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class ConvertMailboxOperationInfo : DirectoryObjectOperationInfo
    {
        private ConvertMailboxType[] allowedTypes;

        public ConvertMailboxOperationInfo(ConvertMailboxType[] allowedTypes)
            : base(ConvertMailbox)
        {
            ExceptionHelper.ThrowIfNull(allowedTypes, nameof(allowedTypes));

            this.allowedTypes = allowedTypes;
        }

        public ConvertMailboxType[] AllowedTypes
        {
            get { return allowedTypes; }
        }
    }
}
