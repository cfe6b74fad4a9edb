/*
 * Value processor for timestamps stored as 64-bit large integers. The viewer shows them as a
 * localized date and time, or as never or unspecified text. The editor moves values between a
 * TimeStampEditor and a large integer, and search uses a plain text box. No client-script
 * parameters are sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;

using Daldalio.Adaxes.Interop.Adsi.DataTypes;

using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common.UserControls;

using Resources;

namespace Daldalio.Adaxes.Web.UI.ValueProcessors
{
	public class TimeStampValueProcessor : ValueProcessor
	{
		/// <summary>
		/// Viewer that accepts either an IADsLargeInteger or a long. Special "never" and
		/// "unspecified" values are checked before any date conversion. The virtual members let
		/// derived viewers change the text that is shown.
		/// </summary>
		protected class TimeStampViewerAdapter : ValueViewerAdapter
		{
			protected override System.Web.UI.WebControls.WebControl CreateViewerForNotNullValue(ValueViewContext context, object value, System.Configuration.KeyValueConfigurationCollection configParameters)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				IADsLargeInteger largeIntegerValue = value as IADsLargeInteger;
				if(largeIntegerValue == null)
				{
					// A value that is not already a large integer goes through the helper's long
					// type check and is wrapped.
					largeIntegerValue = new AdsLargeInteger(ValueProcessorHelper.EnsureParemeterIsCorrectType<long>(value));
				}

				Label viewer = new Label();

				if (AdsLargeInteger.IsNever(largeIntegerValue))
				{
					viewer.Text = GetNeverDisplayValue();
				}
				else if (AdsLargeInteger.IsUnspecified(largeIntegerValue))
				{
					viewer.Text = GetUnspecifiedDisplayValue();
				}
				else
				{
					try
					{
						DateTime dateTimeValue = AdsiConvert.ToDateTime(largeIntegerValue);
						viewer.Text = FormatDateTimeValue(dateTimeValue);
					}
					catch (Exception)
					{
						// If conversion to a date fails, the raw 64-bit number is shown in the
						// current culture instead.
						viewer.Text = AdsLargeInteger.ToInt64(largeIntegerValue)
							.ToString(CultureInfo.CurrentCulture);
					}
				}

				return viewer;
			}
			#region Date-Time/Neverformat support
			protected virtual string FormatDateTimeValue(DateTime value)
			{
				// An empty format string means the general "G" pattern, which is the short date
				// plus the long time of the current culture.
				return value.ToString("", CultureInfo.CurrentCulture);
			}

			protected virtual string GetNeverDisplayValue()
			{
				return Strings.Never;
			}

			protected virtual string GetUnspecifiedDisplayValue()
			{
				return Strings.Unspecified;
			}
			#endregion
		}

		/// <summary>
		/// Editor adapter in which the TimeStampEditor holds an Int64. GetValue wraps that number
		/// in a new AdsLargeInteger and SetValue unwraps one. It reports no mask flags and no
		/// configuration options, and Configure changes nothing.
		/// </summary>
		protected class TimeStampEditorAdapter : IValueEditorAdapter
		{
			public virtual WebControl CreateEditor(ValueEditContext context)
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				ManageDirectory.Controls.TimeStampEditor editor = new ManageDirectory.Controls.TimeStampEditor();
				return editor;
			}

			public object GetValue(WebControl editor)
			{
				if (editor == null)
				{
					throw new ArgumentNullException("editor");
				}

				ManageDirectory.Controls.TimeStampEditor timeStampEditor = ValueProcessorHelper.
					EnsureParemeterIsCorrectType<ManageDirectory.Controls.TimeStampEditor>(editor);
				return new AdsLargeInteger(timeStampEditor.Value);
			}

			public int GetValueMaskFlags(WebControl editor)
			{
				return 0;
			}

			public void SetValue(WebControl editor, object value)
			{
				if (editor == null)
				{
					throw new ArgumentNullException("editor");
				}

				ManageDirectory.Controls.TimeStampEditor timeStampEditor = ValueProcessorHelper.
					EnsureParemeterIsCorrectType<ManageDirectory.Controls.TimeStampEditor>(editor);
				IADsLargeInteger largeIntegerValue = ValueProcessorHelper.
					EnsureParemeterIsCorrectType<IADsLargeInteger>(value);
				timeStampEditor.Value = AdsLargeInteger.ToInt64(largeIntegerValue);
			}

			ValueEditorConfigurationOptions IValueEditorAdapter.ParseConfigurationOptions(System.Configuration.KeyValueConfigurationCollection parameters)
			{
				return null;
			}

			void IValueEditorAdapter.Configure(System.Web.UI.WebControls.WebControl editor, ValueEditorConfigurationOptions options) { }
		}

		protected override string ClientScriptTypeName
		{
			get { return "Daldalio.Adaxes.TimeStampValueProcessor"; }
		}

		protected override IDictionary<string, object> CreateClientScriptParameters()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// The client script type needs no parameters, so an empty dictionary is returned.
			return parameters;
		}

		protected override IValueViewerAdapter CreateViewerAdapter()
		{
			return new TimeStampViewerAdapter();
		}

		protected override IValueEditorAdapter CreateEditorAdapter()
		{
			TimeStampEditorAdapter editorAdapter = new TimeStampEditorAdapter();
			return editorAdapter;
		}

		protected override IValueSearchAdapter CreateSearchAdapter() 
		{
			return new TextBoxAdapter();
		}
	}
}
