namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;

    /// <summary>
    /// Lists properties that entered or left the session's suitable set after an update.
    /// </summary>
    [Serializable]
    public class UpdatedPropertiesInfoDto
    {
        /// <summary>
        /// All properties that were <see cref="ExtendedPropertiesHelper.IsSuitableForSetPropertyValues" />
        /// but has no value and were not previously loaded into the session.
        /// </summary>
        public PropertyInfoDto[] PropsToSet { get; set; } = null!;

        /// <summary>
        /// All properties that were <see cref="ExtendedPropertiesHelper.IsSuitableForSetPropertyValues" />
        /// but became not-suitable and were removed from the session.
        /// </summary>
        public string[] PropsToRemove { get; set; } = null!;
    }
}
