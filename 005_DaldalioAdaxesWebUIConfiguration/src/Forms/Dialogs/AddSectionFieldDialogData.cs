/*
 * Holds the inputs for an add-section-field dialog: the schema, object types, control type, the
 * current sections with their fields, and a section index.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
	internal class AddSectionFieldDialogData
	{
		internal IAdmServiceSchema ServiceSchema
		{
			get;
			set;
		}

		internal string[] ObjectTypes
		{
			get;
			set;
		}

		internal WebInterfaceObjectControlType ObjectControlType
		{
			get;
			set;
		}

		/// <summary>
		/// Each entry pairs a string with a dictionary whose values are themselves string-to-string
		/// dictionaries.
		/// </summary>
		internal List<Tuple<string, Dictionary<string, Dictionary<string, string>>>> SectionsFields
		{
			get;
			set;
		}

		internal int CurrentSectionIndex
		{
			get;
			set;

		}
	}
}
