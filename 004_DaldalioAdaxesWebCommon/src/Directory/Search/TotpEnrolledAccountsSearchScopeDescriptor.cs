/*
 * Descriptor with no settings of its own that reports the TotpEnrolledAccounts descriptor type.
 */
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	public class TotpEnrolledAccountsSearchScopeDescriptor : GenericSearchScopeDescriptor
	{
		public override DirectoryObjectSearchScopeDescriptorType DescriptorType
		{
			get { return DirectoryObjectSearchScopeDescriptorType.TotpEnrolledAccounts; }
		}
	}
}
