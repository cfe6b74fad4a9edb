using System.Runtime.CompilerServices;

// The backup/restore tool (016) uses internal members of the service core (FileSystemCredentialStorage.ReplicateAllCredentialsToFileSystem); the assemblies are not signed here.
[assembly: InternalsVisibleTo("Daldalio.Adaxes.BackupRestore")]
