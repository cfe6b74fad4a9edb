/*
 * Shared base for group-membership home actions; it adds a nested group-selection settings object
 * to the target-object action settings. Binding a ConfigurationObject casts it, points the nested
 * settings at the element's GroupSelectionInfo, and then passes the element on to the base class.
 * DefaultConfigurationObject follows the same path for defaults. Load, Save, IsModified and CopyTo
 * each handle the group selection first and then defer to the base class.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceChangeGroupMemberHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		/// <summary>
		/// Typed view of the bound element; the base class receives the same object.
		/// </summary>
		private ChangeGroupMemberHomeActionElement changeGroupMembershipActionElement;
		/// <summary>
		/// Created once in the constructor and rebound on each configuration assignment, so
		/// GroupSelectionInfoSettings always returns the same instance.
		/// </summary>
		private WebInterfaceGroupSelectionInfoSettings groupSelectionSettings;

		public WebInterfaceChangeGroupMemberHomeActionSettings(string configurationType)
			: base(configurationType)
		{
			this.groupSelectionSettings = new WebInterfaceGroupSelectionInfoSettings(configurationType);
		}

		public WebInterfaceGroupSelectionInfoSettings GroupSelectionInfoSettings
		{
			get { return groupSelectionSettings; }
		}

		public override object ConfigurationObject
		{
			get
			{
				return changeGroupMembershipActionElement;
			}
			set
			{
				this.changeGroupMembershipActionElement = value as ChangeGroupMemberHomeActionElement;
				if (this.changeGroupMembershipActionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ChangeGroupMemberHomeActionElement));
				}

				// Binding the child element lets the nested settings read and write that part of
				// the action directly.
				groupSelectionSettings.ConfigurationObject = changeGroupMembershipActionElement.GroupSelectionInfo;

				base.ConfigurationObject = value;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				ChangeGroupMemberHomeActionElement ch = value as ChangeGroupMemberHomeActionElement;
				if (ch == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(ChangeGroupMemberHomeActionElement));
				}

				// Defaults follow the same path as the bound element: the child part goes to the
				// nested settings, and the whole element goes to the base class.
				groupSelectionSettings.DefaultConfigurationObject = ch.GroupSelectionInfo;

				base.DefaultConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if (this.changeGroupMembershipActionElement == null)
			{
				// Reports true with no element bound, so callers treat an unbound action as
				// unsaved.
				return true;
			}

			// Short-circuits, so the base comparison runs only when the group selection is
			// unchanged.
			return this.groupSelectionSettings.IsModified() ||
				   base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.changeGroupMembershipActionElement);

			this.groupSelectionSettings.Load();

			base.Load();
		}

		public override void Save()
		{
			// Requires a bound element; the add and remove subclasses create and bind one before
			// calling this.
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.changeGroupMembershipActionElement);

			this.groupSelectionSettings.Save();

			base.Save();
		}

		public override void CopyTo(object copy)
		{
			// A copy target of another type is silently ignored.
			WebInterfaceChangeGroupMemberHomeActionSettings WebInterfaceChangeGroupMemberHomeActionSettings = copy as WebInterfaceChangeGroupMemberHomeActionSettings;
			if (WebInterfaceChangeGroupMemberHomeActionSettings == null)
			{
				return;
			}

			// Passes the target's own nested settings object, so the two instances do not end up
			// sharing group-selection settings.
			this.groupSelectionSettings.CopyTo(WebInterfaceChangeGroupMemberHomeActionSettings.groupSelectionSettings);

			base.CopyTo(copy);
		}

	}
}
