/*
 * Base page that ties user settings, resources and errors into the ASP.NET page lifecycle.
 * OnPreInit applies the user's colour theme and InitializeCulture sets the thread culture; either
 * step keeps its first exception, which OnInit rethrows before adding stylesheet links. Derived
 * pages supply stylesheets and scripts through the Build...Collection overrides, which are
 * collected once and then registered in OnInit and OnPreRender. OnError passes the last server
 * error through an ordered chain of private handlers, and Render removes line-break whitespace
 * between tags on full page renders.
 */
namespace Daldalio.Adaxes.Web.UI.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Web;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web;
    using Daldalio.Adaxes.Web.Security;
    using Daldalio.Adaxes.Web.Utils;
    using Daldalio.Adaxes.Interop.Adsi;
    using Resources;
    using ExecutionContext = Daldalio.Adaxes.Web.ExecutionContext;

    /// <summary>
    /// Provides basic functionality for pages.
    /// </summary>
    public abstract class PageBase 
        : Page, IViewBase
    {
        /// <summary>
        /// Matches a tag end, a CRLF with any whitespace around it, and the next tag start; for
        /// example "&lt;/div&gt;\r\n    &lt;span&gt;" becomes "&lt;/div&gt;&lt;span&gt;", while
        /// whitespace between tags with no CRLF is kept.
        /// </summary>
        private static Regex removeSpacesRegexp = new Regex(">\\s*\\r\\n\\s*<", RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// Null until RequiredScriptReferences is first read, then filled once by
        /// BuildRequiredScriptCollection.
        /// </summary>
        private List<ScriptReference> requiredScriptReferences;
        /// <summary>
        /// Null until RequiredCssFiles is first read, then filled once by
        /// BuildRequiredCssFilesCollection.
        /// </summary>
        private List<string> requiredCssFiles;
        /// <summary>
        /// First exception from InitializeTheme or InitializeCulture; later ones are dropped, and
        /// OnInit rethrows this one.
        /// </summary>
        private Exception postponedException;



        /// <summary>
        /// See <see cref="IViewBase.IsPostBack"/>
        /// </summary>
        bool IViewBase.IsPostBack 
        {
            // The explicit implementation exposes Page.IsPostBack to code that holds the page as
            // IViewBase.
            get { return base.IsPostBack; } 
        }

        /// <summary>
        /// Gets current execution context
        /// </summary>
        /// <value>Current execution context.</value>
        public ExecutionContext ExecutionContext
        {
            get
            {
                // Calls ExecutionContext.Create on every read and stores nothing, so repeated
                // reads such as those in InitializeTheme each call it again.
                return ExecutionContext.Create(Context);
            }
        }

        /// <summary>
        /// Gets the <see cref="System.Globalization.CultureInfo"/> of the current user.
        /// </summary>
        /// <value>
        /// The <see cref="System.Globalization.CultureInfo"/> of the current user.
        /// </value>
        protected virtual CultureInfo CurrentUserCulture
        {
            get
            {
                // Anonymous requests get null, which InitializeCulture treats as leaving the
                // thread culture unchanged.
                if (!Context.User.Identity.IsAuthenticated)
                {
                    return null;
                }
                ExecutionContext ctx = ExecutionContext.Create(Context);
                return ctx.CurrentUser.UISettings.CultureInfo;
            }
        }

        protected ICollection<ScriptReference> RequiredScriptReferences
        {
            get
            {
                // The override runs only on the first read; later reads return the same list.
                if ( requiredScriptReferences == null )
                {
                    requiredScriptReferences = new List<ScriptReference>();

                    BuildRequiredScriptCollection(requiredScriptReferences);
                }

                return requiredScriptReferences;
            }
        }

        protected ICollection<string> RequiredCssFiles
        {
            get 
            {
                // Built once per page; for a MyObjectsPage the list holds what its bases add plus
                // "SkeletonPage.css".
                if ( requiredCssFiles == null )
                {
                    requiredCssFiles = new List<string>();

                    BuildRequiredCssFilesCollection(requiredCssFiles);
                }

                return requiredCssFiles;
            }
        }



        /// <summary>
        /// Displays the operation result and all errors.
        /// </summary>
        /// <param name="result">Used to obtain errors.</param>
        public abstract void DisplayResult(BatchOperationResult result);

        /// <summary>
        /// Displays the operation result and all errors.
        /// </summary>
        /// <param name="result">Used to obtain errors.</param>
        public abstract void DisplayResult(OperationResult result);

        protected override void Render(HtmlTextWriter writer)
        {
            ScriptManager scriptManager = ScriptManager.GetCurrent(this);

            // Without a ScriptManager, or during an async postback, the markup is written as
            // rendered and no whitespace is removed.
            if ( scriptManager == null || scriptManager.IsInAsyncPostBack )
            {
                base.Render(writer);

                return;
            }

            // The whole page is rendered into a buffer first so the markup can be rewritten before
            // it reaches the response; the result is also trimmed at both ends.
            StringWriter localWriter = new StringWriter(CultureInfo.InvariantCulture);

            using (HtmlTextWriter htmlWriter = new HtmlTextWriter(localWriter))
            {
                base.Render(htmlWriter);

                string markup = htmlWriter.InnerWriter.ToString();

                markup = removeSpacesRegexp.Replace(markup, "><");

                writer.Write(markup.Trim());
            }
        }

        /// <summary>
        /// Sets current culture using current user's UI preferences
        /// </summary>
        protected override void InitializeCulture()
        {
            if (!User.Identity.IsAuthenticated)
            {
                return;
            }

            try
            {
                // Any exception here, including one from loading the user's settings, is held
                // rather than thrown and resurfaces in OnInit.
                CultureInfo culture = CurrentUserCulture;
                if (culture != null)
                {
                    // Both cultures are set, so formatting and resource lookups both follow the
                    // user's setting.
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
            }
            catch (Exception error)
            {
                if (postponedException == null)
                {
                    postponedException = error;
                }
            }
        }

        protected virtual void InitializeTheme()
        {
            if (!User.Identity.IsAuthenticated)
            {
                return;
            }

            try
            {
                // The theme is applied only when the user is authenticated, a session exists, a
                // theme name is set and ThemeUtils finds that theme under the application's
                // physical path; otherwise Theme is left as it is.
                if (ExecutionContext.CurrentUser.Identity.IsAuthenticated &&
                    Session != null &&
                    !string.IsNullOrEmpty(ExecutionContext.CurrentUser.UISettings.ColorTheme) &&
                    ThemeUtils.DoesThemeExist(ExecutionContext.CurrentUser.UISettings.ColorTheme, Request.PhysicalApplicationPath))
                {
                    // Page.Theme may only be assigned during PreInit, which is why this method
                    // runs from OnPreInit.
                    Theme = ExecutionContext.CurrentUser.UISettings.ColorTheme;
                }

            }
            catch (Exception error)
            {
                if (postponedException == null)
                {
                    postponedException = error;
                }
            }

        }

        private void HandleException(Exception exception)
        {
            // A null error, as when no last server error exists, is ignored.
            if (exception == null)
            {
                return;
            }

            // The first handler whose CanHanle accepts the exception handles it and the loop
            // stops; DefaultErrorHandler accepts everything, so it has to stay last.
            ErrorHandler[] errorHandlers = new ErrorHandler[]
                {
                    new SelectNearestServiceErrorHandler(this),
                    new LogonFailedErrorHandler(this),
                    new DefaultErrorHandler(this)
                };

            foreach (ErrorHandler errorHandler in errorHandlers)
            {
                if (errorHandler.CanHanle(exception))
                {
                    errorHandler.Handle(exception);
                    break;
                }
            }
        }

        protected override void OnError(EventArgs e)
        {
            base.OnError(e);

            // Takes the unhandled error and clears it so ASP.NET does not go on with its own error
            // processing; during an async postback the error is cleared without any handler
            // running.
            Exception exception = Server.GetLastError();

            Server.ClearError();

            ScriptManager scriptManager = ScriptManager.GetCurrent(this);

            if (scriptManager == null || !scriptManager.IsInAsyncPostBack)
            {
                HandleException(exception);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Rethrows the error held from PreInit or culture initialization, before any
            // stylesheet link is added.
            if (postponedException != null)
            {
                throw postponedException;
            }

            // Runs after InitializeTheme has set Theme, since each link's URL contains the theme
            // name.
            AddCssFiles();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            InitLocalizationResources();

            // An expiry one minute in the past, together with no-cache and no-store, keeps
            // browsers and proxies from reusing the page.
            Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes((double)(-1)));
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            Response.Cache.SetNoStore();
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            InitializeTheme();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ICollection<ScriptReference> references = RequiredScriptReferences;

            // Nothing is registered when the collection is empty or the page has no ScriptManager;
            // the references are then dropped.
            if ( references != null && references.Count > 0 )
            {
                ScriptManager scriptManager = ScriptManager.GetCurrent(this);

                if ( scriptManager != null )
                {
                    foreach ( ScriptReference reference in references )
                    {
                        scriptManager.Scripts.Add(reference);
                    }
                }
            }
        }

        protected virtual void InitLocalizationResources()
        {
        }

        /// <summary>
        /// Override to add script references; it is called once, on the first read of
        /// RequiredScriptReferences.
        /// </summary>
        protected virtual void BuildRequiredScriptCollection(ICollection<ScriptReference> references)
        {
        }

        /// <summary>
        /// Override to add stylesheet file names relative to the theme's Css folder; overrides such
        /// as the one in MyObjectsPage call base first.
        /// </summary>
        protected virtual void BuildRequiredCssFilesCollection(ICollection<string> files)
        {
        }

        private void AddCssFiles()
        {
            foreach (string file in RequiredCssFiles)
            {
                HtmlLink link = new HtmlLink();

                link.Attributes.Add("rel", "stylesheet");
                link.Attributes.Add("type", "text/css");
                // For example, Theme "Blue" and file "SkeletonPage.css" give
                // "~/Css/Blue/SkeletonPage.css".
                link.Href = VirtualPathUtility.Combine("~/Css/" + Theme + "/", file);

                Header.Controls.Add(link);
            }
        }

        /// <summary>
        /// Description of class <see cref="PageBase.ErrorHandler"/>.
        /// </summary>
        private abstract class ErrorHandler
        {
            /// <summary>
            /// The page whose Context, Server and DisplayResult the handler uses.
            /// </summary>
            private readonly PageBase page;



            /// <summary>
            /// Gets the executed page.
            /// </summary>
            /// <value>The executed page.</value>
            public PageBase Page
            {
                get { return page; }
            }



            protected ErrorHandler(PageBase page)
            {
                this.page = page;
            }



            public abstract bool CanHanle(Exception exception);

            /// <summary>
            /// Default handling logs the exception wrapped in a FatalErrorException, then shows the
            /// error page.
            /// </summary>
            public virtual void Handle(Exception exception)
            {
                FatalErrorException error = new FatalErrorException(Strings.UnhandledException, exception);

                Adaxes.Logger.Log(MessageType.Error, error);

                DisplayException(exception);
            }


            protected void DisplayException(Exception exception)
            {
                // The error is stored on the request context before the transfer to Error.aspx;
                // Server.Transfer ends processing of this page, so nothing after the call runs.
                Page.Context.AddError(exception);

                Page.Server.Transfer("~/Error.aspx");
            }
        }

        /// <summary>
        /// Default handler of exceptions.
        /// </summary>
        private class DefaultErrorHandler
            : ErrorHandler
        {
            public DefaultErrorHandler(PageBase page)
                : base(page)
            {
            }


            public override bool CanHanle(Exception exception)
            {
                // Accepts every exception, so it acts as the fallback at the end of the chain.
                return true;
            }
        }

        /// <summary>
        /// Handler of exceptions related to failure of calls to logon.
        /// </summary>
        private class LogonFailedErrorHandler
            : ErrorHandler
        {
            public LogonFailedErrorHandler(PageBase page)
                : base(page)
            {
            }



            public override bool CanHanle(Exception exception)
            {
                COMException comException = exception as COMException;

                if (comException != null)
                {
                    // A COM error equal to ComHresult.FromWin32(1326) is always accepted.
                    if (comException.ErrorCode == ComHresult.FromWin32(1326))
                    {
                        return true;
                    }

                    // For this code the error is accepted only for Kerberos users, and only if
                    // looking up the user's own account name now fails with
                    // UnauthorizedAccessException; a successful lookup or any other error leaves
                    // it to the next handler.
                    if (comException.ErrorCode == ComHresult.FromWin32(8224)/*0x80072020*/ &&
                        IsCurrentUserAuthenticatedViaNegotiate())
                    {
                        try
                        {
                            Daldalio.Adaxes.Utils.ObjectNameTranslator.TranslateAccountNameToPath(Page.Context.User.Identity.Name, null);
                            return false;
                        }
                        catch (Exception translateError)
                        {
                            return translateError is UnauthorizedAccessException;
                        }
                    }
                }

                // Any UnauthorizedAccessException, from any source, is accepted.
                UnauthorizedAccessException unauthorizedError = exception as UnauthorizedAccessException;

                if (unauthorizedError != null)
                {
                    return true;
                }
                return false;
            }

            public override void Handle(Exception exception)
            {
                // For Kerberos users a warning that wraps the original error is logged first.
                if (IsCurrentUserAuthenticatedViaNegotiate())
                {
                    UnauthorizedAccessException error = new UnauthorizedAccessException(Strings.ErrorKerberosAuth, exception);

                    Adaxes.Logger.Log(MessageType.Warning, error);
                }

                // The session is cleared and the error shown before forms sign-out and the
                // redirect to the login page; Response.End then stops the rest of the request.
                Page.Context.Session.Clear();

                Page.DisplayResult(new OperationResult(exception, null));

                FormsAuthentication.SignOut();
                FormsAuthentication.RedirectToLoginPage();

                Page.Context.Response.End();
            }


            private bool IsCurrentUserAuthenticatedViaNegotiate()
            {
                UserIdentity currentUser = Page.Context.User.Identity as UserIdentity;

                // True only when the identity is a UserIdentity whose AuthenticationType is
                // Kerberos.
                return (currentUser != null && currentUser.AuthenticationType == AuthenticationType.Kerberos);
            }
        }

        /// <summary>
        /// Handler of exceptions caused by faliure to select nearest Adaxes service.
        /// </summary>
        private class SelectNearestServiceErrorHandler
            : ErrorHandler
        {
            public SelectNearestServiceErrorHandler(PageBase page)
                : base(page)
            {
            }



            public override bool CanHanle(Exception exception)
            {
                // Only SelectNearestServiceException is accepted, which the cast in Handle relies
                // on.
                return exception is SelectNearestServiceException;
            }

            public override void Handle(Exception exception)
            {
                SelectNearestServiceException error = (SelectNearestServiceException) exception;

                // The log text is the message, a blank line and the description; the page gets an
                // HTML version instead.
                StringBuilder description = new StringBuilder();

                description.Append(error.Message);
                description.Append(Environment.NewLine);
                description.Append(Environment.NewLine);
                description.Append(error.Description);

                // True when the process's user domain name equals the machine name, compared
                // case-insensitively.
                bool isLocalUser = 
                    StringComparer.OrdinalIgnoreCase.Equals(Environment.MachineName, Environment.UserDomainName);

                bool hasWorkgoupFailure = false;

                // One failure with reason InaccessibleWorkgroupComputer is enough, so the scan
                // stops there.
                foreach (SelectServiceFailureInfo failure in error.Failures)
                {
                    if (failure.Reason == SelectServiceFailureReason.InaccessibleWorkgroupComputer)
                    {
                        hasWorkgoupFailure = true;
                        break;
                    }
                }

                string userDescription;
                FatalErrorException pageError;

                // When both hold, an explanation naming AdaxesEnvironment.CurrentUserName is added
                // to both the HTML text and the log text; otherwise the page shows just the
                // description, with line breaks turned into <br/>.
                if (isLocalUser && hasWorkgoupFailure)
                {
                    userDescription = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(
                        Strings.ErrorLocalUserAuthHtmlTemplate,
                        error.Description.Replace(Environment.NewLine, "<br/>"),
                        AdaxesEnvironment.CurrentUserName);

                    description.Append(Environment.NewLine);
                    description.Append(Environment.NewLine);
                    description.AppendFormat(
                        Strings.ErrorLocalUserAuthEventLogTemplate,
                        AdaxesEnvironment.CurrentUserName);                }
                else
                {
                    userDescription = error.Description.Replace(Environment.NewLine, "<br/>");
                }

                Adaxes.Logger.Log(MessageType.Error, description.ToString());

                // The page error carries only the message and the HTML description, not the
                // original exception, and is shown through DisplayException without the base
                // Handle's fatal-error log entry.
                pageError = new FatalErrorException(error.Message);
                pageError.DescriptionHtml = userDescription;

                DisplayException(pageError);

            }
        }
    }
}
