/*
 * Exchange version levels; on-premises releases rise from 1 to 6 in release order, Unknown is 0,
 * and the online service is set apart at 1000.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public enum ExchangeVersion
    {
        Unknown = 0,

        Exchange2003 = 1,
        Exchange2007 = 2,
        Exchange2010 = 3,
        Exchange2013 = 4,
        Exchange2016 = 5,
        Exchange2019 = 6,

        ExchangeOnLine = 1000,
    }
}
