/*
 * A tab control that can hide its tab strip, so that pages change only from code, as wizard pages
 * do. The HideTabFrame setter switches to owner drawing, flat buttons and one-pixel fixed items so
 * that the tabs take no visible room. WndProc, DisplayRectangle, OnKeyDown and the focus handler
 * all read the same flag: while it is set, the selected page gets the whole control area and
 * keyboard tab switching is blocked.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Wizard
{
    internal partial class PageTabControl : TabControl
    {
        private bool hideTabFrame;
        /// <summary>
        /// Key combinations that OnKeyDown swallows while the frame is hidden.
        /// </summary>
        private readonly Keys[] _keys;

        public PageTabControl() : this(false)
        {
        }

        public bool HideTabFrame
        {
            [DebuggerStepThrough]
            get
            {
                return hideTabFrame;
            }
            set
            {
                hideTabFrame = value;
                if (hideTabFrame)
                {
                    TabStop = false;
                    DrawMode = TabDrawMode.OwnerDrawFixed;
                    Appearance = TabAppearance.FlatButtons;
                    // A zero width and one-pixel height with fixed sizing collapse the tab headers
                    // to almost nothing.
                    ItemSize = new Size(0, 1);
                    SizeMode = TabSizeMode.Fixed;
                }
                else
                {
                    TabStop = true;
                    DrawMode = TabDrawMode.Normal;
                    Appearance = TabAppearance.Normal;
                    ItemSize = new Size(0, 0);
                    SizeMode = TabSizeMode.Normal;
                }
            }
        }

        [DebuggerStepThrough]
        protected override void WndProc(ref Message m)
        {
            // While the frame is hidden, and outside design mode, this one message is answered
            // with 1 and is not passed to the base control.
            if (HideTabFrame && m.Msg == 0x1328 && !DesignMode)
            {
                m.Result = new IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// When the control itself takes focus with the frame hidden, it passes focus into the
        /// selected page. Without Shift it moves forward into nested controls without wrapping;
        /// with Shift it moves backward with wrapping. This keeps Tab and Shift+Tab from stopping
        /// on the invisible strip.
        /// </summary>
        private void PageTabControlGotFocus(object sender, EventArgs e)
        {
            if (HideTabFrame && SelectedTab != null)
            {
                if ((ModifierKeys & Keys.Shift) == 0)
                {
                    SelectNextControl(SelectedTab, true, true, true, false);
                }
                else
                {
                    SelectNextControl(SelectedTab, false, true, false, true);
                }
            }
        }

        public override Rectangle DisplayRectangle
        {
            [DebuggerStepThrough]
            get
            {
                if (DesignMode || !HideTabFrame)
                {
                    return base.DisplayRectangle;
                }
                else
                {
                    // With the strip hidden, the page area starts at the origin and covers the
                    // full width and height.
                    return new Rectangle(0, 0, Width, Height);
                }
            }
        }

        [DebuggerStepThrough]
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A key that matches any entry in _keys is dropped before the base handler can use it
            // to switch tabs.
            if (HideTabFrame && _keys.Any(key => e.KeyData == key))
            {
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
