/*
 * Groups the switches that decide which O365 account details are offered, together with the
 * licence options that go with them. The constructor is the only place any value is set. It
 * rejects a missing licences object, so Licenses can be read without a null check.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.O365
{
    using System;


    /// <summary>
    /// Provides settings controlling the availability and contents of O365 account properties.
    /// </summary>
    [Serializable]
    public class O365PropertiesSettings
    {
        // Fields

        private readonly bool tenantEnabled;
        private readonly bool locationEnabled;
        private readonly bool signInStatusEnabled;

        private O365LicensesSettings licenses;

        private readonly bool lastDirSyncTimeEnabled;

        // Constructors

        public O365PropertiesSettings( bool tenantEnabled, bool locationEnabled, bool signInStatusEnabled, O365LicensesSettings licenses, bool lastDirSyncTimeEnabled )
        {
            // This check runs before any field is set, so a failing call never leaves a half-built
            // instance behind. The other arguments are plain flags and need no check.
            if( licenses == null )
            {
                throw new ArgumentNullException( "licenses" );
            }

            this.tenantEnabled = tenantEnabled;
            this.locationEnabled = locationEnabled;
            this.signInStatusEnabled = signInStatusEnabled;

            this.licenses = licenses;

            this.lastDirSyncTimeEnabled = lastDirSyncTimeEnabled;
        }

        // Properties

        public bool TenantEnabled => this.tenantEnabled;

        public bool LocationEnabled => this.locationEnabled;

        public bool SignInStatusEnabled => this.signInStatusEnabled;

        public O365LicensesSettings Licenses => this.licenses;

        public bool LastDirSyncTimeEnabled => this.lastDirSyncTimeEnabled;

    }
}
