/*
 * Reports, for a directory object, the database key that was used, plus optional database
 * selection parameters; only the database key is validation-required.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class NotifyMailboxDatabaseIsUsedRequest : DirectoryObjectRequestBase
	{
		[Required]
		public DirectoryObjectKey Database 
		{ 
			get; 
			set; 
		}

		public SelectMailboxDatabaseParams SelectParams
		{
			get;
			set;
		}
	}
}
