using System;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web
{
	namespace ManageDirectory
	{
		/// <summary>
		/// Class containing configuration of remote control.
		/// </summary>
		public struct RemoteControlSettings
		{
			/// <summary>
			/// These five codes are the persisted integer form; the constructor taking an int and
			/// ToInt32 must stay exact inverses, so a code must not be renumbered without changing
			/// both.
			/// </summary>
			private const int disabled = 0;
			private const int enableInputNotify = 1;
			private const int enableInputNoNotify = 2;
			private const int enableNoInputNotify = 3;
			private const int enableNoInputNoNotify = 4;

			private bool enabled;
			private bool requiredUserPermission;
			private RemoteControlLevel level;

			/// <summary>
			/// Initializes an instance of RemoteControlSetings class.
			/// </summary>
			public RemoteControlSettings(bool requiredUserPermission, RemoteControlLevel level)
			{
				// This constructor always produces an enabled setting; the only way to get a
				// disabled one is code 0.
				this.enabled = true;
				this.requiredUserPermission = requiredUserPermission;
				this.level = level;
			}

			/// <summary>
			/// Initializes an instance of RemoteControlSetings class.
			/// </summary>
			/// <param name="settings">Setting value.</param>
			public RemoteControlSettings(int settings)
			{
				// Codes outside 0 to 4 throw rather than falling back to a default.
				switch (settings)
				{
					case disabled:
						// Disabled always decodes as no permission and ViewOnly, so two disabled
						// instances compare equal regardless of what was passed in.
						this.enabled = false;
						this.requiredUserPermission = false;
						this.level = RemoteControlLevel.ViewOnly;
						break;
					case enableInputNotify:
						this.enabled = true;
						this.requiredUserPermission = true;
						this.level = RemoteControlLevel.FullControl;
						break;
					case enableInputNoNotify:
						this.enabled = true;
						this.requiredUserPermission = false;
						this.level = RemoteControlLevel.FullControl;
						break;
					case enableNoInputNotify:
						this.enabled = true;
						this.requiredUserPermission = true;
						this.level = RemoteControlLevel.ViewOnly;
						break;
					case enableNoInputNoNotify:
						this.enabled = true;
						this.requiredUserPermission = false;
						this.level = RemoteControlLevel.ViewOnly;
						break;
					default:
						throw new ArgumentOutOfRangeException("settings");
				}
			}

			/// <summary>
			/// Gets whether remote control feature enabled.
			/// </summary>
			public bool Enabled
			{
				get { return this.enabled; }
			}

			/// <summary>
			/// Gets whether remote control need user permission.
			/// </summary>
			public bool RequiredUserPermission
			{
				get { return this.requiredUserPermission; }
			}

			/// <summary>
			/// Gets value of remote control level permission.
			/// </summary>
			public RemoteControlLevel Level
			{
				get { return this.level; }
			}

			/// <summary>
			/// Returns int representation of current RemoteControlSettings.
			/// </summary>
			public int ToInt32()
			{
				// When disabled, the permission and level fields are ignored, so any disabled
				// instance encodes to 0.
				if (!this.enabled)
				{
					return disabled;
				}
				if (this.requiredUserPermission)
				{
					if (this.level == RemoteControlLevel.FullControl)
					{
						return enableInputNotify;
					}
					else
					{
						return enableNoInputNotify;
					}
				}
				else
				{
					if (this.level == RemoteControlLevel.FullControl)
					{
						return enableInputNoNotify;
					}
					else
					{
						return enableNoInputNoNotify;
					}
				}
			}

			/// <summary>
			/// Determines whether current instance is equal to the value of another instance.
			/// </summary>
			/// <param name="obj">Another instance of RemoteControlSettings class.</param>
			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				// A non-RemoteControlSettings argument makes the unboxing cast throw
				// InvalidCastException, which is turned into false.
				try
				{
					return this.Equals((RemoteControlSettings)obj);
				}
				catch (InvalidCastException)
				{
				}

				return false;
			}

			/// <summary>
			/// Indicates whether the current instance is equal to the value of second.
			/// </summary>
			/// <param name="second">Another value to compare with.</param>
			public bool Equals(RemoteControlSettings second)
			{
				// Equality compares all three fields; a default(RemoteControlSettings) is disabled
				// with ViewOnly and so equals the instance decoded from code 0.
				if (this.Enabled != second.Enabled)
				{
					return false;
				}
				if (this.RequiredUserPermission != second.RequiredUserPermission)
				{
					return false;
				}
				if (this.Level != second.Level)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Returns the hash code for this instance.
			/// </summary>
			public override int GetHashCode()
			{
				// XOR of the two bools can cancel out, for example true with true gives the same
				// contribution as false with false; this only weakens hashing, not correctness.
				int result = this.Enabled.GetHashCode();
				result ^= this.RequiredUserPermission.GetHashCode();
				result ^= this.Level.GetHashCode();
				return result;
			}

			/// <summary>
			/// Indicates whether the value of first is equal to the value of second.
			/// </summary>
			/// <param name="a">A value to compare with.</param>
			/// <param name="b">A value to compare with.</param>
			public static bool operator ==(RemoteControlSettings a, RemoteControlSettings b)
			{
				return a.Equals(b);
			}

			/// <summary>
			/// Indicates whether the value of first is NOT equal to the value of second.
			/// </summary>
			/// <param name="a">A value to compare with.</param>
			/// <param name="b">A value to compare with.</param>
			public static bool operator !=(RemoteControlSettings a, RemoteControlSettings b)
			{
				return !(a == b);
			}
		}
	}
}
