namespace Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors
{
    /// <summary>
    /// A change of some bits of a flags attribute: the bits in the mask take the bits of the
    /// value, all other bits keep what the directory holds.
    /// </summary>
    internal class MaskDirectoryValueModification
    {
        public MaskDirectoryValueModification(int mask, int value)
        {
            Mask = mask;
            Value = value;
        }

        public int Mask { get; }

        public int Value { get; }

        public int Apply(int directoryValue)
        {
            return (directoryValue & ~Mask) | (Value & Mask);
        }
    }
}
