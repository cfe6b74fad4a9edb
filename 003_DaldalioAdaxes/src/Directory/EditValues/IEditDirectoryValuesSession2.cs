namespace Daldalio.Adaxes.Directory.EditValues
{
    using Models.Directory;

    /// <summary>
    /// An editing session that also reports the properties whose values could not be read.
    /// </summary>
    public interface IEditDirectoryValuesSession2
    {
        GetPropertyValuesFailureDto[] GetValueFailures();
    }
}
