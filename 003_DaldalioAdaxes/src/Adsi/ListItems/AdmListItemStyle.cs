/*
 * Holds the text color, background color and font style of a list item. The parameterless
 * constructor leaves both colors at DefaultColor and the font style at its enum default. The other
 * constructor sets all three, and AdmListItemBase.Clone uses it to copy a style.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    [Guid("3B11D756-81CB-40E9-8C72-90A191941408"), ComVisible(true)]
    [Serializable]
    public class AdmListItemStyle : IAdmListItemStyle
    {
        /// <summary>
        /// Both color fields start at this value unless a color is supplied.
        /// </summary>
        public const int DefaultColor = -1;

        public AdmListItemStyle()
        {
        }

        public AdmListItemStyle(int textColor, int backgroundColor, ADM_LISTITEMFONTSTYLES_ENUM fontStyle)
        {
            TextColor = textColor;
            BackgroundColor = backgroundColor;
            this.fontStyle = fontStyle;
        }

        public int TextColor
        {
            get { return textColor; }
            set { textColor = value; }
        }

        public int BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        public ADM_LISTITEMFONTSTYLES_ENUM FontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; }
        }

        private int textColor = AdmListItemStyle.DefaultColor;
        private int backgroundColor = AdmListItemStyle.DefaultColor;
        private ADM_LISTITEMFONTSTYLES_ENUM fontStyle;
    }
}
