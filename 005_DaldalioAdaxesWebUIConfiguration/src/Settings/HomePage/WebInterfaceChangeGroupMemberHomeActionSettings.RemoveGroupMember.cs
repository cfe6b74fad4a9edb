/*
 * Specializes the group-membership action settings to the remove-from-group element type. It keeps
 * a typed reference and forwards the element to the base class, which binds the group-selection
 * state. With no element bound, IsModified reports true, and Save creates and binds a new element
 * before the base class writes into it.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceRemoveGroupMemberHomeActionSettings : WebInterfaceChangeGroupMemberHomeActionSettings
	{
		private RemoveGroupMemberHomeActionElement removeFromGroupActionElement;

		public WebInterfaceRemoveGroupMemberHomeActionSettings(string configurationType)
			: base(configurationType)
		{
		}

		public override object ConfigurationObject
		{
			get
			{
				return removeFromGroupActionElement;
			}
			set
			{
				this.removeFromGroupActionElement = value as RemoveGroupMemberHomeActionElement;
				if (this.removeFromGroupActionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(RemoveGroupMemberHomeActionElement));
				}

				// After a successful cast, value is the same object as the typed field, so the
				// base class binds the same element.
				base.ConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if (this.removeFromGroupActionElement == null)
			{
				// An unbound instance has nothing stored yet and is treated as changed.
				return true;
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.removeFromGroupActionElement);

			base.Load();
		}

		public override void Save()
		{
			if (this.removeFromGroupActionElement == null)
			{
				// The element is created here and bound through the base class, because the base
				// Save requires an element.
				this.removeFromGroupActionElement = new RemoveGroupMemberHomeActionElement();

				base.ConfigurationObject = this.removeFromGroupActionElement;
			}

			base.Save();
		}
	}
}
