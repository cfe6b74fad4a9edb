/*
 * Holds one string property, Owner, stored in Properties under the key "Owner" with the string
 * converter. Its setter is public, so callers can assign it directly.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class OwnerPropertySet : PSPropertySet
    {
        private const string OwnerName = @"Owner";

        public OwnerPropertySet()
        {
            Properties.Add(
                OwnerName,
                new PSProperty(
                    OwnerName,
                    StringPSPropertyConverter.Instance));
        }

        public string Owner
        {
            get { return Properties[OwnerName].GetValueAs<string>(); }
            set { Properties[OwnerName].Value = value; }
        }
    }
}
