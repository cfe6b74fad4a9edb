using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils.SystemLog;
using Logger = Daldalio.Adaxes.Logger;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils.Security;

/// <summary>
/// Represents the <see cref="CredentialManager{TKey}"/> for <see cref="Guid"/> keys.
/// Works with AD environment to store credential identifiers in directory (as specified Guid property
/// e.g. 'userParameters' attribute on user object of domain environment where user is stored).
/// Provides cleanup service that removes unused credentials from the secure storage to prevent increasing of the storage size.
/// </summary>
internal abstract class DirectoryPropertyDependentCredentialManager : CredentialManager<Guid>
{
    protected abstract AdsPath BaseContainerPath { get; }

    protected abstract string PropertyName { get; }

    /// <summary>
    /// Gets a comparer that's used to compare two keys.
    /// </summary>
    protected override IEqualityComparer<Guid> KeyComparer { get { return null; } }

    /// <summary>
    /// Converts string to key.
    /// </summary>
    /// <param name="str">
    /// A <see cref="T:System.String"/> value.
    /// </param>
    /// <returns>
    /// The key instance that was created from the specified string.
    /// </returns>
    protected override Guid ConvertStringToKey(string str)
    {
        // The Guid constructor throws FormatException for text that is not a Guid. LoadCache
        // catches it and skips that entry.
        return new Guid(str);
    }

    /// <summary>
    /// Converts key to string.
    /// </summary>
    /// <param name="key">
    /// The key instance to convert.
    /// </param>
    /// <returns>
    /// The <see cref="T:System.String"/> that represents the specified key object.
    /// </returns>
    protected override string ConvertKeyToString(Guid key)
    {
        // An empty format string gives the default hyphenated form, which must match keys already
        // in storage.
        return key.ToString(string.Empty, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Initializes this <see cref="DirectoryPropertyDependentCredentialManager"/> instance.
    /// </summary>
    /// <param name="context"> The initialization context. </param>
    /// <exception cref="T:System.InvalidOperationException">
    /// This instance is already initialized.
    /// </exception>
    /// <exception cref="T:System.ArgumentNullException">
    /// The <paramref name="context"/> parameter is a null reference (<c>Nothing</c>).
    /// </exception>
    public override void Startup(InitializationContext context)
    {
        base.Startup(context);
        // Cleanup starts only after the cache has loaded, because it compares cached keys with the
        // keys found in the directory.
        this.CleanupUnusedCredentialsAsync();
    }


    /// <summary>
    /// Gets the search scope.
    /// </summary>
    /// <value> The search scope. </value>
    protected virtual ADS_SCOPEENUM SearchScope
    {
        get
        {
            return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
        }
    }

    /// <summary>
    /// Determines whether the credential of the specified directory object exists in the store (in cache) or not.
    /// </summary>
    /// <param name="admObject">
    /// The administered directory object.
    /// </param>
    /// <returns>
    /// <c>true</c> if the credential of the specified directory object exists in the store (in cache);
    /// otherwise <c>false</c>.
    /// </returns>
    public bool ContainsCachedCredential(IAdmObject admObject)
    {
        if (admObject == null)
        {
            throw new ArgumentNullException("admObject");
        }

        var keyString = AdsiHelper.GetGuidAttributeValue(admObject, this.PropertyName);
        if (!keyString.HasValue)
        {
            return false;
        }

        return this.ContainsCachedCredential(keyString.Value);
    }

    public void SetCredential(IAdmObject admObject, NetworkCredential value)
    {
        if (admObject == null)
        {
            throw new ArgumentNullException("admObject");
        }

        if (value == null)
        {
            throw new ArgumentNullException("value");
        }

        // An existing Guid on the object is kept, so a credential that is set again replaces the
        // same storage entry; a new Guid is made only when the property is empty.
        var key = (AdsiHelper.GetGuidAttributeValue(AdsiHelper.GetPipelined(admObject), this.PropertyName) ?? Guid.NewGuid());
        // The property is cleared and committed before the new value is written, so the write
        // always reaches the directory as a change.
        admObject.Put(this.PropertyName, null);
        admObject.SetInfoEx(new[] { this.PropertyName });

        admObject.Put(this.PropertyName, key.ToByteArray());
        admObject.SetInfoEx(new[] { this.PropertyName });

        // The storage write comes after the directory update, so a failed directory write leaves
        // no entry behind with no directory object pointing to it.
        this.SetCredential(key, value);
    }

    public bool RemoveCredential(IAdmObject admObject, bool removePropertyValue)
    {
        if (admObject == null)
        {
            throw new ArgumentNullException("admObject");
        }

        var key = AdsiHelper.GetGuidAttributeValue(AdsiHelper.GetPipelined(admObject), this.PropertyName);
        if (!key.HasValue)
        {
            return false;
        }

        if (removePropertyValue)
        {
            admObject.Put(this.PropertyName, null);
            admObject.SetInfoEx(new[] { this.PropertyName });
        }

        // With removePropertyValue false, the Guid stays on the object while its credential is
        // gone, and GetCredential then returns null for it.
        return this.RemoveCredential(key.Value);
    }
    
    public NetworkCredential GetCredential(IAdmObject obj)
    {
        var key = AdsiHelper.GetGuidAttributeValue(obj, this.PropertyName);
        return key.HasValue ? this.GetCredential(key.Value) : null;
    }

    public void CleanupUnusedCredentialsAsync()
    {
        ThreadPool.QueueUserWorkItem(this.CleanupUnusedCredentials, null);
    }

    private void CleanupUnusedCredentials(object state)
    {
        try
        {
            // The directory search runs before the lock, so the slow query does not block
            // credential reads.
            var keys = this.GetUsedCredentialKeys();

            // Only cached keys are checked, so stored entries that never reached the cache are not
            // removed here.
            lock (this.SyncRoot) // Single lock must me lower that ReplicableSecureStorage lock (to prevent threads freezing)
            {
                HashSet<Guid> keysToDelete = [];
                foreach (var key in CachedCredentialKeys)
                {
                    if (!keys.Contains(key))
                    {
                        keysToDelete.Add(key);
                    }
                }

                foreach (var key in keysToDelete)
                {
                    this.RemoveCredential(key);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log(LogMessagesService.ErrorCleanOrphanedCredentials, this.Name, new(){Exception = e});
        }
    }

    private HashSet<Guid> GetUsedCredentialKeys()
    {
        var ds = DirectorySearcherBuilder
            .Default(BaseContainerPath)
            .Scope(SearchScope)
            .DoNotCacheResults()
            .AddPropertiesToLoad(PropertyName)
            .Criteria(new Criteria()
                .AddType("*", new SimpleCriteriaItem
                {
                    Property = PropertyName,
                    Operator = "empty",
                    Values = { false }
                }))
            .Build();

        var keys = new HashSet<Guid>();
        try
        {
            foreach (var admSearchResult in ds)
            {
                // Due to a bug in ADSI that has not been resolved as of Win8, 
                // a double checking is required.
                // For more information about the bug 
                // and the solution see http://support.microsoft.com/kb/403098
                if (!admSearchResult.Properties.Contains(this.PropertyName))
                {
                    continue;
                }

                Guid key;
                try
                {
                    // A value that is not 16 bytes makes the Guid constructor throw
                    // ArgumentException; that object is skipped.
                    key = new Guid((byte[])admSearchResult.Properties[this.PropertyName].Value);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                
                keys.Add(key);
            }
        }
        catch (COMException c)
        {
            // This Win32 error from the search is ignored, and the keys gathered until then are
            // returned. Any other COM error is rethrown, which aborts the whole cleanup.
            if (c.ErrorCode != Interop.ComHresult.FromWin32(8240))
            {
                throw;
            }
        }

        return keys;
    }
}
