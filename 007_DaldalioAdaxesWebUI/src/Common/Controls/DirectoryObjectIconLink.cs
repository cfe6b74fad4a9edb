/*
 * Fills an IconLink from a directory object reference: the name becomes the text, the detailed
 * display name the tooltip, and the reference's icon yields the icon URL. A ViewObject.aspx link
 * carrying the object's path is set only for references to real directory objects; otherwise
 * LinkUrl keeps its current value.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Utils;
using HtmlUtil = System.Web.HttpUtility;


namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class DirectoryObjectIconLink : IconLink
	{
		public void DisplayDirectoryObjectLink(IAdmObjectReference objectReference)
		{
			if (objectReference == null)
			{
				throw new ArgumentNullException("objectReference");
			}

			var reference = new DirectoryObjectReference(objectReference);

			if (reference.IsReferenceToRealADObject)
			{
				LinkUrl = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", reference.Path.ToString());
			}
								
			// The text is HTML-encoded here because Label and HyperLink write their Text as given.
			Text = HtmlUtil.HtmlEncode(reference.Name);
			LinkToolTip = HtmlUtil.HtmlEncode(reference.DetailedDisplayName);
			IconUrl = CommonImages.BuildObjectTypeIconUrl(reference.Icon);
		}
	}
}
