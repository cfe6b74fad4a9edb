/*
 * Fills a combo box with every value of an enum, each shown by its ToLocalizedString text, and
 * selects the given value. If the box already holds that enum's items and one matches the value,
 * only the selection changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Controls;


namespace Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions
{

	static class ComboboxExtensions
	{
        #region Methods (1)

		public static void Fill<TEnum>(this ComboBox self, TEnum selectedValue) where TEnum : struct
		{
			Type enumType = typeof(TEnum);
			if (!enumType.IsEnum)
			{
				throw new InvalidEnumArgumentException(enumType.FullName);
			}

			if (self.Items != null && self.Items.Count > 0 && self.Items[0].GetType() == typeof(ListItem<TEnum>)
				&& self.Items.Cast<ListItem<TEnum>>().Any(i => object.Equals(i.Id, selectedValue)))
			{
				self.SelectedValue = selectedValue;

				return;
			}

			self.SuspendLayout();
			self.BeginUpdate();

			// Unbinding first drops the old list before ValueMember and DisplayMember are pointed
			// at each ListItem's Id and Text.
			self.DataSource = null;

			TEnum[] values = (TEnum[])Enum.GetValues(enumType);



			self.ValueMember = "Id";
			self.DisplayMember = "Text";

			self.DataSource = (from v in values
							   select new ListItem<TEnum>(v, v.ToLocalizedString())).ToArray();

			// A value not returned by Enum.GetValues, such as a combination of flags, leaves the
			// selection to whatever the new binding chose.
			if (values.Contains(selectedValue))
			{
				self.SelectedValue = selectedValue;
			}

			self.EndUpdate();
			self.ResumeLayout();
		}

		#endregion Methods
	}
}
