/*
 * Copies the legacy create-mailbox settings onto a web UI Exchange mailbox-creation settings
 * object. MigrateCore reads the alias part and the target database part of the source element and
 * copies each into the matching target property. Each assignment runs inside its own SectionMark
 * named after the target property. SetDefaultsCore writes fixed values to the same six properties
 * instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Exchange
{
	internal class CreateExchangeMailboxSettingsMigrator : MigratorBase
	{
		private IAdmWebUICreateExchangeMailboxSettings target;

		public CreateExchangeMailboxSettingsMigrator(IAdmWebUICreateExchangeMailboxSettings target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			this.target = target;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", 
			Justification="It is necessary to set various UI item properties")]
		protected override void MigrateCore(object source)
		{
			// The cast throws InvalidCastException unless source is a
			// CreateMailboxParametersElement; Alias and TargetDB are then read without null
			// checks.
			CreateMailboxParametersElement createMailboxParameters = (CreateMailboxParametersElement)source;

			using (new SectionMark("CustomAliasEnabled"))
			{
				// UseValue becomes the flag that turns the custom alias on, and Value is copied
				// even when UseValue is false.
				target.CustomAliasEnabled = createMailboxParameters.Alias.UseValue;
			}
			using (new SectionMark("CustomAlias"))
			{
				target.CustomAlias = createMailboxParameters.Alias.Value;
			}
			using (new SectionMark("AliasHidden"))
			{
				target.AliasHidden = createMailboxParameters.Alias.HideFromUI;
			}

			using (new SectionMark("DefaultMailboxDBEnabled"))
			{
				target.DefaultMailboxDBEnabled = createMailboxParameters.TargetDB.UseValue;
			}
			using (new SectionMark("DefaultMailboxDBId"))
			{
				target.DefaultMailboxDBId = createMailboxParameters.TargetDB.Id;
			}
			using (new SectionMark("TargetMailboxDBHidden"))
			{
				target.TargetMailboxDBHidden = createMailboxParameters.TargetDB.HideFromUI;
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
			Justification="It is necessary to set various UI item properties")]
		protected override void SetDefaultsCore()
		{
			target.CustomAliasEnabled = false;
			// The default alias is the literal "%username%" text, but it stays inactive because
			// CustomAliasEnabled is false.
			target.CustomAlias = "%username%";
			target.AliasHidden = false;

			target.DefaultMailboxDBEnabled = false;
			// With DefaultMailboxDBEnabled false, the database id is left empty rather than null.
			target.DefaultMailboxDBId = string.Empty;
			target.TargetMailboxDBHidden = false;
		}
	}
}
