using System;
using System.Linq;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
	/// <summary>
	/// Represents settings specific for Password Management component in 
	/// the Web Interface.
	/// </summary>
	internal class WebInterfacePasswordManagementSettings
		: WebInterfaceSettingsImpl
	{
		/// <summary>
		/// <see cref="Daldalio.Adaxes.Web.Configuration.PasswordManagementElement"/> instance
		/// that corresponds to that object.
		/// </summary>
		/// <remarks>
		/// Note that as changes to the configuration not saved until
		/// <see cref="ConfigurationType"/> method is invoked, that object
		/// may not contain current settings.
		/// </remarks>
		protected Daldalio.Adaxes.Web.Configuration.PasswordManagementElement passwordElement;
		/// <summary>
		/// The two message fields hold the edited text; the override flags decide whether that text
		/// is written at all on Save.
		/// </summary>
		private string changePasswordCustomMessage;
		private string resetPasswordCustomMessage;
		private bool overrideChangePasswordCustomMessage;
		private bool overrideResetPasswordCustomMessage;

		public WebInterfacePasswordManagementSettings(string configurationType)
			: base(configurationType)
		{
		}

		public bool OverrideChangePasswordCustomMessage
		{
			get
			{
				return this.overrideChangePasswordCustomMessage;
			}
			set
			{
				this.overrideChangePasswordCustomMessage = value;
			}
		}

		public string ChangePasswordCustomMessage
		{
			get
			{
				return this.changePasswordCustomMessage;
			}
			set
			{
				this.changePasswordCustomMessage = value;
			}
		}

		public bool OverrideResetPasswordCustomMessage
		{
			get
			{
				return this.overrideResetPasswordCustomMessage;
			}
			set
			{
				this.overrideResetPasswordCustomMessage = value;
			}
		}

		public string ResetPasswordCustomMessage
		{
			get
			{
				return this.resetPasswordCustomMessage;
			}
			set
			{
				this.resetPasswordCustomMessage = value;
			}
		}

		#region WebInterfaceSettingsImpl implementation
		/// <summary>
		/// Gets or sets an element that corresponds to the settings.
		/// </summary>
		/// <value>
		/// <see cref="Daldalio.Adaxes.Web.Configuration.PasswordManagementElement"/>
		/// instance.
		/// </value>
		/// <exception cref="InvalidCastException">
		/// When <paramref name="value"/> is not
		/// <see cref="Daldalio.Adaxes.Web.Configuration.PasswordManagementElement"/> instance.
		/// </exception>
		public override object ConfigurationObject
		{
			get
			{
				return this.passwordElement;
			}
			set
			{
				this.passwordElement = value as Daldalio.Adaxes.Web.Configuration.PasswordManagementElement;
				if (this.passwordElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
						typeof(Daldalio.Adaxes.Web.Configuration.PasswordManagementElement));
				}
			}
		}

		/// <summary>
		/// Whether settings have been changed since last loaded (or deafult values are set).
		/// </summary>
		/// <returns>True if settings are changed, False otherwise.</returns>
		public override bool IsModified()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.passwordElement);

			// With the override on, a stored null matches a null or empty edit, so turning the
			// override on without typing text is not a change.
			if (this.overrideChangePasswordCustomMessage)
			{
				if (this.passwordElement.ChangePasswordCustomMessage.Text != null)
				{
					if (!StringComparer.Ordinal.Equals(this.passwordElement.ChangePasswordCustomMessage.Text,
						this.changePasswordCustomMessage))
					{
						return true;
					}
				}
				else if (!string.IsNullOrEmpty(this.changePasswordCustomMessage))
				{
					return true;
				}
			}
			else if (
				!string.IsNullOrEmpty(
					this.passwordElement.ChangePasswordCustomMessage.Text))
			{
				return true;
			}

			if (this.overrideResetPasswordCustomMessage)
			{
				if (this.passwordElement.ResetPasswordCustomMessage.Text != null)
				{
					if (!StringComparer.Ordinal.Equals(this.passwordElement.ResetPasswordCustomMessage.Text,
						this.resetPasswordCustomMessage))
					{
						return true;
					}
				}
				else if (!string.IsNullOrEmpty(this.resetPasswordCustomMessage))
				{
					return true;
				}
			}
			else if (
				!string.IsNullOrEmpty(
					this.passwordElement.ResetPasswordCustomMessage.Text))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Loads settings from the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.passwordElement);

			this.changePasswordCustomMessage = this.passwordElement.ChangePasswordCustomMessage.Text;
			this.resetPasswordCustomMessage = this.passwordElement.ResetPasswordCustomMessage.Text;

			// Empty stored text is treated the same as no text: the override is shown as off and
			// Save will write null back.
			this.overrideChangePasswordCustomMessage = !string.IsNullOrEmpty(this.changePasswordCustomMessage);
			this.overrideResetPasswordCustomMessage = !string.IsNullOrEmpty(this.resetPasswordCustomMessage);
		}

		/// <summary>
		/// Saves settings to the <see cref="ConfigurationObject"/>.
		/// </summary>
		/// <exception cref="ConfigurationManagerException">
		/// When <see cref="ConfigurationObject"/> is null.
		/// </exception>
		public override void Save()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.passwordElement);

			// Text typed while the override is off is discarded here; only the flag decides
			// whether the element keeps a message.
			this.passwordElement.ChangePasswordCustomMessage.Text = this.overrideChangePasswordCustomMessage ?
				this.changePasswordCustomMessage : null;
			this.passwordElement.ResetPasswordCustomMessage.Text = this.overrideResetPasswordCustomMessage ?
				this.resetPasswordCustomMessage : null;
		}

		/// <summary>
		/// Copy settings to an other instance of the class.
		/// </summary>
		public override void CopyTo(object copy)
		{
		}
		#endregion;
	}
}
