/*
 * Reads the effective property patterns for directory objects from the configuration queries
 * service, merges them, and returns one merge result per property. Both public list methods follow
 * the same path: fetch the raw pattern infos (one object via its adaptee, or many via their ADS
 * paths), then pass them through MergePropertyPatterns, which combines them and converts each
 * merged item to a DTO. The single-property lookup builds on the one-object list and picks the
 * matching property by name. Calls to the service are traced on entry and exit, and any exception
 * is passed through the context's NormalizeException before it is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.PropertyPatterns
{
    [ServiceRegistration(typeof(IEffectivePropertyPatternProvider))]
    public class EffectivePropertyPatternProvider
        : BaseAdsiAdapter<IAdmConfigurationQueries>, IEffectivePropertyPatternProvider
    {
        /// <summary>
        /// Converts each merged ADSI pattern item into the DTO carried by
        /// PropertyPatternItemMergeResult.
        /// </summary>
        private readonly IPropertyPatternConvert propertyPatternConvert;

        /// <summary>
        /// The configuration queries object comes from GetAdaptee, so the service is not asked for
        /// it while this object is being built.
        /// </summary>
        public EffectivePropertyPatternProvider(
            Lazy<IAdaxesService> adaxesService,
            AdsiAdapterContext context,
            IPropertyPatternConvert propertyPatternConvert)
            : base(GetAdaptee(adaxesService), context)
        {
            this.propertyPatternConvert = propertyPatternConvert;
        }

        #region IEffectivePropertyPatternProvider Members

        public async Task<PropertyPatternItemMergeResult[]> GetEffectivePropertyPatternItemsAsync(IDirectoryObject directoryObject)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException(nameof(directoryObject));
            }

            // The object must provide its raw IAdmTop adaptee; any other IDirectoryObject makes
            // this cast throw InvalidCastException.
            IAdmTop objAdapter = ((IRawAdapteeProvider<IAdmTop>)directoryObject).Adaptee;
            var admPropertyPatterns = await GetAdmEffectivePropertyPatterns(objAdapter);
            return MergePropertyPatterns(admPropertyPatterns);
        }

        public Task<PropertyPatternItemMergeResult[]> GetEffectivePropertyPatternItemsAsync(DirectoryObjectKey[] objectIds)
        {
            ExceptionHelper.ThrowIfNull(objectIds, nameof(objectIds));

            // With no ids, no service call is made and an empty array is returned.
            if (objectIds.Length == 0)
            {
                return Task.FromResult(Array.Empty<PropertyPatternItemMergeResult>());
            }

            // Each key is turned into its ADS path string so that one batched call covers all of
            // the objects.
            var paths = Array.ConvertAll(objectIds, id => id.ToAdsPath().ToString());
            // This overload does all of its work synchronously and only wraps the finished array
            // in a completed task.
            var admPropertyPatterns = GetAdmEffectivePropertyPatterns(paths);

            return Task.FromResult(MergePropertyPatterns(admPropertyPatterns));
        }

        public async Task<PropertyPatternItemMergeResult> GetEffectivePropertyPatternItemAsync(IDirectoryObject directoryObject, string propertyName)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException(nameof(directoryObject));
            }

            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

            // Loads every effective item for the object and then scans them, so the cost does not
            // depend on which property is asked for.
            var propertyPatterns = await GetEffectivePropertyPatternItemsAsync(directoryObject);
            foreach (var propertyPattern in propertyPatterns)
            {
                // The match ignores case, so "department" finds an item named "Department"; the
                // first match wins.
                if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, propertyPattern.MergedItem.PropertyName))
                {
                    return propertyPattern;
                }
            }

            // Null, rather than an exception, means no effective pattern covers the property.
            return null;
        }

        #endregion

        private static Lazy<IAdmConfigurationQueries> GetAdaptee(Lazy<IAdaxesService> adaxesService)
        {
            if (adaxesService == null)
            {
                throw new ArgumentNullException(nameof(adaxesService));
            }

            // The lambda reads adaxesService.Value only when the returned Lazy is first evaluated,
            // so creating the provider does not touch the service.
            return new Lazy<IAdmConfigurationQueries>(() => adaxesService.Value.GetConfigurationQueries());
        }

        #region Private members

        private Task<IAdmPropertyPatternInfo[]> GetAdmEffectivePropertyPatterns(IAdmTop admObject)
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmConfigurationQueries.GetEffectivePropertyPatterns");
            try
            {
                // The raw result is cast to an array of pattern infos; a result of another type
                // throws here and goes through the catch below.
                var propertyPatterns = (IAdmPropertyPatternInfo[])Adaptee.GetEffectivePropertyPatterns(admObject);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmConfigurationQueries.GetEffectivePropertyPatterns");
                return Task.FromResult(propertyPatterns);
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmConfigurationQueries.GetEffectivePropertyPatterns", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }

        private IAdmPropertyPatternInfo[] GetAdmEffectivePropertyPatterns(string[] objectPaths)
        {
            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmConfigurationQueries.GetEffectivePropertyPatternsEx");
            try
            {
                // The batched form of the call, which takes ADS path strings instead of an object
                // adaptee.
                var propertyPatterns = (IAdmPropertyPatternInfo[])Adaptee.GetEffectivePropertyPatternsEx(objectPaths);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmConfigurationQueries.GetEffectivePropertyPatternsEx");
                return propertyPatterns;
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmConfigurationQueries.GetEffectivePropertyPatternsEx", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }

        private PropertyPatternItemMergeResult[] MergePropertyPatterns(IAdmPropertyPatternInfo[] propertyPatterns)
        {
            // A new merger is used on each call, so results from earlier calls never leak into
            // this one.
            IAdmPropertyPatternMerger merger = new AdmPropertyPatternMerger();
            foreach (var propertyPattern in propertyPatterns)
            {
                merger.Add(propertyPattern);
            }

            var admResults = merger.GetResult();

            var results = new List<PropertyPatternItemMergeResult>();
            for (int i = 0; i < admResults.Length; i++)
            {
                var admResult = admResults[i];
                // Mailbox storage items are dropped: if the merger returns three results and one
                // is a mailbox storage item, the caller gets two.
                if (admResult.MergedItem is IAdmMailboxStoragePropertyPatternItemInfo)
                {
                    continue;
                }

                var mergedItemDto = propertyPatternConvert.ConvertItemFromAdsi(admResult.MergedItem);
                // Each result keeps the full names of the patterns that contributed to its merged
                // item.
                string[] usedInPatterns = Array.ConvertAll(
                    admResult.UsedPropertyPatterns, pattern => pattern.FullName);

                results.Add(new PropertyPatternItemMergeResult(mergedItemDto, usedInPatterns));
            }

            return results.ToArray();
        }
        
        #endregion
    }
}
