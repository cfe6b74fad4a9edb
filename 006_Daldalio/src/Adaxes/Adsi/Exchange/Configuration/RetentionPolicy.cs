using System.Collections;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a configuration object that represents RetentionPolicy class.
	/// </summary>
	internal class RetentionPolicy : MailboxPolicy
	{
		private readonly ReadOnlyCollection<string> retentionPolicyTagLinks;

		/// <summary>
		/// Initializes a new instance of the <see cref="RetentionPolicy"/> class.
		/// </summary>
		/// <param name="objectBuilder">An instance of the configuration object builder that
		/// implements object initialization process logic.</param>
		/// <param name="exchangeOrganization">The Exchange organization.</param>
		public RetentionPolicy(RetentionPolicyBuilder objectBuilder, ExchangeOrganization exchangeOrganization)
			: base(objectBuilder, exchangeOrganization)
		{
			// Wraps the builder's live list, so later changes to the builder list show through
			// this view.
			retentionPolicyTagLinks = objectBuilder.RetentionPolicyTagLinks.AsReadOnly();
		}

		/// <summary>
		/// Constructs object reference that corresponds to the
		/// configuration object.
		/// </summary>
		/// <returns></returns>
		public override AdmObjectReference BuildObjectReference()
		{
			AdmObjectReference reference = base.BuildObjectReference();

			int count = retentionPolicyTagLinks.Count;
			// With no tags the attribute is left out instead of being added empty.
			if (count != 0)
			{
				AdmSearchResultProperty property;
				object[] tagLinksArray = new object[count];
				((ICollection)retentionPolicyTagLinks).CopyTo(tagLinksArray, 0);

				// msExchELCFolderLink == msExchELCPolicyTemplateTaglink
				property = new AdmSearchResultProperty("msExchELCFolderLink", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, tagLinksArray);
				reference.SearchResult.Properties.Add(property);
			}

			return reference;
		}

		/// <summary>
		/// Gets the list of tags associated with the retention policy object.
		/// </summary>
		public ReadOnlyCollection<string> RetentionPolicyTagLinks
		{
			get { return retentionPolicyTagLinks; }
		}
	}
}
