/*
 * MediatR request for a generated password when changing one object's password.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class GenerateForChangePasswordRequest : DirectoryObjectRequestBase, IRequest<string> {
}
