/*
 * Serves the notice board over Web API. The GET action first checks that service notifications are
 * enabled. It then reads the notice board from the injected service and copies each indexed item
 * into a read-only ServiceNotice. Nothing is kept between calls except the two injected services.
 */
using System;
using System.Net;
using System.Web.Http;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;

namespace Daldalio.Adaxes.Web.App.NoticeBoard
{
    [AdmAuthorize]
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.Main)]
    public class NoticeBoardController : ApiController
    {
        private readonly IAdaxesService adaxesService;
        private readonly IConfigurationRestrictor configurationRestrictor;

        /// <summary>
        /// Both dependencies are required. A null one fails construction with an
        /// ArgumentNullException that names the parameter.
        /// </summary>
        public NoticeBoardController(IAdaxesService adaxesService, IConfigurationRestrictor configurationRestrictor)
        {
            if (adaxesService == null)
            {
                throw new ArgumentNullException(nameof(adaxesService));
            }

            if (configurationRestrictor == null)
            {
                throw new ArgumentNullException(nameof(configurationRestrictor));
            }
            
            this.adaxesService = adaxesService;
            this.configurationRestrictor = configurationRestrictor;
        }

        [HttpGet]
        public ServiceNotice[] GetNotiveBoardItems()
        {
            // The restrictor is stored as the general interface but cast here to the app-specific
            // one to read the flag, so an object that doesn't implement
            // IAppConfigurationRestrictor throws InvalidCastException. When notifications are off,
            // the call ends with 405 before the service is contacted.
            if (!((IAppConfigurationRestrictor)this.configurationRestrictor).ServiceNotificationsEnabled)
            {
                throw new WebApiException(Strings.ErrorServiceNotificationsNotAvailable,
                    HttpStatusCode.MethodNotAllowed);
            }
            
            var noticeBoard = this.adaxesService.GetNoticeBoard();
            // The array is sized from Count up front and filled at indexes 0 to Count - 1, so a
            // board with zero items yields an empty array.
            var serviceNotices = new ServiceNotice[noticeBoard.Count];
            for (var i = 0; i < noticeBoard.Count; i++)
            {
                var serviceNotice = noticeBoard.GetItem(i);
                serviceNotices[i] = new ServiceNotice(serviceNotice.Text,
                    serviceNotice.Type, serviceNotice.ExtraData);
            }

            return serviceNotices;
        }
    }

    /// <summary>
    /// Snapshot of one notice, set once in the constructor. Text, type and extra data pass through
    /// exactly as given, including null strings.
    /// </summary>
    public class ServiceNotice
    {
        private readonly string text;
        private readonly ADM_SERVICENOTICETYPE_ENUM type;
        private readonly string extraData;

        public ServiceNotice(string text, ADM_SERVICENOTICETYPE_ENUM type, string extraData)
        {
            this.text = text;
            this.type = type;
            this.extraData = extraData;
        }
        
        public string Text { get { return text; } }
        public ADM_SERVICENOTICETYPE_ENUM Type { get { return type; } }
        public string ExtraData { get { return extraData; } }
    }
}
