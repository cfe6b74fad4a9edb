/*
 * Directory functional levels numbered implicitly 0 to 7 from Windows2000 to Windows2016, then
 * Windows2025 set explicitly to 10.
 */
namespace Daldalio.Adaxes.Adsi.Utils;

internal enum MsDsBehaviorVersion
{
    Windows2000,
    Windows2003Interim,
    Windows2003,
    Windows2008,
    Windows2008R2,
    Windows2012,
    Windows2012R2,
    Windows2016,
    Windows2025 = 10
}
