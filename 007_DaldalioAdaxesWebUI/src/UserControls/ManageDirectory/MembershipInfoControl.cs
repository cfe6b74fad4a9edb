namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Web.Script.Serialization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using ComponentArt.Web.UI;
    using Daldalio.Adaxes.Interop.Adsi.Cache;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.UI.Controls.ManageDirectory;
    using Daldalio.Adaxes.Web.UI.Core;
    using Daldalio.Adaxes.Web.Utils;
    using Resources;

    /// <summary>
    /// Represents the control for displaying and managing membership information, that is the object's membership
    /// in groups, or groups' member objects.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/UserControls/ManageDirectory/MembershipInfoControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.MembershipInfoControl")]
    public class MembershipInfoControl : ScriptUserControlBase, IMembershipInfoControl
    {
        #region internal types

        // describes an event context, which is data associated with an event
        private class EventContext
        {
            #region properties

            public EventType Type
            {
                get { return type; }
                set { type = value; }
            }

            public object Data
            {
                get { return data; }
                set { data = value; }
            }

            public bool IsMembershipInfoControl
            {
                get { return isMembershipInfoControl; }
                set { isMembershipInfoControl = value; }
            }

            #endregion

            #region data members

            EventType type;
            object data;
            bool isMembershipInfoControl;
            #endregion
        }

        // custom JavaScript converter for the event context
        private class EventContextConverter : JavaScriptConverter
        {
            #region constants

            // field names in JSON representation
            const string fieldType = "type";
            const string fieldData = "data";
            const string fieldMembershipInfoControl = "membershipInfoControl";

            #endregion

            #region properties

            public override IEnumerable<Type> SupportedTypes
            {
                get { return supportedTypes; }
            }

            #endregion

            #region JavaScriptConverter methods

            public override object Deserialize(
                IDictionary<string, object> dictionary,
                Type type,
                JavaScriptSerializer serializer)
            {
                if (dictionary == null)
                    throw new ArgumentNullException("dictionary");
                if (type == null)
                    throw new ArgumentNullException("type");
                if (serializer == null)
                    throw new ArgumentNullException("serializer");

                // Only EventContext is registered in SupportedTypes, so any other target type
                // means the converter was wired to the wrong serializer.
                if (type != typeof(EventContext))
                {
                    string message = String.Format(CultureInfo.CurrentCulture,
                        Strings.ErrorTypeNotSupportedTemplate, type.FullName);
                    throw new InvalidOperationException(message);
                }

                EventContext result = new EventContext();
                object value;
                // Each field is optional; a missing key leaves the default, so a context without
                // "type" reads as Unknown and one without the marker is ignored by OnLoad.
                if (dictionary.TryGetValue(fieldType, out value))
                    result.Type = (EventType)value;
                if (dictionary.TryGetValue(fieldData, out value))
                    result.Data = value;
                if (dictionary.TryGetValue(fieldMembershipInfoControl, out value))
                    result.IsMembershipInfoControl = (bool)value;

                return result;
            }

            /// <summary>
            /// The context only travels from client to server, so serialization is never needed.
            /// </summary>
            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                throw new NotSupportedException();
            }

            #endregion

            #region data members

            private static readonly Type[] supportedTypes = new Type[] { typeof(EventContext) };

            #endregion
        }

        // type of the event, which triggers an asynchronous hostback from the client side
        private enum EventType
        {
            Unknown = 0,
            /// <summary>
            /// Loads information for the current object; just like the reload event, the load event carries
            /// no event context.
            /// </summary>
            Load,
            /// <summary>
            /// Reloads information for the current object; the reload event carries no event context.
            /// </summary>
            Reload,
            /// <summary>
            /// Adds items (i.e. group members or groups) to the selection; this event should carry an array
            /// of the added items' ADSI paths in the event context.
            /// </summary>
            AddItems,
            /// <summary>
            /// Removes items (i.e. group members or groups) from the selection; this event should carry
            /// an array of the removed items' ADSI paths in the event context.
            /// </summary>
            RemoveItems,
            /// <summary>
            /// Denotes a general postback triggered by the grid; the event carries the grid's event context.
            /// </summary>
            GridEvent,
        }

        #endregion

        #region constants

        /// <summary>
        /// The name of the client-side callback function for this control that is called upon 
        /// the object selection.
        /// </summary>
        private const string callbackMethodName = "MembershipInfoControl_SelectObjectCallback";

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the search filter for the grid.
        /// </summary>
        /// <value>
        /// The search filter for the grid, or <c>null</c>.
        /// </value>
        public string GridSearchFilter
        {
            get { return ((DirectoryObjectGrid)UPanel.FindControl("Grid")).SearchFilter; }
            set { ((DirectoryObjectGrid)UPanel.FindControl("Grid")).SearchFilter = value; }
        }

        public Daldalio.Adaxes.Interop.Adsi.IAdmTop TargetObject
        {
            get { return targetObject; }
            set { targetObject = value; }
        }

        #endregion

        #region IMembershipInfoControl interface

        bool IMembershipInfoControl.ShowNested
        {
            get { return ShowNested; }
        }

        Daldalio.Adaxes.Interop.Adsi.IAdmTop IMembershipInfoControl.TargetObject
        {
            get { return TargetObject; }
        }

        #endregion

        #region Properties

        [UrlProperty]
        [DefaultValue("")]
        public string AddDialogUrl
        {
            get { return ViewStateAccessor.GetValue("AddDialogUrl", String.Empty); }
            set { ViewStateAccessor.SetValue("AddDialogUrl", value); }
        }

        public bool ForPrintView
        {
            get { return ViewStateAccessor.GetValue("ForPrintView", false); }
            set
            {
                ViewStateAccessor.SetValue("ForPrintView", value);
                if (value)
                    MakeForPrintView();
            }
        }

        public Daldalio.Adaxes.Web.UI.Controls.ManageDirectory.MembershipInfoType InfoType
        {
            get
            {
                return ViewStateAccessor.GetValue(
                        "InfoType", Daldalio.Adaxes.Web.UI.Controls.ManageDirectory.MembershipInfoType.MemberOf);
            }
            set { ViewStateAccessor.SetValue("InfoType", value); }
        }

        /// <summary>
        /// Gets or sets the message displayed when there are no objects.
        /// </summary>
        /// <value>
        /// The string containing the message displayed when there are no directory objects for the current grid.
        /// </value>
        public string NoObjectMessage
        {
            get { return Grid.NoObjectsMessage; }
            set { Grid.NoObjectsMessage = value; }
        }

        #endregion

        #region accessors

        protected bool ShowNested
        {
            get
            {
                // On a postback the checkbox has not yet been refreshed from posted data when this
                // is read, so the raw form value is checked; an unchecked box posts no field,
                // which is why null means false.
                if (Page.IsPostBack)
                {
                    // need access to the form instead
                    return Context.Request.Form[ShowNestedCheckBox.UniqueID] != null;
                }
                else
                    return ShowNestedCheckBox.Checked;
            }
        }

        private MembershipInfoPresenter Presenter
        {
            get
            {
                // The presenter kind is fixed on first use, so InfoType must be set before
                // anything touches Presenter; a later change of InfoType is not picked up.
                if (presenter == null)
                {
                    if (InfoType == Daldalio.Adaxes.Web.UI.Controls.ManageDirectory.MembershipInfoType.Member)
                        presenter = new MemberInfoPresenter(this);
                    else
                        presenter = new MemberOfInfoPresenter(this);
                }
                return presenter;
            }
        }

        public static JavaScriptSerializer Serializer
        {
            get
            {
                // The lazy init may run on several threads at once; CompareExchange keeps the
                // first instance published, and any extra instance built by a losing thread is
                // discarded.
                if (serializer == null)
                {
                    JavaScriptSerializer value = new JavaScriptSerializer();
                    value.RegisterConverters(new JavaScriptConverter[] { new EventContextConverter() });
                    System.Threading.Interlocked.CompareExchange(ref serializer, value, null);
                }
                return serializer;
            }
        }
        #endregion

        #region methods

        #region ScriptControl

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
                throw new ArgumentNullException("descriptor");

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddElementProperty("addButton", AddButton.ClientID);
            descriptor.AddProperty("addButtonClickReference",
                Page.ClientScript.GetPostBackEventReference(AddButton, String.Empty));

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // targetObject must be set before the script descriptor is built, otherwise this line
            // throws NullReferenceException.
            parameters.Add("path", targetObject.ADsPath);
            parameters.Add("callbackMethod", callbackMethodName);
            parameters.Add("membershipInfo", UrlBuilder.ConvertEnumToString(InfoType));
            // Example: AddDialogUrl "~/Add.aspx" resolves to an absolute path and gets path,
            // callbackMethod and membershipInfo appended as query parameters for the selection
            // dialog.
            descriptor.AddProperty("addItemDialogUrl", UrlBuilder.BuildUrl(ResolveUrl(AddDialogUrl), parameters));

            descriptor.AddElementProperty("contentPanel", ContentPanel.ClientID);
            descriptor.AddProperty("gridID", Grid.GridViewScriptControlID);
            descriptor.AddElementProperty("loadingPanel", LoadingPanel.ClientID);
            descriptor.AddElementProperty("removeButton", RemoveButton.ClientID);
            descriptor.AddProperty("selectObjectCallbackName", callbackMethodName);
            descriptor.AddElementProperty("showNestedCheckBox", ShowNestedCheckBox.ClientID);
            // The client writes the serialized event context into this hidden field and posts back
            // through updatePanelRefreshReference, which makes the field the postback source
            // checked in OnLoad.
            descriptor.AddProperty("stateHiddenFieldID", StateHiddenField.ClientID);
            descriptor.AddProperty("updatePanelRefreshReference",
                Page.ClientScript.GetPostBackEventReference(StateHiddenField, String.Empty));

            // strings not depended on the membership info
            descriptor.AddProperty(
                "unableOpenWindowPopupBlockerRes", ManageDirectoryStrings.UnableOpenWindowPopupBlocker);

            // strings depended on the membership info
            descriptor.AddProperty("removeItemConfirmationRes", Presenter.RemoveItemConfirmation);
            descriptor.AddProperty("removeItemsConfirmationRes", Presenter.RemoveItemsConfirmation);
        }

        #endregion

        #region UserControlBase

        protected override void InitLocalizationResources()
        {
            base.InitLocalizationResources();

            ShowNestedCheckBox.Text = Presenter.ShowNestedCheckBoxText;
        }

        #endregion

        #region ControlBase

        /// <summary>
        /// The state is the Pair written by SaveControlState; both methods must keep the same
        /// layout of base state first and search filter second.
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            if (savedState == null)
                return;

            Pair pair = (Pair)savedState;
            base.LoadControlState(pair.First);
            // The search filter is kept in control state so it survives postbacks even when view
            // state is disabled.
            GridSearchFilter = (string)pair.Second;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Without this registration ASP.NET does not call SaveControlState or
            // LoadControlState, and the grid search filter would be lost.
            Page.RegisterRequiresControlState(this);

            Grid.SetVisibleColumns("description");

            AddButton.Click += new EventHandler(AddButton_Click);
            RemoveButton.Click += new EventHandler(RemoveButton_Click);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The presenter must be loaded before any event below calls into it.
            Presenter.Load();

            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager == null)
            {
                string message = Strings.ErrorScriptManagerRequiredTemplate;
                message = ExceptionHelper.FormatMessage(message, typeof(ScriptManager).FullName);
                throw new InvalidOperationException(message);
            }

            // Only asynchronous postbacks carry an event context; full postbacks are handled by
            // the button click handlers.
            if (IsPostBack && scriptManager.IsInAsyncPostBack)
            {
                // check whether the postback was initiated by our related grid
                string sourceId = scriptManager.AsyncPostBackSourceElementID;
                string eventContextString = Request.Form[sourceId];
                if (!String.IsNullOrEmpty(eventContextString))
                {
                    EventContext eventContext;
                    try
                    {
                        // Any field value can arrive here, so content that is not valid JSON is
                        // expected and treated as foreign.
                        eventContext = Serializer.Deserialize<EventContext>(eventContextString);
                    }
                    catch (ArgumentException)
                    {
                        // failed to deserialize the context; assume the postback is not for us
                        eventContext = null;
                    }
                    catch (InvalidOperationException)
                    {
                        // the value is not a JSON object; assume the postback is not for us
                        eventContext = null;
                    }
                    catch (InvalidCastException)
                    {
                        // a field has an unexpected type; assume the postback is not for us
                        eventContext = null;
                    }

                    // The marker separates contexts meant for this control from other components
                    // on the page that also post JSON.
                    if (eventContext != null && eventContext.IsMembershipInfoControl)
                    {
                        // the event context has the required marker, so check the event type
                        if (eventContext.Type == EventType.Load)
                        {
                            // load the info and refresh the update panel to make its contents appear
                            Presenter.LoadMembershipInfo();
                            UPanel.Update();
                            // Returning skips the reload branch, so a Load event never resets
                            // paging.
                            return;
                        }

                        // A reload is accepted only from this control's own hidden field, so a
                        // marked context posted by the grid does not reset paging.
                        if (eventContext.Type == EventType.Reload && sourceId == StateHiddenField.UniqueID)
                        {
                            // the reload should reset the grid paging
                            Grid.PageIndex = 0;
                            Presenter.LoadMembershipInfo();
                        }
                    }
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Applied again before rendering so the print view holds even when the flag came back
            // from view state rather than through the setter.
            if (ForPrintView)
                MakeForPrintView();
        }

        protected override object SaveControlState()
        {
            Pair pair = new Pair(base.SaveControlState(), GridSearchFilter);
            return pair;
        }
        #endregion

        /// <summary>
        /// Non-string items are dropped silently and non-enumerable data yields an empty
        /// collection, so the presenter never gets null.
        /// </summary>
        private static ICollection<string> ConvertToStringCollection(object data)
        {
            IEnumerable enumerable = data as IEnumerable;
            if (enumerable == null)
                return new string[0];

            List<string> result = new List<string>();
            foreach (object item in enumerable)
            {
                string value = item as string;
                if (value != null)
                    result.Add(value);
            }
            return result;
        }

        private void MakeForPrintView()
        {
            Grid.ForPrintView = true;
            ButtonsPanel.Visible = false;
        }
        #endregion

        #region event handler

        // responds to the add button click
        private void AddButton_Click(object sender, EventArgs e)
        {
            // Both handlers read the context from the hidden field; an empty field means the
            // client sent no selection, and nothing is done.
            if (!Page.IsValid)
                return;
            if (String.IsNullOrEmpty(StateHiddenField.Value))
                return;

            // Unlike OnLoad, a malformed value here is not caught and propagates out of the
            // handler.
            EventContext eventContext = Serializer.Deserialize<EventContext>(StateHiddenField.Value);
            if (eventContext.Type == EventType.AddItems)
                Presenter.AddItems(ConvertToStringCollection(eventContext.Data));
        }

        // responds to the remove button click
        private void RemoveButton_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;
            if (String.IsNullOrEmpty(StateHiddenField.Value))
                return;

            EventContext eventContext = Serializer.Deserialize<EventContext>(StateHiddenField.Value);
            if (eventContext.Type == EventType.RemoveItems)
                Presenter.RemoveItems(ConvertToStringCollection(eventContext.Data));
        }

        #endregion

        #region Data members

        private Daldalio.Adaxes.Interop.Adsi.IAdmTop targetObject;

        private MembershipInfoPresenter presenter;

        protected System.Web.UI.WebControls.HiddenField StateHiddenField;
        protected System.Web.UI.WebControls.Panel LoadingPanel;
        protected System.Web.UI.WebControls.Panel ContentPanel;
        protected System.Web.UI.UpdatePanel UPanel;
        protected DirectoryObjectGrid Grid;
        protected System.Web.UI.WebControls.CheckBox ShowNestedCheckBox;
        protected System.Web.UI.WebControls.Panel ButtonsPanel;
        protected System.Web.UI.WebControls.Button AddButton;
        protected System.Web.UI.WebControls.Button RemoveButton;
        private static JavaScriptSerializer serializer;

        #endregion        
    }
}
