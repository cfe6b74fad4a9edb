/*
 * Turns a stored last-logon value into either a label (viewer) or a "days ago" drop-down (search
 * editor); editing is not supported. Init reads a CSS class and a comma-separated list of day
 * counts from the init parameters into fields. These fields are then handed to the client-script
 * parameters and to the search adapter, so Init has to run before either is built. The viewer
 * shows the "never" resource text when the value is zero and a formatted date otherwise.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.ClientSide;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	/// <summary>
	/// Processes specified attribute of <see cref="Daldalio.Adaxes.Web.UI.ManageDirectory.Directory.IDirectoryObject"/>
	/// object that holds the last logon time.
	/// It is assumed that attribute value is a <see cref="IADsLargeInteger"/> object.
	/// </summary>
	public class LastLogonValueProcessor : ValueProcessor
	{
		#region Fields

		/// <summary>
		/// Set by Init; stays null or empty when the optional parameter is absent, and is then left
		/// out of the client-script parameters.
		/// </summary>
		private string searchEditorCssClass;
		/// <summary>
		/// Day counts in configured order, as parsed by ParseSearchEditorPossibleValues; duplicates
		/// are kept here and only removed when the drop-down is built.
		/// </summary>
		private int[] searchEditorPossibleValues;

		#endregion Fields

		#region Properties

		/// <summary>
		/// See <see cref="ValueProcessor.ClientScriptTypeName"/>.
		/// </summary>
		protected override string ClientScriptTypeName
		{
			get { return "Daldalio.Adaxes.LastLogonValueProcessor"; }
		}

		#endregion Properties

		#region Public methods

		/// <summary>
		/// See <see cref="ValueProcessor.Init"/>.
		/// </summary>
		public override void Init(KeyValueConfigurationCollection initParams)
		{
			if (initParams == null)
			{
				throw new ArgumentNullException("initParams");
			}

			base.Init(initParams);

			this.searchEditorCssClass = GetConfigurationElementValue(initParams, "searchEditorCssClass", false);

			string searEditorPossibleValuesStr = GetConfigurationElementValue(
				initParams, "searchEditorPossibleValues", true);
			// A list with a non-numeric entry makes Init fail with a ConfigurationErrorsException
			// instead of a plain FormatException.
			this.searchEditorPossibleValues = ParseSearchEditorPossibleValues(searEditorPossibleValuesStr);
		}

		#endregion Public methods

		#region Protected methods

		/// <summary>
		/// See <see cref="ValueProcessor.CreateClientScriptParameters"/>.
		/// </summary>
		protected override IDictionary<string, object> CreateClientScriptParameters()
		{
			Dictionary<string, object> clientScriptParams = new Dictionary<string, object>();

			if (!String.IsNullOrEmpty(searchEditorCssClass))
			{
				clientScriptParams.Add("searchEditorCssClass", searchEditorCssClass);
			}

			// Unlike the CSS class, the array is added every time, even when it is empty.
			clientScriptParams.Add("searchEditorPossibleValue", searchEditorPossibleValues);

			return clientScriptParams;
		}

		/// <summary>
		/// See <see cref="ValueProcessor.CreateEditorAdapter"/>.
		/// </summary>
		protected override IValueEditorAdapter CreateEditorAdapter()
		{
			// The value can only be viewed and searched on; asking for an editor adapter throws.
			throw new NotSupportedException();
		}

		/// <summary>
		/// See <see cref="ValueProcessor.CreateSearchAdapter"/>.
		/// </summary>
		protected override IValueSearchAdapter CreateSearchAdapter()
		{
			return new LastLogonSearchEditorAdapter(searchEditorCssClass, searchEditorPossibleValues);
		}

		/// <summary>
		/// See <see cref="ValueProcessor.CreateViewerAdapter"/>.
		/// </summary>
		protected override IValueViewerAdapter CreateViewerAdapter()
		{
			return new LastLogonViewerAdapter();
		}

		#endregion Protected methods

		#region Private methods

		/// <summary>
		/// Int32.Parse allows whitespace around each entry, so "1, 7,30" gives [1, 7, 30]. "7,,30"
		/// yields an empty entry, which raises FormatException and is rethrown as a configuration
		/// error that quotes the whole string.
		/// </summary>
		private static int[] ParseSearchEditorPossibleValues(string str)
		{
			string[] strings = str.Split(',');

			int[] result = new int[strings.Length];
			try
			{
				for (int i = 0; i < strings.Length; ++i)
				{
					result[i] = Int32.Parse(strings[i], CultureInfo.InvariantCulture);
				}
			}
			catch (FormatException fe)
			{
				string excMsg = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(
					global::Resources.ValueProcessorStrings.InvalidNumberStringTemplate, str);
				throw new ConfigurationErrorsException(excMsg, fe);
			}

			return result;
		}

		#endregion Private methods

		#region Nested types

		private class LastLogonViewerAdapter : ValueViewerAdapter
		{
			#region Protected methods

			/// <summary>
			/// See <see cref="ValueViewerAdapter.CreateViewerForNotNullValue"/>.
			/// </summary>
			protected override WebControl CreateViewerForNotNullValue(ValueViewContext context, object value)
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				IADsLargeInteger lastLogon = (IADsLargeInteger)value;
				return new Label { Text = LastLogonValueProcessor.LastLogonViewerAdapter.ConvertLastLogonToString(lastLogon) };
			}

			#endregion Protected methods

			#region Private methods

			private static string ConvertLastLogonToString(IADsLargeInteger value)
			{
				// A zero large integer (both halves zero) is treated as no recorded logon.
				if ((value.HighPart == 0) && (value.LowPart == 0))
				{
					return global::Resources.Strings.Never;
				}
				else
				{
					DateTime lastLogon = AdsiConvert.ToDateTime(value);
					return DateTimeFormatter.ToString(lastLogon);
				}
			}

			#endregion Private methods
		}

		private class LastLogonSearchEditorAdapter : IValueSearchAdapter
		{
			#region Class members

			/// <summary>
			/// Shared by all adapter instances; Custom is the only condition offered.
			/// </summary>
			private static readonly SearchCondition[] allowedConditions =
				new[] { SearchCondition.Custom };
			private static readonly DaysAgoSearchValueConverter valueConverter =
				new DaysAgoSearchValueConverter();

			#endregion Class members

			#region Fields

			private readonly int[] possibleValues;

			private readonly string cssClass;

			#endregion Fields

			#region Constructors

			public LastLogonSearchEditorAdapter(string cssClass, ICollection<int> possibleValues)
			{
				this.cssClass = cssClass;
				// Copies the values so the adapter keeps its own array, separate from the
				// collection it was given.
				this.possibleValues = new int[possibleValues.Count];
				possibleValues.CopyTo(this.possibleValues, 0);
			}

			#endregion Constructors

			#region Properties

			/// <summary>
			/// See <see cref="IValueSearchAdapter.AllowedConditions"/>.
			/// </summary>
			public IList<SearchCondition> AllowedConditions
			{
				get { return allowedConditions; }
			}

			/// <summary>
			/// See <see cref="IValueSearchAdapter.ValueConverter"/>.
			/// </summary>
			public System.ComponentModel.TypeConverter ValueConverter
			{
				get { return valueConverter; }
			}

			#endregion Properties

			#region Methods

			public WebControl CreateEditor(ValueSearchContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				DropDownList editor = new DropDownList();
				editor.CssClass = cssClass;

				// Keys use the invariant culture so GetValue and SetValue can round-trip them.
				// Display text uses the current culture inside the localized template.
				var dataSource = new Dictionary<string, string>(possibleValues.Length);
				for (int i = 0; i < possibleValues.Length; ++i)
				{
					int daysAgo = possibleValues[i];
					string key = daysAgo.ToString(CultureInfo.InvariantCulture);
					string value = String.Format(CultureInfo.CurrentCulture,
						ClientStrings.DaysAgoTemplate, daysAgo.ToString(CultureInfo.CurrentCulture));
					// For [7, 30, 7] only two items are added; the first 7 wins and the second is
					// skipped.
					if (!dataSource.ContainsKey(key))	// Elimitanate duplicates
					{
						dataSource.Add(key, value);
					}
				}

				// These names match the Key and Value properties of the KeyValuePair entries that
				// binding produces from the dictionary.
				editor.DataValueField = "Key";
				editor.DataTextField = "Value";
				editor.DataSource = dataSource;
				editor.DataBind();
				
				return editor;
			}

			public object GetValue(WebControl editor)
			{
				if (editor == null)
				{
					throw new ArgumentNullException("editor");
				}

				DropDownList dropDown = ValueProcessorHelper.EnsureParemeterIsCorrectType<DropDownList>(editor);

				// An empty or non-numeric selection falls back to 0 days instead of throwing.
				int daysAgo;
				if (!Int32.TryParse(dropDown.SelectedValue, 
					System.Globalization.NumberStyles.Integer, 
					CultureInfo.InvariantCulture, 
					out daysAgo))
				{
					daysAgo = 0;
				}

				DaysAgoSearchValue value = new DaysAgoSearchValue(daysAgo);

				return value;
			}

			public void SetValue(WebControl editor, object value)
			{
				if (editor == null)
				{
					throw new ArgumentNullException("editor");
				}

				DaysAgoSearchValue daysAgoValue = ValueProcessorHelper.EnsureParemeterIsCorrectType<DaysAgoSearchValue>(value);
				DropDownList dropDown = ValueProcessorHelper.EnsureParemeterIsCorrectType<DropDownList>(editor);

				// Formatting with the invariant culture makes the value match the item keys that
				// CreateEditor generated.
				dropDown.SelectedValue = daysAgoValue.DaysAgo.ToString(CultureInfo.InvariantCulture);
			}

			#endregion Methods
		}

		#endregion Nested types
	}
}
