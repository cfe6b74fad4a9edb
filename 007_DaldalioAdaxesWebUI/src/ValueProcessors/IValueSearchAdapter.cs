/*
 * Works with a search value editor: it lists the allowed search conditions, supplies a
 * TypeConverter for values, and builds an editor whose value it reads and sets.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Search;
using System.ComponentModel;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public interface IValueSearchAdapter
	{
		IList<SearchCondition> AllowedConditions { get; }

		TypeConverter ValueConverter { get; }

		WebControl CreateEditor(ValueSearchContext context);
		object GetValue(WebControl editor);
		void SetValue(WebControl editor, object value);
	}
}
