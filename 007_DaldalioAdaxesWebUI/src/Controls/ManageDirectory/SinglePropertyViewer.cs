/*
 * Shows one directory property, named by PropertyName, in a details view row. The name is
 * requested for fetching only when it is set. DataBindChildren fills the label from the schema
 * display name unless one was given. It then asks the page's value processor for that property to
 * build one viewer per value, each wrapped in its own panel.
 */
using System.Web.UI.WebControls;
using System.ComponentModel;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	public class SinglePropertyViewer : PropertyViewer
	{
		[DefaultValue("")]
		public string PropertyName
		{
			get
			{
				// Kept in view state so the bound property survives postbacks; empty means no
				// property is requested.
				return ViewStateAccessor.GetValue<string>("PropertyName", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("PropertyName", value);
			}
		}

		public override void AddRequredPropertyNames(UniqueItemCollection<string> propertyNames)
		{
			if (!string.IsNullOrEmpty(PropertyName))
			{
				propertyNames.Add(PropertyName);
			}
		}

		protected override void DataBindChildren()
		{
			// Without an explicit display name, the label uses the schema name for the object's
			// class plus a trailing colon.
			if (string.IsNullOrEmpty(PropertyDisplayName))
			{
				PropertyNameLabel.Text = AdsiSchemaHelper.GetPropertyDisplayName(
					PropertyName, ParentDetailsView.TargetObjectContext.Snapshot.Class) + ":";
			}

			// Clearing first keeps a rebind from duplicating earlier viewers.
			PropertyValuesCell.Controls.Clear();

			object[] values = GetPropertyValues(PropertyName);

			ValueProcessor valueProcessor = ValueProcessorFactory.GetCurrent(Page, true).GetValueProcessor(PropertyName);

			// A missing property still gets one viewer call with a null value, so the processor
			// decides what, if anything, to show.
			if (values == null)
			{
				WebControl valueControl = valueProcessor.ViewerAdapter.CreateViewer(ParentDetailsView.ValueViewContext, null);
				if (valueControl != null)
				{
					Panel panel = new Panel();
					PropertyValuesCell.Controls.Add(panel);

					panel.Controls.Add(valueControl);
				}
				return;
			}

			for (int i = 0; i < values.Length; ++i)
			{
				WebControl valueControl = valueProcessor.ViewerAdapter.CreateViewer(ParentDetailsView.ValueViewContext, values[i]);

				// Viewers that come back null are skipped, so such a value adds no panel.
				if (valueControl != null)
				{
					Panel panel = new Panel();
					PropertyValuesCell.Controls.Add(panel);

					panel.Controls.Add(valueControl);
				}
			}
		}
	}
}
