/*
 * Asks which mailbox storage database comes next for a directory object, carrying selection
 * parameters alongside the object key held by the shared base.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class GetNextMailboxStorageDatabaseRequest : DirectoryObjectRequestBase
	{
		private SelectMailboxDatabaseParams parameters;

		public GetNextMailboxStorageDatabaseRequest(DirectoryObjectKey directoryObject, SelectMailboxDatabaseParams parameters)
			: base(directoryObject)
		{
			this.parameters = parameters;
		}

		#region Public Properties
		/// <summary>
		/// The property is not marked required, so validation accepts a null value; the constructor
		/// stores whatever it receives.
		/// </summary>
		public SelectMailboxDatabaseParams Parameters
		{
			get => parameters;
			set => parameters = value;
		}
		#endregion
	}
}
