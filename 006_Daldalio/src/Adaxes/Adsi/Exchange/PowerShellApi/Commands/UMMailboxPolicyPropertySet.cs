using System;

using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Represents a property set for representing UmMailboxPolicy configuration object (just readonly) in Admin Console API.
    /// </summary>
    internal class UMMailboxPolicyPropertySet : ConfigurationObjectPropertySet
    {
        private const string MinPinLengthName = "MinPINLength";
        private const string UMDialPlanName = "UMDialPlan";

        public UMMailboxPolicyPropertySet()
        {
            // MinPINLength is read back through the integer converter, so a missing value stays
            // null and the nullable cast in MinPinLength does not throw.
            this.Properties.Add(MinPinLengthName, new PSProperty(MinPinLengthName, PrimitivesPSPropertyConverter.IntConverter));
            this.Properties.Add(UMDialPlanName, new PSProperty(UMDialPlanName, StringPSPropertyConverter.Instance));
        }

        /// <summary>
        /// Gets the minimum numbers required for PIN. Value is null if there is no restriction.
        /// </summary>
        public int? MinPinLength
        {
            get
            {
                // The cast to int? returns null when the property holds no value, which callers
                // read as no PIN length restriction.
                return (int?)this.Properties[MinPinLengthName].Value;
            }
        }

        /// <summary>
        /// Name of the Um Dial plan this policy belongs.
        /// It won't be possible to move a user object between UMMailboxPolicies beneath different DialPlans if this property is selected.
        /// </summary>
        public string UMDialPlan
        {
            get
            {
                return (string)this.Properties[UMDialPlanName].Value;
            }
        }
    }
}
