namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;

    /// <summary>
    /// Result of a set or remove call: which properties joined or left the session, and the new
    /// values.
    /// </summary>
    [Serializable]
    public class SetPropertyValuesResultDto
    {
        /// <summary>
        /// Information about the session properties that are suitable for the set/remove value operations
        /// but were not previously to the session (e.g. because of not being replicated on a DC).
        /// </summary>
        public UpdatedPropertiesInfoDto UpdatedProperties { get; set; } = null!;

        public PropertyValuesDto[] UpdatedValues { get; set; } = null!;
    }
}
