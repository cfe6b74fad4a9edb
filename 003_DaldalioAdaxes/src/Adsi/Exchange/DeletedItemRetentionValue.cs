/*
 * Only 0, 3 and 5 are named; other integers cast here have no name.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    //http://msdn2.microsoft.com/en-us/library/aa930755(exchg.80).aspx
    internal enum DeletedItemRetentionValue
    {
        DatabaseDefault = 0,
        RetainUntilBackupOrCustomPeriod = 3,
        RetainForCustomPeriod = 5,
    }
}
