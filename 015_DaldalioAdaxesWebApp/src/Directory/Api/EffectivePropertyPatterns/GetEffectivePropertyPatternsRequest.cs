/*
 * MediatR request that carries a directory object key and is answered with a dictionary of
 * property names to effective pattern items.
 */
using System.Collections.Generic;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns
{
	public class GetEffectivePropertyPatternsRequest :
		DirectoryObjectRequestBase, IRequest<IDictionary<string, EffectivePropertyPatternItemDto>>
	{
		public GetEffectivePropertyPatternsRequest(DirectoryObjectKey objectKey) : base(objectKey)
		{
		}
	}
}
