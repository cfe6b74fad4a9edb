/*
 * Callback setting: none, number set by the caller, or always.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters
{
    public enum CallbackOption
    {
        NoCallback,
        SetByCaller,
        Always,
    }
}
