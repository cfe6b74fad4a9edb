/*
 * Read-only record of account-blocking settings: how many invalid attempts are allowed, and two
 * optional spans, one after which the failed-attempt count is reset and one after which a blocked
 * account is unblocked automatically. All values are fixed by the constructor, and either span may
 * be null.
 */
namespace Daldalio.Adaxes.PasswordSelfService;

using System;

internal class BlockAccountInfo
{
    public BlockAccountInfo(int invalidAttemptsNumber,
                            TimeSpan? resetFailedAttemptsTimespan,
                            TimeSpan? autoUnblockAccountTimespan)
    {
        this.invalidAttemptsNumber = invalidAttemptsNumber;
        this.resetFailedAttemptsTimespan = resetFailedAttemptsTimespan;
        this.autoUnblockAccountTimespan = autoUnblockAccountTimespan;
    }

    public int InvalidAttemptsNumber
    {
        get
        {
            return invalidAttemptsNumber;
        }
    }

    public TimeSpan? ResetFailedAttemptsTimespan
    {
        get
        {
            return resetFailedAttemptsTimespan;
        }
    }

    public TimeSpan? AutoUnblockAccountTimespan
    {
        get
        {
            return autoUnblockAccountTimespan;
        }
    }

    private readonly int invalidAttemptsNumber;
    private readonly TimeSpan? resetFailedAttemptsTimespan;
    private readonly TimeSpan? autoUnblockAccountTimespan;
}
