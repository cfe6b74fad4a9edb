using System.Runtime.CompilerServices;

// The service core (006) uses internal members of this assembly; the assemblies are not signed here.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.Server")]

// The backup/restore tool (016) uses internal members too (LdapSearchHelper, LdapDeleteObjectHelper, AdmServiceSchema).
[assembly: InternalsVisibleTo("Daldalio.Adaxes.BackupRestore")]
