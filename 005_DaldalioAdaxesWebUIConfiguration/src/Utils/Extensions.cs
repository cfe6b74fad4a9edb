/*
 * Extension helpers for searching a control tree and for checking whether an enum value is in a
 * set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	public static class Extensions
	{
		public static Control[] FilterControls(this Control @this, Func<Control, bool> isMatch)
		{
			List<Control> matches = new List<Control>();
			Action<Control> filter = null;
			// The delegate is declared before it is assigned so the lambda can call itself. It
			// visits depth-first, parent before children, and includes the root control.
			filter = c =>
			{
				if (isMatch(c))
					matches.Add(c);
				foreach (Control control in c.Controls)
					filter(control);
			};
			filter(@this);
			return matches.ToArray();
		}

		public static Button FirstOrDefaultButton(this Control @this, Func<Control, bool> isMatch)
		{
			Control[] controls = @this.FilterControls(isMatch);
			if (controls.Length == 0)
				return null;
			else
				return controls[0] as Button;
		}

		public static Button FirstOrDefaultButton(this Control @this, string name)
		{
			// Names are compared with the invariant culture and ignoring case.
			return @this.FirstOrDefaultButton((c) => { return 0 == StringComparer.InvariantCultureIgnoreCase.Compare(c.Name, name); });
		}

		internal static bool In<TEnum>(this TEnum @this, params TEnum[] values) where TEnum : struct
		{
			// The struct constraint also admits non-enum structs, so they are rejected here at run
			// time.
			if (!typeof(TEnum).IsEnum)
				throw new InvalidEnumArgumentException(typeof(TEnum).FullName);
			return values.Contains(@this);
		}
	}
}
