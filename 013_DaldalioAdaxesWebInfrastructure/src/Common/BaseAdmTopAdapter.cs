/*
 * Base for adapters over a single ADSI directory object. It keeps the object twice: once as the
 * generic adaptee type, cast at construction, and once as IAdmTop for path, GetInfo and operation
 * calls. Property reads check the object's property cache first and load only a missing property
 * with GetInfoEx, optionally converting each raw value through the context's converter. Operations
 * run on a thread-pool task that traces entry and exit, normalizes exceptions, and builds an
 * OperationResult carrying the object's refreshed DN.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Strings = Daldalio.Adaxes.Web.Infrastructure.Resources.Strings;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Infrastructure.Common
{
    public abstract class BaseAdmTopAdapter<TAdaptee> : BaseAdsiAdapter<TAdaptee>, IRawAdapteeProvider<IAdmTop> where TAdaptee : class
    {
        /// <summary>
        /// The same object as Adaptee, kept in its IAdmTop form so members that need ADSI path and
        /// GetInfo calls can use it without casting.
        /// </summary>
        private readonly IAdmTop adapteeAsTop;

        protected BaseAdmTopAdapter(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(ConvertAdaptee(adaptee), context)
        {
            adapteeAsTop = adaptee;
        }

        #region IRawAdapteeProvider<IAdmTop>

        IAdmTop IRawAdapteeProvider<IAdmTop>.Adaptee => adapteeAsTop;

        #endregion

        /// <summary>
        /// The cast holds because the only constructor accepts an AdmTopAdapterContext and passes
        /// it to the base.
        /// </summary>
        protected new AdmTopAdapterContext Context => (AdmTopAdapterContext)base.Context;
        protected IAdmTop AdapteeAsTop => adapteeAsTop;

        public string GetObjectDN()
        {
            return GetObjectDN(AdapteeAsTop);
        }

        /// <summary>
        /// Builds a different adapter type over the same ADSI object and context, resolved through
        /// ObjectCreator.
        /// </summary>
        protected T As<T>()
        {
            return Context.ObjectCreator.Create<T>(AdapteeAsTop, Context);
        }

        protected string BuildDisplayName(bool includeParentPath)
        {
            var dn = new DN(GetObjectDN());
            return Context.FormatUtils.ToDisplayString(dn, includeParentPath);
        }

        /// <summary>
        /// Returns the raw object cast to an interop interface. If the cast or the ping call fails,
        /// it throws ServiceNotSupportFeatureException naming the service host. When
        /// suppressException is true it returns default instead, which is null for a reference T,
        /// so callers must check the result.
        /// </summary>
        protected T GetAdapteeAs<T>(Action<T> ping = null, bool suppressException = false)
        {
            T result;
            try
            {
                result = (T)AdapteeAsTop;
            }
            catch (InvalidCastException)
            {
                if (suppressException)
                    return default(T);

                throw new ServiceNotSupportFeatureException(string.Format(CultureInfo.CurrentCulture,
                    Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
            }

            //interop interfaces are denied from typing, so we must check that cast in real.
            if (ping != null)
            {
                try
                {
                    // The ping should touch a member of the interface; any exception it throws is
                    // treated the same as a failed cast.
                    ping(result);
                }
                catch (Exception)
                {
                    if (suppressException)
                        return default(T);

                    throw new ServiceNotSupportFeatureException(string.Format(CultureInfo.CurrentCulture,
                        Strings.AdaxesServiceNotSupportFeatureTemplate, Context.Service.DnsHostName));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first value, or default when there are none: values {"a","b"} give "a", and
        /// no values give null for a string.
        /// </summary>
        protected T GetPropertyValueCore<T>(string propertyName, bool convertValues = true)
        {
            var values = GetPropertyValuesCore<T>(propertyName, convertValues);
            return values != null && values.Length > 0 ? values[0] : default(T);
        }

        protected T[] GetPropertyValuesCore<T>(string propertyName, bool convertValues = true)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            // A cache hit returns without a directory round-trip. On a miss only this one property
            // is loaded and the cache is read again, which can still yield null if the object has
            // no value for it.
            var result = GetCachedPropertyValues<T>(propertyName, convertValues);
            if (result != null)
            {
                return result;
            }

            GetInfo(new[] { propertyName });

            return GetCachedPropertyValues<T>(propertyName, convertValues);
        }

        protected T GetCachedPropertyValue<T>(string propertyName, bool convertValues = true)
        {
            var values = GetCachedPropertyValues<T>(propertyName, convertValues);
            return values != null && values.Length > 0 ? values[0] : default(T);
        }

        protected T[] GetCachedPropertyValues<T>(string propertyName, bool convertValues = true)
        {
            // Assumes the adaptee also implements IAdmPropertyList; otherwise the cast throws
            // InvalidCastException.
            return GetPropertyValuesFromPropertyList<T>((IAdmPropertyList)Adaptee, propertyName, convertValues);
        }

        protected T[] GetPropertyValuesFromPropertyList<T>(IAdmPropertyList propertyList, string propertyName, bool convertValues)
        {
            if (propertyList == null)
                throw new ArgumentNullException(nameof(propertyList));
            
            try
            {
                // The catch below treats E_ADS_PROPERTY_NOT_FOUND from this lookup as an absent
                // property and returns null. It normalizes and rethrows any other COM error.
                var entry = (IADsPropertyEntry)propertyList.Item(propertyName);
                if (!convertValues)
                {
                    var result = AdsPropertyEntry.ExtractRawValues<T>(entry, false);
                    // An empty array becomes null, so callers see no values and a missing property
                    // the same way.
                    return result == null || result.Length == 0 ? null : result;
                }
                else
                {
                    var rawValues = AdsPropertyEntry.ExtractRawValues<object>(entry, false);
                    if (rawValues == null || rawValues.Length == 0)
                        return null;

                    var result = new T[rawValues.Length];
                    for (var i = 0; i < rawValues.Length; ++i)
                        result[i] = (T)Context.PropertyValueConverter.ToDto(propertyName, rawValues[i]);

                    return result;
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                if (ex.ErrorCode != AdsiError.E_ADS_PROPERTY_NOT_FOUND)
                {
                    throw Context.AdsiConvert.NormalizeException(ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Does the load on the calling thread and returns an already completed task, so exceptions
        /// are thrown directly from the call rather than stored in the task.
        /// </summary>
        protected Task GetInfoAsync(string[] propertyNames)
        {
            try
            {
                if (propertyNames == null || propertyNames.Length == 0)
                {
                    AdapteeAsTop.GetInfo();
                }
                else
                {
                    AdapteeAsTop.GetInfoEx(propertyNames, 0);
                }
            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
                throw Context.AdsiConvert.NormalizeException(exception);
            }
            return Task.CompletedTask;
        }

        protected void GetInfo(string[] propertyNames)
        {
            try
            {
                // Null or empty names reload every property with GetInfo; otherwise GetInfoEx
                // loads only the named ones.
                if (propertyNames == null || propertyNames.Length == 0)
                {
                    AdapteeAsTop.GetInfo();
                }
                else
                {
                    AdapteeAsTop.GetInfoEx(propertyNames, 0);
                }
            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
                throw Context.AdsiConvert.NormalizeException(exception);
            }
        }

        /// <summary>
        /// Runs action on the thread pool. An exception from action does not fault the task: it is
        /// traced, normalized, and returned inside the OperationResult.
        /// </summary>
        internal protected Task<OperationResult> ExecuteTaskSafe(Action action, string operationName, Func<string> actualDNProvider = null)
        {
            ExceptionHelper.ThrowIfNull(action, nameof(action));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            return Task.Run(() =>
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, operationName);

                // Null when the adaptee does not implement IAdmLastOperationOps; it is passed to
                // CreateLastOperationResult unchanged.
                IAdmLastOperationOps opsWithResult = Adaptee as IAdmLastOperationOps;

                try
                {
                    action();

                    Context.Logger.Trace(LogStrings.ExitMethodTemplate, operationName);
                    // The DN is read after the action, since the action may change the object's
                    // path. actualDNProvider lets a caller supply the DN instead.
                    string objectDN = actualDNProvider != null ? actualDNProvider() : GetActualObjectDN();
                    return Context.AdsiConvert.CreateLastOperationResult(opsWithResult, null, objectDN);
                }
                catch (Exception ex)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, operationName, ex);
                    Exception convertedException = Context.AdsiConvert.NormalizeException(ex);
                    // The DN is still gathered on failure, so the result carries the object's path
                    // in both outcomes.
                    string objectDN = actualDNProvider != null ? actualDNProvider() : GetActualObjectDN();
                    return Context.AdsiConvert.CreateLastOperationResult(opsWithResult, convertedException, objectDN);
                }
            });
        }

        /// <summary>
        /// Runs as the base-constructor argument, before any field is set. It rejects a null object
        /// and turns a wrong object type into InappropriateDirectoryObjectException.
        /// </summary>
        private static TAdaptee ConvertAdaptee(IAdmTop admTop)
        {
            if (admTop == null)
                throw new ArgumentNullException(nameof(admTop));

            try
            {
                return (TAdaptee)admTop;
            }
            catch (InvalidCastException)
            {
                throw new InappropriateDirectoryObjectException();
            }
        }

        protected static string GetObjectDN(IAdmTop admObj)
        {
            ExceptionHelper.ThrowIfNull(admObj, nameof(admObj));

            // A DN-type path returns its DN, a server or namespace root returns an empty string,
            // and any other path type returns null.
            AdsPath adsPath = new AdsPath(admObj.ADsPath);
            if (adsPath.PathType == AdsPathType.DN)
            {
                return adsPath.DN;
            }
            if (adsPath.PathType == AdsPathType.ServerRoot || adsPath.PathType == AdsPathType.NamespaceRoot)
            {
                return string.Empty;
            }
            return null;
        }

        private string GetActualObjectDN()
        {
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, "AdmTop.UpdateAdsPath");
                // Refreshes the ADsPath before it is read. Failures are only traced, so the DN
                // from the earlier path is returned instead.
                AdapteeAsTop.UpdateAdsPath();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "AdmTop.UpdateAdsPath");
            }
            catch (Exception ex)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "AdmTop.UpdateAdsPath", ex);
            }

            return GetObjectDN(AdapteeAsTop);
        }
    }
}
