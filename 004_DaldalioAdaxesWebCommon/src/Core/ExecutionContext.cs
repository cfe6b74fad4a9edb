namespace Daldalio.Adaxes.Web.Common.Core
{
    using System;
    using Daldalio.Adaxes.Web.Common.AccessControl;
    using Daldalio.Adaxes.Web.Common.Configuration;

    /// <summary>
    /// State of the request being executed: the signed-in principal, the service that serves the
    /// request, the active web interface configuration, the client address and how long an
    /// operation may run synchronously. IExecutionContextProvider hands it out per request.
    /// </summary>
    public class ExecutionContext
    {
        /// <summary>
        /// Null until a user has signed in.
        /// </summary>
        public IUserPrincipal Principal { get; set; }

        public IAdaxesService AdaxesService { get; set; }

        public WebUIConfiguration ActiveConfiguration { get; set; }

        public string UserHostAddress { get; set; }

        public TimeSpan SyncExecutionLimit { get; set; }
    }
}
