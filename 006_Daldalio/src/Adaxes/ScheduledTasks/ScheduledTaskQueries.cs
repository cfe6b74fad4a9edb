/*
 * Directory lookups for scheduled task objects kept in the ScheduledTasks container. FindTaskById
 * returns the single task whose adm-ScheduledTaskID matches the given GUID, or throws
 * ScheduledTaskNotFoundException. GetEffectiveTasks first asks the directory for enabled tasks
 * whose object type or additional object type equals the object's class. It then keeps only the
 * tasks whose activity scope includes that object, in creation order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ScheduledTasks
{
    internal static class ScheduledTaskQueries
    {


        public static AdmSearchResult FindTaskById(string taskId)
        {
            // A null or empty ID is rejected here. A string that is not a GUID makes the Guid
            // constructor below throw FormatException.
            ExceptionHelper.ThrowIfNullOrEmpty(taskId, nameof(taskId));

            var taskSearcher = DirectorySearcherBuilder
                .Default(BackendInfo.GetContainerPath("ScheduledTasks"))
                .SizeLimit(1)
                .Criteria(Criteria.Create("adm-ScheduledTaskID", new[] { new Guid(taskId) }, "adm-ScheduledTask"))
                .Build();

            // This is null when nothing matched, which leads to the throw below.
            AdmSearchResult searchResult = DirectorySearcherExtenstion.GetFirstSearchResult(taskSearcher);
            if (searchResult != null)
            {
                return searchResult;
            }

            throw new ScheduledTaskNotFoundException(taskId);
        }

        public static ICollection<AdmSearchResult> GetEffectiveTasks(IAdmObject obj, string[] propertiesToLoad)
        {
            // The filter is adm-ScheduledTask objects where (adm-ObjectType equals the class or
            // adm-AdditionalObjectType equals the class) and adm-Enabled is not false. For
            // example, a user object matches tasks with either attribute set to "user".
            var criteria = new Criteria(new Dictionary<string, CompoundCriteriaItem>()
            {
                {
                    "adm-ScheduledTask",
                    new CompoundCriteriaItem
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                        {
                            // If object is not combined object, subset by object type
                            new CompoundCriteriaItem
                            {
                                LogicalOperator = LogicalOperator.Or,
                                Items =
                                {
                                    new SimpleCriteriaItem
                                    {
                                        Property = "adm-ObjectType",
                                        Operator = "eq",
                                        Values = { ((Interop.Adsi.IADs)obj).Class }
                                    },
                                    // If object is combined, subset by type of underlying object
                                    new SimpleCriteriaItem
                                    {
                                        Property = "adm-AdditionalObjectType",
                                        Operator = "eq",
                                        Values = { ((Interop.Adsi.IADs)obj).Class }
                                    }
                                }
                            },

                            // Subset by state (task must be enabled to be executed)
                            new SimpleCriteriaItem
                            {
                                Property = "adm-Enabled",
                                Operator = "ne",
                                Values = { false }
                            }
                        }
                    }
                },
            });

            var tasksSearcher = DirectorySearcherBuilder
                .Default(BackendInfo.GetContainerPath("ScheduledTasks"))
                .Sort(new AdmSortOption("whenCreated", AdmSortDirection.Ascending))
                .AddPropertiesToLoad(AdsiHelper.MergeAttributeNames(propertiesToLoad, new[] { "adm-ActivityScopeItems" }))
                .Criteria(criteria)
                .Build();

            List<AdmSearchResult> tasks = new List<AdmSearchResult>();
            foreach (AdmSearchResult taskSearchResult in tasksSearcher)
            {
                // A task with no activity scope items is never returned, whatever its object type.
                if (taskSearchResult.Properties.Contains("adm-ActivityScopeItems"))
                {
                    System.Collections.IList activityScopeItemsValues = taskSearchResult.Properties["adm-ActivityScopeItems"].Values;
                    // The values are copied into a string array for the ActivityScope constructor.
                    // Each value is cast to string, so a value of another type throws
                    // InvalidCastException.
                    string[] activityScopeItems = new string[activityScopeItemsValues.Count];
                    for (int i = 0; i < activityScopeItemsValues.Count; i++)
                    {
                        activityScopeItems[i] = (string)activityScopeItemsValues[i];
                    }

                    //is this task within an activity scope of this object?
                    Adsi.ActivityScope.ActivityScope activityScope = new Adsi.ActivityScope.ActivityScope(activityScopeItems);
                    // obj is cast to IAdmTop for the scope check, which throws if the object does
                    // not implement it.
                    if (activityScope.IsInScope((Interop.Adsi.IAdmTop)obj))
                    {
                        tasks.Add(taskSearchResult);
                    }
                }
            }

            // The list can be empty but is never null.
            return tasks;
        }
    }
}
