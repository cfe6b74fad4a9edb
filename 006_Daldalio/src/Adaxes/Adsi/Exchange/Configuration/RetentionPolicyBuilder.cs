using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a defines configuration object builder that represents
	/// RetentionPolicy class.
	/// </summary>
	internal class RetentionPolicyBuilder : MailboxPolicyBuilder
	{
		private readonly List<string> retentionPolicyTagLinks = new List<string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="RetentionPolicyBuilder"/> class.
		/// </summary>
		/// <param name="dn">The distinguished name.</param>
		public RetentionPolicyBuilder(DN dn)
			: base(dn)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RetentionPolicyBuilder"/> class.
		/// </summary>
		/// <param name="searchResult">The search result of directory query that provides
		/// the object instance data.</param>
		public RetentionPolicyBuilder(AdmSearchResult searchResult)
			: base(searchResult)
		{
			if (searchResult.Properties.Contains("msExchELCFolderLink"))
			{
				// also known as msExchELCPolicyTemplateTaglink
				foreach (object tagValue in searchResult.Properties["msExchELCFolderLink"].Values)
				{
					// Values that do not parse as DNs are skipped silently, so the list may hold
					// fewer tags than the attribute.
					try
					{
						DN tagDN = new DN(((string)tagValue));
						// Only the leaf value of each tag DN is kept, not the full DN.
						retentionPolicyTagLinks.Add(tagDN.Leaf.Value);
					}
					catch (System.Exception)
					{}
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RetentionPolicyBuilder"/> class.
		/// </summary>
		/// <param name="propertySet">The predefined attribute set of object.</param>
		public RetentionPolicyBuilder(RetentionPolicyPropertySet propertySet)
			: base(propertySet)
		{
			// A null tag list from the property set leaves the list empty.
			if (propertySet.RetentionPolicyTagLinks != null)
			{
				retentionPolicyTagLinks.AddRange(propertySet.RetentionPolicyTagLinks);
			}
		}

		/// <summary>
		/// The list of RetentionPolicyTagLinks objects.
		/// </summary>
		public List<string> RetentionPolicyTagLinks
		{
			get { return retentionPolicyTagLinks; }
		}

		/// <summary>
		/// Builds an <see cref="RetentionPolicy"/> object
		/// from the builder.
		/// </summary>
		public override MailboxPolicy BuildObject(ExchangeOrganization exchangeOrganization)
		{
			return new RetentionPolicy(this, exchangeOrganization);
		}
	}
}
