using System.Runtime.CompilerServices;

// The service core (006) uses internal members of this assembly; the assemblies are not signed here.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Server")]

// The backup/restore tool (016) uses internal members too (LdapSearchHelper, LdapDeleteObjectHelper, AdmServiceSchema).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.BackupRestore")]

// The migration wizard (008) calls the computer-name and window functions of Interop.SafeNativeMethods.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.Migration.UI")]

// The configurator (005) calls the file, registry and computer-name functions of Interop.SafeNativeMethods.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Web.UI.Configuration")]
