/*
 * Exposes the mailbox types that can be converted to; the controller intersects GetAllowedTypes
 * with directory permissions.
 */
using Daldalio.Adaxes.Models.Directory.Exchange;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IConfigurationRestrictorConvertMailboxOperation : IConfigurationRestrictorOperation
	{
		ConvertMailboxType[] GetAllowedTypes();

		void AddAllowedTypes(IEnumerable<ConvertMailboxType> types);

		bool IsAllowedType(ConvertMailboxType type);
	}
}
