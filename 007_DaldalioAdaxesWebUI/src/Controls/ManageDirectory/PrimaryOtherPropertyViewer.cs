/*
 * Shows one value of a primary property followed by every value of a second property, each in its
 * own Panel. Each value is drawn by the viewer that its value processor creates.
 * AddRequredPropertyNames adds both names to the caller's collection, and DataBindChildren reads
 * their values back through GetPropertyValues. Both names live in view state and default to empty.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using System.Web.UI.WebControls;
using System;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
    public class PrimaryOtherPropertyViewer : PropertyViewer
    {
        public string PrimaryPropertyName
        {
            get { return ViewStateAccessor.GetValue<string>("PrimaryPropertyName", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("PrimaryPropertyName", value); }
        }

        public string OtherPropertyName
        {
            get { return ViewStateAccessor.GetValue<string>("OtherPropertyName", string.Empty); }
            set { ViewStateAccessor.SetValue<string>("OtherPropertyName", value); }
        }

        /// <summary>
        /// Throws on a null collection and adds only names that are set, so an empty name is never
        /// added.
        /// </summary>
        public override void AddRequredPropertyNames(UniqueItemCollection<string> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            if (!String.IsNullOrEmpty(PrimaryPropertyName))
            {
                propertyNames.Add(PrimaryPropertyName);
            }
            if (!String.IsNullOrEmpty(OtherPropertyName))
            {
                propertyNames.Add(OtherPropertyName);
            }
        }

        /// <summary>
        /// Clears the values cell first so that binding again does not stack viewers; a null or
        /// empty value array for either property adds nothing.
        /// </summary>
        protected override void DataBindChildren()
        {
            // Without an explicit display name, the label uses the primary property's schema
            // display name for the target object's class, followed by a colon.
            if (string.IsNullOrEmpty(PropertyDisplayName))
            {
                // set default LDAP property translation
                PropertyNameLabel.Text = AdsiSchemaHelper.GetPropertyDisplayName(PrimaryPropertyName, ParentDetailsView.TargetObjectContext.Snapshot.Class) + ":";
            }

            PropertyValuesCell.Controls.Clear();

            ValueProcessorFactory valueProcessorFactory = ValueProcessorFactory.GetCurrent(Page, true);


            object[] values = GetPropertyValues(PrimaryPropertyName);

            if (values != null
                && values.Length > 0)
            {
                
                // looks one time for value processor, because it's needed for single viewer case
                ValueProcessor vp = valueProcessorFactory.GetValueProcessor(PrimaryPropertyName);
                // Only the first primary value is shown, even when the property holds more.
                WebControl viewer = vp.ViewerAdapter.CreateViewer(ParentDetailsView.ValueViewContext, values[0]);

                if (viewer != null)
                {
                    Panel container = new Panel();
                    PropertyValuesCell.Controls.Add(container);

                    container.Controls.Add(viewer);
                }
            }

            values = GetPropertyValues(OtherPropertyName);

            if (values != null
                && values.Length > 0)
            {
                // One processor serves every value of the other property; values whose viewer
                // comes back null are skipped.
                ValueProcessor vp = valueProcessorFactory.GetValueProcessor(OtherPropertyName);
                for (int i = 0; i < values.Length; i++)
                {
                    WebControl viewer = vp.ViewerAdapter.CreateViewer(ParentDetailsView.ValueViewContext, values[i]);

                    if (viewer != null)
                    {
                        Panel container = new Panel();
                        PropertyValuesCell.Controls.Add(container);

                        container.Controls.Add(viewer);
                    }
                }
            }
        }
    }
}
