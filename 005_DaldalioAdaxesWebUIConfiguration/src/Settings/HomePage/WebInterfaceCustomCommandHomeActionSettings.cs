/*
 * Editable settings for a home action that runs a custom command, identified by a Guid, on top of
 * the target-object action settings. Binding casts the element and forwards it to the base class.
 * Load reads the id, and Save writes it back, first creating and binding an element if none is
 * bound. IsModified compares the id before deferring to the base class, and CopyTo copies the id
 * plus the base state.
 */
using System;
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceCustomCommandHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		private CustomCommandHomeActionElement customCommandActionElement;
		/// <summary>
		/// Working copy of the element's command id; the two differ until Save.
		/// </summary>
		private Guid customCommandId;

		public Guid CustomCommandId
		{
			get { return customCommandId; }
			set { customCommandId = value; }
		}

		public WebInterfaceCustomCommandHomeActionSettings(string configurationType)
			: base(configurationType)
		{
		}

		public override object ConfigurationObject
		{
			get
			{
				return customCommandActionElement;
			}
			set
			{
				this.customCommandActionElement = value as CustomCommandHomeActionElement;
				if (this.customCommandActionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(CustomCommandHomeActionElement));
				}

				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if (this.customCommandActionElement == null)
			{
				// An unbound action has nothing stored and counts as changed.
				return true;
			}

			// Guids compare by value, so a field left at Guid.Empty against a stored non-empty id
			// reports a change without consulting the base class.
			return this.customCommandId != this.customCommandActionElement.CustomCommandId ||
				base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.customCommandActionElement);

			this.customCommandId = this.customCommandActionElement.CustomCommandId;

			base.Load();
		}

		public override void Save()
		{
			if (this.customCommandActionElement == null)
			{
				// The new element is bound through the base class so that base.Save writes its
				// part into the same element.
				this.customCommandActionElement = new CustomCommandHomeActionElement();

				base.ConfigurationObject = this.customCommandActionElement;
			}

			this.customCommandActionElement.CustomCommandId = this.customCommandId;

			base.Save();
		}

		public override void CopyTo(object copy)
		{
			// Only copies into another instance of this type; anything else is ignored.
			WebInterfaceCustomCommandHomeActionSettings WebInterfaceCustomCommandHomeActionSettings = copy as WebInterfaceCustomCommandHomeActionSettings;
			if (WebInterfaceCustomCommandHomeActionSettings == null)
			{
				return;
			}

			WebInterfaceCustomCommandHomeActionSettings.customCommandId = this.customCommandId;

			base.CopyTo(copy);
		}
	}
}
