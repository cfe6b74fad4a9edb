/*
 * Maps built-in configuration containers to the code that rebuilds their default contents, and
 * finds built-in objects by their stored identifier. A container object is matched by walking the
 * well-known containers and taking the first one it lies under whose alias appears in
 * restoreInfoMap. That entry supplies both the schema class GUID expected for children and the
 * restorer delegate. Whole-container restore calls the delegate with the container's ADsPath.
 * Single-object restore binds to the source object, reads its adm-BuiltinObjectGuid and passes it,
 * with the source's parent path, to BuiltinConfigInitializer.
 */
namespace Daldalio.Adaxes.Adsi
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Backend;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Directory.Criteria;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Ldap;

    internal static class AdmBuiltinObjectContainerHelper
    {
        /// <summary>
        /// Directory property that holds a built-in object's identifier as raw bytes; it is read
        /// when restoring one object and matched when searching.
        /// </summary>
        private const string BuiltinObjectGuidProperty = "adm-BuiltinObjectGuid";

        /// <summary>
        /// Keys are well-known container aliases.
        /// </summary>
        private static readonly Dictionary<string, WellKnownContainerRestoreInfo> restoreInfoMap =
            new Dictionary<string, WellKnownContainerRestoreInfo>
                {
                    {
                        "AccessControlRoles",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmRole, BuiltinConfigInitializer.RestoreSecurityRoles)
                    },
                    {
                        "BusinessRules",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmBusinessRule, BuiltinConfigInitializer.RestoreBusinessRules)
                    },
                    {
                        "PropertyPatterns",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmPropertyPattern, BuiltinConfigInitializer.RestorePropertyPatterns)
                    },
                    {
                        "CustomCommands",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmCustomCommand, BuiltinConfigInitializer.RestoreCustomCommands)
                    },
                    {
                        "ScheduledTasks",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmScheduledTask, BuiltinConfigInitializer.RestoreScheduledTasks)
                    },
                    {
                        "ReportCategories",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmReportCategory, BuiltinConfigInitializer.RestoreReportCategories)
                    },
                    {
                        "Reports",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmReport, BuiltinConfigInitializer.RestoreReports)
                    },
                    {
                        "ReportOverviews",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmReportOverview, BuiltinConfigInitializer.RestoreReportOverviews)
                    },
                    {
                        "ReportSchedule",
                        new WellKnownContainerRestoreInfo(
                            ObjectClassGuids.AdmReportScheduledTask, BuiltinConfigInitializer.RestoreReportSchedule)
                    }
                };

        /// <summary>
        /// Throws InvalidOperationException when the object lies under no well-known container that
        /// has an entry in restoreInfoMap.
        /// </summary>
        public static Guid GetChildClassSchemaGuidOfWellKnownContainer(IAdmObject admObject)
        {
            WellKnownContainerRestoreInfo restoreInfo = GetWellKnownContainerRestoreInfo(admObject);
            if (restoreInfo == null)
            {
                throw new InvalidOperationException();
            }

            return restoreInfo.ChildObjectClassSchemaGuid;
        }

        public static void RestoreBuiltinObjects(IAdmObject admObject)
        {
            WellKnownContainerRestoreInfo restoreInfo = GetWellKnownContainerRestoreInfo(admObject);
            if (restoreInfo == null)
            {
                throw new InvalidOperationException();
            }

            // The restorer receives the container's own ADsPath as the destination path and the
            // same object as IAdmTop; for a container under ReportCategories, for example, that
            // delegate is BuiltinConfigInitializer.RestoreReportCategories.
            restoreInfo.BuiltinObjectRestorer(((IADs)admObject).ADsPath, (IAdmTop)admObject);
        }

        public static object RestoreBuiltinObject(IAdmTop obj, string sourcePath)
        {
            IAdmObject destinationObject = (IAdmObject)obj;
            // The source is bound with the destination's client context and pipelined flag, so
            // both objects are accessed through the same client context.
            IAdmObject sourceObject = AdmObjectBinder.BindToObject(
                sourcePath, destinationObject.ObjectInfo.ClientContext, destinationObject.Pipelined, null);

            // The property value is cast to byte[] and fed to the Guid constructor, which throws
            // unless it gets exactly 16 bytes.
            Guid builtinObjectGuid = new Guid((byte[])((IADs)sourceObject).Get(BuiltinObjectGuidProperty));
            // Only the parent of the source path is passed on; the source object itself goes in as
            // a separate argument.
            AdsPath parentPath = AdsiHelper.GetObjectParent(new AdsPath(sourcePath));
            return BuiltinConfigInitializer.RestoreBuiltinObject(
                builtinObjectGuid, parentPath.ToString(), sourceObject, obj);
        }

        public static AdmSearchResult[] FindBuiltInObjectsById(byte[] builtInObjectId)
        {
            // Searches under the configuration container for entries whose adm-BuiltinObjectGuid
            // matches the given bytes, without loading any properties.
            var searcher = DirectorySearcherBuilder.Default(BackendInfo.Instance.ConfigurationContainerPath)
                .DoNotLoadProperties()
                .Criteria(Criteria.Create<byte[]>(BuiltinObjectGuidProperty, new[] { builtInObjectId }, "*"))
                .Build();

            // All results are collected into an array before the using block disposes the
            // iterator.
            using (ISearchResultIterator iterator = searcher.ExecuteSearch())
            {
                return iterator.FetchAll();
            }
        }

        /// <summary>
        /// Returns the first match in the order GetWellKnownContainers yields containers, or null.
        /// Null entries are skipped, and so is a container whose alias has no map entry, with the
        /// loop going on to the next container.
        /// </summary>
        private static WellKnownContainerRestoreInfo GetWellKnownContainerRestoreInfo(IAdmObject admObject)
        {
            foreach (WellKnownContainerInfo containerInfo in WellKnownContainerManager.GetWellKnownContainers())
            {
                if (containerInfo != null)
                {
                    Guid containerObjectGuid = containerInfo.ObjectGuid;
                    // Checks whether admObject is in the subtree of the container identified by
                    // its object GUID, which is passed as a byte array.
                    if (AdsiHelper.IsObjectDescendant(
                        containerObjectGuid.ToByteArray(), admObject, ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                        )
                    {
                        WellKnownContainerRestoreInfo restoreInfo;
                        if (restoreInfoMap.TryGetValue(containerInfo.Alias, out restoreInfo))
                        {
                            return restoreInfo;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Pairs the schema GUID of the object class a container holds with the delegate that
        /// recreates its built-in objects from a destination path and object.
        /// </summary>
        private class WellKnownContainerRestoreInfo
        {
            private readonly Guid childObjectClassSchemaGuid;
            private readonly Action<string, IAdmTop> builtinObjectRestorer;

            public WellKnownContainerRestoreInfo(Guid childObjectClassSchemaGuid, Action<string, IAdmTop> builtinObjectRestorer)
            {
                this.childObjectClassSchemaGuid = childObjectClassSchemaGuid;
                this.builtinObjectRestorer = builtinObjectRestorer;
            }

            public Guid ChildObjectClassSchemaGuid
            {
                get
                {
                    return childObjectClassSchemaGuid;
                }
            }

            public Action<string, IAdmTop> BuiltinObjectRestorer
            {
                get
                {
                    return builtinObjectRestorer;
                }
            }
        }
    }
}
