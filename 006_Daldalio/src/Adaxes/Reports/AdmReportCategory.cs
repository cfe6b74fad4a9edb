using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Reports;

[DirectoryObjectType("adm-ReportCategory")]
public class AdmReportCategory : AdmGroup, IAdmReportCategory
{
    private const int messageIdCategoryIdReadFailed = 1902;
    private const int messageIdDeletePermissionsFailed = 1903;

    private static readonly AdmObjectTypeInfo objectTypeInfo =
        new AdmObjectTypeInfo(typeof(AdmReportCategoryPipelined), typeof(IAdmReportCategory));

    public AdmReportCategory()
    {
    }

    public AdmReportCategory(AdmObjectInfo objectInfo, AdmSearchResult entry)
        : base(objectInfo, entry)
    {
    }

    #region IAdmReportCategory Members

    public string CategoryName
    {
        get { return AdmReportHelper.GetName(this); }
        set { AdmReportHelper.SetName(this, value); }
    }

    public string CategoryId => AdmReportHelper.GetId(this);

    public int Color
    {
        get { return AdmReportHelper.GetReportCategoryColor(this); }
        set { Put("adm-Color", value); }
    }

    /// <summary>
    /// Gets an array of directory objects associated with this report category.
    /// </summary>
    /// <param name="assigneeTypeArg">Assignee type of categories that should be returned.</param>
    /// <returns>An array of directory objects associated with this report category.</returns>
    public IAdmTop[] GetAssignedObjects(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
    {
        return AdmReportHelper.GetObjectsAssignedToCategory(this, assigneeTypeArg);
    }

    /// <summary>
    /// Gets an array of identifiers of directory objects associated
    /// with this report category.
    /// </summary>
    /// <param name="assigneeTypeArg">Assignee type of categories that should be returned.</param>
    /// <returns>An array of directory object identifiers.</returns>
    public string[] GetAssignedObjectIDs(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
    {
        return AdmReportHelper.GetObjectIDsAssignedToCategory(this, assigneeTypeArg);
    }

    /// <summary>
    /// Gets an array of guids of directory objects associated
    /// with this report category.
    /// </summary>
    /// <param name="assigneeTypeArg">Assignee type of categories that should be returned.</param>
    /// <returns>An array of directory object guids.</returns>
    public string[] GetAssignedObjectGuids(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
    {
        return AdmReportHelper.GetObjectGuidsAssignedToCategory(this, assigneeTypeArg);
    }

    /// <summary>
    /// Gets a count of dorectory objects associated with this report category.
    /// </summary>
    /// <param name="assigneeTypeArg">Assignee type of categories that should be returned.</param>
    /// <returns>A count of dorectory objects associated with this report category.</returns>
    public int GetAssignedObjectCount(ADM_REPORTCATEGORYASSIGNEETYPE_ENUM assigneeTypeArg)
    {
        return AdmReportHelper.GeCountOfObjectsAssignedToCategory(this, assigneeTypeArg);
    }

    #endregion IAdmReportCategory Members

    public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

    #region Protected Methods

    /// <summary>
    /// Deleting a category also deletes the access control entries that grant report generation for
    /// it. The id is read before the entry is gone.
    /// </summary>
    protected override void DeleteEntry(bool deleteSubtree)
    {
        Guid categoryId = Guid.Empty;
        try
        {
            categoryId = new Guid(CategoryId);
        }
        catch (Exception ex)
        {
            // If the id cannot be read, the category is still deleted, but the related permissions
            // are left in place.
            Logger.Log(messageIdCategoryIdReadFailed,
                       new LogMessageOptions() { Exception = ex });
        }

        base.DeleteEntry(deleteSubtree);

        // Permissions are removed only after the delete succeeds. A failure here is logged and
        // does not undo the delete.
        if (categoryId != Guid.Empty)
        {
            // report's category is being deleted. We must delete explicitly defined permissions for it
            try
            {
                DeletePermissionsForReportCategory(categoryId);
            }
            catch (Exception ex)
            {
                Logger.Log(messageIdDeletePermissionsFailed,
                           new LogMessageOptions() { Exception = ex });
            }
        }
    }

    protected override AdmObjectPipelined CreatePipelinedObject()
    {
        return new AdmReportCategoryPipelined(this);
    }

    /// <summary>
    /// A category gets a new random object id only when the caller did not supply one, so an
    /// explicit id is kept.
    /// </summary>
    protected override void CreateObject(WritePropertiesContext writePropertiesContext)
    {
        if (writePropertiesContext == null)
        {
            throw new ArgumentNullException(nameof(writePropertiesContext));
        }

        var propsToWrite = writePropertiesContext.PropertiesToWrite;

        // generate random GUID as an Adaxes ObjectID
        if (!propsToWrite.ContainsKey("adm-ObjectID"))
        {
            var idProp = new PropertyModification(
                "adm-ObjectID",
                ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                new object[] { Guid.NewGuid().ToByteArray() });

            propsToWrite.Add("adm-ObjectID", idProp);
        }

        base.CreateObject(writePropertiesContext);
    }

    #endregion Protected Methods

    #region Private Methods

    private static void DeletePermissionsForReportCategory(Guid categoryId)
    {
        // The search covers role permissions under the access control roles container whose
        // inherited object type is this category.
        var contParams = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("AccessControlRoles"));

        var criteriaItems = new Dictionary<string, CompoundCriteriaItem>
            {
                {
                    "adm-RolePermission", new CompoundCriteriaItem
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                        {
                            new SimpleCriteriaItem
                            {
                                // All three conditions must match, so permissions on other
                                // categories or other rights are not touched.
                                Property = "adm-AccessMask",
                                Operator = "eq",
                                Values = { AdmRandomStringLength }
                            },
                            new SimpleCriteriaItem
                            {
                                Property = "adm-ObjectTypeGuid",
                                Operator = "eq",
                                Values = { ExtendedRights.GenerateReport }
                            },
                            new SimpleCriteriaItem
                            {
                                Property = "adm-InheritedObjectTypeGuid",
                                Operator = "eq",
                                Values = { categoryId }
                            }
                        },
                    }
                },
            };

        foreach (var aceContainer in contParams.Criteria(new Directory.Criteria.Criteria(criteriaItems)).Build())
        {
            var delItem = (IADsDeleteOps)AdmObjectBinder.BindToObject(aceContainer);
            // Each matching permission is deleted without its own log entry.
            delItem.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
        }
    }

    #endregion Private Methods
}
