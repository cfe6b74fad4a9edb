/*
 * Groups the browsing-related sections of a web interface configuration into the single object the
 * bootstrap payload sends to the client.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;

public class BrowseDirectorySettingsDto
{
    public AccountPasswordStatusSettingsDto AccountPasswordStatuses { get; set; }

    public BrowsingObjectTypeSettingsDto[] ObjectTypes { get; set; }

    public NavigationSettingsDto Navigation { get; set; }

    public BrowsingColumnsSettingsDto Columns { get; set; }
}
