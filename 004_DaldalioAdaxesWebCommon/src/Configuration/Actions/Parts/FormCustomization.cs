using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;

namespace Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts
{
	/// <summary>Stores form customization settings.</summary>
	[Serializable]
	public class FormCustomization : ViewCustomization
	{
		private ReadOnlyCollection<KeyStringItem> predefinedFields;

		/// <summary>Initializes a new instance of the <see cref="FormCustomization"/> class.</summary>
		/// <param name="overrideDefaults">Determines whether <paramref name="customizedView"/> is used, 
		/// or the default Management Web UI modify form is used.</param>
		/// <param name="customizedView">Modify form customization.</param>
		/// <param name="predefinedFields">Collection of predefined form fields.</param>
		public FormCustomization(bool overrideDefaults, DirectoryObjectView customizedView, KeyStringItem[] predefinedFields)
			: base(overrideDefaults, customizedView)
		{
			// A null array becomes an empty collection, so PredefinedFields is never null and can
			// be enumerated directly.
			this.predefinedFields = new ReadOnlyCollection<KeyStringItem>(predefinedFields ?? new KeyStringItem[0]);
		}

		/// <summary>Gets collection of predefined form fields.</summary>
		public ReadOnlyCollection<KeyStringItem> PredefinedFields
		{
			get { return predefinedFields; }
		}
	}
}
