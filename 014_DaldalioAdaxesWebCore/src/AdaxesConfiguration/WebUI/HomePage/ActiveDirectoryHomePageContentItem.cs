/*
 * Describes an Active Directory home page content item: ContentType is fixed to the Active
 * Directory value, and the item holds a read-only list of object items and a page size, both set
 * once in the constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
  [Serializable]
  public class ActiveDirectoryHomePageContentItem : HomePageContentItem
  {
    private ReadOnlyCollection<ActiveDirectoryObjectItem> items;
    private int pageSize;

    public ActiveDirectoryHomePageContentItem(string id, string title, bool enabled, ActiveDirectoryObjectItem[] items, int pageSize)
      : base(id, title, enabled)
    {
      // ReadOnlyCollection throws on a null list, so a null items array becomes an empty
      // collection and Items is never null; a non-null array is wrapped, not copied.
      this.items = new ReadOnlyCollection<ActiveDirectoryObjectItem>(items ?? new ActiveDirectoryObjectItem[] {});
      // Stored as given with no range check, so zero or negative values pass through.
      this.pageSize = pageSize;
    }

    public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType => ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HOMEPAGECONTENT_ACTIVEDIRECTORY;

    public ReadOnlyCollection<ActiveDirectoryObjectItem> Items => items;

    public int PageSize => pageSize;
  }
}
