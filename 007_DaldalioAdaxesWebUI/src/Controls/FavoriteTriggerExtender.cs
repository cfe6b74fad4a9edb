/*
 * Attaches a client-side favorite toggle behavior to an Image control. It passes service settings,
 * icon URLs and the object's name and id to the browser script. Settings persist in view state.
 * The object id is a byte array without a client property attribute, so it is sent separately as
 * Base64 text. At prerender the server checks the current user's favorites, picks the on or off
 * icon, and sends the same answer as the "on" flag, so the first rendered image matches the
 * script's starting state.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.Profile;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;

namespace Daldalio.Adaxes.Web.UI.Controls
{
    /// <summary>
    /// OnPreRender casts TargetControl straight to Image, so the target must be an Image, as
    /// TargetControlType declares. Scripts for BalloonExtender are required alongside this
    /// behavior's own script.
    /// </summary>
    [ClientScriptReference(ScriptFilePath="~/ClientSide/Controls/FavoriteTriggerBehavior.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.FavoriteTriggerBehavior")]
    [RequiredScript(typeof(BalloonExtender))]
    [TargetControlType(typeof(Image))]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class FavoriteTriggerExtender : ExtenderBase
    {
        #region Properties

        /// <summary>
        /// Converted through ServicePathConverter and sent to the client as servicePath. It reads
        /// as an empty string until set.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("servicePath")]
        [RequiredProperty]
        [TypeConverter(typeof(Core.ServicePathConverter))]
        [UrlProperty]
        public string ServicePath
        {
            get
            {
                return ViewStateAccessor.GetValue("ServicePath", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("ServicePath", value);
            }
        }

        /// <summary>
        /// Sent to the client as serviceAddMethod; empty until assigned.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("serviceAddMethod")]
        [RequiredProperty]
        public string ServiceAddMethod
        {
            get
            {
                return ViewStateAccessor.GetValue("ServiceAddMethod", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("ServiceAddMethod", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("serviceRemoveMethod")]
        [RequiredProperty]
        public string ServiceRemoveMethod
        {
            get
            {
                return ViewStateAccessor.GetValue("ServiceRemoveMethod", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("ServiceRemoveMethod", value);
            }
        }

        /// <summary>
        /// OnPreRender shows this icon when IsObjectInFavorites is true; the off icon below is
        /// shown otherwise.
        /// </summary>
        [ClientProperty]
        [ClientPropertyName("onIconUrl")]
        [RequiredProperty]
        [UrlProperty]
        public string OnIconUrl
        {
            get
            {
                return ViewStateAccessor.GetValue("OnIconUrl", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("OnIconUrl", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("offIconUrl")]
        [RequiredProperty]
        [UrlProperty]
        public string OffIconUrl
        {
            get
            {
                return ViewStateAccessor.GetValue("OffIconUrl", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("OffIconUrl", value);
            }
        }

        /// <summary>
        /// Not a client property: BuildScriptDescriptor adds it by hand as Base64 only when
        /// non-null. A null id also makes IsObjectInFavorites false.
        /// </summary>
        public byte[] ObjectId
        {
            get
            {
                return ViewStateAccessor.GetValue<byte[]>("ObjectId", null);
            }
            set
            {

                ViewStateAccessor.SetValue<byte[]>("ObjectId", value);
            }
        }

        [ClientProperty]
        [ClientPropertyName("objectName")]
        [RequiredProperty]
        public string ObjectName
        {
            get
            {
                return ViewStateAccessor.GetValue<string>("ObjectName", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue<string>("ObjectName", value);
            }
        }

        /// <summary>
        /// Returns false when there is no id or no favorites accessor. Each read builds a new
        /// ExecutionContext and queries the accessor again, so OnPreRender and
        /// BuildScriptDescriptor each run their own lookup.
        /// </summary>
        private bool IsObjectInFavorites
        {
            get
            {
                if (ObjectId == null)
                    return false;

                FavoritesAccessor accessor = ExecutionContext.Create(Context).CurrentUser.FavoritesAccessor;
                if (accessor == null)
                    return false;

                return accessor.IsObjectInFavorites(ObjectId);
            }
        }

        #endregion

        #region Methods

        protected override void BuildScriptDescriptor(ScriptBehaviorDescriptor descriptor)
        {
            base.BuildScriptDescriptor(descriptor);

            // Gives the script the same starting state that OnPreRender used to choose the icon.
            descriptor.AddProperty("on", IsObjectInFavorites);
            // The byte id travels as Base64 text. With no id, the client gets no objectId property
            // at all.
            if (ObjectId != null)
                descriptor.AddProperty("objectId", Convert.ToBase64String(ObjectId));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A target of any other control type would throw InvalidCastException here.
            Image image = (Image)TargetControl;
            if (IsObjectInFavorites)
                image.ImageUrl = OnIconUrl;
            else
                image.ImageUrl = OffIconUrl;
        }

        #endregion
    }
}
