/*
 * Object provider that opens directory objects with one fixed IAdmLogonSession and one fixed
 * IAdaxesService, both checked for null in the constructor. GetAdaxesService returns the stored
 * service. OpenObject and OpenObjectAsync forward the path, the stored session and, for the
 * synchronous call, the fast-bind flag to the service passed to them.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Utils;
using IAdmLogonSession = Daldalio.Adaxes.Interop.Adsi.IAdmLogonSession;
using IAdmTop = Daldalio.Adaxes.Interop.Adsi.IAdmTop;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public class LogonSessionAdmObjectProvider : AdmObjectProvider
    {
        private readonly IAdaxesService selectedAdaxesService;
        private readonly IAdmLogonSession logonSession;

        public LogonSessionAdmObjectProvider(
            IAdmLogonSession logonSession,
            IAdaxesService adaxesService,
            IAdmTopWrapperFactory wrapperFactory,
            Func<IAdaxesService, IAdmObjectProvider, AdmTopWrapperContext> wrapperContextCreator,
            IAdsiConvert adsiConvert) : base(wrapperFactory, wrapperContextCreator, adsiConvert)
        {
            if(logonSession == null)
                throw new ArgumentNullException("logonSession");
            if(adaxesService == null)
                throw new ArgumentNullException("adaxesService");

            this.logonSession = logonSession;
            selectedAdaxesService = adaxesService;
        }

        protected override IAdaxesService GetAdaxesService()
        {
            return selectedAdaxesService;
        }

        /// <summary>
        /// A null or empty path is rejected before any call; the adaxesService argument is used
        /// here, not the stored field.
        /// </summary>
        protected override IAdmTop OpenObject(string path, IAdaxesService adaxesService, bool useFastBind)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(path, "path");
            if(adaxesService == null)
                throw new ArgumentNullException("adaxesService");

            return adaxesService.OpenObject(path, logonSession, useFastBind);
        }

        protected override Task<IAdmTop> OpenObjectAsync(string path, IAdaxesService adaxesService)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(path, "path");
            if(adaxesService == null)
                throw new ArgumentNullException("adaxesService");

            // The asynchronous overload has no fast-bind flag to pass on.
            return adaxesService.OpenObjectAsync(path, logonSession);
        }
    }
}
