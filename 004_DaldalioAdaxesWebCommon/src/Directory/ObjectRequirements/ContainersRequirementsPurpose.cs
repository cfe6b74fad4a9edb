namespace Daldalio.Adaxes.Web.Common.Directory.ObjectRequirements
{
    /// <summary>
    /// Specifies whether containers may contain forms at all, and if so, which forms.
    /// </summary>
    public enum ContainersRequirementsPurpose
    {
        /// <summary>
        /// Containers cannot hold forms.
        /// </summary>
        None = 0,
        CreateObject
    }
}
