/*
 * Handles SpellOutPasswordRequest by loading the well-known service settings object from the
 * directory and viewing it as IPasswordOps. It returns that object's spell-out of the request's
 * password. The handler is registered in dependency injection under the mediator handler
 * interface, so sending the request through MediatR reaches Handle.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    [ServiceRegistration(typeof(IRequestHandler<SpellOutPasswordRequest, PasswordSpellOutItemDto[]>))]
    public class SpellOutPasswordRequestHandler : IRequestHandler<SpellOutPasswordRequest, PasswordSpellOutItemDto[]>
    {
        private readonly IDirectoryObjectProvider objProvider;
        private readonly ICryptoManager cryptoManager;

        public SpellOutPasswordRequestHandler(IDirectoryObjectProvider objProvider, ICryptoManager cryptoManager)
        {
            this.objProvider = objProvider;
            this.cryptoManager = cryptoManager;
        }

        public async Task<PasswordSpellOutItemDto[]> Handle(SpellOutPasswordRequest request, CancellationToken cancellationToken)
        {
            // The settings object is fetched again on each request, because this handler keeps no
            // cached copy between calls.
            var passwordOps = (await objProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ServiceSettings)).As<IPasswordOps>();

            return passwordOps.SpellOut(request.Password);
        }
    }
}
