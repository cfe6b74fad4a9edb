using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Finds the directory object that an -Identity value names. Each resolver understands one
	/// form of identity (GUID, SID, DN, account name, an object from the pipeline); the type
	/// descriptor lists the resolvers of its type, and the first one that finds the object wins.
	/// </summary>
	internal abstract class IdentityResolver
	{
		/// <summary>
		/// Throws <see cref="IdentityResolvingException"/> when no resolver finds the object.
		/// </summary>
		public static ADEntity ResolveIdentity(IdentityResolvingContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			foreach (IdentityResolver resolver in context.TypeDescriptor.IdentityResolvers)
			{
				ADEntity entity = resolver.Resolve(context);
				if (entity != null)
				{
					return entity;
				}
			}

			throw new IdentityResolvingException(context);
		}

		/// <summary>
		/// Returns null when the identity is not of this resolver's form or no object matches.
		/// Where the context allows a global search, the resolver's criteria search all managed
		/// domains instead of the connection's domain only.
		/// </summary>
		protected virtual ADEntity Resolve(IdentityResolvingContext context)
		{
			try
			{
				DirectoryObjectSearcher searcher = CreateResolvingSearcher(context);
				if (searcher == null)
				{
					return null;
				}

				if (context.CanUseGlobalSearch)
				{
					Daldalio.Adaxes.Directory.Criteria.Criteria criteria = CreateCriteria(context);
					if (criteria != null)
					{
						searcher.Settings.Criteria = criteria;
						searcher.Settings.VirtualRoot = true;
					}
				}

				searcher.Settings.PropertiesToLoad.AddRange(
					context.TypeDescriptor.ConvertToDirectoryProperties(context.Properties));
				AdmSearchResult searchResult = searcher.ExecuteSearchForSingleObject();
				if (searchResult == null)
				{
					return null;
				}

				return context.TypeDescriptor.ObjectFactory.Create(
					searchResult, new CreateADEntityContext(context.Properties, context.Connection));
			}
			catch (COMException ex)
			{
				throw new IdentityResolvingException(
					string.Format(CultureInfo.CurrentCulture, Strings.ErrorResolveIdentityDueToErrorTemplate, context.Identity),
					ex);
			}
		}

		protected abstract DirectoryObjectSearcher CreateResolvingSearcher(IdentityResolvingContext context);

		protected abstract Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteria(IdentityResolvingContext context);
	}
}
