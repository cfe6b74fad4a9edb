/*
 * Carries a mailbox database selection type together with an array of database GUIDs, named as the
 * allowed set.
 */
using System;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto {
	public class SelectMailboxDatabaseParams {
		public MailboxDatabaseSelectionType SelectionType { get; set; }

		public Guid[] AllowedDatabases { get; set; }
	}
}
