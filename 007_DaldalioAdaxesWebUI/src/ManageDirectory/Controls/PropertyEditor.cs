/*
 * Maps a directory field name to the web control that edits it, and holds the behaviour those
 * controls share. Create looks the name up, ignoring case, in a table of factories that is built
 * on first use. Names not in the table go to a fallback factory, which reads the property's ADSI
 * type from the nearest service's schema and picks a DN, Boolean or general editor. Each editor
 * finds its enclosing DirectoryObjectFormView on first use and adds its CSS classes when its child
 * controls are built. At pre-render it can publish a client-side type name. The explicit interface
 * members forward to protected abstract members that subclasses implement.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Configuration;
    using System.Collections.Generic;
    using System.Security.Permissions;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Diagnostics.CodeAnalysis;
    using System.Web;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Interop.Adsi.Schema;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.ManageDirectory.Controls;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

    internal delegate void ValidatedDelegate(bool considerDataChanges, List<ValidationMessage> messages);

    /// <summary>
    /// Base class for object's property editors
    /// </summary>
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public abstract class PropertyEditor : PropertyTableRow, IPropertyEditor
    {
        /// <summary>
        /// Added by BuildCssClass after the base classes, so every editor built from this type
        /// carries it alongside whatever the row adds.
        /// </summary>
        private const string cssClass = "propEditor";
        private DirectoryObjectFormView parentFormView = null;
        /// <summary>
        /// Fallback factory with no extra CSS class, shared by every Create call whose field name
        /// has no entry in the well-known table.
        /// </summary>
        private static readonly SmartPropertyEditorFactory defaultEditorFactory = new SmartPropertyEditorFactory(null);
        /// <summary>
        /// Stays null until WkEditorFactories is first read, then holds the one table used by all
        /// later lookups.
        /// </summary>
        private static Dictionary<string, PropertyEditorFactory> wkEditorFactories = null;

        /// <summary>
        /// A null or empty name throws before any lookup. The table ignores case, so
        /// "USERACCOUNTCONTROL" finds the "userAccountControl" entry, while "department" finds
        /// nothing and falls back to the schema-driven default factory.
        /// </summary>
        public static PropertyEditor Create(string fieldName, bool forceUseSmartEditor)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(fieldName, "fieldName");

            PropertyEditorFactory factory;
            if (!WkEditorFactories.TryGetValue(fieldName, out factory))
                factory = defaultEditorFactory;

            // The current request's context is wrapped and handed to the factory; the
            // schema-driven factories use it to reach the nearest service, and the others ignore
            // it.
            IHttpContext httpContext = HttpContextImpl.GetCurrent(System.Web.HttpContext.Current);
            return factory.CreateEditor(fieldName, forceUseSmartEditor, httpContext);
        }

        /// <summary>
        /// Empty hook; subclasses override it to read their configuration parameters.
        /// </summary>
        public virtual void Configure(KeyValueConfigurationCollection parameters)
        { }

        /// <summary>
        /// Empty hook that subclasses override to clear their values.
        /// </summary>
        public virtual void ResetValues()
        { }

        /// <summary>
        /// Resolved on first read and cached in the field, so the parent walk runs once per
        /// instance when it succeeds; if no form view encloses the editor, every read throws.
        /// </summary>
        protected internal DirectoryObjectFormView ParentFormView
        {
            get
            {
                if (null == parentFormView)
                    parentFormView = FindParentFormView();
                return parentFormView;
            }
        }

        /// <summary>
        /// Kept in view state so the flag survives postbacks; reads false when it was never set.
        /// </summary>
        protected bool CanEditorBeRemoved
        {
            get { return ViewStateAccessor.GetValue<bool>("CanEditorBeRemoved", false); }
            set { ViewStateAccessor.SetValue<bool>("CanEditorBeRemoved", value); }
        }

        /// <summary>
        /// Null by default, which makes OnPreRender register nothing; a subclass returns a name to
        /// tag its client element with it.
        /// </summary>
        protected virtual string ClientSideTypeName
        {
            get { return null; }
        }

        /// <summary>
        /// The base call builds the cells first, so they exist before classes are added; the label
        /// is null-checked because it may be absent, while the two cells are used without a check.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            HtmlUtils.AddCssClass(PropertyNameCell, "form-cell form-nameCell");
            if (PropertyNameLabel != null)
            {
                HtmlUtils.AddCssClass(PropertyNameLabel, "fieldName");
            }
            HtmlUtils.AddCssClass(PropertyValuesCell, "form-cell form-ctrlCell");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registers a PropertyEditorType expando on the element with this editor's ClientID,
            // so client script can tell editor types apart; the final false means the value is not
            // encoded.
            if (null != ClientSideTypeName)
                ScriptManager.RegisterExpandoAttribute(this, this.ClientID, "PropertyEditorType", 
                    ClientSideTypeName, false);
        }

        /// <summary>
        /// Throws on a null builder, then appends propEditor after the classes the base adds.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
                throw new ArgumentNullException("cssClassBuilder");

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
        }

        protected abstract bool ContainsEditableControls
        {
            get;
        }

        protected abstract IList<string> AffectedPropertyNames
        {
            get;
        }

        /// <summary>
        /// Subclasses fill their controls from the property data, which is keyed by property name.
        /// </summary>
        protected abstract void DataBind(IDictionary<string, PropertyInfo> data);

        /// <summary>
        /// Subclasses return the changes read back from their controls.
        /// </summary>
        protected abstract PropertyModification[] GetModifications();

        #region IPropertyEditor Members

        /// <summary>
        /// These explicit implementations only forward to the protected members, so code outside
        /// the hierarchy reaches them through IPropertyEditor.
        /// </summary>
        IList<string> IPropertyEditor.AffectedPropertyNames
        {
            get { return AffectedPropertyNames; }
        }

        bool IPropertyEditor.CanEditorBeRemoved
        {
            get { return CanEditorBeRemoved; }
            set { CanEditorBeRemoved = value; }
        }

        bool IPropertyEditor.ContainsEditableControls
        {
            get { return ContainsEditableControls; }
        }

        void IPropertyEditor.DataBind(IDictionary<string, PropertyInfo> data)
        {
            DataBind(data);
        }

        PropertyModification[] IPropertyEditor.GetModifications()
        {
            return GetModifications();
        }

        #endregion

        /// <summary>
        /// If two threads both see null, each builds a table, but CompareExchange stores only the
        /// first one. Both then return the stored field, so all callers share one instance.
        /// </summary>
        private static Dictionary<string, PropertyEditorFactory> WkEditorFactories
        {
            get
            {
                if (wkEditorFactories == null)
                {
                    Dictionary<string, PropertyEditorFactory> factories = CreateWellKnownEditorFactories();
                    System.Threading.Interlocked.CompareExchange(ref wkEditorFactories, factories, null);
                };
                return wkEditorFactories;
            }
        }

        /// <summary>
        /// Keys compare ordinally and ignore case. Several names share a factory type with
        /// different classes; for example, "initials" and "homeDrive" both get the schema-driven
        /// factory with "smallEditor". The factories hold at most a CSS class string, so one
        /// instance serves every request.
        /// </summary>
        private static Dictionary<string, PropertyEditorFactory> CreateWellKnownEditorFactories()
        {
            return new Dictionary<string, PropertyEditorFactory>(StringComparer.OrdinalIgnoreCase)
                {
                    { "c", new CountryPropertyEditorFactory() },
                    { "initials", new SmartPropertyEditorFactory("smallEditor") },
                    { "userPrincipalName", new SmartPropertyEditorFactory("upnEditor") },
                    { "wkfield-showCreateMailboxForm", new MailWithMailboxCheckBoxPropertyEditorFactory() },
                    { "description", new ForcePropertyToBeSingleValuedFactory(null) },
                    { "unicodePwd", new UnicodePwdPropertyEditorFactory() },
                    { "userAccountControl", new AccountControlPropertyEditorFactory() },
                    { "logonHours", new SmartPropertyEditorFactory("logonHoursEditor") },
                    { "homeDrive", new SmartPropertyEditorFactory("smallEditor") },
                    { "groupType", new GroupTypePropertyEditorFactory() },
                    { "wkfield-principalCanJoinComputer", new PrincipalCanJoinComputerPropertyEditorFactory() },
                    { "wkfield-createComputerOptions", new CreateComputerOptionsPropertyEditorFactory() },
                    { "accountExpires", new AccountExpirePropertyEditorFactory() },
                    { "adm-ProtectedFromDeletion", new ProtectFromDeletionPropertyEditorFactory() },
                    { "managedBy", new ManagedByPropertyEditorFactory() }
                };
        }

        /// <summary>
        /// Walks from Parent up to the root, and the first DirectoryObjectFormView found wins, so
        /// with nested form views the nearest one is used. If none is found, it throws
        /// InvalidOperationException with a message naming this control's ID and the form view
        /// type.
        /// </summary>
        private DirectoryObjectFormView FindParentFormView()
        {
            for (Control parent = Parent; parent != null; parent = parent.Parent)
            {
                DirectoryObjectFormView formView = parent as DirectoryObjectFormView;
                if (formView != null)
                    return formView;
            }

            string errorMessage = ExceptionHelper.FormatMessage(global::Resources.Strings.ControlCanNotBeUsedTemplate,
                this.ID, typeof(DirectoryObjectFormView));
            throw new InvalidOperationException(errorMessage);
        }

        /// <summary>
        /// Each call builds a new editor. The field name, the force flag and the request context
        /// are passed to every factory, though most subclasses use only some of them.
        /// </summary>
        private abstract class PropertyEditorFactory
        {
            public abstract PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor, IHttpContext httpContext);
        }

        private class SmartPropertyEditorFactory : PropertyEditorFactory
        {
            /// <summary>
            /// Applied to the editor only when non-empty, so null keeps the editor's own default
            /// class.
            /// </summary>
            private string propertyEditorCssClass;

            public SmartPropertyEditorFactory(string propertyEditorCssClass)
            { this.propertyEditorCssClass = propertyEditorCssClass; }

            /// <summary>
            /// Looks the field up in the schema of the nearest service. A DN string gets
            /// DNPropertyEditor, a Boolean gets BooleanPropertyEditor, and any other type gets the
            /// general SmartPropertyEditor. The force flag is not consulted here.
            /// </summary>
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor, IHttpContext httpContext)
            {
                SmartPropertyEditor editor = null;
                IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(httpContext);
                try
                {
                    IAdmProperty property = AdsiSchemaHelper.GetPropertyByName(service.Schema, fieldName);
                    ADSTYPEENUM fieldType = AdsiSchemaHelper.GetPropertyAdsType(property);
                    switch (fieldType)
                    {
                        case ADSTYPEENUM.ADSTYPE_DN_STRING:
                            editor = new DNPropertyEditor();
                            break;
                        case ADSTYPEENUM.ADSTYPE_BOOLEAN:
                            editor = new BooleanPropertyEditor();
                            break;
                        default:
                            break;
                    }
                }
                // schema property not found
                catch (System.Runtime.InteropServices.COMException)
                { }
                
                // Still null when the type was neither DN nor Boolean, or when the schema lookup
                // threw a COMException that was swallowed; either way the general editor is used.
                if (editor == null)
                    editor = new SmartPropertyEditor();

                // Every editor from this factory is bound to the requested field name, including
                // the fallback.
                editor.PropertyName = fieldName;

                if (false == String.IsNullOrEmpty(propertyEditorCssClass))
                    editor.CssClass = propertyEditorCssClass;

                return editor;
            }
        }

        /// <summary>
        /// Ignores all arguments and sets no PropertyName on the new editor.
        /// </summary>
        private class CountryPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                CountryPropertyEditor editor = new CountryPropertyEditor();
                return editor;
            }
        }

        /// <summary>
        /// Ignores all arguments and returns a new editor each call.
        /// </summary>
        private class MailWithMailboxCheckBoxPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                ShowCreateMailboxFormPropertyEditor editor = new ShowCreateMailboxFormPropertyEditor();
                return editor;
            }
        }

        /// <summary>
        /// Reuses the schema-driven choice, then marks the editor single-valued; for "description",
        /// the schema type still picks the editor class.
        /// </summary>
        private class ForcePropertyToBeSingleValuedFactory : SmartPropertyEditorFactory
        {
            public ForcePropertyToBeSingleValuedFactory(string propertyEditorCssClass)
                : base(propertyEditorCssClass)
            { }

            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                SmartPropertyEditor editor = base.CreateEditor(fieldName, forceUseSmartEditor,
                    httpContext) as SmartPropertyEditor;
                // A null result from the cast is passed back unchanged instead of being marked.
                if (editor == null)
                    return editor;
                editor.ForcePropertyBeSingleValue = true;
                return editor;
            }
        }

        /// <summary>
        /// Binds the editor to the requested field name.
        /// </summary>
        private class UnicodePwdPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor, 
                IHttpContext httpContext)
            {
                return new UnicodePwdPropertyEditor() { PropertyName = fieldName };
            }
        }

        /// <summary>
        /// With the force flag, a general editor is returned. Its property name is fixed to the
        /// schema spelling rather than copied from fieldName, so a lookup of "USERACCOUNTCONTROL"
        /// still yields "userAccountControl". Without the flag, the dedicated editor is returned
        /// with the accountOptionsEditor class.
        /// </summary>
        private class AccountControlPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor, 
                IHttpContext httpContext)
            {
                if (forceUseSmartEditor)
                    return new SmartPropertyEditor { PropertyName = "userAccountControl" };
                else
                    return new AccountControlPropertyEditor()
                    {
                        CssClass = "accountOptionsEditor"
                    };
            }
        }

        /// <summary>
        /// Same split as the account control factory: the force flag gives a general editor bound
        /// to "groupType", otherwise a dedicated editor with no name or class set here.
        /// </summary>
        private class GroupTypePropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                if (forceUseSmartEditor)
                    return new SmartPropertyEditor { PropertyName = "groupType" };
                else
                {
                    var editor = new GroupTypePropertyEditor();
                    return editor;
                }
            }
        }

        /// <summary>
        /// Ignores all arguments and returns a new editor each call.
        /// </summary>
        private class PrincipalCanJoinComputerPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                PrincipalCanJoinComputerPropertyEditor editor = new PrincipalCanJoinComputerPropertyEditor();
                return editor;
            }
        }

        /// <summary>
        /// Ignores all arguments; only the CSS class is set on the new editor.
        /// </summary>
        private class CreateComputerOptionsPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                return new CreateComputerOptionsPropertyEditor()
                {
                    CssClass = "createComputerOptionsEditor"
                };
            }
        }

        /// <summary>
        /// Sets both the requested field name and the accountExpiresEditor class.
        /// </summary>
        private class AccountExpirePropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                return new AccountExpirePropertyEditor()
                {
                    PropertyName = fieldName,
                    CssClass = "accountExpiresEditor"
                };
            }
        }

        /// <summary>
        /// Ignores all arguments and returns a new editor each call.
        /// </summary>
        private class ProtectFromDeletionPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor, 
                IHttpContext httpContext)
            {
                ProtectFromDeletionPropertyEditor editor = new ProtectFromDeletionPropertyEditor();
                return editor;
            }
        }

        /// <summary>
        /// Ignores all arguments and returns a new editor each call.
        /// </summary>
        private class ManagedByPropertyEditorFactory : PropertyEditorFactory
        {
            public override PropertyEditor CreateEditor(string fieldName, bool forceUseSmartEditor,
                IHttpContext httpContext)
            {
                return new ManagedByPropertyEditor();
            }
        }
    }

}
