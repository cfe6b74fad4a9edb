/*
 * Describes how a mailbox database is chosen: a selection mode and an array of allowed database
 * GUIDs.
 */
using System;

using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
	public class SelectMailboxDatabaseParams
	{
		public MailboxDatabaseSelectionType SelectionType
		{
			get;
			set;
		}

		public Guid[] AllowedDatabases
		{
			get;
			set;
		}
	}
}
