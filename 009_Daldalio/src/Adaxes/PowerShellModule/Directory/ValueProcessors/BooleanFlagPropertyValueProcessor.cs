/*
 * Maps the bits of a mask in an integer flags attribute to a Boolean property, and applies the
 * same inversion when reading, searching and writing. Reading tests whether every mask bit is set.
 * Searching builds an LDAP bitwise-AND match, negated when needed, and writing gives the base
 * handler a mask change that sets or clears only those bits.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory.Filter;

namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// Represents a handler for a boolean property that is one bit (the mask) of a flags
    /// attribute. An inverted property is true when the bit is clear, as Enabled is for
    /// ADS_UF_ACCOUNTDISABLE.
    /// </summary>
    internal class BooleanFlagPropertyValueProcessor : FlagsPropertyValueProcessor<bool>
    {
        private readonly int mask;
        private readonly bool inverted;

        public BooleanFlagPropertyValueProcessor(int mask, bool inverted, string flagsDirectoryAttribute)
            : base(flagsDirectoryAttribute)
        {
            this.mask = mask;
            this.inverted = inverted;
        }

        protected override object ConvertFromArbitraryValueCore(object arbitraryValue)
        {
            return ConvertToBoolean(arbitraryValue);
        }

        protected override bool ConvertFromDirectoryValue(int directoryValue, DirectoryType directoryType)
        {
            // Every mask bit must be set to count. For example, with mask 0x2, the value 0x202
            // reads as true, or as false when inverted.
            bool isSet = (directoryValue & this.mask) == this.mask;
            return isSet != this.inverted;
        }

        protected override string CreateSearchLdapFilter(string directoryAttribute, SearchFilterOperator filterOperator, bool propertyValue, AdsConnection connection)
        {
            // The property value is first turned into the bit state it stands for, and Ne then
            // flips that state. For example, Enabled Eq true with inversion asks for the bit
            // clear, so the filter is the negated AND match.
            bool bitSet = propertyValue != this.inverted;
            if (filterOperator == SearchFilterOperator.Ne)
                bitSet = !bitSet;

            string bitAnd = FilterBuilder.CreateBitAndMatch(directoryAttribute, this.mask);
            return bitSet ? bitAnd : FilterBuilder.CreateNegation(bitAnd);
        }

        protected override MaskDirectoryValueModification GetDirectoryValueModification(bool propertyValue)
        {
            // Setting puts the mask itself into the masked bits, and clearing puts 0 there, so the
            // bits outside the mask are never touched.
            return new MaskDirectoryValueModification(this.mask, propertyValue != this.inverted ? this.mask : 0);
        }
    }
}
