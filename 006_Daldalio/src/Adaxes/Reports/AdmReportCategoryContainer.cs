using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Reports;

[DirectoryObjectType("adm-ReportCategoryContainer")]
public class AdmReportCategoryContainer : AdmContainer, IAdmReportCategoryContainer
{
    private static readonly AdmObjectTypeInfo objectTypeInfo =
        new AdmObjectTypeInfo(typeof(AdmReportCategoryContainerPipelined), typeof(IAdmReportCategoryContainer));

    public AdmReportCategoryContainer()
    {
    }

    public AdmReportCategoryContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
        : base(objectInfo, entry)
    {
    }

    /// <summary>
    /// Gets array of report categories in this container.
    /// </summary>
    /// <returns>Array of report categories in this container.</returns>
    public IAdmReportCategory[] GetReportCategories()
    {
        // Returns the categories held in this container.
        return AdmReportHelper.GetAllReportCategories(this);
    }

    public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;

    /// <summary>
    /// Creates directory object and if its a configuration object, sets its
    /// GUID to be the same as the one in the entry name.
    /// </summary>
    protected override void CreateObject(WritePropertiesContext writePropertiesContext)
    {
        // The object id is set only after the base class has written the entry, because it is
        // derived from the entry name.
        base.CreateObject(writePropertiesContext);
        ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);
    }

    /// <summary>
    /// Gets a pipelined AdmReportCategoryContainer.
    /// </summary>
    /// <returns>AdmObjectPipelined object.</returns>
    protected override AdmObjectPipelined CreatePipelinedObject()
    {
        // Pipelined operations on this container go through the matching pipelined type.
        return new AdmReportCategoryContainerPipelined(this);
    }
}
