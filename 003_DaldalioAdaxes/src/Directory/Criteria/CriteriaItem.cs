using System;
using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Directory.Criteria
{
    /// <summary>
    /// Base class for criteria items.
    /// </summary>

    /// <example>
    /// <para>You can use <see cref="CriteriaItem"/> in the following way:</para>
    /// <code language="PSScript">
    /// # Create simple criteria item.
    /// $item = New-CriteriaItem -Property 'otherLoginWorkstations' -Operator $adsAdmConstants::ADM_CO_EQUAL -Value 'user1', 'user2'
    /// 
    /// # Add the criteria item to a formed list.
    /// $formedList.Criteria.AddChildItem($item)
    /// </code>
    ///
    /// <para>Here is a complete example:</para>
    /// <code language="PSScript">
    /// $adsadmConstants = New-Object -COM Daldalio.Adaxes.AdmConstants
    /// $serviceContext = New-Object -COM Daldalio.Adaxes.Adsi.AdmServiceContext
    /// $objectService = $serviceContext.ObjectService
    /// 
    /// $searchObject = $objectService.New("adm-FormedList")
    /// 
    /// $criteria = $searchObject.Criteria
    /// 
    /// # Create simple criteria item.
    /// $item = New-CriteriaItem -Property 'otherLoginWorkstations' -Operator $adsadmConstants::ADM_CO_EQUAL -Value 'user1', 'user2'
    /// 
    /// # Add the criteria item to a formed list.
    /// $searchObject.Criteria.AddChildItem($item)
    /// 
    /// $searchObject.Mode = $adsadmConstants::ADM_FLM_MODE_INTERSECT
    /// 
    /// $searchResult = $objectService.ExecuteFormedSearch($searchObject, $true)
    /// $records = $searchResult.GetObjects("distinguishedName", "objectClass", "otherLoginWorkstations")
    /// 
    /// for ($idx = 0; $idx -lt $records.Count; ++$idx)
    /// {
    ///     $record = $records[$idx]
    ///     $fieldCount = $record.Count
    ///     $logonWorkstationsField = $record.Field(2)
    ///  
    ///     $hasValue = -not [string]::IsNullOrEmpty($logonWorkstationsField.Value)
    /// 
    ///     if ($hasValue)
    ///     {
    ///         $str = $record.Field(0).Value + " - "
    ///         $valueCount = $logonWorkstationsField.Count
    /// 
    ///         for ($fieldIndex = 0; $fieldIndex -lt $valueCount; ++$fieldIndex)
    ///         {
    ///             if ($fieldIndex -lt $valueCount - 1)
    ///             {
    ///                 $separator = ", "
    ///             }
    ///             else
    ///             {
    ///                 $separator = "`n"
    ///             }
    /// 
    ///             $str += $logonWorkstationsField.Value($fieldIndex) + $separator
    ///         }
    /// 
    ///         Write-Output $str
    ///     }
    /// }
    /// </code>
    /// </example>
    [Serializable]
    public abstract class CriteriaItem : IAdmCriteriaItem, Interop.Adsi.IAdmConfigObjectJson
    {
        #region public properties

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaItem.ItemType"/>
        /// </summary>
        public abstract CriteriaItemType ItemType { get; }

        #endregion

        #region public methods

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaItem.Clone"/>
        /// </summary>
        public abstract CriteriaItem Clone();

        #endregion

        #region internal abstract methods

        /// <summary>
        /// Each concrete item dispatches to the visitor method for its own type.
        /// </summary>
        internal abstract void AcceptVisitor(CriteriaVisitor visitor);

        #endregion

        #region IAdmConfigObjectJson

        public void FromJson(string paramsJsonArg, string dataJsonArg)
        {
            // The params JSON is never read; only the data JSON feeds the item, and it must
            // describe the same concrete type as this instance because FromDto is called on this
            // object rather than creating a new one.
            FromDto(Utils.Json.JsonSerializationHelper.Deserialize<Models.Directory.Criteria.CriteriaItemDtoBase>(dataJsonArg));
        }

        public string ToJson(string paramsJsonArg)
        {
            // The params JSON is never read; output is the DTO of this item, so nested items are
            // serialized through their own ToDto.
            return Utils.Json.JsonSerializationHelper.Serialize(ToDto());
        }

        #endregion

        #region IAdmCriteriaItem

        /// <summary>
        /// <inheritdoc cref="IAdmCriteriaItem.Clone"/>
        /// </summary>
        IAdmCriteriaItem IAdmCriteriaItem.Clone()
        {
            // Explicit interface implementation so COM callers get IAdmCriteriaItem while managed
            // callers keep the strongly typed CriteriaItem overload.
            return Clone();
        }

        #endregion

        #region internal properties

        internal ICriteriaItemContainer Container
        {
            get { return this.container; }
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Sets the container for this item. This method should override to call the methods being called when an item is
        /// being added to a container.
        /// </summary>
        /// <param name="containerArg">Container being set.</param>
        internal virtual void OnItemAdded(ICriteriaItemContainer containerArg)
        {
            // Overrides must call this base method, otherwise Container stays stale and the item
            // no longer knows its owner.
            this.container = containerArg;
        }

        /// <summary>
        /// Sets the container for this item as null. This method should override to call the methods being called when an item is
        /// being removed from a container.
        /// </summary>
        internal virtual void OnItemRemoved()
        {
            // Clearing the owner lets the item be added to another container afterwards; overrides
            // must call this base method.
            this.container = null;
        }

        /// <summary>
        /// Maps the DTO type tag to a concrete item, then fills it from the same DTO.
        /// </summary>
        public static CriteriaItem CreateFromDto(Models.Directory.Criteria.CriteriaItemDtoBase dto)
        {
            CriteriaItem item;

            switch (dto.Type)
            {
                case CriteriaItemType.Simple:
                    item = new SimpleCriteriaItem();
                    break;
                case CriteriaItemType.Compound:
                    item = new CompoundCriteriaItem();
                    break;
                case CriteriaItemType.Advanced:
                    item = new AdvancedCriteriaItem();
                    break;
                default:
                    // An unknown type tag yields null instead of throwing, so callers must check
                    // the result before using it.
                    return null;
            }

            // Population happens after construction so each subclass reads only the DTO fields it
            // owns.
            item.FromDto(dto);

            return item;
        }

        #endregion

        #region private fields

        // the direct owner of this item, if any
        private ICriteriaItemContainer container;

        #endregion

        public abstract Models.Directory.Criteria.CriteriaItemDtoBase ToDto();
        public abstract void FromDto(Models.Directory.Criteria.CriteriaItemDtoBase dto);
    }
}
