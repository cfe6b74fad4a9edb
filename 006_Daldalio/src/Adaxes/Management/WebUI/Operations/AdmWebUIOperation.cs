/*
 * Base class for the settings of each Web UI operation button, stored as XML. Each subclass fixes
 * its OperationType and its default group index and order priority. This class holds the shared
 * state: the enabled flag, the persisted flag, an optional explicit group index and order
 * priority, and two visibility customization lists. Public members use interface types and are
 * excluded from XML. The *Internal twins expose the same backing fields with concrete types, so
 * XmlSerializer reads and writes them.
 */
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
    /// <summary>
    /// Represents custom operation
    /// </summary>
    /// <seealso cref="AdmWebUIOperationsHolder.OperationsMap"/>
    public abstract class AdmWebUIOperation : AdmWebUIConfigurationSettingsContainer, IAdmWebUIOperation2
    {
        /// <summary>
        /// Element names for the operation XML. Subclasses use them in XmlRoot, and
        /// AdmWebUIOperationsHolder uses most of them in its XmlElement mappings. A changed value
        /// no longer matches settings already stored under the old name.
        /// </summary>
        internal const string ViewOperationName = "view";
        internal const string AddMembersOperationName = "addMembers";
        internal const string AddToGroupOperationName = "addToGroup";
        internal const string ChangePasswordOperationName = "changePassword";
        internal const string CopyOperationName = "copy";
        internal const string CreateOperationName = "create";
        internal const string CustomOperationName = "custom";
        internal const string DeleteOperationName = "delete";
        internal const string DisableAccountOperationName = "disableAccount";
        internal const string EditOperationName = "edit";
        internal const string EditUserAdvancedParametersOperationName = "editUserAdvancedParameters";
        internal const string EnableAccountOperationName = "enableAccount";
        internal const string ExchangeTasksOperationName = "exchangeTasks";
        internal const string ExportOperationName = "export";
        internal const string MoveOperationName = "move";
        internal const string PrintOperationName = "print";
        internal const string RenameOperationName = "rename";
        internal const string ResetAccountOperationName = "resetAccount";
        internal const string ResetPasswordOperationName = "resetPassword";
        internal const string SendMailOperationName = "sendMail";
        internal const string SendSMSOperationName = "sendSMS";
        internal const string UnlockAccountOperationName = "unlockAccount";
        internal const string RestoreDeletedObjectOperationName = "restoreDeletedObject";
        internal const string AddToBasketOperationName = "addToBasket";
        internal const string ExportVCardOperationName = "exportVCard";
        internal const string CreateMailboxOperationName = "createMailbox";
        internal const string MoveMailboxOperationName = "moveMailbox";
        internal const string DeleteMailboxOperationName = "deleteMailbox";
        internal const string EstablishEmailOperationName = "establishEmail";
        internal const string EstablishEmailOnGroupOperationName = "establishEmailOnGroup";
        internal const string DeleteEmailOperationName = "deleteEmail";
        internal const string EditExchangePropertiesOperationName = "editExchangeProperties";
        internal const string ConvertToSharedMailboxName = "convertToSharedMailbox";
        internal const string ConvertToRegularMailboxName = "convertToRegularMailbox";
        internal const string ResetMultifactorAuthenticationName = "resetMultifactorAuthentication";

        #region Properties
        /// <summary>
        /// Backing field for Enabled. It is false unless the bool constructor, the property or the
        /// enabled XML attribute sets it.
        /// </summary>
        private bool enabled;
        /// <summary>
        /// AdmWebUIOperationsHolder writes only operations whose flag is true. It sets the flag to
        /// true on every operation it reads from XML.
        /// </summary>
        private bool isPersisted;

        /// <summary>
        /// Leaves Enabled false. The shown subclasses declare no constructors, so their implicit
        /// parameterless ones, which XmlSerializer needs, call this one.
        /// </summary>
        protected AdmWebUIOperation()
        {
        }

        /// <param name="enabled">Indicates whether the operation custom settings are applied</param>
        protected AdmWebUIOperation(bool enabled)
        {
            this.enabled = enabled;
        }

        /// <summary>
        /// Indicates whether the operation custom settings are applied
        /// </summary>
        /// <value>
        /// <c>true</c> if operation custom settings must be applied; otherwise, <c>false</c>
        /// </value>
        [XmlAttribute(AttributeName = "enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets the object type specific operation visibility customization.
        /// </summary>
        /// <value>
        /// A set of the object type specific customizations.
        /// </value>
        [XmlIgnore]
        public IAdmWebUIOperationVisibilityObjectTypeCustomization[] ObjectTypeVisibilityCustomizations
        {
            // Each read builds a new array, empty when nothing is stored. Editing the returned
            // array does not change the operation, so assign the property to keep changes.
            get { return GetObjectTypeVisibilityCustomizations(); }
            set { SetObjectTypeVisibilityCustomizations(value); }
        }

        /// <summary>
        /// Gets the grid view specific operation visibility customization.
        /// </summary>
        /// <value>
        /// A set of the grid view specific customizations.
        /// </value>
        [XmlIgnore]
        public IAdmWebUIOperationVisibilityGridViewCustomization[] GridViewVisibilityCustomizations
        {
            get { return GetGridViewVisibilityCustomizations(); }
            set { SetGridViewVisibilityCustomizations(value); }
        }

        /// <summary>
        /// Indicates the operation group button index.
        /// </summary>
        /// <value>The group index value.</value>
        [XmlIgnore]
        public int GroupIndex
        {
            // A null field means no explicit index, and -1 is the sentinel for that state.
            // Example: for a print operation (default 4), setting -1 makes this return 4,
            // GroupIndexInternal return -1, and no groupIndex attribute is written. Setting 4
            // stores 4 explicitly, so the attribute is written even though it equals the default.
            get { return groupIndex ?? DefaultGroupIndex; }
            set { groupIndex = value == -1 ? (int?)null : value; }
        }

        /// <summary>
        /// Determines operation order in the group.
        /// </summary>
        /// <value>The order priority value.</value>
        [XmlIgnore]
        public int OrderPriority
        {
            // Uses the same -1 and null convention as GroupIndex. Example: for a rename operation
            // (default 3), setting 7 stores 7, and setting -1 clears it so reads return 3 again.
            get { return orderPriority ?? DefaultOrderPriority; }
            set { orderPriority = value == -1 ? (int?)null : value; }
        }

        /// <summary>
        /// Indicates whether the operation instance must be handled as persisted entity.
        /// The value specifies whether the operation instance must be serialized.
        /// </summary>
        /// <value>The <c>true</c> value means that the instance must be serialized, otherwise - <c>false</c>.</value>
        /// <seealso cref="AdmWebUIOperationsHolder.OperationsInternal"/>
        [XmlAttribute(AttributeName = "isPersisted")]
        public bool IsPersisted
        {
            get { return isPersisted; }
            set { isPersisted = value; }
        }

        /// <summary>
        /// Gets the type of the operation.
        /// </summary>
        /// <value>The operation type identifier.</value>
        [XmlIgnore]
        public abstract ADM_WEBUI_OPERATION_TYPE_ENUM OperationType { get; }
        #endregion

        public void PingIAdmWebUIOperation2()
        { }

        /// <summary>
        /// Gets operation type name.
        /// </summary>
        /// <returns>The operation type name.</returns>
        public override string ToString()
        {
            // The G format yields the enum member name, for example ADM_WEBUI_OPERATION_TYPE_PRINT
            // for a print operation.
            return OperationType.ToString("G");
        }

        #region Serialization
        /// <summary>
        /// Serialization twin of ObjectTypeVisibilityCustomizations, written as
        /// objectTypeVisibility with one add element per item. It returns the stored array itself,
        /// null included.
        /// </summary>
        [XmlArray("objectTypeVisibility", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(AdmWebUIOperationVisibilityObjectTypeCustomization))]
        public AdmWebUIOperationVisibilityObjectTypeCustomization[] ObjectTypeVisibilityCustomizationInternal
        {
            get { return objectTypeVisibilityCustomization; }
            set { objectTypeVisibilityCustomization = value; }
        }

        /// <summary>
        /// Grid view twin of the property above, written as gridViewVisibility with add items.
        /// Unlike the public getter, it does not turn null into an empty array.
        /// </summary>
        [XmlArray("gridViewVisibility", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", typeof(AdmWebUIOperationVisibilityGridViewCustomization))]
        public AdmWebUIOperationVisibilityGridViewCustomization[] GridViewVisibilityCustomizationInternal
        {
            get { return gridViewVisibilityCustomization; }
            set { gridViewVisibilityCustomization = value; }
        }

        /// <summary>
        /// Maps the null state to -1, and DefaultValue(-1) lets XmlSerializer omit the attribute in
        /// that case. When the attribute is absent on reading, the field stays null and GroupIndex
        /// falls back to the subclass default.
        /// </summary>
        [XmlAttribute("groupIndex"), System.ComponentModel.DefaultValue(-1)]
        public int GroupIndexInternal
        {
            get { return groupIndex ?? -1; }
            set { groupIndex = value; }
        }

        /// <summary>
        /// Same pattern as GroupIndexInternal, for the orderPriority attribute.
        /// </summary>
        [XmlAttribute("orderPriority"), System.ComponentModel.DefaultValue(-1)]
        public int OrderPriorityInternal
        {
            get { return orderPriority ?? -1; }
            set { orderPriority = value; }
        }
        private AdmWebUIOperationVisibilityObjectTypeCustomization[] objectTypeVisibilityCustomization;
        private AdmWebUIOperationVisibilityGridViewCustomization[] gridViewVisibilityCustomization;
        /// <summary>
        /// Null means no explicit value. Read through GroupIndex or OrderPriority to get the
        /// subclass default in that case.
        /// </summary>
        private int? groupIndex;
        private int? orderPriority;
        #endregion

        #region .NET Properties Accessor Methods
        private IAdmWebUIOperationVisibilityObjectTypeCustomization[] GetObjectTypeVisibilityCustomizations()
        {
            if (objectTypeVisibilityCustomization == null)
                return new IAdmWebUIOperationVisibilityObjectTypeCustomization[0];

            return objectTypeVisibilityCustomization.Cast<IAdmWebUIOperationVisibilityObjectTypeCustomization>().ToArray();
        }

        /// <summary>
        /// Null clears the list. Otherwise null entries are dropped and each remaining item is cast
        /// to the concrete class. An item of another implementation of the interface makes Cast
        /// throw InvalidCastException, and the stored list then stays unchanged. Example: [a, null,
        /// b] is stored as [a, b].
        /// </summary>
        private void SetObjectTypeVisibilityCustomizations(IAdmWebUIOperationVisibilityObjectTypeCustomization[] items)
        {
            if (items == null)
                objectTypeVisibilityCustomization = null;
            else
                objectTypeVisibilityCustomization = items.Where(item => item != null).Cast<AdmWebUIOperationVisibilityObjectTypeCustomization>().ToArray();
        }

        private IAdmWebUIOperationVisibilityGridViewCustomization[] GetGridViewVisibilityCustomizations()
        {
            if (gridViewVisibilityCustomization == null)
                return new IAdmWebUIOperationVisibilityGridViewCustomization[0];

            return gridViewVisibilityCustomization.Cast<IAdmWebUIOperationVisibilityGridViewCustomization>().ToArray();
        }

        /// <summary>
        /// Same null handling and filtering as SetObjectTypeVisibilityCustomizations, casting to
        /// the grid view class.
        /// </summary>
        private void SetGridViewVisibilityCustomizations(IAdmWebUIOperationVisibilityGridViewCustomization[] items)
        {
            if (items == null)
                gridViewVisibilityCustomization = null;
            else
                gridViewVisibilityCustomization = items.Where(item => item != null).Cast<AdmWebUIOperationVisibilityGridViewCustomization>().ToArray();
        }
        #endregion

        #region Abstract Members
        /// <summary>
        /// Group index used when no explicit one is stored. Each shown subclass returns a constant.
        /// </summary>
        protected abstract int DefaultGroupIndex { get; }

        /// <summary>
        /// Order priority used when no explicit one is stored. Each shown subclass returns a
        /// constant.
        /// </summary>
        protected abstract int DefaultOrderPriority { get; }
        #endregion
    }
}
