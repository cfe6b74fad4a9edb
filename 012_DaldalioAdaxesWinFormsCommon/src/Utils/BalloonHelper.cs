/*
 * Shows balloon-style tool tips next to WinForms controls, usually to point at an input error. The
 * IErrorInfo overload finds the control mapped to the error's scope and passes it to either the
 * caret-aware TextBox overload or the plain Control overload. The ComboBox overload falls back to
 * the Control overload for drop-down lists. Each overload that shows a balloon, except the last
 * ShowBalloon, first focuses the control and hooks a one-shot LostFocus handler that hides the
 * balloon, then shows the message while the ToolTip is inactive, hides it, and shows it again
 * while active. The Control-based ShowBalloon overloads store their new ToolTip in a shared static
 * field rather than a local.
 */
using Daldalio.Adaxes.WinForms.Common.MVP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Utils
{
    public static class BalloonHelper
	{
        /// <summary>
        /// Margins in pixels added to the balloon's offset from the control's upper-left corner.
        /// The vertical margin sits on top of half the font height, so a 15 px font gives 15 / 2 +
        /// 3 = 10 px.
        /// </summary>
        private const int xMargin = 3;
        private const int yMargin = 3;

        /// <summary>
        /// Shared by the Control-based ShowBalloon overloads, and each of them replaces it with a
        /// new ToolTip. Their LostFocus handlers read this field when they run, so they hide
        /// whichever ToolTip it holds at that moment.
        /// </summary>
        private static ToolTip toolTip;

        /// <summary>
        /// Balloon lifetime in milliseconds (3.5 s), passed to every ToolTip.Show call here except
        /// those in the last ShowBalloon.
        /// </summary>
        private const int showDurationMs = 3500;

        /// <summary>
        /// Returns without showing anything when the error or the map is null, or when no control
        /// is mapped to error.Scope.
        /// </summary>
        public static void Show(this ToolTip self, IErrorInfo error, Dictionary<string, Control> map)
        {
            if (error == null)
                return;

            if (map == null)
                return;

            if (!map.TryGetValue(error.Scope, out Control ctrl))
                return;
            
            TextBox textBox = ctrl as TextBox;

            // The type test is exact, so a subclass of TextboxErrorInfo takes the else branch. The
            // caret-positioned path also needs the mapped control to be a TextBox.
            if (error.GetType() == typeof(TextboxErrorInfo) && textBox != null)
            {
                TextboxErrorInfo eInfo = (TextboxErrorInfo)error;

                Show(self, textBox, eInfo.ErrorLevel, eInfo.Title, eInfo.Text, eInfo.ErrorStartPos);
            }
            else
            {
                // ctrl is typed Control, so this call binds to the plain Control overload even
                // when the mapped control is a ComboBox. The balloon then sits at the fixed
                // margin.
                Show(self, ctrl, error.ErrorLevel, error.Title, error.Text);
            }
        }

        /// <summary>
        /// A null self returns silently. parent is not checked, and a null parent throws
        /// NullReferenceException at the event subscription.
        /// </summary>
        public static void Show(this ToolTip self, Control parent, ToolTipIcon icon, string title, string message)
        {
            if (self == null)
                return;

            // Setting the handler to null first lets the lambda refer to itself, so it can
            // unsubscribe on the first LostFocus and run only once.
            EventHandler parentOnLostFocus = null;
            parentOnLostFocus = (a, b) =>
            {
                try
                {
                    parent.LostFocus -= parentOnLostFocus;
                    self.Hide(parent);
                }
                catch (Exception){}
            };

            parent.LostFocus += parentOnLostFocus;
            // Focus moves to the control so the handler above has focus to lose; when focus later
            // moves away, the balloon is hidden.
            parent.Focus();

            // RemoveAll drops any tool-tip text set on any control through this ToolTip before the
            // new title and icon are applied.
            self.RemoveAll();
            self.ToolTipTitle = title;
            self.ToolTipIcon = icon;
            self.IsBalloon = true;
            // The message is shown inactive, hidden, then shown active. The last ShowBalloon's
            // comment gives the reason, and the other overloads repeat the same sequence.
            self.Active = false;
            self.Show(message, parent, xMargin, parent.Font.Height / 2 + yMargin, showDurationMs);
            self.Hide(parent);
            self.Active = true;
            self.Show(message, parent, xMargin, parent.Font.Height / 2 + yMargin, showDurationMs);
        }

        /// <summary>
        /// Places the balloon under one character, where position is a zero-based index into
        /// parent.Text.
        /// </summary>
        public static void Show(this ToolTip self, TextBox parent, ToolTipIcon icon, string title, string message, int position)
        {
            if (self == null)
                return;

            if (parent == null)
                return;

            // The horizontal offset starts at xMargin and is replaced by the caret's X only when
            // the caret could be moved and its position read.
            int xOffset = xMargin;
            int yOffset = parent.Font.Height / 2 + yMargin;

            EventHandler parentOnLostFocus = null;

            parentOnLostFocus = (a, b) =>
            {
                try
                {
                    parent.LostFocus -= parentOnLostFocus;
                    self.Hide(parent);
                }
                catch (Exception) { }
            };

            parent.LostFocus += parentOnLostFocus;
            parent.Focus();

            // For example, with Text "abcd", position 2 puts the caret between "b" and "c" and
            // uses its X. Position 4 or more leaves the caret and selection as they were and keeps
            // x at 3.
            if (position < parent.Text.Length)
            {
                parent.SelectionStart = position;
                parent.SelectionLength = 0;

                // The caret X is used as is, without adding xMargin. If GetCaretPos reports
                // failure, the margin stays.
                if (SafeNativeMethods.GetCaretPos(out Point caretPos))
                    xOffset = caretPos.X;
            }
            self.RemoveAll();
            self.ToolTipTitle = title;
            self.ToolTipIcon = icon;
            self.IsBalloon = true;
            self.Active = false;
            self.Show(message, parent, xOffset, yOffset, showDurationMs);
            self.Hide(parent);
            self.Active = true;
            self.Show(message, parent, xOffset, yOffset, showDurationMs);
        }

        /// <summary>
        /// Uses the same caret logic as the TextBox overload, applied to the combo box's editable
        /// text.
        /// </summary>
        public static void Show(this ToolTip self, ComboBox parent, ToolTipIcon icon, string title, string message, int position)
        {
            if (self == null)
                return;

            if (parent == null)
                return;

            // A DropDownList combo box has no editable text or caret, so position is ignored and
            // the plain Control overload shows the balloon at the fixed margin.
            if (parent.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                self.Show(parent, icon, title, message);
                return;
            }

            int xOffset = xMargin;
            int yOffset = parent.Font.Height / 2 + yMargin;

            EventHandler parentOnLostFocus = null;

            parentOnLostFocus = (a, b) =>
            {
                try
                {
                    parent.LostFocus -= parentOnLostFocus;
                    self.Hide(parent);
                }
                catch (Exception){}
            };

            parent.LostFocus += parentOnLostFocus;

            parent.Focus();

            if (position < parent.Text.Length)
            {
                parent.SelectionStart = position;
                parent.SelectionLength = 0;

                if (SafeNativeMethods.GetCaretPos(out Point caretPos))
                    xOffset = caretPos.X;
            }

            self.RemoveAll();
            self.ToolTipTitle = title;
            self.ToolTipIcon = icon;
            self.IsBalloon = true;
            self.Active = false;
            self.Show(message, parent, xOffset, yOffset, showDurationMs);
            self.Hide(parent);
            self.Active = true;
            self.Show(message, parent, xOffset, yOffset, showDurationMs);
        }

        /// <summary>
        /// Creates a new ToolTip in the given container on each call, so it is disposed with that
        /// container. The local variable hides the static field, which this overload leaves
        /// unchanged.
        /// </summary>
        public static void ShowBalloon(TextBox parent, IContainer components, ToolTipIcon icon, string title, string message, int position)
        {
            // Unlike the Show extensions, null arguments here throw instead of returning.
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            if (components == null)
                throw new ArgumentNullException(nameof(components));

            ToolTip toolTip = new ToolTip(components);

            int xOffset = xMargin;
            int yOffset = parent.Font.Height / 2 + yMargin;

            EventHandler parentOnLostFocus = null;
            parentOnLostFocus = (a, b) =>
            {
                try
                {
                    parent.LostFocus -= parentOnLostFocus;
                    toolTip.Hide(parent);
                }
                catch (Exception) { }
            };

            parent.LostFocus += parentOnLostFocus;
            parent.Focus();

            if (position < parent.Text.Length)
            {
                parent.SelectionStart = position;
                parent.SelectionLength = 0;

                if (SafeNativeMethods.GetCaretPos(out Point caretPos))
                    xOffset = caretPos.X;
            }

            toolTip.RemoveAll();
            toolTip.ToolTipTitle = title;
            toolTip.ToolTipIcon = icon;
            toolTip.IsBalloon = true;
            toolTip.Active = false;
            toolTip.Show(message, parent, xOffset, yOffset, showDurationMs);
            toolTip.Hide(parent);
            toolTip.Active = true;
            toolTip.Show(message, parent, xOffset, yOffset, showDurationMs);
        }

        public static void ShowBalloon(Control parent, IContainer components, ToolTipIcon icon, string title, string message)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            if (components == null)
                throw new ArgumentNullException(nameof(components));

            // Overwrites the shared field with a new ToolTip that joins the container, without
            // calling RemoveAll.
            toolTip = new ToolTip(components);

            EventHandler parentOnLostFocus = null;
            parentOnLostFocus = (a, b) =>
            {
                try
                {
                    parent.LostFocus -= parentOnLostFocus;
                    toolTip.Hide(parent);
                }
                catch (Exception){}
            };

            parent.LostFocus += parentOnLostFocus;

            parent.Focus();

            toolTip.ToolTipTitle = title;
            toolTip.ToolTipIcon = icon;
            toolTip.IsBalloon = true;
            toolTip.Active = false;
            toolTip.Show(message, parent, xMargin, parent.Font.Height / 2 + yMargin, showDurationMs);
            toolTip.Hide(parent);
            toolTip.Active = true;
            toolTip.Show(message, parent, xMargin, parent.Font.Height / 2 + yMargin, showDurationMs);
        }

        /// <summary>
        /// location is relative to the parent's upper-left corner, and the margins are added to it,
        /// so (20, 40) places the balloon at (23, 43).
        /// </summary>
        public static void ShowBalloon(Control parent, IContainer components, Point location, ToolTipIcon icon, string title, string message)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            if (components == null)
                throw new ArgumentNullException(nameof(components));

            toolTip = new ToolTip(components);

            EventHandler parentOnLostFocus = null;
            parentOnLostFocus = (a, b) =>
            {
                try
                {
                    parent.LostFocus -= parentOnLostFocus;
                    toolTip.Hide(parent);
                }
                catch (Exception){}
            };

            parent.LostFocus += parentOnLostFocus;

            parent.Focus();

            toolTip.ToolTipTitle = title;
            toolTip.ToolTipIcon = icon;
            toolTip.IsBalloon = true;
            toolTip.Active = false;
            toolTip.Show(message, parent, location.X + xMargin, location.Y + yMargin, showDurationMs);
            toolTip.Hide(parent);
            toolTip.Active = true;
            toolTip.Show(message, parent, location.X + xMargin, location.Y + yMargin, showDurationMs);
        }

        /// <summary>
        /// Shows a balloon over the control, 3 px from its left at half its height, for 3 seconds.
        /// </summary>
        public static void ShowBalloon(Control parent, ToolTipIcon icon, string title, string message)
        {
            // This ToolTip joins no container, nothing is checked for null, and no LostFocus
            // handler is hooked. A null parent throws NullReferenceException at Focus.
            toolTip = new ToolTip();
            parent.Focus();
            toolTip.ToolTipTitle = title;
            toolTip.ToolTipIcon = icon;
            toolTip.IsBalloon = true;
            // if already shown, we need re-show the tool tip to force appearance over the parent control
            toolTip.Active = false;
            toolTip.Show(message, parent);
            toolTip.Active = true;
            // show again at specified position
            toolTip.Show(message, parent, 3, parent.Height / 2, 3000);
        }
    }
}
