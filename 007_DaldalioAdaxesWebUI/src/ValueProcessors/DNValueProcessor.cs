using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
    /// <summary>
    /// DN value processor class.
    /// </summary>
    public class DNValueProcessor : ValueProcessor
    {
        /// <summary>
        /// Required script component types.
        /// </summary>
        static private readonly Type[] requiredScriptComponentTypes =
            new Type[] { typeof(DNEditor) };

        /// <summary>
        /// Edit control css class.
        /// </summary>
        private string editorCssClass;
        
        /// <summary>
        /// Dialog page url.
        /// </summary>
        private string dialogPage;

        /// <summary>
        /// Dialog title.
        /// </summary>
        private string dialogTitle;

        /// <summary>
        /// Selected types.
        /// </summary>
        private string[] objectTypes;
        /// <summary>
        /// This flag is set only by the five-argument constructor and is false otherwise.
        /// </summary>
        private bool domainRootIsRootDse;

        /// <summary>
        /// Initializes a new instance of the <see cref="DNValueProcessor"/> class.
        /// </summary>
        /// <param name="editorCssClass">Edit control css class.</param>
        /// <param name="dialogPage">Dialog page URL.</param>
        /// <param name="dialogTitle">Dialog title.</param>
        /// <param name="objectTypes">Object Selector selected types.</param>
        public DNValueProcessor(string editorCssClass, string dialogPage, string dialogTitle, params string[] objectTypes)
        {
            // Unlike DNEditorAdapter, this processor requires a non-empty CSS class as well.
            ExceptionHelper.ThrowIfNullOrEmpty(editorCssClass, "editorCssClass");
            ExceptionHelper.ThrowIfNullOrEmpty(dialogPage, "dialogPage");

            if (objectTypes == null)
            {
                throw new ArgumentNullException("objectTypes");
            }

            this.editorCssClass = editorCssClass;
            this.dialogPage = dialogPage;
            this.dialogTitle = dialogTitle;
            // The array is cloned so that later changes to the caller's array do not affect this
            // processor. The ObjectTypes setter below stores the array without a copy.
            this.objectTypes = (string[])objectTypes.Clone();
        }

        /// <summary>
        /// This constructor does the same checks as the four-argument one, then sets the root DSE
        /// flag.
        /// </summary>
        public DNValueProcessor(string editorCssClass, string dialogPage, string dialogTitle, string[] objectTypes, bool domainRootIsRootDse)
            : this(editorCssClass, dialogPage, dialogTitle, objectTypes)
        {
            this.domainRootIsRootDse = domainRootIsRootDse;
        }

        /// <summary>
        /// Server-side client value processor type name.
        /// </summary>
        protected override string ClientScriptTypeName
        {
            // This name has to match the client-side script type that receives the parameters
            // below.
            get { return "Daldalio.Adaxes.DNValueProcessor"; }
        }

        /// <summary>
        /// Gets the types of client components required for correct work of the value processor.
        /// </summary>
        /// <value>Collection of client component types.</value>
        protected override ICollection<Type> RequiredScriptComponentTypes
        {
            get { return requiredScriptComponentTypes; }
        }

        /// <summary>
        /// Creates the client script parameters.
        /// </summary>
        /// <returns>Dictionary of the client side parameters.</returns>
        protected override IDictionary<string, object> CreateClientScriptParameters()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Optional settings are added only when present, so the client sees a missing key
            // rather than an empty value.
            if (!String.IsNullOrEmpty(this.editorCssClass))
            {
                parameters.Add("editorCssClass", this.editorCssClass);
            }

            // The app-relative dialog URL is resolved against the page handling the current
            // request. This needs an active request whose handler is a Page.
            parameters.Add("dialogPage", ((Page)HttpContext.Current.Handler).ResolveClientUrl(this.dialogPage));
            parameters.Add("objectTypes", this.objectTypes);

            if (!string.IsNullOrEmpty(this.dialogTitle))
            {
                parameters.Add("dialogTitle", this.dialogTitle);
            }

            // The flag is sent only when true, so the client must treat a missing key as false.
            if (this.domainRootIsRootDse)
            {
                parameters.Add("domainRootIsRootDse", this.domainRootIsRootDse);
            }

            return parameters;
        }

        /// <summary>
        /// Creates the editor adapter.
        /// </summary>
        /// <returns>Instance of <see cref="DNEditorAdapter"/>.</returns>
        protected override IValueEditorAdapter CreateEditorAdapter()
        {
            return new DNEditorAdapter(this.editorCssClass, this.dialogPage, this.dialogTitle, this.objectTypes, this.domainRootIsRootDse);
        }

        /// <summary>
        /// Creates the search adapter.
        /// </summary>
        /// <returns>Instance of <see cref="DNEditorAdapter"/>.</returns>
        protected override IValueSearchAdapter CreateSearchAdapter()
        {
            // Editing and searching use the same adapter type with identical settings.
            return new DNEditorAdapter(this.editorCssClass, this.dialogPage, this.dialogTitle, this.objectTypes, this.domainRootIsRootDse);
        }

        /// <summary>
        /// Creates the viewer adapter.
        /// </summary>
        /// <returns>Instance of <see cref="DNViewerAdapter"/>.</returns>
        protected override IValueViewerAdapter CreateViewerAdapter()
        {
            return new DNViewerAdapter();
        }

        /// <summary>
        /// Edit control CSS class.
        /// </summary>
        public string EditorCssClass
        {
            get { return this.editorCssClass; }
            // The setters skip the constructor's null and empty checks. Values set here are used
            // as they are by later adapter creation and script parameters.
            set { this.editorCssClass = value; }
        }

        /// <summary>
        /// The dialog page to show.
        /// </summary>
        public string DialogPage
        {
            get { return this.dialogPage; }
            set { this.dialogPage = value; }
        }

        /// <summary>
        /// The dialog title text to show.
        /// </summary>
        public string DialogTitle
        {
            get { return this.dialogTitle; }
            set { this.dialogTitle = value; }
        }

        /// <summary>
        /// Object types to search.
        /// </summary>
        public string[] ObjectTypes
        {
            get { return this.objectTypes; }
            set { this.objectTypes = value; }
        }
    }
}
