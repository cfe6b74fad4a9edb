/*
 * MediatR request for a generated password when resetting several objects' passwords.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class GenerateForResetPasswordRequest : DirectoryObjectsRequestBase, IRequest<string> {
}
