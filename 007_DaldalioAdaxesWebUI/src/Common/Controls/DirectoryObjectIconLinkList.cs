/*
 * Renders an array of directory object references as icons with captions, choosing for each item a
 * plain label, a link to ViewObject.aspx, or nothing. The output itself comes from the
 * IconLinkList base through AddIconLabel and AddIconLink.
 */
using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class DirectoryObjectIconLinkList : IconLinkList, IDirectoryObjectIconLinkList
    {
        /// <summary>
        /// Items are emitted in array order. A null array throws ArgumentNullException; a null
        /// element fails on its first property read.
        /// </summary>
        public void DisplayItems(DirectoryObjectReference[] directoryObjectReferences)
        {
            if (directoryObjectReferences == null)
            {
                throw new ArgumentNullException("directoryObjectReferences");
            }

            int arrayLength = directoryObjectReferences.Length;

            for (int i = 0; i < arrayLength; i++)
            {
                bool isRealObjectReference = directoryObjectReferences[i].IsReferenceToRealADObject;

                string objectImagePath = CommonImages.BuildObjectTypeIconUrl(directoryObjectReferences[i].Icon);
                string objectTooltip = directoryObjectReferences[i].DetailedDisplayName;

                string objectSid = directoryObjectReferences[i].ObjectSid;

                // An object whose SID is a well-known security principal gets the shared
                // well-known principals icon and an unlinked label with its name, and skips the
                // path checks below.
                if (!string.IsNullOrEmpty(objectSid))
                {
                    Daldalio.Adaxes.Adsi.Sid sid = new Daldalio.Adaxes.Adsi.Sid(objectSid);
                    if (Daldalio.Adaxes.Utils.WellKnownSecurityPrincipalInfo.IsWellKnown(sid))
                    {
                        string wellKnownTypeImage = CommonImages.BuildObjectTypeIconUrl(
                            DirectoryObjectTypeIconManager.Instance.GetSmallIcon(
                            "adm-wellKnownPrincipals", false, false));
                        AddIconLabel(directoryObjectReferences[i].Name, objectTooltip, wellKnownTypeImage);
                        continue;
                    }
                }
                else if (directoryObjectReferences[i].Path == null)
                {
                    // With neither a SID nor a path, the item is skipped and nothing is shown for
                    // it.
                    continue;
                }

                string objectName = System.Web.HttpUtility.HtmlEncode(directoryObjectReferences[i].Name);
                // A reference that has a SID but no path, or that does not point to a real
                // directory object, is shown as a label with its type icon instead of a link.
                if (directoryObjectReferences[i].Path == null || !isRealObjectReference)
                {
                    AddIconLabel(objectName, objectTooltip, objectImagePath);
                    continue;
                }

                // The path string becomes the path query parameter of ViewObject.aspx, built by
                // UrlBuilder, and the item is shown as a link.
                string url = UrlBuilder.BuildUrl("~/ViewObject.aspx", "path", 
                    directoryObjectReferences[i].Path.ToString());

                AddIconLink(objectName, objectTooltip, url, objectImagePath);
            }
        }

        /// <summary>
        /// These explicit IControl events forward to the control's own Init, Load and PreRender
        /// events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { Init += value; }
            remove { Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { Load += value; }
            remove { Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { PreRender += value; }
            remove { PreRender -= value; }
        }
    }
}
