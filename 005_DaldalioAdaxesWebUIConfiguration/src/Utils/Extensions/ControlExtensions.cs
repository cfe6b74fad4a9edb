using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

using FormStartPosition = System.Windows.Forms.FormStartPosition;
using Label = System.Windows.Forms.Label;


namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions
{
	/// <remarks>
	/// В классе должны быть только функции расширения, не используем эту статическую библиотеку как карман.
	/// </remarks>
	public static class ControlExtensions
	{
		#region Methods (42)

		/// <summary>
		/// Searches <paramref name="this"/>'s descendant controls for controls of a given type.
		/// </summary>
		/// <param name="this">The <see cref="Control"/> to search for children of.</param>
		/// <param name="isMatch">The predicate deciding whether a given control qualities for the search.</param>
		/// <returns>An array of controls inheriting from <see cref="Control"/> or one of its descendants.</returns>
		public static Control[] FilterControls(this Control @this, Func<Control, bool> isMatch)
		{
			// Depth-first and pre-order: a control is tested before its children, and the root
			// itself can match.
			List<Control> matches = new List<Control>();
			Action<Control> filter = null;

			// The lambda calls itself through the variable, so it must be declared first and
			// assigned afterwards.
			filter = (Control c) =>
			{
				if (isMatch(c))
				{
					matches.Add(c);
				}

				foreach (Control child in c.Controls)
				{
					filter(child);
				}
			};

			filter(@this);

			return matches.ToArray();
		}

		/// <summary>
		/// Searches <paramref name="self"/>'s descendant controls for controls of type <typeparamref name="TControl"/>.
		/// </summary>
		/// <typeparam name="TControl">The type of controls this function searches for.</typeparam>
		/// <param name="self">The <see cref="Control"/> to search for children of.</param>
		/// <returns>An array of controls inheriting from <see cref="Control"/> or one of its descendants.</returns>
		public static TControl[] FilterControls<TControl>(this Control self)
		{
			IEnumerable<TControl> matches = FilterControls(self, c => c is TControl).Cast<TControl>();
			TControl[] matchesArray = matches.ToArray();

			return matchesArray;
		}

		/// <summary>
		/// Tries to locate a control of type <typeparamref name="TControl"/> and returns it if found, otherwise returns null.
		/// </summary>
		/// <typeparam name="TControl">The type of control searched.</typeparam>
		/// <param name="self">The control to search for children of.</param>
		/// <returns>The first control of type <typeparamref name="TControl"/> if found, otherwise <b>null</b>.</returns>
		public static TControl FirstOrDefault<TControl>(this Control self) where TControl : Control
		{
			TControl[] controlsArray = FilterControls<TControl>(self);
			if (controlsArray.Length == 0)
			{
				return null;
			}

			return controlsArray[0];
		}

		/// <summary>
		/// Searches <paramref name="this" />'s descendant controls for the <see cref="Button" /> by data filter.
		/// </summary>
		/// <param name="this">The <see cref="Control" /> to search for children of.</param>
		/// <param name="isMatch">The predicate deciding whether a given control qualities for the search.</param>
		/// <returns>The first instance of button that matches the filter or null.</returns>
		/// <remarks>Don't mess with similar function! It is important to return null value instead of Empty when there was no match.</remarks>
		public static Button FirstOrDefaultButton(this Control @this, Func<Control, bool> isMatch)
		{
			// Only the first match counts; if it is not a Button the result is null, even when a
			// later match is a Button.
			Control[] controlsArray = FilterControls(@this, isMatch);
			if (controlsArray.Length == 0)
			{
				return null;
			}

			return controlsArray[0] as Button;
		}

		/// <summary>
		/// Searches <paramref name="this" />'s descendant controls for the <see cref="Button" /> by name.
		/// </summary>
		/// <param name="this">The <see cref="Control" /> to search for children of.</param>
		/// <param name="name">The name of the control.</param>
		/// <returns>The first instance of button that matches the filter or null.</returns>
		/// <remarks>Don't mess with similar function! It is important to return null value instead of Empty when there was no match.</remarks>
		public static Button FirstOrDefaultButton(this Control @this, string name)
		{
			// Names are matched by ordinal comparison that ignores case.
			return FirstOrDefaultButton(@this, (Control c) => 0 == StringComparer.OrdinalIgnoreCase.Compare(c.Name, name));
		}

		internal static bool In<TEnum>(this TEnum @this, params TEnum[] values) where TEnum : struct
		{

			// The struct constraint alone also admits non-enum value types, so this check runs at
			// run time.
			if (!typeof(TEnum).IsEnum)
			{
				throw new InvalidEnumArgumentException(typeof(TEnum).FullName);
			}

			return values.Contains(@this);
		}

		internal static Form GetParentForm(this Control self)
		{
			if (self == null)
			{
				return null;
			}

			// Only the direct parent is tested at each step; a control with no Form above it
			// returns null.
			Form form = self.Parent as Form;
			if (form != null)
			{
				return form;
			}

			return GetParentForm(self.Parent);
		}

		public static void Do<T>(this IEnumerable<T> self, Action<T> action)
		{
			if (self == null)
			{
				throw new ArgumentNullException("self");
			}

			if (action == null)
			{
				throw new ArgumentNullException("action");
			}

			foreach (T item in self)
			{
				action(item);
			}
		}

		public static bool Has<TEnum>(this TEnum self, TEnum value) where TEnum : struct, IComparable, IFormattable, IConvertible
		{
			Type enumType = typeof(TEnum);
			if (!enumType.IsEnum)
			{
				throw new InvalidEnumArgumentException(enumType.FullName);
			}

			Type flagsAttributeType = typeof(FlagsAttribute);
			// Only [Flags] enums are accepted, because bit tests mean nothing on other enums.
			if (enumType.GetCustomAttributes(flagsAttributeType, false).Length == 0)
			{
				throw new InvalidEnumArgumentException(enumType.FullName);
			}

			// Formatting with "X" gives the underlying bits as hex, so every underlying integer
			// type maps to ulong the same way.
			Func<TEnum, ulong> asHex = (TEnum v) => ulong.Parse(Enum.Format(enumType, v, "X"), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

			ulong x1 = asHex(self);
			ulong x2 = asHex(value);

			// True only when every bit of value is set; a zero value is therefore always
			// contained.
			return (x1 & x2) == x2;
		}

		public static bool HasAny<TEnum>(this TEnum self, TEnum value) where TEnum : struct, IComparable, IFormattable, IConvertible
		{
			Type enumType = typeof(TEnum);
			if (!enumType.IsEnum)
			{
				throw new InvalidEnumArgumentException(enumType.FullName);
			}

			Type flagsAttributeType = typeof(FlagsAttribute);
			if (enumType.GetCustomAttributes(flagsAttributeType, false).Length == 0)
			{
				throw new InvalidEnumArgumentException(enumType.FullName);
			}

			ulong x1 = self.ToUInt64(CultureInfo.InvariantCulture);
			ulong x2 = value.ToUInt64(CultureInfo.InvariantCulture);
			// True when at least one bit is shared; a zero value therefore always gives false.
			return (x1 & x2) != 0;
		}

		internal static string ToLocalizedString<TEnum>(this TEnum self) where TEnum : struct
		{
			Type enumType = typeof(TEnum);
			if (!enumType.IsEnum)
			{
				throw new InvalidEnumArgumentException(typeof(TEnum).FullName);
			}

			string stringValue = self.ToString();

			if (Strings.ResourceManager == null)
			{
				return stringValue;
			}

			string enumName = enumType.Name;

			object[] descriptionAttributes = enumType.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (descriptionAttributes.Length > 0)
			{
				enumName = ((DescriptionAttribute)descriptionAttributes[0]).Description;
			}

			// The key takes the form Enum_<name>_<member>, where the name is the enum's
			// Description when it has one. For example, Enum_Mode_Auto.
			string resourceKey = string.Concat("Enum_", enumName, "_", stringValue);

			try
			{
				string localizedValue = Strings.ResourceManager.GetString(resourceKey);
				if (localizedValue == null)
				{
					return stringValue;
				}

				return localizedValue;
			}
			catch (Exception)
			{
				// такого ресурса нет (возможно enum не размечен - пофигу)
				return stringValue;
			}
		}

		internal static string GetStringSafe(this System.ComponentModel.ComponentResourceManager self, string name, string @default)
		{
			string val = self.GetString(name);
			// Both an empty string and null fall back to the default.
			if (!string.IsNullOrEmpty(val))
			{
				return val;
			}

			return @default;
		}

		internal static void RemoveTab(this TabControl self, TabPage tab)
		{
			if (self == null)
			{
				return;
			}

			if (tab == null)
			{
				return;
			}

			if (!self.TabPages.Contains(tab))
			{
				return;
			}

			self.TabPages.Remove(tab);
		}

		internal static void AppendTab(this TabControl self, TabPage tab)
		{
			if (self == null)
			{
				return;
			}

			if (tab == null)
			{
				return;
			}

			if (self.TabPages.Contains(tab))
			{
				return;
			}

			// Inserting at Count appends at the end, and the Contains check above keeps the tab
			// from being added twice.
			self.TabPages.Insert(self.TabPages.Count, tab);
		}

		internal static void SafeDispose(this Control self)
		{
			if (self == null)
			{
				return;
			}

			if (self.IsDisposed)
			{
				return;
			}

			self.Dispose();
		}

		internal static void TuneCenterParent(this Control parent, Form child)
		{
			if (parent == null)
			{
				return;
			}

			if (child == null)
			{
				return;
			}

			// Manual position is required, otherwise the form ignores the Top and Left set below.
			child.StartPosition = FormStartPosition.Manual;


			// A parent at 100,100 of size 400x300 with a 200x100 child puts the child at Left 200
			// and Top 200.
			int parentXCenter = parent.Left + parent.Width / 2;
			int parentYCenter = parent.Top + parent.Height / 2;

			int childLeft = parentXCenter - child.Width / 2;
			int childRight = parentYCenter - child.Height / 2;

			// Both coordinates are clamped at zero so the child never starts off the top or left
			// edge.
			if (childRight < 0)
			{
				childRight = 0;
			}

			if (childLeft < 0)
			{
				childLeft = 0;
			}

			child.Top = childRight;
			child.Left = childLeft;

		}

		internal static bool IsEmpty(this string self)
		{
			if (string.IsNullOrEmpty(self))
			{
				return true;
			}

			// Strings made only of whitespace also count as empty.
			if (string.IsNullOrEmpty(self.Trim()))
			{
				return true;
			}

			return false;
		}

		internal static bool NotEmpty(this string self)
		{
			return !IsEmpty(self);
		}

		internal static void SetCue(this TextBox self, string cueText)
		{
			const int SetCueBannerMessage = 0x1501;

			if (self == null)
			{
				throw new ArgumentNullException("self");
			}

			if (self.IsDisposed)
			{
				throw new InvalidOperationException();
			}

			// Before the handle exists the message has nothing to reach, so the call is repeated
			// once the handle is created.
			if (!self.IsHandleCreated)
			{
				self.HandleCreated += (object s, EventArgs e) => SetCue(self, cueText);
				return;
			}

			// A wParam of 1 asks for the cue to stay visible while the box has focus.
			UnsafeNativeMethods.SendMessage(self.Handle, SetCueBannerMessage, new IntPtr(1), cueText);
		}

		internal static void HideCaret(this TextBox self)
		{
			if (self == null)
			{
				throw new ArgumentNullException("self");
			}

			if (self.IsDisposed)
			{
				throw new InvalidOperationException();
			}

			if (!self.IsHandleCreated)
			{
				self.HandleCreated += (object s, EventArgs e) => HideCaret(self);
				return;
			}

			UnsafeNativeMethods.HideCaret(self.Handle);
		}

		internal static void ShowCaret(this TextBox self)
		{
			if (self == null)
			{
				throw new ArgumentNullException("self");
			}

			if (self.IsDisposed)
			{
				throw new InvalidOperationException();
			}

			if (!self.IsHandleCreated)
			{
				self.HandleCreated += (object s, EventArgs e) => ShowCaret(self);
				return;
			}

			UnsafeNativeMethods.ShowCaret(self.Handle);
		}
        #endregion Methods
    }
}
