/*
 * Ties each stored credential to a directory object through a GUID kept in a binary attribute of
 * that object, named by PropertyName. The GUID, as a string, is the key in credential storage. The
 * object-based overloads read the attribute and then call the GUID-based ones, which change the
 * dictionary while holding its lock and save the whole set after each change. Startup loads the
 * stored credentials, then queues a thread-pool pass that finds every object under
 * BaseContainerPath carrying the attribute and removes stored credentials whose GUID no object
 * holds.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils {
    internal abstract class DirectoryPropertyDependentCredentialManager : CredentialManager<Guid> {
        /// <summary>
        /// Win32 code that search failures are compared against, as an HRESULT, so that a missing
        /// container doesn't abort the search.
        /// </summary>
        private const Int32 ErrorDsNoSuchObject = 8240;

        protected abstract AdsPath BaseContainerPath { get; }
        protected abstract String PropertyName { get; }

        /// <summary>
        /// A null comparer makes the dictionary fall back to default Guid equality.
        /// </summary>
        protected override IEqualityComparer<Guid> KeyComparer {
            get { return null; }
        }

        protected override Guid ConvertStringToKey(String str) {
            return new Guid(str);
        }

        /// <summary>
        /// Invariant-culture text that ConvertStringToKey parses back into the same GUID.
        /// </summary>
        protected override String ConvertKeyToString(Guid key) {
            return key.ToString(String.Empty, CultureInfo.InvariantCulture);
        }

        public override void Startup() {
            base.Startup();
            // Queued only after base.Startup has set the initialized flag, because the cleanup
            // reads Items.
            this.CleanupUnusedCredentialsAsync();
        }

        public Boolean ContainsCredential(Guid key) {
            lock (this.Items) {
                return this.Items.ContainsKey(key);
            }
        }

        /// <summary>
        /// Reads the attribute from the object as passed. An object without the attribute never has
        /// a credential.
        /// </summary>
        public Boolean ContainsCredential(IAdmObject admObject) {
            if (admObject == null)
                throw new ArgumentNullException("admObject");

            Nullable<Guid> guid = AdsiHelper.GetGuidAttributeValue(admObject, this.PropertyName, true);
            if (!guid.HasValue) {
                return false;
            }
            return ContainsCredential(guid.Value);
        }

        /// <summary>
        /// Replaces any credential already stored under the key and saves at once.
        /// </summary>
        public void SetCredential(Guid key, NetworkCredential value) {
            if (value == null)
                throw new ArgumentNullException("value");

            lock (this.Items) {
                this.Items[key] = value;
                this.SaveItems();
            }
        }

        /// <summary>
        /// Reuses the GUID already on the pipelined object, or makes a new one. The attribute is
        /// cleared and committed, then written with the GUID bytes and committed again, and only
        /// then is the credential stored under that GUID. If a commit throws, the credential is not
        /// stored.
        /// </summary>
        public void SetCredential(IAdmObject admObject, NetworkCredential value) {
            if (admObject == null)
                throw new ArgumentNullException("admObject");
            if (value == null)
                throw new ArgumentNullException("value");

            var pipelinedObj = AdsiHelper.GetPipelined<IAdmObject>(admObject, false);
            Nullable<Guid> key = AdsiHelper.GetGuidAttributeValue(pipelinedObj, this.PropertyName, true);
            if (!key.HasValue)
                key = Guid.NewGuid();

            ((IADs)admObject).Put(this.PropertyName, null);
            ((IAdmTop)admObject).SetInfoEx(new String[] { this.PropertyName });
            ((IADs)admObject).Put(this.PropertyName, key.Value.ToByteArray());
            ((IAdmTop)admObject).SetInfoEx(new String[] { this.PropertyName });

            SetCredential(key.Value, value);
        }

        /// <summary>
        /// Saves only when an entry was actually removed.
        /// </summary>
        public Boolean RemoveCredential(Guid key) {
            lock (this.Items) {
                Boolean resultOk = this.Items.Remove(key);
                if (resultOk) {
                    this.SaveItems();
                }
                return resultOk;
            }
        }

        /// <summary>
        /// An object without the attribute returns false and leaves storage untouched. Otherwise
        /// the attribute is cleared and committed first if requested, and the result says whether
        /// storage held a credential for that GUID.
        /// </summary>
        public Boolean RemoveCredential(IAdmObject admObject, Boolean removePropertyValue) {
            if (admObject == null)
                throw new ArgumentNullException("admObject");

            var pipelinedObj = AdsiHelper.GetPipelined<IAdmObject>(admObject, false);
            Nullable<Guid> key = AdsiHelper.GetGuidAttributeValue(pipelinedObj, this.PropertyName, true);
            if (!key.HasValue) {
                return false;
            }
            if (removePropertyValue) {
                ((IADs)admObject).Put(this.PropertyName, null);
                ((IAdmTop)admObject).SetInfoEx(new String[] { this.PropertyName });
            }
            return RemoveCredential(key.Value);
        }

        public Boolean TryGetCredential(Guid key, out NetworkCredential credential) {
            lock (this.Items) {
                return this.Items.TryGetValue(key, out credential);
            }
        }

        /// <summary>
        /// Sets credential to null and returns false when the object has no GUID.
        /// </summary>
        public Boolean TryGetCredential(IAdmObject obj, out NetworkCredential credential) {
            Nullable<Guid> guid = AdsiHelper.GetGuidAttributeValue(obj, this.PropertyName, true);
            if (!guid.HasValue) {
                credential = null;
                return false;
            }
            return TryGetCredential(guid.Value, out credential);
        }

        public void CleanupUnusedCredentialsAsync() {
            ThreadPool.QueueUserWorkItem(CleanupUnusedCredentials, null);
        }

        /// <summary>
        /// Runs on a thread-pool thread. Any failure, including Items throwing after Shutdown, is
        /// logged and not rethrown. The directory search runs before the lock is taken, so the
        /// dictionary is locked only while keys are compared and saved. For example, stored keys
        /// {A, B} with only A found on objects removes B and saves once.
        /// </summary>
        private void CleanupUnusedCredentials(Object state) {
            try {
                HashSet<Guid> usedKeys = this.GetUsedCredentialKeys();
                lock (this.Items) {
                    Boolean save = false;
                    HashSet<Guid> unusedKeys = new HashSet<Guid>();
                    foreach (Guid key in this.Items.Keys) {
                        if (!usedKeys.Contains(key)) {
                            unusedKeys.Add(key);
                        }
                    }
                    // Removal happens in a second loop because a dictionary can't be changed while
                    // its keys are being enumerated.
                    foreach (Guid key in unusedKeys) {
                        if (this.Items.Remove(key)) {
                            save = true;
                        }
                    }
                    if (save) {
                        this.SaveItems();
                    }
                }
            } catch (Exception ex) {
                var cex = new ManageCredentialException(
                    String.Format(
                        CultureInfo.CurrentCulture, Strings.ErrorCleanOrphanedCredentialsTemplate,
                        this.Name
                    ), ex
                );
                Logger.Log(MessageType.Error, cex);
            }
        }

        /// <summary>
        /// Collects the GUIDs held in PropertyName by objects in the subtree under
        /// BaseContainerPath, with results not cached and referrals not chased.
        /// </summary>
        private HashSet<Guid> GetUsedCredentialKeys() {
            var searcher = new Adsi.Search.DirectorySearcher((ClientContext)null, false) {
                SearchParameters = {
                    BaseObjectPath = BaseContainerPath,
                    CacheResults = false,
                    Filter = Ldap.FilterBuilder.Create(PropertyName, "*", true),
                    PageSize = AdsiHelper.GetServerMaxPageSize(BaseContainerPath.Server),
                    ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER,
                    SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE
                }
            };
            searcher.SearchParameters.PropertiesToLoad.Add(PropertyName);
            var usedKeys = new HashSet<Guid>();
            try {
                foreach (AdmSearchResult result in searcher) {
                    if (!result.Properties.Contains(PropertyName)) {
                        continue;
                    }
                    Guid key;
                    // A value that isn't 16 bytes makes the Guid constructor throw
                    // ArgumentException and is skipped.
                    try {
                        key = new Guid((Byte[])result.Properties[PropertyName].Value);
                    } catch (ArgumentException) {
                        continue;
                    }
                    usedKeys.Add(key);
                }
            } catch (System.Runtime.InteropServices.COMException ex) {
                // A no-such-object error ends the search and returns the keys gathered so far,
                // possibly none, and the cleanup then removes every stored credential not among
                // them. Other COM errors propagate and are logged by the cleanup.
                if (ex.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject)) {
                    throw;
                }
            }
            return usedKeys;
        }
    }
}
