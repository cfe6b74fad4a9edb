namespace Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings
{
    /// <summary>
    /// Query parameters; when Types is null no type filter is given.
    /// </summary>
    public class AdmcSettingsJsonParams : ConfigObjectJsonParamsBase
    {
        /// <summary>
        /// Optional list of types of the Active Directory Management Console settings to return
        /// </summary>
        public AdmcSettingsTypes? Types { get; set; }

        /// <summary>
        /// If specified and set to true - restore the default values for Active Directory Management Console settings
        /// </summary>
        public bool Default { get; set; }
    }
}
