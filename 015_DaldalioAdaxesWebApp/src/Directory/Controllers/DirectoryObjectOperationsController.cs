/*
 * Abstract base for controllers that run operations on directory objects. It adds an operation
 * executor to DirectoryControllerBase and a guard that turns a disallowed configuration operation
 * into ActionNotAllowedException. The executor is checked for null once, at construction, and
 * derived controllers read it through a get-only property.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers
{
    [Authorize]
    [ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
    [ApiController]
    public abstract class DirectoryObjectOperationsController : DirectoryControllerBase
    {
        private readonly IDirectoryOperationExecutor operationExecutor;

        protected DirectoryObjectOperationsController(IDirectoryObjectProvider directoryObjectProvider, IHostAppOperationsSettings hostAppSettings, IDirectoryOperationExecutor operationExecutor)
            : base(directoryObjectProvider, hostAppSettings)
        {
            ExceptionHelper.ThrowIfNull(operationExecutor, nameof(operationExecutor));
            this.operationExecutor = operationExecutor;
        }

        public IDirectoryOperationExecutor OperationExecutor
        {
            get
            {
                return operationExecutor;
            }
        }

        /// <summary>
        /// Call this before executing an operation so that a disallowed operation stops the
        /// request. A null operation is an argument error, which is kept separate from a denied
        /// one.
        /// </summary>
        protected static void EnsureOperationIsAllowed(IConfigurationRestrictorOperation operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            if (!operation.IsAllowed)
            {
                throw new ActionNotAllowedException();
            }
        }
    }
}
