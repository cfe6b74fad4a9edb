using System;
using System.Text;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common.Controls;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// A menu to navigate to sections of directory object console.
	/// </summary>
	public class DirectoryObjectSectionNavigationMenu: Panel
	{
        private const string DefaultCssClass = "dirObjSectNavMenu";


		#region DirectoryObjectSectionNavigationMenu constructor
		/// <summary>
		/// Initializes a new instance of the DirectoryObjectSectionNavigationMenu class.
		/// </summary>
		public DirectoryObjectSectionNavigationMenu()
		{
		}
		#endregion


		#region Properties
		/// <summary>
		/// Gets or sets minimal number of sections at wich
		/// this menu will be shown.
		/// </summary>
		public int VisibleSectionMinLimit
		{
			get
			{
				object limit = ViewState["VisibleSectionMinLimit"];
				if(limit == null)
				{
					// When nothing is set, the menu appears as soon as there is at least one
					// visible section.
					return 1;
				}
				// A direct unboxing cast, so view state must hold a boxed int under this key.
				return (int)limit;
			}
			set
			{
				ViewState["VisibleSectionMinLimit"] = value;
			}
		}
		#endregion


		#region Public methods
		/// <summary>
		/// Sets sections for which links will be displayed.
		/// </summary>
		/// <param name="value">Sections collection.</param>
		public void SetSections(IEnumerable value)
		{
			if(value == null)
			{
				throw new ArgumentNullException("value");
			}
			// The sequence is kept, not copied, and is enumerated only when the menu renders, so
			// sections added to it afterwards still appear.
			sections = value;
		}
		#endregion


		#region Control methods

        /// <summary>
        /// Build up DirectoryObjectSectionNavigationMenu CSS class.
        /// </summary>
        /// <param name="cssClassBuilder">Initial (parent) CSS class StringBuilder.</param>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if(cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");
            base.BuildCssClass(cssClassBuilder);

            Daldalio.Adaxes.Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, "menu");
            Daldalio.Adaxes.Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }

        /// <summary>
        /// Render override.
        /// </summary>
        /// <param name="writer">HtmlTextWriter.</param>
        protected override void Render(HtmlTextWriter writer)
		{
            if(writer == null) throw new ArgumentNullException("writer");

            DirectoryObjectSection[] visibleSections = GetVisibleSections();
			// Below the limit the menu renders nothing, not even its outer div. With the default
			// limit of 1, an empty section list produces no markup.
			if(visibleSections.Length < VisibleSectionMinLimit)
			{
				return;
			}

            AddAttributesToRender(writer);
            RenderBeginTag(writer);

			for(int i = 0; i < visibleSections.Length; ++i)
			{
				DirectoryObjectSection section = visibleSections[i];
				// Rendering the menu also changes the sections: every section except the first
				// shows Top/Bottom links. This works only if the menu renders before the sections
				// do.
				section.DisplayNavigationLinks = (i != 0);
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "item");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);

				// Each link targets the section's ClientID, so a section has to render its own id
				// attribute for the anchor to resolve.
				writer.AddAttribute(HtmlTextWriterAttribute.Href, "#" + section.ClientID);
				writer.RenderBeginTag(HtmlTextWriterTag.A);
				// Titles are HTML-encoded here, so markup inside a title shows up as text.
				writer.WriteEncodedText(section.Title);
				writer.RenderEndTag();

				writer.RenderEndTag();
			}

            RenderEndTag(writer);
		}
		#endregion


		#region Private fields
		private IEnumerable sections;
		#endregion


		#region Private methods
		private DirectoryObjectSection[] GetVisibleSections()
		{
			List<DirectoryObjectSection> visibleSections = new List<DirectoryObjectSection>();
			
            if(sections != null)
            {
                // Every item has to be a DirectoryObjectSection; any other element type makes the
                // foreach cast throw InvalidCastException.
                foreach(DirectoryObjectSection section in sections)
                {
                    if(section.Visible)
                    {
                        visibleSections.Add(section);
                    }
                }
            }

			return visibleSections.ToArray();
		}
		#endregion
	}
}
