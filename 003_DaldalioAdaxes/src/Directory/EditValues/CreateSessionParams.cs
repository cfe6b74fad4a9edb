namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using Adsi;
    using Interop.Adsi;

    /// <summary>
    /// Input for opening an edit session; DirectoryObject and Properties are declared non-null, so
    /// callers must set both before use.
    /// </summary>
    [Serializable]
    public class CreateSessionParams
    {
        public IAdmTop DirectoryObject { get; set; } = null!;

        public EditDirectoryValuesMode Mode { get; set; }

        /// <summary>
        /// Names of the properties to load into the session; more may be added when
        /// AllowNonSuitableProperties is true.
        /// </summary>
        public string[] Properties { get; set; } = null!;

        public PropertyInitialValuesDto[]? InitialValues { get; set; }

        /// <summary>
        /// An object to copy values from.
        /// </summary>
        public AdsPath? CopyFrom { get; set; }

        /// <summary>
        /// Will automatically include non-suitable properties in the session
        /// properties set if true and some suitable property depends on a non-suitable one.
        /// </summary>
        public bool AllowNonSuitableProperties { get; set; }
    }
}
