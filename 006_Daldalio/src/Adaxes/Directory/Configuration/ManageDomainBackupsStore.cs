/*
 * Keeps a managed Azure AD domain's content as a zip archive stored in the directory.
 * BackupAzureADDomainData zips the content into memory. SaveBackupData then replaces the domain's
 * adm-ManagedDomainBackup object, named cn=<domain name>, and appends the archive to it in
 * index-tagged chunks. RestoreAzureADDomainData reverses this through ReadDataChunks and unzips
 * the single entry. All backup objects sit one level below baseContainer, which
 * CreateBackupsContainer creates. Backup, restore and clear log their failures by id instead of
 * throwing them, apart from a null name and, in restore, cancellation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Adam;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Directory.Configuration
{
    public static class ManageDomainBackupsStore
    {
        /// <summary>
        /// Upper bound on data bytes per stored chunk; each stored value is one byte longer because
        /// CreateChunk prepends the chunk index.
        /// </summary>
        private const int MAX_CHUNK_SIZE = 1000000;

        private static readonly AdsPath baseContainer = BackendInfo.GetContainerPath("ManagedDomains").CreateChildPath("cn=Backups");

        public static void BackupAzureADDomainData(string domainName)
        {
            if (domainName is null)
            {
                throw new ArgumentNullException(nameof(domainName));
            }

            try
            {
                using (MemoryStream memStream = new MemoryStream())
                using (ZipOutputStream zipOutstream = new ZipOutputStream(memStream))
                {
                    AdamInstanceInfo adamInstanceInfo = new AdamInstanceInfo(BackendInfo.Instance.NtdsBasicInfo.DnsHostName, BackendInfo.Instance.NtdsBasicInfo.PortNumber);
                    AdsPath backupPath = ManagedDomainServices.GetManagedDomainPath(domainName);
                    AzureManagedDomainContentBackupRestore backup = new AzureManagedDomainContentBackupRestore(null, adamInstanceInfo, ServerInfoFactory.GetBackendServerInfo().DirectorySchema, backupPath.DN);

                    // The archive holds one entry, and RestoreAzureADDomainData reads only the
                    // first entry via GetNextEntry, so all backup content goes into this one.
                    ZipEntry entry = new ZipEntryFactory().MakeFileEntry("Archive.txt");
                    entry.DateTime = DateTime.Now;
                    zipOutstream.PutNextEntry(entry);

                    backup.Backup(zipOutstream);

                    zipOutstream.CloseEntry();
                    // Finish writes the zip trailer while leaving memStream open, which
                    // SaveBackupData still needs to read.
                    zipOutstream.Finish();

                    // Writing left the position at the end; CreateChunk reads from the current
                    // position, so without this rewind it would read nothing and save a backup
                    // with no chunks.
                    memStream.Position = 0;

                    SaveBackupData(memStream, domainName);
                }
            }
            catch (Exception e)
            {
                Logger.Log(1212, domainName, e.Message, new LogMessageOptions { Exception = e });
            }
        }

        public static bool RestoreAzureADDomainData(string domainName, CancellationToken cancellationToken)
        {
            if (domainName is null)
            {
                throw new ArgumentNullException(nameof(domainName));
            }

            try
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    // Fills memStream from the stored chunks and rewinds it; if no backup object
                    // exists the stream stays empty, which the next check turns into false.
                    ReadDataChunks(domainName, memStream, cancellationToken);

                    if (memStream.Length == 0)
                    {
                        return false;
                    }

                    using (ZipInputStream archiveStream = new ZipInputStream(memStream))
                    {
                        archiveStream.GetNextEntry();

                        AdamInstanceInfo adamInstanceInfo = new AdamInstanceInfo(BackendInfo.Instance.NtdsBasicInfo.DnsHostName, BackendInfo.Instance.NtdsBasicInfo.PortNumber);
                        AdsPath restorePath = ManagedDomainServices.GetManagedDomainPath(domainName);

                        AzureManagedDomainContentBackupRestore restore = new AzureManagedDomainContentBackupRestore(null, adamInstanceInfo, ServerInfoFactory.GetBackendServerInfo().DirectorySchema, restorePath.DN);
                        restore.Restore(archiveStream, cancellationToken);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller sees it; without this clause the general
                // handler below would log it and return false.
                throw;
            }
            catch (Exception e)
            {
                Logger.Log(1213, domainName, e.Message, new LogMessageOptions { Exception = e });
                // Any other failure, including a repeated chunk index in ReadDataChunks, is logged
                // and reported as false.
                return false;
            }

            return true;
        }

        public static void ClearAzureADDomainData(string domainName)
        {
            if (domainName is null)
            {
                throw new ArgumentNullException(nameof(domainName));
            }

            try
            {
                CompoundCriteriaItem criteria = new CompoundCriteriaItem();
                criteria.Add(new SimpleCriteriaItem() { Property = "cn", Operator = "eq", ValueLogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or, Values = { domainName } });
                // Also matches names that start with the domain name, a newline and CNF:, so
                // conflict-renamed copies of the backup object are deleted with it.
                criteria.Add(new SimpleCriteriaItem() { Property = "cn", Operator = "startsWith", ValueLogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or, Values = { domainName + "\nCNF:" } });
                criteria.SetLogicalOperator(Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or);
                Daldalio.Adaxes.Directory.Criteria.Criteria serachCriteria = new Daldalio.Adaxes.Directory.Criteria.Criteria();
                serachCriteria.AddType("adm-ManagedDomainBackup", criteria);

                // Each matched object is deleted with the subtree flag so its children go too; an
                // exception stops the loop and is logged, leaving later matches in place.
                foreach (AdmSearchResult result in DirectorySearcherBuilder
                        .Default(baseContainer)
                        .PropertiesToLoad("objectGuid", "objectClass")
                        .Scope(Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                        .Criteria(serachCriteria)
                        .Build())
                {
                    ((Daldalio.Adaxes.Interop.Adsi.Utils.IADsDeleteOps)Daldalio.Adaxes.Adsi.AdmObjectBinder.BindToObject(result, (ClientContext)null, false)).DeleteObject(Daldalio.Adaxes.Interop.Adsi.ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
            }
            catch (Exception e)
            {
                Logger.Log(1214, domainName, e.Message, new LogMessageOptions { Exception = e });
            }
        }

        public static bool HasAzureADDomainData(string domainName)
        {
            if (domainName is null)
            {
                throw new ArgumentNullException(nameof(domainName));
            }

            // Only whether an object with exactly this cn exists is checked; the loaded properties
            // are never read.
            if (FindManagedDomainBackup(domainName, new string[] { "1.1" }) != null)
            {
                return true;
            }

            return false;
        }

        public static void CreateBackupsContainer()
        {
            AdsiHelper.EnsureContainerExists(baseContainer, null);
        }

        private static void SaveBackupData(MemoryStream outStream, string domainName)
        {
            string backupName = "cn=" + domainName;

            // Removes any earlier backup of the same name first, so Create below does not collide
            // with it and old chunks are not mixed into the new set.
            AdsiHelper.DeleteEntryIfExist(baseContainer.CreateChildPath(backupName));
            Daldalio.Adaxes.Adsi.IAdmObject admObject = (Daldalio.Adaxes.Adsi.IAdmObject)((Daldalio.Adaxes.Interop.Adsi.IADsContainer)AdmObjectBinder.BindToObject(baseContainer, (ClientContext)null, false, (string[])null)).Create("adm-ManagedDomainBackup", backupName);
            ((Daldalio.Adaxes.Interop.Adsi.IADs)admObject).SetInfo();

            // The object is committed before any chunk is written, then each chunk is appended and
            // committed on its own, so a failure midway leaves an object holding only the chunks
            // written so far.
            int chunkIndex = 0;
            while (true)
            {
                // Example: a 2,500,000-byte archive yields chunks 0, 1 and 2 with 1,000,000,
                // 1,000,000 and 500,000 data bytes; the fourth call returns null and ends the
                // loop.
                byte[] chunk = CreateChunk(outStream, chunkIndex);
                if (chunk is null)
                {
                    break;
                }

                ((Daldalio.Adaxes.Interop.Adsi.IADs)admObject).PutEx(Daldalio.Adaxes.Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "adm-DataChunks", new object[] { chunk });
                ((Daldalio.Adaxes.Interop.Adsi.IADs)admObject).SetInfo();

                chunkIndex += 1;
            }
        }

        private static byte[] CreateChunk(Stream outStream, int index)
        {
            // The index goes into the chunk's first byte; Convert.ToByte accepts 0 through 255 and
            // throws OverflowException beyond that.
            byte indexByte = Convert.ToByte(index);
            byte[] chunk;
            // A stream no longer than MAX_CHUNK_SIZE is read as one chunk sized to its whole
            // length; a longer one gets chunks of MAX_CHUNK_SIZE, or of the remainder for the
            // last, plus one byte for the index.
            if (outStream.Length > MAX_CHUNK_SIZE)
            {
                chunk = outStream.Length - outStream.Position < MAX_CHUNK_SIZE ? new byte[1 + outStream.Length - outStream.Position] : new byte[1 + MAX_CHUNK_SIZE];
            }
            else
            {
                chunk = new byte[1 + outStream.Length];
            }

            // Data starts at offset 1 to leave room for the index; at the end of the stream Read
            // returns 0 and null tells the caller no chunks remain, which happens on the first
            // call for an empty stream.
            if (outStream.Read(chunk, 1, chunk.Length - 1) == 0)
            {
                return null;
            }

            chunk[0] = indexByte;
            return chunk;
        }

        private static void ReadDataChunks(string domainName, Stream stream, CancellationToken cancellationToken)
        {
            AdmSearchResult result = FindManagedDomainBackup(domainName, new string[] { "adm-DataChunks" });
            if (result is null)
            {
                return;
            }

            IList values = result.Properties[0].Values;

            Dictionary<int, byte[]> chunks = new Dictionary<int, byte[]>();
            foreach (object value in values)
            {
                cancellationToken.ThrowIfCancellationRequested();

                byte[] chunk = (byte[])value;
                byte[] data = new byte[chunk.Length - 1];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = chunk[i + 1];
                }

                // Chunks are keyed by their leading byte so they are written back in index order
                // whatever order the directory returns the values in; a repeated index makes Add
                // throw.
                int index = Convert.ToInt32(chunk[0]);

                chunks.Add(index, data);
            }

            // Writes keys 0, 1, 2 and so on up to Count - 1, rebuilding the archive bytes in the
            // order CreateChunk produced them.
            for (int i = 0; i < chunks.Count; i++)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (chunks.TryGetValue(i, out byte[] chunk))
                {
                    stream.Write(chunk, 0, chunk.Length);
                }
            }

            // Rewinds so the ZipInputStream in RestoreAzureADDomainData reads from the start of
            // the archive.
            stream.Position = 0;
        }

        private static AdmSearchResult FindManagedDomainBackup(string domainName, string[] propertiesToLoad)
        {
            Daldalio.Adaxes.Directory.Criteria.Criteria serachCriteria = new Daldalio.Adaxes.Directory.Criteria.Criteria();
            serachCriteria.AddType("adm-ManagedDomainBackup", new SimpleCriteriaItem() { Property = "cn", Operator = "eq", ValueLogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or, Values = { domainName } });

            foreach (AdmSearchResult result in DirectorySearcherBuilder
                    .Default(baseContainer)
                    .AddPropertiesToLoad(propertiesToLoad)
                    .Scope(Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                    .Criteria(serachCriteria)
                    .Build())
            {
                // Returns the first object whose cn equals the domain name exactly, or null when
                // none exists; conflict-renamed copies are not matched here.
                return result;
            }

            return null;
        }
    }
}
