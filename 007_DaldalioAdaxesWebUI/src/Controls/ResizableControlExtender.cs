using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;
using System.ComponentModel;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	/// <summary>
	/// Extender that makes the extended control resizable with client script (client behavior).
	/// </summary>
	[TargetControlType(typeof(Control))]
	[ClientScriptReference(ScriptFilePath="~/ClientSide/Controls/ResizableControlBehavior.js")]
	[RequiredScript(typeof(CommonScripts))]
	[ClientScriptComponentType("Daldalio.Adaxes.ResizableControlBehavior")]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class ResizableControlExtender : ExtenderBase
	{
        /// <summary>
        /// Upper bound used both as the getter default and as the DefaultValue of MaximumWidth and
        /// MaximumHeight, so the unchanged limit of 100000 counts as unset and is not sent to the
        /// browser behaviour.
        /// </summary>
        private const int maximumValue = 100000;

        public ResizableControlExtender()
		{
            EnabledClientState = true;
        }

        /// <summary>
		/// Gets or sets the CSS class of the element that displays the handle to resize the control.
		/// </summary>
        [DefaultValue("")]
        [ClientPropertyName("handleCssClass")]
        [ClientProperty]
        [RequiredProperty]
		public string HandleCssClass
		{
			// This is a RequiredProperty with an empty default, so validation rejects the extender
			// until a non-empty class is set.
			get
			{
				return ViewStateAccessor.GetValue<string>("HandleCssClass", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("HandleCssClass", value);
			}
		}

        /// <summary>
        /// Gets or sets the class of the control that will be applied when control in resizing state.
        /// </summary>
        [DefaultValue("")]
        [ClientProperty]
        [ClientPropertyName("resizableCssClass")]
        public string ResizableCssClass
        {
            // An empty value is never sent to the browser, because it equals the DefaultValue.
            get
            {
                return ViewStateAccessor.GetValue<string>("ResizableCssClass", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("ResizableCssClass", value);
            }
        }

        /// <summary>
        /// Gets or sets the offfset by X coordinate to apply for handle element.
        /// </summary>
        [ClientProperty]
        [DefaultValue(0)]
        [ClientPropertyName("handleOffsetX")]
        public int HandleOffsetX
        {
            // Offsets may be negative. A value of 0 equals the default and is not sent.
            get 
            {
                return ViewStateAccessor.GetValue<int>("HandleOffsetX", 0);
            }
            set 
            {
                ViewStateAccessor.SetValue<int>("HandleOffsetX", value);
            }
        }

        /// <summary>
        /// Gets or sets the offfset by Y coordinate to apply for handle element.
        /// </summary>
        [ClientProperty]
        [DefaultValue(0)]
        [ClientPropertyName("handleOffsetY")]
        public int HandleOffsetY
        {
            get
            {
                return ViewStateAccessor.GetValue<int>("HandleOffsetY", 0);
            }
            set
            {
                ViewStateAccessor.SetValue<int>("HandleOffsetY", value);
            }
        }


		/// <summary>
		/// Gets or sets the minimum width of the extended control.
		/// </summary>
		[DefaultValue(0)]
		[ClientProperty()]
		[ClientPropertyName("minimumWidth")]
		public int MinimumWidth
		{
			// When validated, the minimums must not exceed the matching maximums.
			get
			{
                return ViewStateAccessor.GetValue<int>("MinimumWidth", 0);
			}
			set
			{
                ViewStateAccessor.SetValue<int>("MinimumWidth", value);
			}
		}

        /// <summary>
		/// Gets or sets the minimum height of the extended control.
		/// </summary>
		[DefaultValue(0)]
		[ClientProperty()]
		[ClientPropertyName("minimumHeight")]
        public int MinimumHeight
		{
			get
			{
                return ViewStateAccessor.GetValue<int>("MinimumHeight", 0);
			}
			set
			{
                ViewStateAccessor.SetValue<int>("MinimumHeight", value);
			}
		}

        /// <summary>
		/// Gets or sets the maximum width of the extended control.
		/// </summary>
		[DefaultValue(maximumValue)]
		[ClientProperty()]
		[ClientPropertyName("maximumWidth")]
        public int MaximumWidth
		{
			get
			{
                return ViewStateAccessor.GetValue<int>("MaximumWidth", maximumValue);
			}
			set
			{
                ViewStateAccessor.SetValue<int>("MaximumWidth", value);
			}
		}

		/// <summary>
		/// Gets or sets the maximum height of the extended control.
		/// </summary>
		[DefaultValue(maximumValue)]
		[ClientProperty()]
		[ClientPropertyName("maximumHeight")]
        public int MaximumHeight
		{
			get
			{
                return ViewStateAccessor.GetValue<int>("MaximumHeight", maximumValue);
			}
			set
			{
                ViewStateAccessor.SetValue<int>("MaximumHeight", value);
			}
		}

        /// <summary>
        /// Gets or sets the position of the grip. 
        /// </summary>
        [DefaultValue(HorizontalPosition.Right)]
        [ClientProperty()]
        [ClientPropertyName("horizontalPosition")]
        public HorizontalPosition HorizontalPosition
        {
            // The getter returns Right until a value is stored.
            get
            {
                return ViewStateAccessor.GetValue<HorizontalPosition>(
                    "HorizontalPosition", HorizontalPosition.Right);
            }
            set
            {
                // Only Left and Right are accepted, so no other HorizontalPosition member can ever
                // reach view state or the browser.
                switch (value)
                {
                    case HorizontalPosition.Left:
                    case HorizontalPosition.Right:
                        ViewStateAccessor.SetValue<HorizontalPosition>("HorizontalPosition", value);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }    
            }
        }


        /// <summary>
        /// The base checks run first. The limits may be equal: MinimumWidth 200 with MaximumWidth
        /// 200 passes, while MaximumWidth 150 throws. The defaults of 0 and 100000 always pass.
        /// </summary>
        protected override void EnsureControlIsValid()
        {
            base.EnsureControlIsValid();

			if(MaximumWidth < MinimumWidth)
			{
                throw new InvalidOperationException(Strings.ErrorMaxMinWidth);
			}

			if(MaximumHeight < MinimumHeight)
			{
                throw new InvalidOperationException(Strings.ErrorMaxminHeight);
			}
		}
    }
}
