/*
 * Reads and writes Microsoft 365 account values (object ID, location, licenses, sign-in blocked
 * flag and last directory sync time) alongside the regular handler chain. On reads, the names are
 * taken out of the requested set as bit flags, the next handler fills the rest of the result, and
 * the account's values are then added to that result, with a failure recorded per property instead
 * of thrown. On writes, location, licenses and sign-in blocked are removed from the modification
 * map and collected into one M365AccountPropertiesModification, the next handler applies the
 * remaining changes, and the collected changes are then applied to the account.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Microsoft365;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    /// <summary>
    /// Directory properties for Microsoft365 accounts:
    /// <list type="bullet">
    /// <item>Object ID</item>
    /// <item>Location</item>
    /// <item>Licenses</item>
    /// <item>Sign-in blocked indicator</item>
    /// <item>Time of last directory sync</item>
    /// </list>
    /// </summary>
    [ServiceRegistration]
    public class M365PropertiesHandler : DirectoryPropertyValueHandler
    {
        /// <summary>
        /// Each member is a separate bit so requested values combine with |; e.g. Location |
        /// Licenses is 0b0110 (6), and None (0) means nothing was requested.
        /// </summary>
        [System.Flags]
        private enum M365Properties
        {
            None = 0,
            ObjectId = 0b0001,
            Location = 0b0010,
            Licenses = 0b0100,
            SignInBlocked = 0b1000,
            LastDirSyncTime = 0b10000,
        }

        public M365PropertiesHandler(IDirectoryPropertyValueHandler next) : base(next)
        {
        }

        public override async Task<GetPropertyValuesResultDto> GetValuesAsync(IDirectoryObject obj,
            ISet<string> properties)
        {
            ArgumentNullException.ThrowIfNull(obj);
            ArgumentNullException.ThrowIfNull(properties);

            // Must run before the next handler: it removes the M365 names from the set so the
            // chain does not try to read them itself.
            M365Properties m365PropsToFetch = GetPropertiesToFetch(properties);

            GetPropertyValuesResultDto result = await Next.GetValuesAsync(obj, properties);

            // With no M365 names requested the account is never touched.
            if (m365PropsToFetch == M365Properties.None)
                return result;

            await FetchM365Props(obj, m365PropsToFetch, result);

            return result;
        }

        public override void SetModifications(
            IDictionary<string, DirectoryPropertyModificationDto> modifications,
            IDirectoryObject obj)
        {
            ArgumentNullException.ThrowIfNull(modifications);
            ArgumentNullException.ThrowIfNull(obj);

            // Stays null until a modification actually carries a change; each Apply method creates
            // it on first need and returns it.
            M365AccountPropertiesModification? m365ModsToApply = null;

            // Location
            if (modifications.Remove("adm-O365AccountLocation", out var locationMod))
                m365ModsToApply = ApplyLocationModification(m365ModsToApply, locationMod);

            // Licenses
            if (modifications.Remove("adm-O365AccountLicenses", out var licensesMod))
                m365ModsToApply = ApplyLicensesModification(m365ModsToApply, licensesMod);

            // SignInBlocked
            if (modifications.Remove("adm-O365AccountBlocked", out var signInBlockedMod))
                m365ModsToApply = ApplySignInBlockedModification(m365ModsToApply, signInBlockedMod);

            // The remaining modifications are passed on before the M365 changes, so they have
            // already gone to the next handler when a non-M365 object is rejected below.
            Next.SetModifications(modifications, obj);

            if (m365ModsToApply != null)
            {
                IM365Account m365Account;
                try
                {
                    m365Account = obj.As<IM365Account>();
                }
                catch (InappropriateDirectoryObjectException)
                {
                    // Only reached when an M365 change is pending; e.g. an empty licenses
                    // modification leaves m365ModsToApply null and is accepted even for objects
                    // that are not M365 accounts.
                    throw new InvalidRequestException(Strings.ErrorTypeNotSupportedO365Account);
                }

                m365Account.SetM365Properties(m365ModsToApply);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for objects that are not M365 accounts.
        /// </summary>
        private static IM365Account? GetM365Account(IDirectoryObject obj)
        {
            try
            {
                return obj.As<IM365Account>();
            }
            catch (InappropriateDirectoryObjectException) { }
            return null;
        }

        private async Task FetchM365Props(IDirectoryObject obj, M365Properties propsToFetch,
            GetPropertyValuesResultDto result)
        {
            // Without an account or an associated tenant the requested values are simply left out,
            // with no failure recorded.
            IM365Account? m365Account = GetM365Account(obj);
            if (m365Account == null)
                return;

            var m365Tenant = m365Account.GetAssociatedTenant();
            if (m365Tenant == null)
                return;

            // Tracks whether the object ID call succeeded so a later exception does not report it
            // as failed.
            bool objectIdFetched = false;

            try
            {
                if ((propsToFetch & M365Properties.ObjectId) != 0)
                {
                    var objId = m365Account.GetM365ObjectId();
                    objectIdFetched = true;
                    // An empty GUID counts as no object ID; otherwise the GUID's 16 bytes are
                    // returned as a single value.
                    if (objId != Guid.Empty)
                        result.Values.Add("adm-O365ObjectId", [objId.ToByteArray()]);
                }

                // The four remaining values share one GetM365PropertiesAsync call, made only if at
                // least one of them is wanted.
                if ((propsToFetch & M365Properties.Location) != 0 ||
                    (propsToFetch & M365Properties.Licenses) != 0 ||
                    (propsToFetch & M365Properties.SignInBlocked) != 0 ||
                    (propsToFetch & M365Properties.LastDirSyncTime) != 0)
                {
                    var m365Props = await m365Account.GetM365PropertiesAsync();
                    // A null property set leaves all four values absent, with no failure recorded.
                    if (m365Props != null)
                    {
                        if ((propsToFetch & M365Properties.Location) != 0)
                            result.Values.SetValue("adm-O365AccountLocation", m365Props.Location);

                        if ((propsToFetch & M365Properties.Licenses) != 0)
                            result.Values.SetValue("adm-O365AccountLicenses", m365Props.Licenses);

                        if ((propsToFetch & M365Properties.SignInBlocked) != 0)
                            result.Values.SetValue("adm-O365AccountBlocked", m365Props.SignInBlocked);

                        if ((propsToFetch & M365Properties.LastDirSyncTime) != 0)
                        {
                            // A missing sync time is returned as a Never timestamp rather than
                            // omitted, so loaded properties always yield this value when it was
                            // requested.
                            if (m365Props.LastDirSyncTimeUtc is { } dirSyncTimeUtc)
                                result.Values.SetValue("adm-O365AccountLastDirSyncTime",
                                    new TimestampDto(dirSyncTimeUtc));
                            else
                                result.Values.SetValue("adm-O365AccountLastDirSyncTime",
                                    new TimestampDto(global::Daldalio.Adaxes.Models.Directory.TimestampKind.Never));
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Any exception becomes one failure entry carrying its message and listing every
                // requested M365 name except an object ID already obtained, including values that
                // may have been set before the exception.
                var faildedProps = new List<string>();
                if ((propsToFetch & M365Properties.ObjectId) != 0 && !objectIdFetched)
                    faildedProps.Add("adm-O365ObjectId");
                if ((propsToFetch & M365Properties.Location) != 0)
                    faildedProps.Add("adm-O365AccountLocation");
                if ((propsToFetch & M365Properties.Licenses) != 0)
                    faildedProps.Add("adm-O365AccountLicenses");
                if ((propsToFetch & M365Properties.SignInBlocked) != 0)
                    faildedProps.Add("adm-O365AccountBlocked");
                if ((propsToFetch & M365Properties.LastDirSyncTime) != 0)
                    faildedProps.Add("adm-O365AccountLastDirSyncTime");

                result.Failures.Add(new GetPropertyValuesFailureDto()
                {
                    Error = e.Message,
                    Properties = faildedProps.ToArray()
                });
            }
        }

        /// <summary>
        /// Remove tests for and consumes each name, so the caller's set loses these names whether
        /// or not the object turns out to be an M365 account.
        /// </summary>
        private static M365Properties GetPropertiesToFetch(ISet<string> properties)
        {
            var propsToFetch = M365Properties.None;

            if (properties.Remove("adm-O365ObjectId"))
                propsToFetch |= M365Properties.ObjectId;

            if (properties.Remove("adm-O365AccountLocation"))
                propsToFetch |= M365Properties.Location;

            if (properties.Remove("adm-O365AccountLicenses"))
                propsToFetch |= M365Properties.Licenses;

            if (properties.Remove("adm-O365AccountBlocked"))
                propsToFetch |= M365Properties.SignInBlocked;

            if (properties.Remove("adm-O365AccountLastDirSyncTime"))
                propsToFetch |= M365Properties.LastDirSyncTime;

            return propsToFetch;
        }

        private static M365AccountPropertiesModification? ApplyLocationModification(
            M365AccountPropertiesModification? mods, DirectoryPropertyModificationDto modToApply)
        {
            // Only Replace is accepted for all three writable values; any other operation throws
            // NotSupportedException.
            if (modToApply.Operation != DirectoryPropertyOperationType.Replace)
                throw new NotSupportedException();

            mods ??= new M365AccountPropertiesModification();

            // An empty or missing value list clears the location by setting it to null; otherwise
            // only the first value is used and it must be a string.
            if (modToApply.Values == null || modToApply.Values.Length == 0)
            {
                mods.Location = null;
                return mods;
            }

            if (modToApply.PropertyType != DirectoryValueType.String)
                throw new InvalidRequestException();

            mods.Location = (string)modToApply.Values[0];
            return mods;
        }

        private static M365AccountPropertiesModification? ApplyLicensesModification(
            M365AccountPropertiesModification? mods, DirectoryPropertyModificationDto modToApply)
        {
            if (modToApply.Operation != DirectoryPropertyOperationType.Replace)
                throw new NotSupportedException();

            // Unlike location, empty licenses create no modification object, so mods is returned
            // as received, possibly still null.
            if (modToApply.Values == null || modToApply.Values.Length == 0)
            {
                // Not clear how it is possible to set licences to "none". In any case, nothing to do.
                return mods;
            }

            if (modToApply.PropertyType != DirectoryValueType.M365Licenses)
                throw new InvalidRequestException();

            mods ??= new M365AccountPropertiesModification();
            mods.Licenses = (M365LicensesValueDto)modToApply.Values[0];

            return mods;
        }

        private static M365AccountPropertiesModification? ApplySignInBlockedModification(
            M365AccountPropertiesModification? mods, DirectoryPropertyModificationDto modToApply)
        {
            if (modToApply.Operation != DirectoryPropertyOperationType.Replace)
                throw new NotSupportedException();

            mods ??= new M365AccountPropertiesModification();

            // An empty value list unblocks sign-in by setting false; otherwise the first value
            // must be a Boolean, e.g. [true] blocks sign-in.
            if (modToApply.Values == null || modToApply.Values.Length == 0)
            {
                mods.SignInBlocked = false;
                return mods;
            }

            if (modToApply.PropertyType != DirectoryValueType.Boolean)
                throw new InvalidRequestException();

            mods.SignInBlocked = (bool)modToApply.Values[0];
            return mods;
        }
    }
}
