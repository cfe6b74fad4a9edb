namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Modes of values generation when binding <see cref="Controls.DirectoryObjectFormView"/>
	/// to an object.
	/// </summary>
	public enum PropertyPatternGenerateDefaultValueMode
	{
		/// <summary>
		/// Default values will be generated when an object is loaded and when updating
		/// pattern values by means of javascript on the form. This is the default behavior.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Default values will be generated when an object is loaded. Generation of values
		/// also will be performed on the server side if javascript code fails to update
		/// schema extensions with the default values. That value has most sense when
		/// schema extensions which are not supported by Adaxes GUI are used &#151; they
		/// can contain %[PropertyName]% constructions in their values, but Adaxes will not
		/// be able to update their values by means of javascript on the form.
		/// </summary>
		EnforceOnLoadGeneration = 1,

		/// <summary>
		/// Default values will be generated ONLY when updating pattern values by means of javascript
		/// on the form. Default values will not be generated when an object is loaded.
		/// </summary>
		SkipOnLoadGeneration = 2,

		/// <summary>
		/// Property pattern generation is disabled. "%[PropertyName]%" constructions will be shown
		/// as is.
		/// </summary>
		DisableGeneration = 3
	}
}
