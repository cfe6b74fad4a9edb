/*
 * Settings read by the Exchange recipients handler: which recipient types to include, where they
 * live, and whether only archive-linked recipients count.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	public class ExchangeRecipientsDirectorySearchScopeFilter : DirectorySearchScopeFilter
	{
		public const string TypeName = "ExchangeRecipients";

		public bool IsArchiveOnly
		{
			get
			{
				return this.isArchiveOnly;
			}
			set
			{
				this.isArchiveOnly = value;
			}
		}

		/// <summary>
		/// Null makes the handler use the organization types available in the base object's domain.
		/// </summary>
		public ExchangeRecipientLocationType? RecipientLocation
		{
			get
			{
				return this.recipientLocation;
			}
			set
			{
				this.recipientLocation = value;
			}
		}

		public ExchangeRecipientTypes RecipientTypes
		{
			get
			{
				return this.recipientTypes;
			}
			set
			{
				this.recipientTypes = value;
			}
		}

		#region Fields

		private bool isArchiveOnly;
		private ExchangeRecipientLocationType? recipientLocation;
		private ExchangeRecipientTypes recipientTypes;

		#endregion
	}


}
