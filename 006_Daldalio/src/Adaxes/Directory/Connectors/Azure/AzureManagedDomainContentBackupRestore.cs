/*
 * Backs up and restores Azure domain content held in an LDAP directory instance as LDIF. Backup
 * runs an LDIFDE wrapper once per object category into a fresh temporary directory and rewrites
 * the base DN to a fixed placeholder. It then concatenates the files into the output stream in a
 * set order: domain root, live containers, deleted containers, live users and groups, deleted
 * users and groups, and last the otherWellKnownObjects values as modify records. Restore saves the
 * stream to disk, maps the placeholder back to this instance's base DN through record modifiers,
 * and imports the result under the en-US culture. Both operations remove their temporary files in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Adam;
using Daldalio.Adaxes.Utils.Ldif;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Directory.Connectors.Azure;

/// <summary>
/// Holds the credential, instance and base DN used by every export, search and import, so one
/// instance serves both Backup and Restore.
/// </summary>
public class AzureManagedDomainContentBackupRestore
{
    /// <summary>
    /// Describes one export pass: the LDAP filter, the search base (also the DN replaced by the
    /// placeholder), the target file name inside TmpDirectory, and optional include or exclude
    /// attribute lists.
    /// </summary>
    private class BackupInfo
    {
        public string Filter { get; set; }
        public string ManageDN { get; set; }
        public string[] IncludedAttributes { get; set; }
        public string[] ExcludedAttributes { get; set; }

        /// <summary>
        /// A non-empty include list makes ExportObjects ignore every exclusion, ExcludedAttributes
        /// included.
        /// </summary>
        public bool HaveIncludedAttributes => IncludedAttributes != null && IncludedAttributes.Length > 0;

        public string File { get; set; }

        public string TmpDirectory { get; set; }
    }

    /// <summary>
    /// Placeholder RDN written in place of baseObjectDN in the exported data, so Restore can map a
    /// backup onto whatever base DN this instance is given.
    /// </summary>
    private const string managedDomainsReplacement = "CN={3d2feaeb-ab2e-4a55-8509-2e41931f2577}";
    /// <summary>
    /// Each export pass writes one of these files inside the temporary directory, and Backup reads
    /// them back by the same names.
    /// </summary>
    private const string rootContainerFileName = "RootContainer.ldif";
    private const string containersFileName = "Containers.ldif";
    private const string deletedContainersFileName = "DeletedContainers.ldif";
    private const string objsFileName = "Objects.ldif";
    private const string deletedObjsFileName = "DeletedObjects.ldif";
    private const string otherWellKnownObjectsFileName = "OtherWellKnownObjects.ldif";

    private readonly NetworkCredential credential;
    private readonly AdamInstanceInfo instanceInfo;
    private readonly IDirectorySchema? schema;
    private readonly string baseObjectDN;

    /// <summary>
    /// Only instanceInfo is null-checked; the credential, schema and base DN are stored as given.
    /// </summary>
    public AzureManagedDomainContentBackupRestore(NetworkCredential credential, AdamInstanceInfo instanceInfo, IDirectorySchema schema, string baseObjectDN)
    {
        if (instanceInfo == null)
        {
            throw new ArgumentNullException(nameof(instanceInfo));
        }

        this.credential = credential;
        this.instanceInfo = instanceInfo;
        this.schema = schema;
        this.baseObjectDN = baseObjectDN;
    }

    public void Backup(Stream stream)
    {
        // Starts empty so the finally block skips deletion if creating the temporary directory
        // throws.
        var tmpDirectory = string.Empty;

        try
        {
            tmpDirectory = GetTemporaryDirectory();

            // The passes run in the order their records are later written, which puts the domain
            // root and containers ahead of the entries beneath them. An LDIF import adds entries
            // in file order, and an LDAP add needs the parent to exist.
            var rootContainerBackupInfo = new BackupInfo()
            {
                File = rootContainerFileName,
                Filter = "(|(objectCategory=adm-AzureDomainDns))",
                ManageDN = baseObjectDN,
                TmpDirectory = tmpDirectory
            };

            ExportObjects(rootContainerBackupInfo);

            var containersBackupInfo = new BackupInfo()
            {
                File = containersFileName,
                Filter = "(|(&(objectCategory=adm-AzureOrganizationalUnit)(!(adm-AzureIsDeleted=TRUE)))(objectCategory=adm-AzureDeletedObjectContainer))",
                ManageDN = baseObjectDN,
                TmpDirectory = tmpDirectory
            };

            ExportObjects(containersBackupInfo);

            var deletedContainersBackupInfo = new BackupInfo()
            {
                File = deletedContainersFileName,
                Filter = "(&(objectCategory=adm-AzureOrganizationalUnit)(adm-AzureIsDeleted=TRUE))",
                ManageDN = baseObjectDN,
                TmpDirectory = tmpDirectory
            };

            ExportObjects(deletedContainersBackupInfo);

            // Live users and groups keep only six identifying attributes, such as adm-AzureId and
            // lastKnownParent, instead of their full content.
            var objsBackupInfo = new BackupInfo()
            {
                File = objsFileName,
                Filter = "(|(&(objectCategory=adm-AzureSyncedUser)(!(adm-AzureIsDeleted=TRUE)))(&(objectCategory=adm-AzureSyncedGroup)(!(adm-AzureIsDeleted=TRUE))))",
                ManageDN = baseObjectDN,
                TmpDirectory = tmpDirectory,
                IncludedAttributes = new string[] { "adm-AzureId", "adm-ObjectID", "objectClass", "lastKnownParent", "adm-ProtectedFromDeletion", "adm-AzurePreCreatedFromGuid" }
            };

            ExportObjects(objsBackupInfo);

            // Deleted users and groups keep every attribute except the common and Azure sync-state
            // exclusions plus member, adm-AzureManagedBy and manager.
            var deletedObjsBackupInfo = new BackupInfo()
            {
                File = deletedObjsFileName,
                Filter = "(|(&(objectCategory=adm-AzureSyncedUser)(adm-AzureIsDeleted=TRUE))(&(objectCategory=adm-AzureSyncedGroup)(adm-AzureIsDeleted=TRUE)))",
                ManageDN = baseObjectDN,
                TmpDirectory = tmpDirectory,
                ExcludedAttributes = new string[] { "member", "adm-AzureManagedBy", "manager" }
            };

            ExportObjects(deletedObjsBackupInfo);

            // Runs after all object passes, so its file, if one is written, is appended after
            // every object record.
            ExportOtherWellKnownObjects(tmpDirectory);

            using (var writer = new LdifWriter(stream))
            {
                using (var reader = new LdifReader(Path.Combine(tmpDirectory, rootContainerBackupInfo.File)))
                {
                    LdifRecord record;
                    while ((record = reader.ReadRecord()) != null)
                    {
                        writer.WriteRecord(record);
                    }
                }

                using (var reader = new LdifReader(Path.Combine(tmpDirectory, containersFileName)))
                {
                    LdifRecord record;
                    while ((record = reader.ReadRecord()) != null)
                    {
                        writer.WriteRecord(record);
                    }
                }

                using (var reader = new LdifReader(Path.Combine(tmpDirectory, deletedContainersFileName)))
                {
                    LdifRecord record;
                    while ((record = reader.ReadRecord()) != null)
                    {
                        writer.WriteRecord(record);
                    }
                }

                // Live object DNs that end with the placeholder and contain '|ID:' are rewritten
                // to keep only the ID part of the leaf; other records pass through unchanged.
                using (var reader = new LdifReader(Path.Combine(tmpDirectory, objsFileName)))
                {
                    LdifRecord record;
                    while ((record = reader.ReadRecord()) != null)
                    {
                        LdifRecord resultRecord;

                        if (IsAzureDn(record.DN))
                        {
                            resultRecord = new LdifRecord(
                                RemoveDisplayName(record.DN)
                                , record.Content
                            );
                        }
                        else
                        {
                            resultRecord = record;
                        }

                        writer.WriteRecord(resultRecord);
                    }
                }

                using (var reader = new LdifReader(Path.Combine(tmpDirectory, deletedObjsFileName)))
                {
                    LdifRecord record;
                    while ((record = reader.ReadRecord()) != null)
                    {
                        writer.WriteRecord(record);
                    }
                }

                // Writes nothing when ExportOtherWellKnownObjects found no values and so created
                // no file.
                WriteOtherWellKnownObjectRecords(writer, tmpDirectory);
            }
        }
        finally
        {
            // Deletion errors are swallowed so that a cleanup failure cannot replace an exception
            // already thrown by the backup.
            if (!string.IsNullOrEmpty(tmpDirectory))
            {
                try
                {
                    System.IO.Directory.Delete(tmpDirectory, true);
                }
                catch (Exception)
                {
                    //	silently ignore exceptions on exit
                }
            }
        }
    }

    /// <summary>
    /// Rejects a null stream. The cancellationToken reaches only the import step, so copying and
    /// rewriting the file always run to completion.
    /// </summary>
    public void Restore(Stream stream, CancellationToken cancellationToken)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        var tmpDirectory = string.Empty;

        try
        {
            tmpDirectory = GetTemporaryDirectory();

            var inputTempPath = Path.Combine(tmpDirectory, "AzureManagedDomainContentRestore.ldif");

            // The stream is copied to disk first because the modifier applier takes file paths.
            using (var file = new FileStream(inputTempPath, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(file);
            }

            // GetTempFileName creates this file outside tmpDirectory, so it needs its own finally
            // block to be deleted.
            var outputTempPath = Path.GetTempFileName();

            try
            {
                // Runs the restore modifiers over the saved input and writes the rewritten records
                // to outputTempPath, which is the file that gets imported.
                var applier = new LdifRecordModifierApplier(CreateRestoreModifiers(), new LdifRecordModifierContext(schema));

                applier.Apply(inputTempPath, outputTempPath);

                // The importer receives the same placeholder-to-base-DN pair that the first
                // restore modifier uses.
                var importer = new LdifImporter(
                    instanceInfo.Server
                    , credential
                    , new LdifImportReplacement(managedDomainsReplacement, baseObjectDN)
                );

                // Saving current culture to restore it after the import
                var currentCulture = Thread.CurrentThread.CurrentCulture;
                var currentUICulture = Thread.CurrentThread.CurrentUICulture;

                // Altering current culture to default. Without this LDIFDE will fail because it
                // tries to parse DateTime string like 2017.1.2/2d–2h:35m:45s.0s, which appears in the ldif file.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

                try
                {
                    importer.Import(outputTempPath, cancellationToken);
                }
                finally
                {
                    // The saved cultures are put back whether the import succeeds, fails or is
                    // cancelled.
                    Thread.CurrentThread.CurrentCulture = currentCulture;
                    Thread.CurrentThread.CurrentUICulture = currentUICulture;
                }
            }
            finally
            {
                File.Delete(outputTempPath);
            }
        }
        finally
        {
            if (!string.IsNullOrEmpty(tmpDirectory))
            {
                try
                {
                    System.IO.Directory.Delete(tmpDirectory, true);
                }
                catch (Exception)
                {
                    //	silently ignore exceptions on exit
                }
            }
        }
    }

    /// <summary>
    /// Exports one category to its file in three steps. It runs LDIFDE with the placeholder
    /// substitution and attribute lists, tolerates a failure when the filter matches nothing, then
    /// passes the file through the backup modifiers and copies the result back over it.
    /// </summary>
    private void ExportObjects(BackupInfo backupInfo)
    {
        var file = Path.Combine(backupInfo.TmpDirectory, backupInfo.File);
        var wrapper = new LdifdeWrapper(instanceInfo);
        wrapper.LdifFilePath = file;
        wrapper.SubstitutionFrom = backupInfo.ManageDN;
        wrapper.SubstitutionTo = managedDomainsReplacement;
        wrapper.BaseObjectDN = backupInfo.ManageDN;
        wrapper.SearchFilter = backupInfo.Filter;
        // Subtree scope under ManageDN, so every matching descendant of the base is exported.
        wrapper.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
        wrapper.SamLogicEnabled = true;

        if (backupInfo.HaveIncludedAttributes)
        {
            wrapper.IncludedAttributes.UnionWith(backupInfo.IncludedAttributes);
        }
        else
        {
            // Without an include list, the common LDIFDE exclusions and Azure sync-state
            // attributes are dropped. otherWellKnownObjects is excluded here because
            // ExportOtherWellKnownObjects exports it in a pass of its own.
            wrapper.ExcludedAttributes.UnionWith(LdifdeWrapper.CommonExcludeAttributes);

            wrapper.ExcludedAttributes.UnionWith(new[]
            {
                "adm-AzureDeltaRequestUrls",
                "adm-AzureLastSyncTime",
                "adm-AzureLastSyncUpdateTime",
                "adm-AzureLastSyncError",
                "adm-AzureConflictLastCheckedUsnCreated",
                "otherWellKnownObjects",
            });

            if (backupInfo.ExcludedAttributes != null && backupInfo.ExcludedAttributes.Length > 0)
            {
                wrapper.ExcludedAttributes.UnionWith(backupInfo.ExcludedAttributes);
            }
        }

        // LDIFDE logs go into the temporary directory, so they are deleted along with it.
        wrapper.LogFileLocation = backupInfo.TmpDirectory;
        wrapper.Credential = credential;

        try
        {
            wrapper.Run();
        }
        catch (LdifdeException)
        {
            using (var connection = new LdapConnectionBuilder(new LdapDirectoryIdentifier(instanceInfo.Server), credential).ReferralChasing(ReferralChasingOptions.None).Build())
            {
                var helper = new LdapSearchHelper(connection);
                var count = helper.FetchSubtree(backupInfo.ManageDN, backupInfo.Filter, false, new[] { "1.1" }).Count;
                if (count > 0)
                {
                    throw;
                }
            }
        }

        // The applier writes to a separate temp file, and the result then overwrites the export
        // file, so Backup later reads the modified version.
        var outputTemp = Path.GetTempFileName();

        try
        {
            var applier = new LdifRecordModifierApplier(CreateBackupModifiers(), new LdifRecordModifierContext(schema));

            applier.Apply(file, outputTemp);

            File.Copy(outputTemp, file, true);
        }
        finally
        {
            if (File.Exists(outputTemp))
            {
                File.Delete(outputTemp);
            }
        }
    }

    private IReadOnlyList<LdifRecordModifier> CreateRestoreModifiers()
    {
        // The first modifier reverses the single backup modifier by swapping the same two strings
        // the other way round.
        return new LdifRecordModifier[]
        {
            new ReplaceTailStringModifier(managedDomainsReplacement, baseObjectDN),
            new RemoveTombstoneDNsModifier(),
            new FixDNWithUnsafeCharsModifier(baseObjectDN),
        };
    }

    private IReadOnlyList<LdifRecordModifier> CreateBackupModifiers()
    {
        return new LdifRecordModifier[]
        {
            new ReplaceTailStringModifier(baseObjectDN, managedDomainsReplacement)
        };
    }

    /// <summary>
    /// Each call creates a new GUID-named directory under the system temp path, so separate backups
    /// or restores never write into the same directory.
    /// </summary>
    private static string GetTemporaryDirectory()
    {
        var guid = Guid.NewGuid();
        var path = Path.Combine(Path.GetTempPath(), guid.ToString());
        System.IO.Directory.CreateDirectory(path);
        return path;
    }


    /// <summary>
    /// Turns each exported root record into a modify record on the same DN that adds the
    /// otherWellKnownObjects values. The values are taken as strings from the first attribute of
    /// the add content.
    /// </summary>
    private static void WriteOtherWellKnownObjectRecords(LdifWriter ldifWriter, string tmpDirectory)
    {
        var path = Path.Combine(tmpDirectory, otherWellKnownObjectsFileName);
        if (!File.Exists(path))
        {
            return;
        }

        using (var reader = new LdifReader(path))
        {
            LdifRecord record;
            while ((record = reader.ReadRecord()) != null)
            {
                var content = new LdifModifyContent();
                var modification = new DirectoryAttributeModification
                {
                    Name = "otherWellKnownObjects",
                    Operation = DirectoryAttributeOperation.Add
                };

                var attribute = ((LdifAddContent)record.Content).Attributes[0];
                modification.AddRange(attribute.GetValues(typeof(string)));
                content.Modifications.Add(modification);

                var resultRecord = new LdifRecord(record.DN, content);
                ldifWriter.WriteRecord(resultRecord);
            }
        }
    }

    /// <summary>
    /// Checks over LDAP whether any domain root carries otherWellKnownObjects before exporting it.
    /// Because only that attribute is requested, an entry reports a non-zero attribute count only
    /// when it has a value, and the file is created only then.
    /// </summary>
    private void ExportOtherWellKnownObjects(string tmpDirectory)
    {
        var backupInfo = new BackupInfo()
        {
            File = otherWellKnownObjectsFileName,
            Filter = "(|(objectCategory=adm-AzureDomainDns))",
            ManageDN = baseObjectDN,
            TmpDirectory = tmpDirectory,
            IncludedAttributes = new[] { "otherWellKnownObjects" }
        };

        bool nonEmptyDomain = false;

        using (var connection = new LdapConnectionBuilder(new LdapDirectoryIdentifier(instanceInfo.Server), credential).ReferralChasing(ReferralChasingOptions.None).Build())
        {
            foreach (SearchResultEntry entry in new LdapSearchHelper(connection).FetchSubtree(backupInfo.ManageDN, backupInfo.Filter, false, backupInfo.IncludedAttributes))
            {
                if (entry.Attributes.Count > 0)
                {
                    nonEmptyDomain = true;
                    break;
                }
            }
        }

        if (nonEmptyDomain)
        {
            ExportObjects(backupInfo);
        }
    }

    /// <summary>
    /// A DN matches only if it ends with the placeholder, compared case-insensitively, and contains
    /// '|ID:' anywhere in it.
    /// </summary>
    private static bool IsAzureDn(string value)
    {
        return value.EndsWith(managedDomainsReplacement, StringComparison.InvariantCultureIgnoreCase)
               && value.Contains("|ID:");
    }

    /// <summary>
    /// Keeps the leaf's attribute type and the text after the first '|ID:', under the same parent.
    /// For example, a leaf CN=Display|ID:1234 becomes CN=1234.
    /// </summary>
    private static string RemoveDisplayName(string displayName)
    {
        var dn = new DN(displayName);
        var pointerWords = dn.Leaf.Value.Split(new[] { "|ID:" }, StringSplitOptions.None);

        var parent = new DN(dn.Parent);
        parent.AddLeaf(new Rdn(dn.Leaf.Type, pointerWords[1]));
        return parent.ToString();
    }
}
