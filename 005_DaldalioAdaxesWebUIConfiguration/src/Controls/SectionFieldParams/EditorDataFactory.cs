using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.UserAccountControl;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.Helpers;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams
{
	using Daldalio.Adaxes.Web.ManageDirectory;

	/// <summary>
	/// Provides methods for preparing data for object value editors.
	/// </summary>
	internal static class EditorDataFactory
	{
		/// <summary>
		/// Comparer used for comparing attributes and property names, values.
		/// </summary>
		static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Operation comparison type.
		/// </summary>
		const StringComparison oic = StringComparison.OrdinalIgnoreCase;

		/// <summary>
		/// Creates the parameters from the given data.
		/// </summary>
		/// <param name="schema">Directory schema, used to get objects types.</param>
		/// <param name="objectType">Type of the object which is editing.</param>
		/// <param name="propertyName">Name of the object property which is editing.</param>
		/// <param name="dataArg">Parameters data from XML configuration settings.</param>
		/// <param name="objectControlType">Type of the web interface control for which editor is created (ignored for some property editors).</param>
		/// <returns>Dictionary with parameters name/values pairs for object editor.</returns>
		/// <exception cref="System.ArgumentNullException>"><paramref name="schema"/> or <paramref name="propertyName"/> value is null.</exception>
		internal static Dictionary<string, string> Create(IAdmServiceSchema schema, string objectType, string propertyName,
			Dictionary<string, string> dataArg, WebInterfaceObjectControlType objectControlType)
		{
			if (schema == null)
			{
				throw new ArgumentNullException("schema");
			}

			if (propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}

			// Works on a copy, so the defaults added below never write back into the caller's
			// settings. A null argument counts as an empty settings set.
			var data = (dataArg ?? new Dictionary<string, string>(cmp)).GetCopy();

			// The account options editor is chosen by property name alone, before the schema is
			// looked up, so this property gets it whatever its schema type.
			if ("userAccountControl".Equals(propertyName, oic))
			{
				// When the account options are already configured, the copy is returned unchanged
				// and no defaults are merged in.
				if (data.ContainsKey("accountOptions"))
				{
					return data;
				}
				return Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.UserAccountControl.DataFactory.GetData(objectType, objectControlType);
			}

			// For all other properties the editor is chosen by the attribute's ADSI syntax type in
			// the schema.
			var property = AdsiSchemaHelper.GetPropertyByName(schema, propertyName);
			switch (AdsiSchemaHelper.GetPropertyAdsType(property))
			{
				case ADSTYPEENUM.ADSTYPE_DN_STRING:
					return Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.DnString.DataFactory.Create(propertyName, data);
				case ADSTYPEENUM.ADSTYPE_BOOLEAN:
					return GetBoolParametersData(data);
				// Any other syntax gets an empty dictionary, and the supplied settings are
				// dropped, because those editors take no parameters.
				default:
					return new Dictionary<string, string>(cmp);
			}
		}

		static Dictionary<string, string> GetBoolParametersData(Dictionary<string, string> data)
		{
			// The "G" format gives the enum member's name, so the stored default is that name as
			// text, not its number.
			var mode = BooleanEditorMode.DropDown.ToString("G");
			var defaults = new Dictionary<string, string>(cmp) { { "boolParameters", mode } };
			// The default only fills in a missing key. A boolParameters value that is already
			// configured is kept as it is.
			var result = data.WithDefaults(defaults);
			return result;
		}
	}
}
