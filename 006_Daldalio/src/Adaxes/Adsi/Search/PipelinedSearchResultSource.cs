/*
 * Base for search decorators that pass raw results through the command pipeline, where a
 * ProcessSearchResultsAction can drop or replace results before they reach the caller.
 * SetAdditionalRequestedInfo widens the inner request with attributes and security descriptor
 * parts the pipeline needs and remembers which of them the caller did not ask for.
 * FilterByPipeline fills those attributes, runs the action against the bound base object and
 * strips the extras again, and DetermineInvisibleElements compares the collection before and after
 * to list the raw indexes that were hidden. Subclasses call both from their fetch loops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Resources;


namespace Daldalio.Adaxes.Adsi.Search
{
    internal abstract class PipelinedSearchResultSource : SearchResultSourceDecorator, ITombstoneSearchCapability, IPipelinedSearchResultSource
    {
        protected PipelinedSearchResultSource(ClientContext clientContext, ISearchResultSource innerSource)
            : base(clientContext, innerSource)
        {
        }


        public bool Tombstone
        {
            get { return this.tombstone; }
            set { this.tombstone = value; }
        }


        /// <summary>
        /// Sets additional properties and security descriptor info, which should be requested using command pipeline.
        /// </summary>
        public void SetAdditionalRequestedInfo(string[] properties, ADS_SECURITY_INFO_ENUM securityDescriptorInfo)
        {
            // Callable once per instance: any call, even with null properties, sets
            // additionalRequestedProperties, so a second call throws.
            if (additionalRequestedProperties != null)
            {
                throw new System.InvalidOperationException();
            }

            // The merged set compares names case-insensitively, so an extra differing from a
            // requested name only in case is neither added twice nor stripped later.
            var propertiesToLoad = new HashSet<string>(PropertiesToLoad.Count + (properties == null ? 0 : properties.Length), StringComparer.OrdinalIgnoreCase);

            foreach (var propertyName in PropertiesToLoad)
                propertiesToLoad.Add(propertyName);

            propertiesToRemoveFromResults = new List<string>();


            if (properties != null && properties.Length > 0)
            {
                additionalRequestedProperties = properties;

                bool allExist;
                // An empty load list is treated as a request for all attributes and turned into
                // "*", so adding extras does not narrow the request to just those extras.
                if (propertiesToLoad.Count == 0)
                {
                    propertiesToLoad.Add("*");
                    allExist = true;
                }
                else
                {
                    allExist = propertiesToLoad.Contains("*");
                }

                foreach (string attrName in additionalRequestedProperties)
                {
                    // With "*" present the name is skipped unless IsExplicitlyRequestedProperty
                    // returns true for it.
                    if (allExist && !IsExplicitlyRequestedProperty(attrName)) continue;

                    // Only newly added names are marked for removal, e.g. load list {cn} with
                    // extras {mail, CN} adds mail and strips it later, while cn stays in results.
                    if (propertiesToLoad.Add(attrName))
                        propertiesToRemoveFromResults.Add(attrName);
                }
            }
            else
            {
                additionalRequestedProperties = Array.Empty<string>();
            }

            if (securityDescriptorInfo != 0)
            {
                additionalRequestedSecurityDescriptorInfo = securityDescriptorInfo;
                // When the descriptor was not requested, the masks are replaced with the
                // pipeline's and the attribute is stripped afterwards; when it was, the pipeline's
                // parts are ORed into the caller's masks and the attribute stays.
                if (!propertiesToLoad.Contains("ntSecurityDescriptor"))
                {
                    SecurityMasks = securityDescriptorInfo;
                    // Adding "*" first keeps an otherwise empty load list from shrinking to the
                    // descriptor alone.
                    if (propertiesToLoad.Count == 0)
                    {
                        propertiesToLoad.Add("*");
                    }
                    propertiesToLoad.Add("ntSecurityDescriptor");
                    propertiesToRemoveFromResults.Add("ntSecurityDescriptor");
                }
                else
                {
                    SecurityMasks |= securityDescriptorInfo;
                }
            }

            // The inner source's list is replaced by the merged set.
            PropertiesToLoad.Clear();
            PropertiesToLoad.AddRange(propertiesToLoad.ToArray());
        }


        /// <summary>
        /// Names for which this returns true are added even when "*" is already in the load list.
        /// </summary>
        private static bool IsExplicitlyRequestedProperty(string name)
        {
            // if any properties (attributes or virtual attributes) were explicitly specified,
            // in the QSL, don't fall back to default set
            if (DirectoryConnectorSearchResultSource.IsExplicitlySpecifiedOnlyAttribute(name)) return true;

            // In other cases fall back to the default as before (i.e. preserve the old behavior)
            return false;
        }

        public override bool Pipelined
        {
            get { return true; }
        }


        protected override void InitInnerSource()
        {
            base.InitInnerSource();
            // Tombstone is forwarded to the inner source, and a source without that capability
            // fails during initialization.
            if (this.tombstone)
            {
                ITombstoneSearchCapability search = InnerSource as ITombstoneSearchCapability;
                if (search == null)
                    throw new NotSupportedException(AdsiStrings.ErrorTombstoneSearchNotSupported);

                search.Tombstone = true;
            }
        }


        /// <summary>
        /// Changes input in place, so callers that need the unfiltered set pass a copy and keep the
        /// original.
        /// </summary>
        protected void FilterByPipeline(AdmSearchResultCollection input)
        {
            // add properties and security descriptor if it is requested for the pipeline for AdmSearchResultProcessor
            if (this.additionalRequestedProperties != null)
            {
                foreach (var item in input)
                {
                    // The descriptor is named separately because it is not part of
                    // additionalRequestedProperties.
                    if (this.additionalRequestedProperties.Length > 0)
                    {
                        item.AddEmptyValuesForNonExistingProperties(this.additionalRequestedProperties, true);
                    }
                    if (this.additionalRequestedSecurityDescriptorInfo != 0)
                    {
                        item.AddEmptyValuesForNonExistingProperties(new[] { "ntSecurityDescriptor" }, true);
                    }
                }
            }

            //  Process objects
            ProcessSearchResultsAction action = new ProcessSearchResultsAction(ClientContext, false, input);
            // The action runs against the search base object, bound with the client context.
            var baseObject = AdmObjectBinder.BindToObject(BaseObjectPath, ClientContext, false);
            var command = action.ToCommand(baseObject, CommandSender.Client, ClientContext);
            PipelineProcessor.ProcessCommand(command, true);
            // if result collection of action was changed in custom logic, clear output collection of fetcher
            if ((object)((IAdmProcessSearchResultsAction)command.Action).Results != input)
            {
                input.Clear();
            }
            // if needed remove additional properties from result
            if (this.propertiesToRemoveFromResults != null && propertiesToRemoveFromResults.Count > 0)
            {
                // Stripping runs after the pipeline, so the action saw the extras while the caller
                // gets only what it asked for.
                foreach (var item in input)
                {
                    foreach (string removeProp in propertiesToRemoveFromResults)
                    {
                        item.Properties.Remove(removeProp);
                    }
                }
            }
        }


        /// <summary>
        /// Walks both lists once, treating filtered as an in-order subsequence of original matched
        /// by reference, and returns absolute indexes of unmatched originals; e.g. original
        /// [A,B,C,D], filtered [A,C], firstItemIndex 11 gives [12,14].
        /// </summary>
        protected static List<int> DetermineInvisibleElements(AdmSearchResultCollection original, AdmSearchResultCollection filtered, int firstItemIndex)
        {
            List<int> invisibleItems = new List<int>();
            int currentIndex = 0;
            for (int i = 0; i < original.Count; ++i)
            {
                // Matching is by reference, so a result the pipeline swapped for a new object
                // counts as hidden.
                if (currentIndex < filtered.Count && (object)filtered[currentIndex] == (object)original[i])
                {
                    ++currentIndex;
                    continue;
                }
                invisibleItems.Add(firstItemIndex + i);
            }

            return invisibleItems;
        }


        private string[] additionalRequestedProperties;
        private List<string> propertiesToRemoveFromResults;
        private ADS_SECURITY_INFO_ENUM additionalRequestedSecurityDescriptorInfo;
        private bool tombstone;
    }
}
