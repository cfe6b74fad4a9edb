/*
 * Extends the save context with the managed domain, so that saving users can look up each user's
 * Exchange recipient type. GetRecipientTypes either returns without contacting Exchange, or runs
 * one Exchange Online PowerShell query for the whole id list. That query uses the base context's
 * cancellation token and is disposed when the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store
{
	internal class SaveAzureADUserContext : SaveAzureADObjectContext
	{
		private readonly AzureADManagedDomain domain;

		public SaveAzureADUserContext(AzureADManagedDomain domain, IEnumerable<string> selectValue,
			bool initialSync, bool skipNotExistentObjects, CancellationToken cancellationToken)
			: base(selectValue, initialSync, skipNotExistentObjects, cancellationToken)
		{
			this.domain = domain;
		}

		/// <summary>
		/// Converts the User lambda into property names before the base constructor receives them.
		/// </summary>
		public SaveAzureADUserContext(AzureADManagedDomain domain, Expression<Func<User, object>> selectExpression,
			bool initialSync, bool skipNotExistentObjects, CancellationToken cancellationToken)
			: base(AzureADExtensions.ExtractPropertyNames<User>(selectExpression, false), initialSync, skipNotExistentObjects,
				cancellationToken)
		{
			this.domain = domain;
		}

		/// <summary>
		/// Returns an empty array when no ids are given. When the domain has no Exchange services,
		/// it returns ids.Count default values, so 3 ids give 3 default entries. It returns null
		/// when the query fails for any reason other than cancellation, so callers must check for
		/// null.
		/// </summary>
		public virtual ExchangeRecipientType[] GetRecipientTypes(IList<string> ids)
		{
			if (ids.Count == 0)
			{
				return Array.Empty<ExchangeRecipientType>();
			}
			if (!domain.HasExchangeServices)
			{
				return new ExchangeRecipientType[ids.Count];
			}

			using (var queries = new ExchangePowerShellQueries(
				PSCommandExecutorFactoryExtensions.CreateExecutor(
					(IPowerShellCommandExecutorFactory)ExchangeOnlinePowerShellCommandExecutorFactory.Singleton,
					domain, false), true))
			{
				try
				{
					return queries
						.GetRecipientTypes(ids, ExchangeRecipientIdDescriptor.ExternalDirectoryObjectId,
							CancellationToken);
				}
				catch (OperationCanceledException)
				{
					throw;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}
	}
}
