/*
 * Provides the shared ASP.NET life cycle for the web interface's pages. In PreInit and
 * InitializeCulture it applies the signed-in user's theme and culture, keeping any failure in
 * postponedException so that OnLoad can rethrow it once errors can be shown. OnInit collects
 * stylesheets through the virtual BuildRequiredCssFilesCollection chain and may turn on
 * ScriptManager history. OnLoad checks that the component is enabled and the runtime version, and
 * turns off caching; OnPreRender adds scripts and a client bootstrap control, and Render compacts
 * the full-page HTML. Unhandled errors go from OnError to the first matching handler in an ordered
 * chain, and a lazily built QueryStringStateManager carries the registered clients' state in URLs
 * and history points.
 */
namespace Daldalio.Adaxes.Web.UI.Common.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Authentication;
    using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.Common.Controls;
    using Daldalio.Adaxes.Web.Common.Pages;
    using Daldalio.Adaxes.Web.Configuration;
    using Daldalio.Adaxes.Web.Script;
    using Daldalio.Adaxes.Web.UI.Common.MasterPages;
    using Daldalio.Adaxes.Web.Utils;
    using global::Resources;
    using Control = System.Web.UI.Control;
    using AuthenticationType = Daldalio.Adaxes.Web.Security.AuthenticationType;
    using SelectNearestServiceException = Daldalio.Adaxes.Adsi.SelectNearestServiceException;
    using UserIdentity = Daldalio.Adaxes.Web.Security.UserIdentity;

    /// <summary>
    /// Represents the base class for all pages.
    /// </summary>
    /// <remarks>This class implements <see cref="IPage"/> interface.</remarks>
    public abstract class PageBase : Page, IPage
    {
        #region Fileds

        /// <summary>
        /// Null until RequiredScriptReferences is first read, which fills it, so
        /// BuildRequiredScriptCollection runs at most once for each page instance.
        /// </summary>
        private ICollection<ScriptReference> requiredScriptReferences;

        /// <summary>
        /// Exception which occurs during this page lifetime.
        /// It will be raised later, when the page will be ready to process exception.
        /// See <see cref="OnLoad"/> and <see cref="InitializeCulture"/> methods for details.
        /// </summary>
        private Exception postponedException;

        /// <summary>
        /// Manages serialization of various client objects to query string(if any) and vice versa.
        /// Client of this object should register itself by calling <see cref="RegisterRequiresQueryStringState"/> method and implementing
        /// <see cref="IQueryStringStateClient"/> interface.
        /// </summary>
        private QueryStringStateManager queryStringStateManager;

        /// <summary>
        /// Determines whether using asynchronous navigation is allowed on this page.
        /// </summary>
        private bool enableAsyncNavigation;

        #endregion

        #region Fields

        /// <summary>
        /// Matches whitespace and line breaks between tags in the rendered output.
        /// </summary>
        private static Regex removeSpacesRegexp = new Regex(@">\s*\r\n\s*<", RegexOptions.Multiline | RegexOptions.Compiled);

        /// <summary>
        /// Matches the boundary between two adjacent inline script blocks in the rendered output.
        /// </summary>
        private static Regex removeScriptTagsForOpera = new Regex(@"//\]\]>\s*</script>\s*<script type=""text/javascript"">\s*//<!\[CDATA\[", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
        #endregion

        #region IPage Members

        bool IPage.IsPostBack
        {
            get { return IsPostBack; }
        }

        bool IPage.IsInAsyncPostBack
        {
            // Goes through the ScriptManager property, so it throws InvalidOperationException when
            // the page has no ScriptManager.
            get { return ScriptManager.IsInAsyncPostBack; }
        }

        string IPage.AsyncPostBackSourceElementID
        {
            get { return ScriptManager.AsyncPostBackSourceElementID; }
        }

        bool IPage.IsValid
        {
            get { return IsValid; }
        }

        string IPage.Title
        {
            get { return Title; }
            set { Title = value; }
        }

        /// <summary>
        /// Gets the URL for this page.
        /// </summary>
        /// <value>
        /// URL to this page.
        /// </value>
        public string Url
        {
            get
            {
                // Builds a fresh URL on every read: the app-relative path of the current page plus
                // whatever each registered client writes. SaveState gets false here, while
                // AddHistoryPoint passes true.
                NameValueCollection stateParams = new NameValueCollection();
                QueryStringStateManager.SaveState(stateParams, false);
                return UrlBuilder.BuildUrl(this.Request.AppRelativeCurrentExecutionFilePath, stateParams);
            }
        }

        /// <summary>
        /// Displays <see cref="BatchOperationResult"/> result of an operation on a page.
        /// </summary>
        ///
        /// <param name="batchOperationResult">
        /// Result of a performed batch operation.
        /// </param>
        public virtual void DisplayResult(BatchOperationResult batchOperationResult)
        {
            // Results can only be shown under a BaseMasterPage; any other master page, or none,
            // raises NotSupportedException.
            var masterPage = this.Master as BaseMasterPage;

            if (masterPage == null)
            {
                throw new NotSupportedException();
            }

            masterPage.DisplayResult(batchOperationResult);
        }

        /// <summary>
        /// Displays <see cref="OperationResult"/> result of an operation on a page.
        /// </summary>
        /// 
        /// <param name="operationResult">
        /// Result of a performed operation.
        /// </param>
        public virtual void DisplayResult(OperationResult operationResult)
        {
            var masterPage = this.Master as BaseMasterPage;
            if (masterPage == null)
            {
                throw new NotSupportedException();
            }

            masterPage.DisplayResult(operationResult);
        }

        IControl IPage.LoadControl(string controlPath)
        {
            // The cast throws InvalidCastException if the loaded user control does not implement
            // IControl.
            return (IControl) LoadControl(controlPath);
        }

        /// <summary>
        /// Registers a client to save/load its state to/from the query string.
        /// </summary>
        ///
        /// <param name="client">
        /// Client to register.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// <paramref name="client"/> is invalid (<c>null</c>).
        /// </exception>
        public void RegisterRequiresQueryStringState(IQueryStringStateClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            // The first call creates the manager from Request.QueryString, so registration needs a
            // live request.
            QueryStringStateManager.RegisterClient(client);
        }

        IHttpContext IControl.Context
        {
            // Wraps the ASP.NET context in the IHttpContext abstraction that the shared helpers
            // and error handlers take.
            get { return HttpContextImpl.GetCurrent(this.Context); }
        }

        IPage IControl.Page
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// The web interface has no Global.asax: the global resource lookup that 019's
        /// configuration helpers use is set here, once, before the first page is built.
        /// </summary>
        static PageBase()
        {
            GlobalResourceRetriever.Instance = new Daldalio.Adaxes.Web.UI.Utils.HttpContextGlobalResourceRetriever();
        }

        #region Events

        protected override void OnInit(EventArgs e)
        {
            // CSS references are added before base.OnInit raises the Init event. AddCssFiles calls
            // the virtual BuildRequiredCssFilesCollection, so subclass overrides such as
            // MyObjectsPage adding Skeleton.Master.css run at this point.
            AddCssFiles();
            base.OnInit(e);

            // Runs before the history check because it sets EnableAsyncNavigation to false for
            // Opera, which keeps history off for that browser.
            EnsureBrowseIsCompatible();

            if (EnableAsyncNavigation)
            {
                EnableScriptManagerHistory();
            }
        }

        /// <summary>
        /// Kept out of OnInit: Mono's ScriptManager has no history members, and a method that
        /// names them fails as a whole when it is first run there.
        /// </summary>
        private void EnableScriptManagerHistory()
        {
            ScriptManager scriptManager = this.ScriptManager;
            // With EnableSecureHistoryState set to false, ScriptManager writes history state into
            // the URL without encrypting it.
            scriptManager.EnableHistory = true;
            scriptManager.EnableSecureHistoryState = false;

            // The handler restores the registered clients' state when the browser moves between
            // history points created by AddHistoryPoint.
            scriptManager.Navigate += new EventHandler<HistoryEventArgs>(ScriptManager_Navigate);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Errors caught in InitializeTheme or InitializeCulture are rethrown here, after
            // base.OnLoad, so that they pass through OnError and the handler chain. Only the first
            // of them is kept.
            if (this.postponedException != null)
            {
                throw postponedException;
            }

            // May redirect, or throw HTTP 404, before localization and the cache headers are set
            // up.
            EnsurePageComponentIsEnabled();

            InitLocalizationResources();

            // Rendering is refused on a runtime older than the 4.x CLR that the site is built for.
            if (Environment.Version.Major < 4)
            {
                throw new FatalErrorException(Strings.ErrorIncorrectFrameworkVersion)
                      {
                          DescriptionHtml = Strings.ErrorIncorrectFrameworkVersionDescription,
                      };
            }
            
            // Ensure there is not IE Cache issues with IFRAME tag (i.e. client side reloading of the same URL show old page and loosing old URL parameters)
            this.Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(-1D));
            // An expiry one minute in the past, together with no-cache and no-store, keeps
            // browsers and proxies from reusing an earlier copy of the page.
            this.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            this.Response.Cache.SetNoStore();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Reading the property triggers the one-time BuildRequiredScriptCollection call. The
            // default implementation adds nothing, so then the loop is skipped.
            ICollection<ScriptReference> scriptReferences = this.RequiredScriptReferences;
            if (scriptReferences != null
                && scriptReferences.Count > 0)
            {
                ScriptManager scriptManager = this.ScriptManager;
                foreach (ScriptReference scriptReference in scriptReferences)
                {
                    scriptManager.Scripts.Add(scriptReference);
                }
            }

            // A control added during PreRender catches up to this stage, so its OnPreRender still
            // runs in this pass and registers the client scripts. It is added on every request,
            // async postbacks included.
            this.Page.Form.Controls.Add(new ClientSideApplicationExtender());
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            // Unless the web interface configuration allows iframe embedding, X-Frame-Options DENY
            // tells browsers not to show the page inside any frame.
            if (!WebInterfaceSection.ReadOnlyInstance.AllowIFrameEmbedding)
            {
                this.Response.AddHeader("X-Frame-Options", "DENY");
            }

            ScriptManager scriptManager = ScriptManager;
            // Partial-page responses go to the base renderer unchanged: no whitespace compaction,
            // no script merging, no IE header.
            if (scriptManager.IsInAsyncPostBack)
            {
                base.Render(writer);
                return;
            }

			if(this.Request.Browser.IsBrowser("IE"))
    		{
                this.Response.AddHeader("X-UA-Compatible", "IE=edge");
			}

			// The whole page is rendered into an in-memory buffer first, so its text can be
			// rewritten before anything reaches the real writer.
			using (var innerWriter = new HtmlTextWriter(new StringWriter(CultureInfo.InvariantCulture)))
            {
                base.Render(innerWriter);
                string htmlRenderingResult = innerWriter.InnerWriter.ToString();
                // Collapses whitespace between tags only where it contains a CRLF. For example
                // "</p>\r\n  <div>" becomes "</p><div>", while "</b> <i>" with just a space stays
                // as it is.
                htmlRenderingResult = removeSpacesRegexp.Replace(htmlRenderingResult, "><");
				if(this.Request.Browser.IsBrowser("Opera") || this.Request.Browser.IsBrowser("IE"))
				{
					// Deleting the closing CDATA marker, the </script>, the next <script
					// type="text/javascript"> and its opening CDATA marker merges adjacent inline
					// blocks into one script element. This is done for IE as well as Opera.
					htmlRenderingResult = removeScriptTagsForOpera.Replace(htmlRenderingResult, "");
				}
                
                // Trim removes leading and trailing whitespace from the whole document before it
                // is written.
                writer.Write(htmlRenderingResult.Trim());
            }
        }

        protected override void OnError(EventArgs e)
        {
            base.OnError(e);
            // The last error is read after base.OnError, so handlers attached to the page's Error
            // event run first.
            Exception exception = Server.GetLastError();
            ScriptManager scriptManager;
            try
            {
                // The property throws InvalidOperationException when the page has no
                // ScriptManager, for example when the error came before one was created. That case
                // is treated like a full request.
                scriptManager = this.ScriptManager;
            }
            catch (InvalidOperationException)
            {
                scriptManager = null;
            }

            // Errors during an async postback are left set for the ASP.NET AJAX error path. All
            // others are cleared and sent through HandleException, which normally transfers to the
            // error page or redirects.
            if (scriptManager == null || !scriptManager.IsInAsyncPostBack)
            {
                Server.ClearError();
                HandleException(exception);
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // ASP.NET accepts Page.Theme only up to PreInit, so the theme must be applied here and
            // not later.
            this.InitializeTheme();
        }

        #endregion

        #region Methods

        protected override void InitializeCulture()
        {
            // Anonymous requests keep the default culture and never load user settings.
            if (!User.Identity.IsAuthenticated)
            {
                return;
            }

            try
            {
                // CurrentUserCulture loads the stored user settings; a null culture leaves Culture
                // and UICulture as they are.
                CultureInfo cultureInfo = this.CurrentUserCulture;
                if (cultureInfo != null)
                {
                    Page.Culture = cultureInfo.Name;
                    Page.UICulture = cultureInfo.Name;
                }
            }
            catch (Exception exception)
            {
                // The page cannot show errors yet, so the first exception is kept for OnLoad to
                // rethrow and any later one is dropped.
                if (this.postponedException == null)
                {
                    this.postponedException = exception;
                }
            }
        }

        public void AddHistoryPoint()
        {
            // A history point is added only during an async postback with async navigation on. The
            // state saved with true is what ScriptManager_Navigate later passes back to
            // LoadAsyncNavigationState.
            if (EnableAsyncNavigation && this.ScriptManager.IsInAsyncPostBack)
            {
                NameValueCollection asyncNavParams = new NameValueCollection();
                QueryStringStateManager.SaveState(asyncNavParams, true);
                ScriptManager.AddHistoryPoint(asyncNavParams, Title);
            }
        }

        protected virtual void BuildRequiredScriptCollection(ICollection<ScriptReference> references)
        {
            // Default implementation is empty route method.
            return;
        }

        /// <summary>
        /// Overrides call base before adding their own files, as MyObjectsPage and
        /// SelectObjectPageBase do, which puts ancestor stylesheets first in the list.
        /// </summary>
        protected virtual void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
            // Default implementation is empty route method.
            return;
        }

        protected virtual void EnsurePageComponentIsEnabled()
        {
            // When the component is disabled, PageUrl picks a preferred page to send the user to.
            // If it returns null the request fails with HTTP 404; otherwise Response.Redirect with
            // one argument ends the response, so OnLoad goes no further.
            if (!this.IsPageComponentEnabled)
            {
				string preferredPage = PageUrl.GetPreferredPageForRedirection(null,HttpContextImpl.GetCurrent(this.Context));
                if (preferredPage == null)
                {
                    throw new HttpException(404, Strings.PageIsDisabled);
                }
                else
                {
                    Response.Redirect(preferredPage);
                }
            }
        }

        /// <summary>
        /// Each subclass decides this: MyObjectsPage reads its configuration element, and
        /// SelectObjectPageBase always returns true.
        /// </summary>
        protected abstract bool IsPageComponentEnabled { get; }

        protected virtual void InitLocalizationResources()
        {
            // Default implementation is empty route method.
            return;
        }

        protected virtual void InitializeTheme()
        {
            // Anonymous users keep the default theme.
            if (!User.Identity.IsAuthenticated)
            {
                return;
            }

            try
            {
                // Session may be null, for instance when session state is turned off for the page;
                // then the default theme stays.
                if (this.Session != null)
                {
                    IHttpContext context = HttpContextImpl.GetCurrent(this.Context);
                    var userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
                    UserUISettings settings = userInfo.LoadUserSettings(context);                    
                    // The saved theme is applied only when its name is non-empty and
                    // ThemeUtils.DoesThemeExist accepts it for the physical application path. An
                    // empty or unknown name keeps the default theme.
                    if (!string.IsNullOrEmpty(settings.ColorTheme) 
                        && ThemeUtils.DoesThemeExist(settings.ColorTheme, Request.PhysicalApplicationPath))
                    {
                        Theme = settings.ColorTheme;
                    }
                }
            }
            catch (Exception exception)
            {
                // As in InitializeCulture, only the first failure is kept for OnLoad.
                if (this.postponedException == null)
                {
                    this.postponedException = exception;
                }
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Must be true before OnInit for ScriptManager history to be switched on.
        /// EnsureBrowseIsCompatible clears it for Opera during OnInit, before that check is made.
        /// </summary>
        public virtual bool EnableAsyncNavigation
        {
            get { return this.enableAsyncNavigation;}
            set { this.enableAsyncNavigation = value; }
        }

        protected ICollection<ScriptReference> RequiredScriptReferences
        {
            get
            {
                if (this.requiredScriptReferences == null)
                {
                    this.requiredScriptReferences = new List<ScriptReference>();
                    this.BuildRequiredScriptCollection(this.requiredScriptReferences);
                }
                return this.requiredScriptReferences;
            }
        }

        protected ScriptManager ScriptManager
        {
            get
            {
                // Looks up the page's ScriptManager on every access; a page without one gets
                // InvalidOperationException, which OnError catches.
                ScriptManager result = ScriptManager.GetCurrent(this.Page);
                if (result == null)
                {
                    string message = ExceptionHelper.FormatMessage(
                        Strings.ErrorScriptManagerRequiredTemplate,
                        typeof(ScriptManager).FullName);
                    throw new InvalidOperationException(message);
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the culture chosen by the current user.
        /// </summary>
        /// <value>
        /// Culture of the current user, or <c>null</c> if the user is not authenticated.
        /// </value>
        protected virtual CultureInfo CurrentUserCulture
        {
            get
            {
                IIdentity identity = this.Context.User.Identity;
                // Returns null for anonymous users, although InitializeCulture already checks
                // authentication before calling this.
                if (!identity.IsAuthenticated)
                {
                    return null;
                }

                IHttpContext context = HttpContextImpl.GetCurrent(this.Context);
                AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);                
                UserUISettings settings = userInfo.LoadUserSettings(context);

				return settings.CultureInfo;
			}
        }

        private QueryStringStateManager QueryStringStateManager
        {
            get
            {
                // Created on first use from the request's query string, so every client registered
                // during the request shares one manager.
                if (null == queryStringStateManager)
                {
                    queryStringStateManager = new QueryStringStateManager(Request.QueryString);
                }
                
                return queryStringStateManager;
            }
        }

        private void HandleException(Exception exception)
        {
            // A null exception, meaning there was no last error, is ignored.
            if (exception == null)
            {
                return;
            }

            // Order is important !
            ErrorHandler[] errorHandlers =
                new ErrorHandler[]
                    {
                        new SelectNearestServiceErrorHandler(this),
                        new ServiceIsUnavailableErrorHandler(this),
                        new LogonFailedErrorHandler(this),
                        new PasswordMustBeChangedErrorHandler(this),
                        new DefaultErrorHandler(this),
                    };
            // Handlers are tried in array order and only the first whose CanHanle returns true
            // runs, so DefaultErrorHandler must stay last. For example, a FatalErrorException
            // wrapping a ServiceUnavailableException fails the first check, which looks at the raw
            // exception, then is unwrapped and taken by ServiceIsUnavailableErrorHandler.
            for (int i = 0; i < errorHandlers.Length; i++)
            {
                ErrorHandler errorHandler = errorHandlers[i];
                if (errorHandler.CanHanle(exception))
                {
                    errorHandler.Handle(exception);
                    return;
                }
            }
        }

        private void AddCssFiles()
        {
            // Starts empty, is filled by the virtual build chain, and is then passed to
            // CssReferencesBuilder, which adds the references to this page.
            List<string> requiredCssClasses = new List<string>();
            this.BuildRequiredCssFilesCollection(requiredCssClasses);
            CssReferencesBuilder.AddCssReferences(this, requiredCssClasses);
        }

        private void EnsureBrowseIsCompatible()
        {
            // When forms authentication reports that cookies are not supported, a
            // FatalErrorException stops page initialization and reaches OnError.
            if (!FormsAuthentication.CookiesSupported)
            {
                throw new FatalErrorException(Strings.ErrorEnableCookieTitle)
                      {
                          DescriptionHtml = Strings.ErrorEnableCookieDescription,
                      };
            }

            if (this.Request.Browser.IsBrowser("Opera"))
            {
                this.EnableAsyncNavigation = false;
            }
        }

        private void ScriptManager_Navigate(object sender, HistoryEventArgs e)
        {
            // State is restored only for history navigation that happens inside an async postback.
            ScriptManager scriptManager = (ScriptManager)sender;
            if (scriptManager.IsNavigating
                && scriptManager.IsInAsyncPostBack)
            {
                this.QueryStringStateManager.LoadAsyncNavigationState(e.State);
            }
        }
        
        #endregion

        /// <summary>
        /// Nested control that OnPreRender adds to the form. It registers the form-submit hook and
        /// the client-side Paths object.
        /// </summary>
        private class ClientSideApplicationExtender : System.Web.UI.Control
        {
            protected override void  OnPreRender(EventArgs e)
            {
                base.OnPreRender(e);

                // The submit statement cancels the form submission by returning false only when
                // the client function Daldalio$Adaxes$_onFormSubmitting returns false.
                ScriptManager.RegisterOnSubmitStatement(
                    this.Page,
                    typeof(ClientSideApplicationExtender),
                    "ClientSideFormSubmitNotifier",
                    @"if (Daldalio$Adaxes$_onFormSubmitting != undefined && Daldalio$Adaxes$_onFormSubmitting() == false) {return false;}");

                StringBuilder script = new StringBuilder(string.Empty);

                script.Append(@"Type.registerNamespace('Daldalio.Adaxes');");

                script.Append("Daldalio.Adaxes.Paths = {");
                // For example, from a page at ~/Default.aspx, "~/Images/" resolves to "Images/",
                // the trailing slash is trimmed to give "Images", and the result is escaped before
                // it is placed in quotes.
                script.AppendFormat("Images: \"{0}\"", JavaScriptUtils.EscapeString(this.GetClientSideUrl("~/Images/"), false));
                script.Append("};");

                // Registered under a fixed type and key, so registering it again in the same
                // request has no effect; true wraps the code in script tags.
                ScriptManager.RegisterStartupScript(this.Page, typeof(ClientSideApplicationExtender), "ClientSidePaths", script.ToString(), true);
            }

            private string GetClientSideUrl(string url)
            {
                // TrimEnd removes every trailing slash, not just one.
                return this.ResolveClientUrl(url).TrimEnd('/');
            }
        }
  
        #region Private classes

        /// <summary>
        /// Encapsulates exception handing.
        /// </summary>
        private abstract class ErrorHandler
        {
            #region Fields

            /// <summary>
            /// Page which can handle error.
            /// </summary>
            private readonly PageBase page;
            #endregion

            #region Constructors

            /// <summary>
            /// Initializes a new instance of a subclass <see cref="ErrorHandler"/> 
            /// class with the specified page that can handle exception.
            /// </summary>
            /// <param name="page">Page which can handle exception.</param>
            protected ErrorHandler(PageBase page)
            {
                // Handlers reach Context, Server and the current user through this page reference.
                this.page = page;
            }

            #endregion

            #region Properties

            /// <summary>
            /// Gets page that can handle exception.
            /// </summary>
            protected PageBase Page
            {
                get { return this.page; }
            }

            #endregion

            #region Methods

            /// <summary>
            /// Defines whether the handler can handle the <paramref name="exception"/>.
            /// </summary>
            /// <param name="exception">Exception to handle.</param>
            /// <returns><c>true</c> if the handler can handle the exception; otherwise <c>false</c>.</returns>
            public abstract bool CanHanle(Exception exception);

            /// <summary>
            /// Handles the <paramref name="exception"/>. That is it logs the exception
            /// and transfers the request to the error page.
            /// </summary>
            /// <param name="exception">Exception to handle.</param>
            public virtual void Handle(Exception exception)
            {
                // The base path logs the exception at Information level, wrapped in a
                // FatalErrorException, and then displays the original exception.
                FatalErrorException wrapper = new FatalErrorException(Strings.UnhandledException, exception);
                Logger.Log(MessageType.Information, wrapper);
                this.DisplayException(exception);
            }

            protected void DisplayException(Exception exception)
            {
                // AddError makes the exception available to Error.aspx, and Server.Transfer runs
                // that page in the same request without changing the browser URL.
                this.Page.Context.AddError(exception);
                this.Page.Server.Transfer("~/Error.aspx");
            }

            #endregion

            protected static Exception ExtractRealException(Exception originalException)
            {
                // Only one level of wrapping is removed. A non-FatalErrorException, or one with no
                // inner exception, is returned as it is.
                FatalErrorException wrapper = (originalException as FatalErrorException);
                if (wrapper != null
                    && wrapper.InnerException != null)
                {
                    return wrapper.InnerException;
                }

                return originalException;
            }
        }

        /// <summary>
        /// The default error handler.
        /// </summary>
        private class DefaultErrorHandler : ErrorHandler
        {
            public DefaultErrorHandler(PageBase page) : base(page)
            {
            }

            public override bool CanHanle(Exception exception)
            {
                // Accepts every exception, which is why it ends the chain.
                return true;
            }
        }

        /// <summary>
        /// Error handler for <see cref="COMException"/> reporting that the password must be changed.
        /// </summary>
        private class PasswordMustBeChangedErrorHandler : ErrorHandler
        {
            public PasswordMustBeChangedErrorHandler(PageBase page) : base(page)
            {
            }

            public override bool CanHanle(Exception exception)
            {
                // Matches only when the unwrapped exception is a COMException whose HRESULT equals
                // the one built from the Win32 code given.
                Exception unwrappedException = ErrorHandler.ExtractRealException(exception);
                COMException comException = unwrappedException as COMException;
                if (comException == null)
                {
                    return false;
                }

                return comException.ErrorCode == ComHresult.FromWin32(1907);
            }

            public override void Handle(Exception exception)
            {
                Exception unwrappedException = ErrorHandler.ExtractRealException(exception);
                OperationResult operationResult = OperationResult.CreateErrorOperationResult(unwrappedException, null);
                // The ChangePassword URL carries the current user's name in userName, and
                // SignOutWithResult signs the user out and sends them there with the error result.
                string redirectTo = UrlBuilder.BuildUrl("~/ChangePassword.aspx", "userName", HttpContextImpl.GetCurrent(this.Page.Context).CurrentUser.Name);
                AuthenticationUtils.SignOutWithResult(redirectTo, this.Page, operationResult);
            }
        }

        /// <summary>
        /// Error handler for <see cref="COMException"/> with logon failure, locked or disabled account
        /// and access denied error codes, and for <see cref="UnauthorizedAccessException"/>.
        /// </summary>
        private class LogonFailedErrorHandler : ErrorHandler
        {
            public LogonFailedErrorHandler(PageBase page) : base(page)
            {
            }

            public override bool CanHanle(Exception exception)
            {
                Exception unwrappedException = ErrorHandler.ExtractRealException(exception);
                COMException comException = unwrappedException as COMException;
                if (comException != null)
                {
                    // Any of these codes counts as a logon failure without further checks.
                    if (comException.ErrorCode == ComHresult.FromWin32(1326)
                        || comException.ErrorCode == ComHresult.FromWin32(1909)
                        || comException.ErrorCode == ComHresult.FromWin32(1331)
                        || comException.ErrorCode == -2147024891)
                    {
                        return true;
                    }

                    // For the remaining code, and only for Windows sign-in, a lookup of the user's
                    // own name decides. If it succeeds the error is left to later handlers; if it
                    // fails, only an UnauthorizedAccessException makes this handler match.
                    if (comException.ErrorCode == ComHresult.FromWin32(8224) && this.IsCurrentUserAuthenticatedViaNegotiate())
                    {
                        try
                        {
                            ObjectNameTranslator.TranslateAccountNameToPath(Page.Context.User.Identity.Name, null);
                            return false;
                        }
                        catch (Exception ex)
                        {
                            return ex is UnauthorizedAccessException;
                        }
                    }
                }

                // An UnauthorizedAccessException, whether wrapped one level or not, always
                // matches.
                UnauthorizedAccessException authException = unwrappedException as UnauthorizedAccessException;
                if (authException != null)
                {
                    return true;
                }
                
                return false;
            }

            public override void Handle(Exception exception)
            {
                Exception unwrappedException = ErrorHandler.ExtractRealException(exception);
                UnauthorizedAccessException wrapper;
                // For Windows sign-in, a warning with the ErrorKerberosAuth message wrapping the
                // error is logged first; other users are signed out without that log entry.
                if (IsCurrentUserAuthenticatedViaNegotiate())
                {
                    wrapper = new UnauthorizedAccessException(Strings.ErrorKerberosAuth, unwrappedException);
                    Logger.Log(MessageType.Warning, wrapper);
                }

                OperationResult operationResult = OperationResult.CreateErrorOperationResult(unwrappedException, null);
                // No redirect target is passed, so SignOutWithResult chooses where the user lands.
                AuthenticationUtils.SignOutWithResult(null, this.Page, operationResult);
            }

            private bool IsCurrentUserAuthenticatedViaNegotiate()
            {
                UserIdentity identity = Page.Context.User.Identity as UserIdentity;
                // True only when the identity is the application's UserIdentity type and its
                // AuthenticationType is Windows.
                return identity != null && identity.AuthenticationType == AuthenticationType.Windows;
            }
        }

        /// <summary>
        /// Handles exceptions of type <see cref="SelectNearestServiceException"/>.
        /// </summary>
        private class SelectNearestServiceErrorHandler : ErrorHandler
        {
            #region Constructors

            public SelectNearestServiceErrorHandler(PageBase page) : base(page)
            {
            }

            #endregion

            #region Methods

            public override bool CanHanle(Exception exception)
            {
                // Checked on the raw exception, so a SelectNearestServiceException inside a
                // FatalErrorException does not match here.
                return exception is SelectNearestServiceException;
            }

            public override void Handle(Exception exception)
            {
                SelectNearestServiceException selectNearestServiceException = (SelectNearestServiceException)exception;
                StringBuilder eventLogMsg = new StringBuilder();
                eventLogMsg.Append(selectNearestServiceException.Message);
                eventLogMsg.Append(Environment.NewLine);
                eventLogMsg.Append(Environment.NewLine);
                eventLogMsg.Append(selectNearestServiceException.Description);

                // The process identity counts as a machine-local account when its domain name
                // equals the computer name, compared without regard to case.
                bool isMachineLocalUser = StringComparer.OrdinalIgnoreCase.Equals(Environment.MachineName, Environment.UserDomainName);
                bool knownFailuresWasDetected = false;

                // Stops at the first ServiceUnavailable failure; other failure reasons leave the
                // flag false.
                foreach (SelectServiceFailureInfo failureInfo in selectNearestServiceException.Failures)
                {
                    if (failureInfo.Reason == SelectServiceFailureReason.ServiceUnavailable)
                    {
                        knownFailuresWasDetected = true;
                        break;
                    }
                }

                string message;

                // The local-account hint is added only when at least one failure is
                // ServiceUnavailable.
                if (isMachineLocalUser && knownFailuresWasDetected == true)
                {
                    // Line breaks in the description become <br/> because the message is shown as
                    // HTML. The local-user template also gets the current user name, which goes
                    // into the log text as well.
                    message = ExceptionHelper.FormatMessage(Strings.ErrorLocalUserAuthHtmlTemplate,
                                                            selectNearestServiceException.Description.Replace(Environment.NewLine, "<br/>"),
                                                            AdaxesEnvironment.CurrentUsername);
                    eventLogMsg.Append(Environment.NewLine);
                    eventLogMsg.Append(Environment.NewLine);
                    eventLogMsg.AppendFormat(Strings.ErrorLocalUserAuthEventLogTemplate, AdaxesEnvironment.CurrentUsername);
                }
                else
                {
                    message = selectNearestServiceException.Description.Replace(Environment.NewLine, "<br/>");
                }

                // The log entry holds the message, a blank line and the description, plus the
                // local-user hint when it was added.
                Logger.Log(MessageType.Information, eventLogMsg.ToString());

                FatalErrorException wrapper = new FatalErrorException(selectNearestServiceException.Message)
                                                  {
                                                      DescriptionHtml = message,
                                                  };
                // The error page shows the original message with the HTML built above as its
                // description. The base Handle is not called, so only the entry above is logged.
                DisplayException(wrapper);
            }

            #endregion
        }

        /// <summary>
        /// Handles exceptions of type <see cref="ServiceUnavailableException"/>.
        /// </summary>
        private class ServiceIsUnavailableErrorHandler : ErrorHandler
        {
            #region Constructors

            public ServiceIsUnavailableErrorHandler(PageBase page) : base(page)
            {
            }

            #endregion

            #region Methods

            public override bool CanHanle(Exception exception)
            {
                Exception unwrappedException = ErrorHandler.ExtractRealException(exception);
                // Matches a ServiceUnavailableException either on its own or inside one
                // FatalErrorException.
                return (unwrappedException is ServiceUnavailableException);
            }

            public override void Handle(Exception exception)
            {
                ServiceUnavailableException serviceUnavailableException = ErrorHandler.ExtractRealException(exception) as ServiceUnavailableException;
                if (serviceUnavailableException == null)
                {
                    base.Handle(exception);
                }

                IHttpContext context = HttpContextImpl.GetCurrent(Page.Context);

                IAdmService currentService;
                try
                {
                    // If this lookup, or the one with true passed, throws, the original error page
                    // is shown and nothing is redirected.
                    currentService = AdaxesServiceFactory.Instance.GetNearestService(context);
                }
                catch (Exception)
                {
                    DisplayException(exception);
                    return;
                }

                IAdmService anotherService;
                try
                {
                    anotherService = AdaxesServiceFactory.Instance.GetNearestService(context, true);
                }
                catch (Exception)
                {
                    DisplayException(exception);
                    return;
                }

                // When both lookups return the same host name there is nothing to switch to, so
                // the error page is shown.
                if (StringComparer.OrdinalIgnoreCase.Equals(currentService.DnsHostName, anotherService.DnsHostName))
                {
                    DisplayException(exception);
                    return;
                }

                // The factory's cache for this context is reset before the redirect URL is built.
                AdaxesServiceFactory.Instance.ResetCache(context);

                string currentHostPort = currentService.Backend.GetHostPort();
                string newHostPort = anotherService.Backend.GetHostPort();

                NameValueCollection data = new NameValueCollection();

                // Copies every query-string value, swapping the old backend host:port for the new
                // one. For example, with host1:100 and host2:100 the value "host1:100/ou" becomes
                // "host2:100/ou"; values without host1:100 are copied unchanged.
                foreach (string key in context.Request.QueryString.AllKeys)
                {
                    string value = context.Request.QueryString[key];
                    if (value.Contains(currentHostPort))
                    {
                        value = value.Replace(currentHostPort, newHostPort);
                    }

                    data.Add(key, value);
                }

                // Redirect to the same page but using new backend.
                string redirectTo = UrlBuilder.BuildUrl(context.Request.AppRelativeCurrentExecutionFilePath, data);
                // Response.Redirect ends the response and sends the browser back to the same page
                // with the rewritten parameters.
                context.Response.Redirect(redirectTo);
            }

            #endregion
        }
        #endregion
    }
}
