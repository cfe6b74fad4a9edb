/*
 * Identifies the favorites store: web UI (0) or Admc (1).
 */
namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  public enum FavoritesStorageId
  {
    Webui = 0x0,
    Admc = 0x1
  }
}
