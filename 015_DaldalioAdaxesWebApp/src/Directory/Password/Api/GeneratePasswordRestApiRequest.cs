/*
 * MediatR request for a generated password for one object, returned as a string.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class GeneratePasswordRestApiRequest : DirectoryObjectRequestBase, IRequest<string> {
}
