// PROBE SHIM (branch all006 only, never on main): empty stand-ins for types still to be written, so that the compiler gets past the declaration layer and reports the method-body errors of all 006. Delete a line when the real type is written.
public class DirectoryGroupDto {}
public interface IAdmRolePermissionEntry {}
public interface IWindowsAuthenticator {}
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.ActionParameters { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.ActionParametersSourceProviders { class ProbeShim {} }
namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Header { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.Common.Metadirectory { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.Directory.Search { class ProbeShim {} }
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Search { class ProbeShim {} }
