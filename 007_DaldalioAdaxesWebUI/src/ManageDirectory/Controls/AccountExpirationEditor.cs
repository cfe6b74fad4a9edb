/*
 * Edits an account's expiration as a FILETIME value, shown as the last day on which the account is
 * still valid rather than as the moment it expires. It builds on a timestamp editor.
 * CreateChildControls starts it on "never" and hides both the unspecified choice and the time
 * part. Whenever the time part is hidden, the Value and IsTimeEditorVisible overrides shift the
 * stored value by one day, so that callers always read the actual expiry moment.
 */
using System;
using System.Text;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    /// Control editor for account expiring value.
    /// </summary>
    public class AccountExpirationEditor : TimeStampEditor
    {
        private const string defaultCssClass = "accountExpEditor";

        #region System.Web.UI.Control Members

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.NeverRadioButton.Checked = true;

            // for this editor:
            this.UnspecifiedPanel.Visible = false;
            this.SelectDateRadioButton.Text = Strings.EndOf;
            HtmlUtils.AddCssClass(this.SelectDateRadioButton, "inline-block");

            // Goes through the overriding setter below, so a value already present is moved to the
            // date-only form.
            this.IsTimeEditorVisible = false;
        }
        #endregion

        #region IStyleProvider members

        /// <summary>
        /// Adds this editor's own class after the base classes.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            cssClassBuilder.AddCssClass(defaultCssClass);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Determines whether to display the time controls for the account expiration date.
        /// </summary>
        public override bool IsTimeEditorVisible
        {
            get
            {
                return base.IsTimeEditorVisible;
            }
            set
            {
                // Only a real change shifts the value; setting the same mode again would otherwise
                // move it by another day each time.
                if (value != this.IsTimeEditorVisible)
                {
                    base.IsTimeEditorVisible = value;

                    // The base mode is switched first, so this read and the write below both use
                    // the new mode. When hiding, a stored D+1 00:00 reads as D+2 00:00 and is
                    // written as D+1 00:00. The setter then stores D 00:00, which reads back as
                    // D+1 00:00, the same expiry moment.
                    long curValue = Value;
                    if (!AdsLargeInteger.IsUnspecified(curValue) && !AdsLargeInteger.IsNever(curValue))
                    {
                        var curDate = DateTime.FromFileTime(curValue);

                        if (value)
                        {
                            Value = curDate.AddDays(1).ToFileTime();
                        }
                        else
                        {
                            Value = curDate.AddDays(-1).ToFileTime();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value of UTC timestamp in FILETIME format (100 nanoseconds since 00:00:00 January 1, 1601.)
        /// </summary>
        public override long Value
        {
            get
            {
                long value = base.Value;
                if (AdsLargeInteger.IsNever(value) || AdsLargeInteger.IsUnspecified(value))
                {
                    return value;
                }

                // In date-only mode the stored value is the last valid day, so one day is added
                // back: a stored D 00:00 is returned as D+1 00:00.
                if (!this.IsTimeEditorVisible)
                {
                    DateTime date = DateTime.FromFileTime(value);
                    date = date.AddDays(1);
                    value = date.ToFileTime();
                }

                return value;
            }
            set
            {
                if (AdsLargeInteger.IsNever(value) || AdsLargeInteger.IsUnspecified(value))
                {
                    // Both "never" and "unspecified" are stored as long.MaxValue.
                    base.Value = long.MaxValue;
                    return;
                }

                DateTime date;
                try
                {
                    // DateTime.FromFileTime throws for negative or too-large values. Such input is
                    // ignored and the previous value is kept.
                    date = DateTime.FromFileTime(value);
                }
                catch (Exception)
                {
                    return;
                }

                // date.Date drops the time of day in local time, since FromFileTime converts to
                // local time, and then one day is taken off. For example, D+1 15:30 is stored as D
                // 00:00.
                if (!this.IsTimeEditorVisible)
                {
                    // Shows date of last valid login
                    date = date.Date.AddDays(-1);
                }

                base.Value = date.ToFileTime();
            }
        }
        #endregion

        protected override ClientSideInitValueTimeSpan? InitValueTimeSpan
        {
            get
            {
                return new ClientSideInitValueTimeSpan(0, 1, 0);
            }
        }
    }
}
