using MediatR;
using System;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api
{
	/// <summary>
	///   Represents the ResolveValueReference request.
	/// </summary>
	public class ResolveValueReferenceRequest : IRequest<object[]>
	{
		/// <summary>
		///   Gets the directory object to resolve value references for.
		/// </summary>
		public ResolveValueReferenceTargetDto ResolveFor { get; }

		/// <summary>
		///   Gets the templates to resolve.
		/// </summary>
		public ResolvingTemplateInfo[] Templates { get; }

		/// <summary>
		///  Initializes the <see cref="ResolveValueReferenceRequest"/> instance.
		/// </summary>
		/// <param name="resolveFor">The directory object to resolve value references for.</param>
		/// <param name="templates">The templates to resolve.</param>
		public ResolveValueReferenceRequest(ResolveValueReferenceTargetDto resolveFor, ResolvingTemplateInfo[] templates)
		{
			// Both arguments are required, so the handler can read them without null checks; an
			// empty template array is allowed and gives an empty result.
			if (resolveFor == null)
			{
				throw new ArgumentNullException(nameof(resolveFor));
			}
			if (templates == null)
			{
				throw new ArgumentNullException(nameof(templates));
			}

			this.ResolveFor = resolveFor;
			this.Templates = templates;
		}
	}
}
