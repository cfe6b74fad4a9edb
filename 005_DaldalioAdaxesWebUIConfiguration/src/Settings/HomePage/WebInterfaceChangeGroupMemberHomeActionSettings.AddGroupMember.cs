/*
 * Specializes the group-membership action settings to the add-to-group element type. It keeps its
 * own typed reference and passes the same element to the base class, which binds the
 * group-selection state. Unlike the base, an instance with no bound element reports itself as
 * modified, and Save creates a fresh element when needed.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	internal class WebInterfaceAddGroupMemberHomeActionSettings : WebInterfaceChangeGroupMemberHomeActionSettings
	{
		private AddGroupMemberHomeActionElement addToGroupActionElement;

		public WebInterfaceAddGroupMemberHomeActionSettings(string configurationType)
			: base(configurationType)
		{
		}

		public override object ConfigurationObject
		{
			get
			{
				return addToGroupActionElement;
			}
			set
			{
				this.addToGroupActionElement = value as AddGroupMemberHomeActionElement;
				if (this.addToGroupActionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(AddGroupMemberHomeActionElement));
				}

				// The base setter also points the nested group-selection settings at this
				// element's GroupSelectionInfo.
				base.ConfigurationObject = this.addToGroupActionElement;
			}
		}

		public override bool IsModified()
		{
			if (this.addToGroupActionElement == null)
			{
				// No bound element means nothing has been stored yet, so the instance counts as
				// changed.
				return true;
			}

			return base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.addToGroupActionElement);

			base.Load();
		}

		public override void Save()
		{
			if (this.addToGroupActionElement == null)
			{
				// The new element is bound through the base class so that the base Save, which
				// requires an element, writes into it.
				this.addToGroupActionElement = new AddGroupMemberHomeActionElement();

				base.ConfigurationObject = this.addToGroupActionElement;
			}

			base.Save();
		}
	}
}
