
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
    /// <summary>
    /// A configuration the backup can be restored to, as the destination column lists it.
    /// </summary>
    internal class ConfigurationTypeItem
    {
        public string TypeId { get; set; }

        public string Designation { get; set; }
    }
}
