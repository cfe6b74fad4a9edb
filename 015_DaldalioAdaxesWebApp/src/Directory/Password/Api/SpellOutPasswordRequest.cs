/*
 * Returns a spelled-out form of a password as an array of items. The MediatR handler decrypts the
 * request's password in place with the crypto manager. It then fetches the root service object
 * through the injected NoCredentialDirectoryObjectProvider and asks its password operations to
 * spell out the decrypted value.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api
{
	public class SpellOutPasswordRequest : 
		IRequest<PasswordSpellOutItemDto[]>
	{
		[Required]
		public SecuritySensitiveData Password { get; set; }
	}

	[ServiceRegistration(typeof(IRequestHandler<SpellOutPasswordRequest, PasswordSpellOutItemDto[]>))]
	public class SpellOutPasswordRequestHandler :
		IRequestHandler<SpellOutPasswordRequest, PasswordSpellOutItemDto[]>
	{
		private readonly IDirectoryObjectProvider objProvider;
		private readonly ICryptoManager cryptoManager;

		/// <summary>
		/// The concrete NoCredentialDirectoryObjectProvider is required here but is stored under
		/// the general provider interface.
		/// </summary>
		public SpellOutPasswordRequestHandler(NoCredentialDirectoryObjectProvider objProvider, ICryptoManager cryptoManager)
		{
			this.objProvider = objProvider;
			this.cryptoManager = cryptoManager;
		}

		public async Task<PasswordSpellOutItemDto[]> Handle(SpellOutPasswordRequest request, CancellationToken cancellationToken)
		{
			request.ThrowIfNull(nameof(request));
			// Decryption runs first, before Value is read for spelling out.
			request.Password.Decrypt(cryptoManager);

			var admService = await objProvider.GetWellKnownObjectAsync(Models.WellKnownDirectoryObject.Root);
			var passwordOps = admService.As<IPasswordOps>();
			return passwordOps.SpellOut(request.Password.Value);
		}
	}
}
