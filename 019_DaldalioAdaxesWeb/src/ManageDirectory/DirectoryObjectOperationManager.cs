/*
 * Resolves, per directory object type, which standard and additional operations the web interface
 * offers and whether each is enabled, merging configuration with custom commands.
 * CreateInstanceFromConfig reads every configured type once, through CreateItem, into a
 * case-insensitive dictionary of ObjectTypeOperationItem values, plus one item for unknown types.
 * CreateItem merges each type's operation elements with the global elements of the same name.
 * GetInstance builds one process-wide instance lazily and caches it in a static field. The public
 * getters then only look items up through GetItem, so every later lookup reuses the lists built at
 * that time until SetInstance replaces the instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public sealed class DirectoryObjectOperationManager
    {
        /// <summary>
        /// Holds the finished, read-only operation lists for one object type; both are built once
        /// in CreateItem and shared by every caller of the getters.
        /// </summary>
        internal class ObjectTypeOperationItem
        {
            private ReadOnlyCollection<DirectoryObjectOperationInfo> standardOperations = null;
            private ReadOnlyCollection<DirectoryObjectAdditionalOperationInfo> additionalOperations = null;

            public ObjectTypeOperationItem(
                ReadOnlyCollection<DirectoryObjectOperationInfo> standardOperations,
                ReadOnlyCollection<DirectoryObjectAdditionalOperationInfo> additionalOperations
            )
            {
                this.standardOperations = standardOperations;
                this.additionalOperations = additionalOperations;
            }

            public ReadOnlyCollection<DirectoryObjectOperationInfo> StandardOperations
            {
                get { return standardOperations; }
            }

            public ReadOnlyCollection<DirectoryObjectAdditionalOperationInfo> AdditionalOperations
            {
                get { return additionalOperations; }
            }
        }


        private static DirectoryObjectOperationManager instance = null;

        /// <summary>
        /// Keyed by object type name with case-insensitive ordinal comparison; types absent here
        /// fall back to unknownTypeItem in GetItem.
        /// </summary>
        private Dictionary<string, ObjectTypeOperationItem> items = null;
        private ObjectTypeOperationItem unknownTypeItem = null;


        internal DirectoryObjectOperationManager(Dictionary<string, ObjectTypeOperationItem> items,
            ObjectTypeOperationItem unknownTypeItem)
        {
            this.items = items;
            this.unknownTypeItem = unknownTypeItem;
        }


        /// <summary>
        /// Never returns an item for nothing: GetItem falls back to the unknown-type item for any
        /// unlisted type. Throws for a null or empty objectType.
        /// </summary>
        public ReadOnlyCollection<DirectoryObjectOperationInfo> GetStandardOperations(string objectType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            ObjectTypeOperationItem item = GetItem(objectType);

            return item.StandardOperations;
        }

        /// <summary>
        /// Starts from the full list of standard operation names and removes each one the type
        /// lists as enabled, so a name the type's configuration omits still counts as disabled.
        /// Example: if the full list is A, B, C and the type lists A as enabled and B as disabled,
        /// the result is B and C. Names compare ordinally, so case must match exactly.
        /// </summary>
        public HashSet<string> GetDisabledStandardOperationNames(string objectType)
        {
            ReadOnlyCollection<DirectoryObjectOperationInfo> standardOperations = GetStandardOperations(objectType);

            HashSet<string> disabledOperations = new HashSet<string>(OperationNames.StandardOperations,
                StringComparer.Ordinal);

            foreach (var operationInfo in standardOperations)
            {
                if (operationInfo.Enabled)
                {
                    disabledOperations.Remove(operationInfo.Name);
                }
            }

            return disabledOperations;
        }

        public ReadOnlyCollection<DirectoryObjectAdditionalOperationInfo> GetAdditionalOperations(string objectType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            ObjectTypeOperationItem item = GetItem(objectType);

            return item.AdditionalOperations;
        }

        /// <summary>
        /// Linear scan with a case-sensitive ordinal compare on the name; returns null when the
        /// type has no additional operation of that name, so callers must check the result.
        /// </summary>
        public DirectoryObjectAdditionalOperationInfo GetAdditionalOperation(string operationName, string objectType)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(operationName, "operationName");
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

            foreach (var dirObjectOperation in GetAdditionalOperations(objectType))
            {
                if (StringComparer.Ordinal.Equals(operationName, dirObjectOperation.Name))
                {
                    return dirObjectOperation;
                }
            }

            return null;
        }


        /// <summary>
        /// The instance is built on the first call only; the httpContext is used to fetch custom
        /// commands at that time and is otherwise unused on later calls.
        /// </summary>
        public static DirectoryObjectOperationManager GetInstance(Common.IHttpContext httpContext)
        {
            if (httpContext == null)
            {
                throw new ArgumentNullException("httpContext");
            }

            if (instance == null)
            {
                DirectoryObjectOperationsElement mdSettings
                    = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.Operations;

                DirectoryObjectTypeElementCollection typeElements
                    = WebInterfaceSection.ReadOnlyInstance.ManageActiveDirectorySettings.ObjectTypes;

                DirectoryObjectOperationManager manager = CreateInstanceFromConfig(mdSettings, typeElements,
                    httpContext);

                // Two threads can both see null and each build a manager; CompareExchange stores
                // only the first one, and each thread then returns whatever the field holds.
                Interlocked.CompareExchange(ref instance, manager, null);
            }
            
            return instance;
        }


        /// <summary>
        /// Replaces the cached instance unconditionally; passing null makes the next GetInstance
        /// rebuild from configuration.
        /// </summary>
        internal static void SetInstance(DirectoryObjectOperationManager value)
        {
            instance = value;
        }

        internal static DirectoryObjectOperationManager CreateInstanceFromConfig(
            DirectoryObjectOperationsElement allOperationElement,
            DirectoryObjectTypeElementCollection objectTypeElements,
#pragma warning disable 0618
            Common.IHttpContext httpContext)
#pragma warning restore 0618
        {
            Dictionary<string, ObjectTypeOperationItem> items
                = new Dictionary<string, ObjectTypeOperationItem>(objectTypeElements.Count,
                    StringComparer.OrdinalIgnoreCase);

            // If two type elements share a name, in any letter case, the first one wins and later
            // ones are skipped, including their custom command fetch.
            foreach (DirectoryObjectTypeElement typeElement in objectTypeElements)
            {
                if (!items.ContainsKey(typeElement.Name))
                {
                    ReadOnlyCollection<CustomCommandInfo> customCommands
#pragma warning disable 0618
                        = CustomCommandInfo.FetchCustomCommands(typeElement.Name, httpContext);
#pragma warning restore 0618
                    ObjectTypeOperationItem item = CreateItem(typeElement, allOperationElement, customCommands);
                    items.Add(typeElement.Name, item);
                }
            }

            // When the loop produced no inetOrgPerson entry, the collection's name indexer is
            // tried as well, and an item is added only if it returns an element.
            if (!items.ContainsKey("inetOrgPerson"))
            {
                DirectoryObjectTypeElement typeElement =
                    objectTypeElements["inetOrgPerson"];

                if (typeElement != null)
                {
                    ReadOnlyCollection<CustomCommandInfo> customCommands
#pragma warning disable 0618
                        = CustomCommandInfo.FetchCustomCommands("inetOrgPerson",
#pragma warning restore 0618
                            httpContext);

                    ObjectTypeOperationItem item = CreateItem(typeElement, allOperationElement, customCommands);
                    items.Add("inetOrgPerson", item);
                }
            }

            // The unknown-type item gets no custom commands, so it holds only operations named in
            // the unknown type's own configuration.
            ObjectTypeOperationItem unknownTypeItem = CreateItem(objectTypeElements.UnknownObjectType,
                allOperationElement, null);

            return new DirectoryObjectOperationManager(items, unknownTypeItem);
        }

        /// <summary>
        /// Builds a type's standard list and additional list in configuration order, then appends
        /// custom commands that the type does not list itself but that the global configuration
        /// names.
        /// </summary>
        private static ObjectTypeOperationItem CreateItem(
            DirectoryObjectTypeElement objectTypeElement,
            DirectoryObjectOperationsElement allOperationElement,
            ReadOnlyCollection<CustomCommandInfo> objectTypeCustomCommands)
        {
            List<DirectoryObjectOperationInfo> standardOperations = new List<DirectoryObjectOperationInfo>();
            foreach (DirectoryObjectOperationElement typeStdOperationElement
                in objectTypeElement.Operations.StandardOperations)
            {
                // A global entry of the same name supplies the defaults; when none exists the type
                // element fills both roles, so its own settings decide alone.
                DirectoryObjectOperationElement allStdOperationElement =
                    allOperationElement.StandardOperations.GetOperation(typeStdOperationElement.Name);

                if (allStdOperationElement == null)
                {
                    allStdOperationElement = typeStdOperationElement;
                }

                DirectoryObjectOperationInfo operationInfo =
                    CreateStandardOperationInfo(allStdOperationElement, typeStdOperationElement);

                standardOperations.Add(operationInfo);
            }

            List<DirectoryObjectAdditionalOperationInfo> additionalOperations
                = new List<DirectoryObjectAdditionalOperationInfo>();
            // Collects the custom command ids the type already lists by name, so the loop below
            // does not add them a second time.
            HashSet<Guid> typeCustomCommandIds = new HashSet<Guid>();
            foreach (DirectoryObjectAdditionalOperationElement typeAdditionalOperationElement
                in objectTypeElement.Operations.AdditionalOperations)
            {
                DirectoryObjectAdditionalOperationElement allAddOperationElement =
                    (DirectoryObjectAdditionalOperationElement) allOperationElement.AdditionalOperations.GetOperation(
                        typeAdditionalOperationElement.Name);

                if (allAddOperationElement == null)
                {
                    allAddOperationElement = typeAdditionalOperationElement;
                }

                DirectoryObjectAdditionalOperationInfo additionalOperation =
                    CreateAdditionalOperation(allAddOperationElement, typeAdditionalOperationElement);

                additionalOperations.Add(additionalOperation);

                Guid customCommandId;
                if (OperationNames.IsCustomCommandName(typeAdditionalOperationElement.Name, out customCommandId))
                {
                    typeCustomCommandIds.Add(customCommandId);
                }
            }
            if (objectTypeCustomCommands != null)
            {
                foreach (var ci in objectTypeCustomCommands)
                {
                    if (!typeCustomCommandIds.Contains(ci.IdAsGuid))
                    {
                        string operationName = OperationNames.BuildCustomCommandName(ci.IdAsGuid);
                        DirectoryObjectAdditionalOperationElement allAddOperationElement =
                            (DirectoryObjectAdditionalOperationElement) allOperationElement.AdditionalOperations.
                                GetOperation(operationName);

                        // A custom command with no global configuration entry is left out
                        // entirely.
                        if (allAddOperationElement != null)
                        {
                            bool enabled = true;
                            if (allAddOperationElement.Enabled != null && allAddOperationElement.Enabled.Value == false)
                            {
                                enabled = false;
                            }

                            // Unlike CreateAdditionalOperation, which defaults DisplayInOther to
                            // false, an unset value here means true; no parameters are passed for
                            // these entries.
                            bool displayInOther = true;
                            if (allAddOperationElement.DisplayInOther != null &&
                                allAddOperationElement.DisplayInOther.Value == false)
                            {
                                displayInOther = false;
                            }

                            DirectoryObjectAdditionalOperationInfo operationInfo =
                                new DirectoryObjectAdditionalOperationInfo(operationName, enabled, displayInOther);

                            additionalOperations.Add(operationInfo);
                        }
                    }
                }
            }

            return new ObjectTypeOperationItem(standardOperations.AsReadOnly(), additionalOperations.AsReadOnly());
        }

        /// <summary>
        /// An explicit false at either level disables the operation; an unset value at both levels
        /// leaves it enabled. Example: global unset and type false gives disabled; global true and
        /// type unset gives enabled. The name always comes from operationElement.
        /// </summary>
        private static DirectoryObjectOperationInfo CreateStandardOperationInfo(
            DirectoryObjectOperationElement operationElement,
            DirectoryObjectOperationElement typeOperationElement)
        {
            bool enabled = true;

            if (operationElement.Enabled != null && operationElement.Enabled.Value == false)
            {
                enabled = false;
            }
            else
            {
                if (typeOperationElement.Enabled != null)
                {
                    if (typeOperationElement.Enabled.Value == false)
                    {
                        enabled = false;
                    }
                }
            }

            // Type-level parameters take precedence; the global ones are used only when the type
            // sets none.
            OperationParametersBaseElement parameters = typeOperationElement.Parameters;
            if (parameters == null)
            {
                parameters = operationElement.Parameters;
            }

            return new DirectoryObjectOperationInfo(operationElement.Name, enabled, parameters);
        }

        private static DirectoryObjectAdditionalOperationInfo CreateAdditionalOperation(
            DirectoryObjectAdditionalOperationElement operationElement,
            DirectoryObjectAdditionalOperationElement typeOperationElement)
        {
            bool enabled = true;

            if (operationElement.Enabled != null && operationElement.Enabled.Value == false)
            {
                enabled = false;
            }
            else
            {
                if (typeOperationElement.Enabled != null)
                {
                    if (typeOperationElement.Enabled.Value == false)
                    {
                        enabled = false;
                    }
                }
            }

            // Precedence is type over global over this default: global true with type unset yields
            // true, while global true with type false yields false.
            bool displayInOther = false; // Default value.

            if (operationElement.DisplayInOther != null)
            {
                displayInOther = operationElement.DisplayInOther.Value;
            }
            if (typeOperationElement.DisplayInOther != null)
            {
                displayInOther = typeOperationElement.DisplayInOther.Value;
            }

            OperationParametersBaseElement parameters = typeOperationElement.Parameters;
            if (parameters == null)
            {
                parameters = operationElement.Parameters;
            }

            return new DirectoryObjectAdditionalOperationInfo(operationElement.Name, enabled, displayInOther,
                parameters);
        }

        /// <summary>
        /// Case-insensitive lookup through the dictionary's comparer; any unlisted type, including
        /// a misspelled one, silently gets the unknown-type operations.
        /// </summary>
        private ObjectTypeOperationItem GetItem(string objectType)
        {
            if (items.TryGetValue(objectType, out var item))
            {
                return item;
            }

            return unknownTypeItem;
        }
    }
}
