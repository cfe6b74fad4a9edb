/*
 * Grid row for a directory object that could not be loaded, known only by its GUID and a non-empty
 * display name.
 */
#region

using System;

using Daldalio.Adaxes.Utils;

#endregion

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    public class UnavailableObjectGridViewRowDataItem : GridViewRowDataItem
    {
        public UnavailableObjectGridViewRowDataItem(string name, Guid objectGuid)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            // The GUID goes to Init in its default hyphenated text form, with a fixed icon and the
            // name; the last two Init arguments are null.
            Init(objectGuid.ToString(string.Empty, System.Globalization.CultureInfo.InvariantCulture),
                "object.unavailable.png", name, null, null);

            this.objectGuid = objectGuid;
        }

        private Guid objectGuid;
        public Guid ObjectGuid
        {
            get { return objectGuid; }
        }
    }
}
