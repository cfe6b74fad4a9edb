namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;

    /// <summary>
    /// Carries extra data for boolean properties; kept out of the JSON path in PropertyInfoDto
    /// serialization, so it travels through binary serialization as a plain object.
    /// </summary>
    [Serializable]
    public class BooleanExtraDataDto : PropertyExtraDataDto
    {
        /// <summary>
        /// Special id which indicates that the property can't be set to the true value because
        /// the group is not private <see cref="CannotSetToTrueReasonId" />
        /// </summary>
        public const string ReasonIdGroupNotPrivate = "GroupNotPrivate";

        /// <summary>
        /// Name for JSON serialization
        /// </summary>
        public const string TypeName = "BooleanExtraData";

        /// <summary>
        /// For cases when the checkbox needs not only to be displayed as unchecked &amp; disabled
        /// but also must have a false value explicitly assigned from the UI side
        /// </summary>
        public bool ForceDisabledUnchecked { get; set; }

        /// <summary>
        /// Reason of why the property can't be set to the true value
        /// It should be empty if the property can be checked
        /// Current possible non-empty value is  <see cref="ReasonIdGroupNotPrivate" />
        /// If the value is null then the checkbox is readonly as for UI its may indicate
        /// that a value comes from the unlinked schema attributes
        /// </summary>
        public string? CannotSetToTrueReasonId { get; set; }
    }
}
