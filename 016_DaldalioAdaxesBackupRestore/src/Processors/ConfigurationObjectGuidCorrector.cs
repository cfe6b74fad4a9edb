/*
 * Rewrites references between configuration objects so that GUIDs recorded at backup time point to
 * the objectGuid that an object with the same DN has now. ParseLdifFile reads an LDIF export in
 * two passes. The first pass collects 16-byte values of attributes named like adm-...Guid and
 * keeps those that match an existing object's objectGuid, together with its DN. The second pass
 * notes which attributes held each kept GUID. SaveData and LoadData carry that map as XML between
 * backup and restore. CorrectGuids then resolves each DN to its current objectGuid and swaps old
 * GUID bytes for new ones in the noted attributes. guidInfoMap is the state all these steps share,
 * so ParseLdifFile or LoadData must fill it before CorrectGuids runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Ldif;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Interop;

using SearchScope = System.DirectoryServices.SearchScope;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    internal class ConfigurationObjectGuidCorrector
    {
        private readonly BackupRestoreContext context;
        /// <summary>
        /// Keyed by the GUID as read from the LDIF, meaning the old objectGuid; each value holds
        /// that object's DN, the attribute names where the GUID was seen, and the GUID later
        /// resolved from the DN.
        /// </summary>
        private readonly Dictionary<Guid, ObjectGuidInfo> guidInfoMap = new Dictionary<Guid, ObjectGuidInfo>();

        /// <summary>
        /// Matches names that start with adm- and contain Guid anywhere after that prefix, ignoring
        /// case; for example, adm-ParentGuid and adm-GuidList match and adm-Name does not.
        /// </summary>
        static readonly Regex configurationObjectPropertyNamePattern = new Regex(@"^adm-.*Guid", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Serves both as the page size for directory searches and as the batch size at which
        /// buffered candidate GUIDs are looked up.
        /// </summary>
        const int objectLimit = 500;

        private const string itemsElementName = "items";
        private const string itemElementName = "item";
        private const string guidAttributeName = "guid";
        private const string dnAttributeName = "dn";
        private const string attributesWhereOccurredAttributeName = "attributesWhereOccurred";

        public ConfigurationObjectGuidCorrector(BackupRestoreContext context)
        {
            this.context = context;
        }

        public void ParseLdifFile(string ldifFilePath)
        {
            // The order matters: the second pass records attributes only for GUIDs that the first
            // pass added to guidInfoMap.
            ProcessLdifFile(ldifFilePath, new CollectConfigurationObjectGuidsProcessor(this));
            ProcessLdifFile(ldifFilePath, new AddAttributesWhereOccurredProcessor(this));
        }

        public void SaveData(TextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            XmlWriterSettings settings = new XmlWriterSettings();

            using (XmlWriter x = XmlWriter.Create(writer, settings))
            {
                x.WriteStartElement(
                    itemsElementName,
                    "http://daldalio.com/adaxes/backuprestore"
                );

                foreach (KeyValuePair<Guid, ObjectGuidInfo> kvPair in this.guidInfoMap)
                {
                    x.WriteStartElement(itemElementName);

                    // Written as text that LoadData parses back with the Guid(string) constructor.
                    x.WriteAttributeString(guidAttributeName, kvPair.Key.ToString(string.Empty, CultureInfo.InvariantCulture));
                    x.WriteAttributeString(dnAttributeName, kvPair.Value.DN);

                    // Attribute names are joined with commas into one XML attribute, and LoadData
                    // splits on the same comma.
                    string[] attributes = new string[kvPair.Value.AttributesWhereOccurred.Count];
                    kvPair.Value.AttributesWhereOccurred.CopyTo(attributes, 0);
                    x.WriteAttributeString(attributesWhereOccurredAttributeName, String.Join(",", attributes));

                    x.WriteEndElement();
                }

                x.WriteEndElement();
            }
        }

        public void LoadData(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            XmlReaderSettings settings = new XmlReaderSettings();

            using (XmlReader r = XmlReader.Create(reader, settings))
            {
                r.MoveToContent();

                // ReadStartElement throws XmlException if the root element's name or namespace
                // differs, and otherwise moves past the start tag.
                r.ReadStartElement(
                    itemsElementName,
                    "http://daldalio.com/adaxes/backuprestore");

                r.MoveToContent();

                // The loop runs while the current node is an item element; after the last item the
                // reader sits on the closing items tag or at the end, whose local name differs, so
                // the loop stops.
                while (StringComparer.Ordinal.Equals(r.LocalName, itemElementName))
                {
                    string guidString = r.GetAttribute(guidAttributeName);
                    string dn = r.GetAttribute(dnAttributeName);

                    // The return value is ignored; Normalize leaves dn unchanged unless it
                    // contains the conflict marker and is a valid DN, in which case it is
                    // rewritten.
                    DNNormalizer.Normalize(dn, out dn);

                    Guid guid = new Guid(guidString);

                    // SaveData writes this attribute on every item, so LoadData expects it to be
                    // present.
                    string[] attributes = r.GetAttribute(attributesWhereOccurredAttributeName).Split(',');

                    // For a duplicate GUID the first item wins, and later items with the same GUID
                    // are skipped.
                    if (!this.guidInfoMap.ContainsKey(guid))
                    {
                        ObjectGuidInfo guidInfo = new ObjectGuidInfo(dn);
                        guidInfo.AttributesWhereOccurred.UnionWith(attributes);
                        this.guidInfoMap.Add(guid, guidInfo);
                    }

                    // SaveData writes items with no content, but both forms are accepted: an empty
                    // element needs one ReadStartElement, while a start tag and end tag need
                    // ReadEndElement as well.
                    if (r.IsEmptyElement)
                    {
                        r.ReadStartElement();
                    }
                    else
                    {
                        r.ReadStartElement();
                        r.ReadEndElement();
                    }

                    r.MoveToContent();
                }
            }
        }

        public void CorrectGuids()
        {
            // Each old GUID is first mapped to a current one by DN; entries whose DN no longer
            // resolves keep NewGuid unset and are skipped in the search loop.
            this.ResolveOldGuids();

            // ResolveOldGuids also returns early on an empty map, so when nothing was collected or
            // loaded no directory work is done.
            if (this.guidInfoMap.Count == 0)
            {
                return;
            }

            AdsPath rootPath = new AdsPath(
                "LDAP",
                this.context.ServiceInfo.BackendInfo.InstanceInfo.Server,
                this.context.ServiceInfo.BackendInfo.ConfigurationObjectsRootContainerDn
            );

            // References are rewritten in two subtrees, the configuration objects root and the
            // extending objects base container, and each one is searched on its own.
            this.CorrectGuids(rootPath);

            rootPath = new AdsPath(
                "LDAP",
                this.context.ServiceInfo.BackendInfo.InstanceInfo.Server,
                this.context.ServiceInfo.BackendInfo.ExtendingObjectsBaseContainerDN
            );

            this.CorrectGuids(rootPath);
        }

        private void CorrectGuids(AdsPath rootPath)
        {
            using (DirectoryEntry rootEntry = this.OpenDirectoryEntry(rootPath.ToString()))
            {
                using (DirectorySearcher searcher = new DirectorySearcher(rootEntry))
                {
                    // With caching off, results are not kept in memory on the client while the
                    // paged enumeration runs.
                    searcher.CacheResults = false;

                    searcher.SearchScope = SearchScope.Subtree;
                    // A non-zero PageSize turns on paged search, so result sets larger than the
                    // server's size limit come back in pages.
                    searcher.PageSize = objectLimit;

                    foreach (KeyValuePair<Guid, ObjectGuidInfo> kvPair in this.guidInfoMap)
                    {
                        // Entries with no known attributes or no resolved new GUID cannot be
                        // corrected and are skipped.
                        if (kvPair.Value.AttributesWhereOccurred.Count == 0 ||
                            kvPair.Value.NewGuid.Equals(Guid.Empty))
                        {
                            continue;
                        }

                        // Cleared for each GUID because each search loads only the attributes in
                        // which that GUID occurred.
                        searcher.PropertiesToLoad.Clear();

                        // The filter ORs one FilterBuilder.Create term per attribute, built from
                        // the attribute name and the old GUID, so one search finds objects that
                        // reference the GUID in any of those attributes.
                        StringBuilder filterBuilder = new StringBuilder();
                        filterBuilder.Append("(|");

                        foreach (string attributeName in kvPair.Value.AttributesWhereOccurred)
                        {
                            searcher.PropertiesToLoad.Add(attributeName);
                            filterBuilder.Append(FilterBuilder.Create(attributeName, kvPair.Key));
                        }

                        filterBuilder.Append(")");

                        searcher.Filter = filterBuilder.ToString();

                        using (SearchResultCollection results = searcher.FindAll())
                        {
                            // Wrapped so that paged enumeration retries on the more-data error
                            // instead of failing.
                            foreach (SearchResult searchResult in new SearchResultEnumerable(results))
                            {
                                UpdateOldGuidToNewGuid(searchResult, kvPair.Key, kvPair.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads every record, skips all but add records, and passes each 16-byte value of a
        /// matching attribute to the processor as a Guid; values of other lengths cannot be GUIDs
        /// and are ignored. EndProcess runs once after the reader is closed so the processor can
        /// flush a partial batch, and it is not reached if reading throws.
        /// </summary>
        static void ProcessLdifFile(string ldifFilePath, ObjectGuidValueProcessor valueProcessor)
        {
            using (LdifReader reader = new LdifReader(ldifFilePath))
            {
                LdifRecord record;

                while ((record = reader.ReadRecord()) != null)
                {
                    if (record.Content.ContentType != LdifContentType.Add)
                    {
                        continue;
                    }

                    LdifAddContent addContent = (LdifAddContent)record.Content;

                    foreach (DirectoryAttribute attribute in addContent.Attributes)
                    {
                        if (!CanPropertyContainConfigurationObjectGuid(attribute.Name))
                        {
                            continue;
                        }

                        foreach (byte[] value in attribute.GetValues(typeof(byte[])))
                        {
                            if (value == null || value.Length != 16)
                            {
                                continue;
                            }

                            // The same Guid(byte[]) constructor is applied to objectGuid bytes
                            // read from the directory, so values from both sides can be compared
                            // directly as map keys.
                            Guid guid = new Guid(value);

                            valueProcessor.ProcessValue(attribute.Name, guid);
                        }
                    }
                }
            }

            valueProcessor.EndProcess();
        }

		/// <summary>
		/// For one found object, rebuilds each listed attribute's value list in its original order,
		/// swapping values equal to the old GUID bytes for the new GUID bytes. Only attributes that
		/// changed are written, and the entry is committed once. Any exception is logged with the
		/// object's path and swallowed, so one failing object does not stop the others.
		/// </summary>
		static void UpdateOldGuidToNewGuid(SearchResult searchResult, Guid objectGuid, ObjectGuidInfo guidInfo)
        {
			try
			{
				byte[] oldGuidBytes = objectGuid.ToByteArray();
				byte[] newGuidBytes = guidInfo.NewGuid.ToByteArray();

				using (DirectoryEntry entry = searchResult.GetDirectoryEntry())
				{
					bool modified = false;

					foreach (string propertyName in guidInfo.AttributesWhereOccurred)
					{
						if (searchResult.Properties.Contains(propertyName))
						{
							bool attributeModified = false;

							// Values come from the search result, which loaded exactly the
							// attributes where this GUID occurred.
							ReadOnlyCollectionBase values = (ReadOnlyCollectionBase)searchResult.Properties[propertyName];
							List<object> newValues = new List<object>(values.Count);

							foreach (object value in values)
							{
								byte[] valueBytes = value as byte[];

								// Values that are not byte arrays cannot be GUIDs and are kept as
								// they are.
								if (valueBytes == null)
								{
									newValues.Add(value);
									continue;
								}

								// Byte values that the comparer finds different from the old GUID
								// are kept unchanged.
								if (ByteArrayComparer.Default.Compare(oldGuidBytes, valueBytes) != 0)
								{
									newValues.Add(value);
									continue;
								}

								newValues.Add(newGuidBytes);
								attributeModified = true;
							}

							if (attributeModified)
							{
								// The cast to object passes the whole array as a single argument,
								// so InvokeSet sets every value of a multi-valued attribute
								// instead of treating the elements as separate params arguments.
								entry.InvokeSet(propertyName, (object)newValues.ToArray());
								modified = true;
							}
						}
					}

					if (modified)
					{
						entry.CommitChanges();
					}
				}
			}
			catch (Exception ex)
			{
				AdsPath dn = new AdsPath(searchResult.Path);
				Logger.Log(30017, dn.Path, ex.Message, new LogMessageOptions { Exception = ex });
			}
        }

        static bool CanPropertyContainConfigurationObjectGuid(string propertyName)
        {
            return configurationObjectPropertyNamePattern.IsMatch(propertyName);
        }

        /// <summary>
        /// Builds one OR filter of distinguishedName terms for all recorded DNs and searches the
        /// configuration objects root once. Each found object's current objectGuid becomes NewGuid
        /// of every map entry with that DN.
        /// </summary>
        private void ResolveOldGuids()
        {
            // Keys ignore case, so a DN returned by the directory matches a recorded DN that
            // differs only in letter case.
            Dictionary<string, Guid> dnToGuidMap = new Dictionary<string, Guid>(this.guidInfoMap.Count, StringComparer.OrdinalIgnoreCase);

            if (this.guidInfoMap.Count == 0)
            {
                return;
            }

            AdsPath rootPath = new AdsPath(
                "LDAP",
                this.context.ServiceInfo.BackendInfo.InstanceInfo.Server,
                this.context.ServiceInfo.BackendInfo.ConfigurationObjectsRootContainerDn
            );

            StringBuilder filterBuilder = new StringBuilder();

            filterBuilder.Append("(|");

            foreach (KeyValuePair<Guid, ObjectGuidInfo> kvPair in this.guidInfoMap)
            {
                filterBuilder.Append(FilterBuilder.Create("distinguishedName", kvPair.Value.DN));
            }

            filterBuilder.Append(")");

            using (DirectoryEntry rootEntry = this.OpenDirectoryEntry(rootPath.ToString()))
            {
                using (DirectorySearcher searcher = new DirectorySearcher(rootEntry))
                {
                    searcher.CacheResults = false;

                    searcher.Filter = filterBuilder.ToString();
                    searcher.PropertiesToLoad.AddRange(new string[] { "objectGuid", "distinguishedName" });

                    searcher.SearchScope = SearchScope.Subtree;
                    searcher.PageSize = objectLimit;

                    using (SearchResultCollection results = searcher.FindAll())
                    {
                        foreach (SearchResult searchResult in new SearchResultEnumerable(results))
                        {
                            if (searchResult.Properties.Contains("objectGuid")
                                && searchResult.Properties.Contains("distinguishedName"))
                            {
                                byte[] guidBytes = (byte[])searchResult.Properties["objectGuid"][0];
                                Guid guid = new Guid(guidBytes);
                                string dn = (string)searchResult.Properties["distinguishedName"][0];

                                // If two results carry the same DN, the first one's GUID is kept.
                                if (!dnToGuidMap.ContainsKey(dn))
                                {
                                    dnToGuidMap.Add(dn, guid);
                                }
                            }
                        }
                    }
                }
            }

            // Entries whose DN was not found keep their previous NewGuid value.
            foreach (KeyValuePair<Guid, ObjectGuidInfo> kvPair in this.guidInfoMap)
            {
                Guid newGuid;

                if (dnToGuidMap.TryGetValue(kvPair.Value.DN, out newGuid))
                {
                    kvPair.Value.NewGuid = newGuid;
                }
            }
        }

        /// <summary>
        /// Binds with the service administrator credential when one is set; otherwise user name and
        /// password are null and the current security context is used.
        /// </summary>
        private DirectoryEntry OpenDirectoryEntry(string path)
        {
            string userName = null;
            string userPassword = null;

            if (this.context.ServiceAdministratorCredential != null)
            {
                userName = NetworkCredentialHelper.ExtractUserName(context.ServiceAdministratorCredential);
                userPassword = context.ServiceAdministratorCredential.Password;
            }

            return new DirectoryEntry(path, userName, userPassword);
        }

        /// <summary>
        /// Strategy interface used by ProcessLdifFile: ProcessValue is called for each candidate
        /// GUID value and EndProcess once at the end. The base EndProcess does nothing.
        /// </summary>
        abstract class ObjectGuidValueProcessor
        {
            protected ObjectGuidValueProcessor(ConfigurationObjectGuidCorrector guidCorrector)
            {
                this.guidCorrector = guidCorrector;
            }

            protected ConfigurationObjectGuidCorrector GuidCorrector
            {
                get { return this.guidCorrector; }
            }

            public abstract void ProcessValue(string propertyName, Guid propertyValue);

            public virtual void EndProcess()
            {
            }

            private readonly ConfigurationObjectGuidCorrector guidCorrector;
        }

        /// <summary>
        /// First LDIF pass: buffers GUIDs not yet seen or mapped, then looks them up in the
        /// directory in batches. Any GUID equal to an existing object's objectGuid is added to
        /// guidInfoMap with its DN; values that match no object are dropped, so only references to
        /// real objects are tracked.
        /// </summary>
        class CollectConfigurationObjectGuidsProcessor : ObjectGuidValueProcessor
        {
            private readonly HashSet<Guid> possibleConfigurationObjectGuids = new HashSet<Guid>();

            public CollectConfigurationObjectGuidsProcessor(ConfigurationObjectGuidCorrector guidCorrector) :
                base(guidCorrector)
            {
            }

            public override void ProcessValue(string propertyName, Guid propertyValue)
            {
                // A GUID that is already confirmed is not queried again, and a GUID that is
                // already buffered is not added twice.
                if (this.possibleConfigurationObjectGuids.Contains(propertyValue) ||
                    this.GuidCorrector.guidInfoMap.ContainsKey(propertyValue))
                {
                    return;
                }

                this.possibleConfigurationObjectGuids.Add(propertyValue);

                // Flushes at 500 buffered GUIDs to keep each OR filter bounded; for example, 1200
                // distinct new GUIDs are looked up in batches of 500, 500 and then 200, the last
                // from EndProcess.
                if (this.possibleConfigurationObjectGuids.Count >= objectLimit)
                {
                    this.ProcessPossibleConfigurationObjectGuids();
                }
            }

            public override void EndProcess()
            {
                base.EndProcess();

                if (this.possibleConfigurationObjectGuids.Count > 0)
                {
                    this.ProcessPossibleConfigurationObjectGuids();
                }
            }

            private void ProcessPossibleConfigurationObjectGuids()
            {
                if (this.possibleConfigurationObjectGuids.Count == 0)
                {
                    return;
                }

                // Lookups run under the replicated partition root, not under the configuration
                // objects root used by the other searches.
                AdsPath rootPath = new AdsPath(
                    "LDAP",
                    this.GuidCorrector.context.ServiceInfo.BackendInfo.InstanceInfo.Server,
                    this.GuidCorrector.context.ServiceInfo.BackendInfo.ReplicatedPartitionRootContainerDn
                );

                StringBuilder filterBuilder = new StringBuilder();
                filterBuilder.Append("(|");

                foreach (Guid possibleGuid in this.possibleConfigurationObjectGuids)
                {
                    // Each term is built by FilterBuilder.Create from the GUID alone.
                    filterBuilder.Append(FilterBuilder.Create(possibleGuid));
                }

                filterBuilder.Append(")");
                // Cleared as soon as the filter is built, so the buffer is empty again whether or
                // not the search below succeeds.
                this.possibleConfigurationObjectGuids.Clear();

                using (DirectoryEntry rootEntry = this.GuidCorrector.OpenDirectoryEntry(rootPath.ToString()))
                {
                    using (DirectorySearcher searcher = new DirectorySearcher(rootEntry))
                    {
                        searcher.CacheResults = false;

                        searcher.Filter = filterBuilder.ToString();
                        searcher.PropertiesToLoad.AddRange(new string[] { "objectGuid", "distinguishedName" });

                        // Unlike the other searches, this one sets no PageSize and enumerates the
                        // results directly rather than through SearchResultEnumerable.
                        searcher.SearchScope = SearchScope.Subtree;

                        using (SearchResultCollection results = searcher.FindAll())
                        {
                            foreach (SearchResult searchResult in results)
                            {
                                if (searchResult.Properties.Contains("objectGuid")
                                    && searchResult.Properties.Contains("distinguishedName"))
                                {
                                    byte[] guidBytes = (byte[])searchResult.Properties["objectGuid"][0];
                                    Guid guid = new Guid(guidBytes);
                                    string dn = (string)searchResult.Properties["distinguishedName"][0];

                                    // An objectGuid that is already in the map keeps the DN it was
                                    // first stored with.
                                    if (!this.GuidCorrector.guidInfoMap.ContainsKey(guid))
                                    {
                                        this.GuidCorrector.guidInfoMap.Add(guid, new ObjectGuidInfo(dn));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Second LDIF pass: for each value that is a confirmed GUID, records the name of the
        /// attribute it appeared in and ignores unknown GUIDs. Names go into a case-insensitive
        /// set, so repeats collapse to one.
        /// </summary>
        class AddAttributesWhereOccurredProcessor : ObjectGuidValueProcessor
        {
            public AddAttributesWhereOccurredProcessor(ConfigurationObjectGuidCorrector guidCorrector) :
                base(guidCorrector)
            {
            }

            public override void ProcessValue(string propertyName, Guid propertyValue)
            {
                ObjectGuidInfo guidInfo;

                if (!this.GuidCorrector.guidInfoMap.TryGetValue(propertyValue, out guidInfo))
                {
                    return;
                }

                guidInfo.AttributesWhereOccurred.Add(propertyName);
            }
        }

        /// <summary>
        /// Per-GUID record holding the DN from the backup, the attribute names that reference the
        /// GUID, and NewGuid, which stays unset until ResolveOldGuids finds the DN.
        /// </summary>
        class ObjectGuidInfo
        {
            public ObjectGuidInfo(string dn)
            {
                this.dn = dn;
            }

            public string DN
            {
                get { return this.dn; }
            }

            public HashSet<string> AttributesWhereOccurred
            {
                get { return this.attributesWhereOccurred; }
            }

            public Guid NewGuid
            {
                get { return this.newGuid; }
                set { this.newGuid = value; }
            }

            private readonly string dn;
            private Guid newGuid;
            private readonly HashSet<string> attributesWhereOccurred = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        }

		/// <summary>
		/// Wraps a search enumerator so that a COMException carrying the Win32 more-data code is
		/// retried after a one-millisecond sleep instead of ending the enumeration; any other
		/// exception propagates.
		/// </summary>
		sealed class SearchResultEnumerator : IEnumerator<SearchResult>
		{
            const int errorMoreData = 234;

            readonly IEnumerator innerEnum;

			public SearchResultEnumerator(IEnumerator innerEnum)
			{
				this.innerEnum = innerEnum;
			}

			public bool MoveNext()
			{
				// The loop has no retry limit; it ends only when MoveNext returns or throws a
				// different error.
				while (true)
				{
					try
					{
						return this.innerEnum.MoveNext();
					}
					catch (COMException ex) when (ex.HResult == ComHresult.FromWin32(errorMoreData))
					{
						Thread.Sleep(1);
					}
				}
			}

			public void Reset()
			{
				this.innerEnum.Reset();
			}

			object IEnumerator.Current
			{
				get { return this.Current; }
			}

			public SearchResult Current
			{
				get { return (SearchResult)this.innerEnum.Current; }
			}

			/// <summary>
			/// Disposes the inner enumerator when it supports disposal; the SearchResultCollection
			/// itself is disposed by the caller's using block.
			/// </summary>
			public void Dispose()
			{
				if (this.innerEnum is IDisposable)
				{
					((IDisposable)this.innerEnum).Dispose();
				}
			}
		}

        /// <summary>
        /// Lets foreach over a SearchResultCollection go through SearchResultEnumerator; each
        /// GetEnumerator call wraps a fresh enumerator over the same collection.
        /// </summary>
        class SearchResultEnumerable : IEnumerable<SearchResult>
        {
            public SearchResultEnumerable(SearchResultCollection searchResults)
            {
                this.searchResults = searchResults;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }

            public IEnumerator<SearchResult> GetEnumerator()
            {
                return new SearchResultEnumerator(this.searchResults.GetEnumerator());
            }

            private readonly SearchResultCollection searchResults;
        }
    }
}
