/*
 * Builds web interface links, such as an object's page or the approve and deny actions for an
 * approval request, from the base URI and path template of the first web interface service found
 * under the WebUISetting container. The default instance is cached in a static field and rebuilt
 * whenever a changes tracker on that container reports changes to objects of type
 * adm-WebUISettings. An instance whose base URI was left empty can still be created, but every
 * link method then throws InvalidOperationException.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Management
{
    internal class WebUIService
    {
        #region Url Path Templates

        /// <summary>
        /// Used when the configured show-object template is empty; the leading '#' makes the path a
        /// fragment, so resolving it keeps the whole base path.
        /// </summary>
        private const string defaultShowObjectPathTemplate = "#/Browse/{0}";
        private const string processApprovalRequestPathTemplate = "#/ProcessApprovalRequest/{0}/{1}";

        #endregion


        #region Constructors

        /// <summary>
        /// Reads the settings through the pipelined service object; any exception here is caught
        /// and logged by FindDefaultService, which then tries the next service.
        /// </summary>
        private WebUIService(IAdmWebInterfaceService service)
        {
            var pipelinedService = service.GetPipelined<IAdmWebInterfaceService>();

            var sb = new StringBuilder(pipelinedService.ApplicationBaseUri);
            // An empty base URI leaves applicationBaseUri null instead of throwing, and the link
            // methods report that later.
            if (sb.Length != 0)
            {
                // The trailing slash keeps the last path segment when relative paths are resolved:
                // a base ending in /web combined with Browse/1 would give /Browse/1, and with the
                // slash it gives /web/Browse/1.
                if (sb[sb.Length - 1] != '/')
                {
                    sb.Append('/');
                }

                this.applicationBaseUri = new Uri(sb.ToString());
            }

            // Leading slashes are removed so the template resolves relative to the base path
            // rather than to the host root.
            this.showObjectPathTemplate = pipelinedService.ShowObjectPathTemplate.TrimStart('/');
            if (string.IsNullOrEmpty(this.showObjectPathTemplate))
            {
                this.showObjectPathTemplate = defaultShowObjectPathTemplate;
            }
        }

        #endregion


        #region Default Instance

        public static WebUIService DefaultService
        {
            get
            {
                // The tracker is created lazily with double-checked locking; the memory barrier
                // makes sure it is fully built before the unlocked test can see it.
                if (changesTracker is null)
                {
                    lock (syncRoot)
                    {
                        if (changesTracker is null)
                        {
                            var temp = new DirectoryChangesTracker(
                                BackendInfo.GetContainerPath("WebUISetting"),
                                new[] { "adm-WebUISettings" },
                                true);
                            System.Threading.Thread.MemoryBarrier();
                            changesTracker = temp;
                        }
                    }
                }


                WebUIService service;
                // The cached reference is read and written under syncRoot; the directory search
                // runs outside the lock, so concurrent callers may each run it.
                lock (syncRoot)
                {
                    service = defaultService;
                }

                if (service != null)
                {
                    // A cached service is rebuilt only after the tracker reports a change, and the
                    // rebuilt result, which may be null, replaces the cached one.
                    if (!changesTracker.IsUpToDate)
                    {
                        changesTracker.Reload();
                        service = FindDefaultService();
                        lock (syncRoot)
                        {
                            defaultService = service;
                        }
                    }

                    return service;
                }

                // Reached when nothing is cached, including after an earlier search found no
                // usable service, so each call searches again until one is found.
                service = FindDefaultService();
                lock (syncRoot)
                {
                    defaultService = service;
                }
                return service;
            }
        }

        #endregion


        #region Properties

        public Uri ApplicationBaseUri
        {
            get { return this.applicationBaseUri; }
        }

        public string ShowObjectPathTemplate
        {
            get { return this.showObjectPathTemplate; }
        }

        #endregion


        #region Public Methods

        public string GetShowObjectUrl(IAdmTop obj)
        {
            if (obj is null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // The GUID is read from the pipelined object and formatted as "D", 32 hex digits in
            // groups of 8-4-4-4-12 separated by hyphens, with no braces.
            var objectGuid = ((IAdmObject)obj.GetPipelined<IAdmTop>()).ObjectInfo.ObjectGuid;

            return GetShowObjectUrl(objectGuid.ToString("D"));
        }

        public string GetShowObjectUrl(string objectIdentifier)
        {
            // An empty identifier gives an empty string instead of an exception, unlike the
            // approval methods, which reject an empty token.
            if (string.IsNullOrEmpty(objectIdentifier))
            {
                return string.Empty;
            }

            if (this.ApplicationBaseUri is null)
            {
                throw new InvalidOperationException(ManagementStrings.WebInterfaceUriNotSpecified);
            }

            // The template's {0} takes the identifier; with the default template an identifier of
            // 1 gives #/Browse/1, resolved against the base URI.
            var path = string.Format(System.Globalization.CultureInfo.InvariantCulture, this.ShowObjectPathTemplate, objectIdentifier);
            var uri = new Uri(this.ApplicationBaseUri, path);

            return uri.ToString();
        }

        public string GetApproveRequestUrl(string requestToken)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(requestToken, nameof(requestToken));

            if (this.ApplicationBaseUri is null)
            {
                throw new InvalidOperationException(ManagementStrings.WebInterfaceUriNotSpecified);
            }

            // Produces a fragment path such as #/ProcessApprovalRequest/approve/ followed by the
            // token; the deny method differs only in the "deny" segment.
            var path = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                WebUIService.processApprovalRequestPathTemplate,
                "approve", requestToken);
            var uri = new Uri(this.ApplicationBaseUri, path);

            return uri.ToString();
        }

        public string GetDenyRequestUrl(string requestToken)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(requestToken, nameof(requestToken));

            if (this.ApplicationBaseUri is null)
            {
                throw new InvalidOperationException(ManagementStrings.WebInterfaceUriNotSpecified);
            }

            var path = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                WebUIService.processApprovalRequestPathTemplate,
                "deny", requestToken);
            var uri = new Uri(this.ApplicationBaseUri, path);

            return uri.ToString();
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Enumerates the WebUISetting container and returns the first web interface service whose
        /// settings can be read; services that fail are logged and skipped, and null is returned
        /// after logging when none succeeds.
        /// </summary>
        private static WebUIService FindDefaultService()
        {
            var container = (IADsContainer)Adsi.AdmObjectBinder.BindToObject(
                BackendInfo.GetContainerPath("WebUISetting"));

            foreach (var item in container)
            {
                if (item is IAdmWebInterfaceService service)
                {
                    try
                    {
                        return new WebUIService(service);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogMessagesService.ErrorRetrieveWebUIInfo, new LogMessageOptions()
                        {
                            Exception = ex
                        });
                    }
                }
            }

            Logger.Log(LogMessagesService.ErrorCantFindWebUI);

            return null;
        }

        #endregion


        #region Fields

        /// <summary>
        /// Guards creation of the changes tracker and every read and write of defaultService.
        /// </summary>
        private static readonly object syncRoot = new object();

        private static WebUIService defaultService;
        /// <summary>
        /// Created once and never replaced; it tells DefaultService when the cached instance is out
        /// of date.
        /// </summary>
        private static DirectoryChangesTracker changesTracker;

        private readonly Uri applicationBaseUri;
        private readonly string showObjectPathTemplate;

        #endregion
    }
}
