/*
 * Renders one directory property's first value followed by every value of a second property, each
 * viewer inside its own Panel in the values cell. The two property names are kept in view state,
 * so they survive postbacks. AddRequredPropertyNames reports them so their values are loaded
 * before DataBindChildren reads them through GetPropertyValues. Each value becomes a viewer
 * control through CreateValueViewer, which UrlPropertyViewer overrides to adjust URL viewers.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	public class PrimaryOtherPropertyViewer : PropertyViewer
	{
		public string PrimaryPropertyName
		{
			get { return ViewStateAccessor.GetValue<string>("PrimaryPropertyName", string.Empty); }
			set { ViewStateAccessor.SetValue("PrimaryPropertyName", value); }
		}

		public string OtherPropertyName
		{
			get { return ViewStateAccessor.GetValue<string>("OtherPropertyName", string.Empty); }
			set { ViewStateAccessor.SetValue("OtherPropertyName", value); }
		}

		/// <summary>
		/// Empty names are skipped; if both names are equal, the set keeps a single entry.
		/// </summary>
		public override void AddRequredPropertyNames(HashSet<string> propertyNames)
		{
			if (propertyNames == null)
			{
				throw new ArgumentNullException("propertyNames");
			}

			if (!string.IsNullOrEmpty(PrimaryPropertyName))
			{
				propertyNames.Add(PrimaryPropertyName);
			}

			if (!string.IsNullOrEmpty(OtherPropertyName))
			{
				propertyNames.Add(OtherPropertyName);
			}
		}

		protected override void DataBindChildren()
		{
			// Without an explicit display name, the label uses the schema display name of the
			// primary property for the target object's type; TargetObject must be a
			// DirectoryObjectInfo or the cast throws.
			if (string.IsNullOrEmpty(PropertyDisplayName))
			{
				var context = HttpContextImpl.GetCurrent(Context);

				PropertyNameLabel.Text = AdsiSchemaHelper.GetPropertyDisplayName(PrimaryPropertyName,
					((DirectoryObjectInfo)ParentDetailsView.TargetObject).ObjectType,
					AdsiSchemaHelper.GetNearestServiceSchema(context));
			}

			// Clearing first stops repeated data binding from stacking duplicate viewers in the
			// cell.
			PropertyValuesCell.Controls.Clear();

			var valueProcessorFactory = ValueProcessorFactory.GetCurrent(Page, true);

			var values = GetPropertyValues(PrimaryPropertyName);
			// Only values[0] of the primary property is shown, so primary [a, b] and other [c, d]
			// render panels a, c, d in that order.
			if (values != null && values.Count > 0)
			{
				var primaryValueProcessor = valueProcessorFactory.GetValueProcessor(PrimaryPropertyName);

				var primaryValueViewer = CreateValueViewer(primaryValueProcessor, values[0]);

				if (primaryValueViewer != null)
				{
					var primaryContainer = new Panel();
					PropertyValuesCell.Controls.Add(primaryContainer);
					primaryContainer.Controls.Add(primaryValueViewer);
				}
			}

			values = GetPropertyValues(OtherPropertyName);
			if (values != null && values.Count > 0)
			{
				var otherValueProcessor = valueProcessorFactory.GetValueProcessor(OtherPropertyName);

				for (var i = 0; i < values.Count; i++)
				{
					var otherValueViewer = CreateValueViewer(otherValueProcessor, values[i]);

					// A null viewer adds no empty panel.
					if (otherValueViewer != null)
					{
						var otherValueContainer = new Panel();
						PropertyValuesCell.Controls.Add(otherValueContainer);
						otherValueContainer.Controls.Add(otherValueViewer);
					}
				}
			}
		}

		/// <summary>
		/// Throws ArgumentNullException when the factory returns no processor for a property name.
		/// </summary>
		protected virtual WebControl CreateValueViewer(ValueProcessor valueProcessor, object value)
		{
			if (valueProcessor == null)
			{
				throw new ArgumentNullException("valueProcessor");
			}

			return valueProcessor.ViewerAdapter.CreateViewer(ParentDetailsView.ValueViewContext, value, null);
		}
	}


	public class UrlPropertyViewer : PrimaryOtherPropertyViewer
	{
		/// <summary>
		/// Viewers that are not a UrlViewer pass through unchanged; URL viewers get
		/// HalfMaxTextLength set to 30.
		/// </summary>
		protected override WebControl CreateValueViewer(ValueProcessor valueProcessor, object value)
		{
			var viewer = base.CreateValueViewer(valueProcessor, value);

			var urlViewer = viewer as UrlViewer;
			if (urlViewer == null)
			{
				return viewer;
			}

			urlViewer.HalfMaxTextLength = 30;

			return urlViewer;
		}
	}
}
