using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.DisplayData;

namespace Daldalio.Adaxes.Utils.DisplayData
{
  /// <summary>
  /// Helps building the operation display data.
  /// </summary>
  public class OperationDisplayDataBuilder
  {
    #region Private Fields

    private OperationItemDto primaryItem;
    private readonly List<OperationItemGroupDto> detailItems = [];
    private readonly List<RelatedObjectDto> relatedObjects = [];

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the primary item in the operation display data.
    /// </summary>
    /// <param name="xml">XML that specifies the display data of the primary item.</param>
    /// <param name="data">Extended data for the primary item.</param>
    /// <remarks>
    /// <para>See details of the primary item XML definition in the General.xml help file.</para>
    /// </remarks>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder SetPrimaryItem(string xml, OperationItemDataDto data = null)
    {
      // Calling this again replaces the previous primary item rather than adding another.
      primaryItem = new OperationItemDto { Xml = xml, Data = data };
      return this;
    }


    /// <summary>
    /// Sets the primary item in the operation display data.
    /// </summary>
    /// <param name="item">Item to set.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder SetPrimaryItem(OperationItemDto item)
    {
      // Null is accepted and leaves IsPrimaryItemSpecified false.
      primaryItem = item;
      return this;
    }

    /// <summary>
    /// Determines whether the primary item has been specified.
    /// </summary>
    public bool IsPrimaryItemSpecified
    {
      get { return primaryItem != null; }
    }

    /// <summary>
    /// Creates an item group builder.
    /// </summary>
    /// <param name="title">Item title (optional).</param>
    /// <returns>Builder instance.</returns>
    public OperationItemGroupBuilder CreateItemGroup(string title = null)
    {
      // The group is not added to this builder until AddToParent or AddFirstToParent is called on
      // it.
      return new OperationItemGroupBuilder(this, title);
    }

    /// <summary>
    /// Determines whether any detail item groups have been specified.
    /// </summary>
    public bool IsDetailItemsSpecified
    {
      get { return detailItems.Count > 0; }
    }

    /// <summary>
    /// Adds an item group to the end of the list of detail item groups.
    /// </summary>
    /// <param name="group">Item group to add.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder AddDetailItemGroup(OperationItemGroupDto group)
    {
      detailItems.Add(group);
      return this;
    }

    /// <summary>
    /// Adds an item group to the begining of the list of detail item groups.
    /// </summary>
    /// <param name="group">Item group to add.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder AddFirstDetailItemGroup(OperationItemGroupDto group)
    {
      // Each call puts its group ahead of the earlier ones, so groups added this way end up in
      // reverse order of the calls.
      detailItems.Insert(0, group);
      return this;
    }

    /// <summary>
    /// Adds an object related to the operation to the operation display data.
    /// </summary>
    /// <param name="id">Related object ID.</param>
    /// <param name="type">Related object type.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder AddRelatedObject(DirectoryObjectKey id, RelatedObjectType type)
    {
      relatedObjects.Add(new RelatedObjectDto { ObjectIds = [id], Type = type });
      return this;
    }

    /// <summary>
    /// Adds an object (with multiple objectGuids) related to the operation to the operation display data.
    /// </summary>
    /// <param name="ids">Related object IDs.</param>
    /// <param name="displayName">Display name.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder AddRelatedObjects(DirectoryObjectKey[] ids, string displayName)
    {
      // Several ids become one related entry of unknown type, named by displayName.
      relatedObjects.Add(new RelatedObjectDto { ObjectIds = ids, Type = RelatedObjectType.Object, DisplayName = displayName });
      return this;
    }

    /// <summary>
    /// Adds multiple objects related to the operation to the operation display data.
    /// </summary>
    /// <param name="ids">Related object ids.</param>
    /// <param name="type">Related object type.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder AddRelatedObjects(DirectoryObjectKey[] ids, RelatedObjectType type)
    {
      // Unlike the display-name overload, all ids form a single entry sharing the given type.
      relatedObjects.Add(new RelatedObjectDto { ObjectIds = ids, Type = type });
      return this;
    }

    /// <summary>
    /// Adds an object related to the operation to the operation display data.
    /// </summary>
    /// <param name="objectReference">Related object reference.</param>
    /// <param name="type">Related object type.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder AddRelatedObject(AdmObjectReference objectReference, RelatedObjectType type)
    {
      // A reference that gives no directory key is skipped silently instead of adding a null id.
      var id = objectReference.ToDirectoryObjectKey(false);
      return id != null ? AddRelatedObject(id, type) : this;
    }

    public OperationDisplayDataBuilder AddRelatedObject(IAdmObject obj, RelatedObjectType type)
    {
      return AddRelatedObject(new GuidDirectoryObjectKey(obj.ObjectInfo.ObjectGuid), type);
    }

    /// <summary>
    /// Adds an object related to the operation to the operation display data.
    /// </summary>
    /// <param name="objPath">Related object path.</param>
    /// <param name="type">Related object type.</param>
    /// <returns>The current builder instance.</returns>
    public OperationDisplayDataBuilder AddRelatedObject(AdsPath objPath, RelatedObjectType type)
    {
      return AddRelatedObject(DirectoryObjectKey.Create(objPath), type);
    }

    /// <summary>
    /// Creates the operation display data based on the information specified earlier.
    /// </summary>
    /// <returns>Operation display data.</returns>
    public OperationDisplayDataDto GetResult()
    {
      // The lists are copied, so later builder calls do not change a result already returned.
      return new OperationDisplayDataDto
      {
        PrimaryItem = primaryItem,
        DetailItems = [.. detailItems],
        RelatedObjects = [.. relatedObjects]
      };
    }

    #endregion
  }
}
