namespace Daldalio.Adaxes.Web.UI.Favorites.Controls
{
	using System.ComponentModel;
	using System.Security.Permissions;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
    using System;
    using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;

    /// <summary>
    /// Represents a trigger extender for 
    /// ajax FavoriteTrigger control
    /// </summary>
    [RequiredScript(typeof(BalloonExtender))]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[ClientScriptComponentType("Daldalio.Adaxes.FavoriteTriggerBehavior")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Favorites/FavoriteTriggerBehavior.js")]
	[TargetControlType(typeof(Image))]
    public class FavoriteTriggerExtender : ExtenderBase
    {
		/// <summary>
		/// Gets or sets the callback request handler key.
		/// </summary>
		[ClientProperty]
        [ClientPropertyName("callbackRequestHandlerKey")]
		[RequiredProperty]
        [DefaultValue("")]
        public string CallbackRequestHandlerKey
        {
			get { return ViewStateAccessor.GetValue<string>("CallbackRequestHandlerKey", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("CallbackRequestHandlerKey", value);}
        }

		/// <summary>
		/// Gets or sets the URL to the icon to be used when object is added to Favorites.
		/// </summary>
		/// <value>The URL to the icon.</value>
		[ClientProperty]
		[ClientPropertyName("onIconUrl")]
		[RequiredProperty]
		[UrlProperty]
		public string OnIconUrl
		{
			get { return ViewStateAccessor.GetValue<string>("OnIconUrl", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("OnIconUrl", value);}
		}

		/// <summary>
		/// Gets or sets the URL to the icon to be used when object is not added to Favorites.
		/// </summary>
		/// <value>The URL to the icon.</value>
		[ClientProperty]
		[ClientPropertyName("offIconUrl")]
		[RequiredProperty]
		[UrlProperty]
		public string OffIconUrl
		{
			get { return ViewStateAccessor.GetValue<string>("OffIconUrl", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("OffIconUrl", value);}
		}

		/// <summary>
		/// Gets or sets the object identifier.
		/// </summary>
		/// <value>The object identifier.</value>
		public byte[] ObjectId
		{
			get { return ViewStateAccessor.GetValue<byte[]>("ObjectId", null); }
			set { ViewStateAccessor.SetValue<byte[]>("ObjectId", value);}
		}

		/// <summary>
		/// Gets or sets object name.
		/// </summary>
		/// <value>Object name.</value>
		[ClientProperty]
		[ClientPropertyName("objectName")]
		[RequiredProperty]
		public string ObjectName
		{
			get { return ViewStateAccessor.GetValue<string>("ObjectName", string.Empty); }
			set { ViewStateAccessor.SetValue<string>("ObjectName", value);}
		}

		/// <summary>
		/// Gets a value indicating whether the object is in Favorites.
		/// </summary>
		/// <value><c>true</c> if the object is in Favorites; otherwise, <c>false</c>.</value>
		private bool IsObjectInFavorites
		{
			get
			{
				// With no identifier there is nothing to look up, so the object counts as not in
				// Favorites and the favorites of the current user are never read.
				if (ObjectId == null)
				{
					return false;
				}
				// This reads the favorites of the user behind the current request, so the result
				// depends on who is signed in, not on the control itself.
				AuthenticatedUserInfo userInfo = AuthenticatedUserInfo.GetCurrentUserInfo((IHttpContext)HttpContextImpl.GetCurrent(Context));
				return userInfo.FavoritesAccessor.IsObjectInFavorites(ObjectId);
			}
		}


        /// <summary>
        ///     Adds the extender properties to the descriptor
        /// </summary>
        /// <param name="descriptor">An instance of ScriptBehaviorDescriptor class.</param>
		protected override void BuildScriptDescriptor(ScriptBehaviorDescriptor descriptor)
        {
            base.BuildScriptDescriptor(descriptor);
			// The initial "on" state is computed on the server so the script starts in step with
			// the icon chosen in OnPreRender.
			descriptor.AddProperty("on", IsObjectInFavorites);

			if (ObjectId != null)
			{
				// The identifier is sent as Base64 because the descriptor carries strings, not
				// byte arrays; when ObjectId is null the property is left out rather than sent as
				// empty.
				descriptor.AddProperty("objectId",
					Convert.ToBase64String(ObjectId));
			}
		}


		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e">An EventArgs object that contains the event data.</param>
		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			// The cast relies on TargetControlType restricting the target to Image; any other
			// control would throw here.
			Image image = (Image) TargetControl;
			// This repeats the favorites lookup also done in BuildScriptDescriptor, so both must
			// agree on which icon and state are shown.
			if (IsObjectInFavorites)
			{
				image.ImageUrl = OnIconUrl;
			}
			else
			{
				image.ImageUrl = OffIconUrl;
			}
		}
    }
}
