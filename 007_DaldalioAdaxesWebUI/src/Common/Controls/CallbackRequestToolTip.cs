using System;
using System.Security.Permissions;
using System.Web.UI;

using Daldalio.Adaxes.Web.Utils;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Represents a ToolTip with the AJAX callback functionality
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.CallbackRequestToolTip")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/CallbackRequestToolTip.js")]
	public abstract class CallbackRequestToolTip: ToolTip
	{
		#region -- ToolTip overrides --

		/// <summary>
		/// Called by the ASP.NET page framework to notify server controls that use
		/// composition-based implementation to create any child controls they contain in preparation
		/// for posting back or rendering.
		/// </summary>
		protected override void CreateChildControls()
		{
			// The base title and content panels are created first, so the loading panel is added
			// after them in the control tree.
			base.CreateChildControls();

			// Create LoadingPanel
			LoadingPanel loadingPanel = new LoadingPanel();
			Controls.Add(loadingPanel);
			// ClientVisible is false, so the panel is rendered but hidden until the client script
			// shows it.
			loadingPanel.ClientVisible = false;
			HtmlUtils.AddCssClass(loadingPanel, loadingPanelCssClass);
		}

		/// <summary>
		/// Build script descriptor (specify constructor parameters, properties and array-type properties) to be used for constructing client Sys.UI.Control derived class instance.
		/// </summary>
		/// <param name="descriptor">The script descriptor.</param>
		/// <exception cref="ArgumentNullException">descriptor is null</exception>
		/// <remarks>  
		/// Control script descriptor classes (ScriptComponentDescriptor (subclass of ScriptDescriptor), ScriptControlDescriptor, ScriptBehaviorDescriptor) allow composing client-side definition of a javascript constructor function with specific parameters and assignment of a JSON object to the instance property object.
		/// <para>
		/// ASP.NET control uses different script descriptor types:<br/>
		/// 1) ScriptComponentDescriptor - for controls that derive from ExtenderControl, register components that should be created on client
		/// in constructor for the script;<br/>
		/// 2) ScriptControlDescriptor - for controls that derive from ScriptControl, register necessary references to components that should be
		/// delivered to client in constructor;<br/>
		/// 3) ScriptBehaviorDescriptor - for controls that derive from ExtenderControlBase.<br/>
		/// Script descriptor defines the scriptable properties list and specifies the constructor parameters of client control. Each property will be serialized into JSON format when writing out the script. The key is just the plain property name (without the id suffix which the underlying extender does).
		/// </para>
		/// 
		/// For more information, see http://msdn2.microsoft.com/en-us/library/system.web.ui.scriptcontroldescriptor(VS.80).aspx, http://msdn2.microsoft.com/en-us/library/system.web.ui.scriptcomponentdescriptor(VS.80).aspx, http://msdn2.microsoft.com/en-us/library/system.web.ui.scriptbehaviordescriptor(VS.80).aspx 
		/// </remarks>
		/// <seealso cref="ScriptComponentDescriptor"/>
		/// <seealso cref="ScriptControlDescriptor"/>
		/// <seealso cref="ScriptBehaviorDescriptor"/>
		/// <seealso cref="ScriptDescriptor"/>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			base.BuildScriptDescriptor(descriptor);

			// The handler key is sent only when it is non-empty; loadContentOnlyOnce is always
			// sent.
			if (!string.IsNullOrEmpty(CallbackRequestHandlerKey))
				descriptor.AddProperty("callbackRequestHandlerKey", CallbackRequestHandlerKey);
			descriptor.AddProperty("loadContentOnlyOnce", LoadContentOnlyOnce);
		}

		/// <summary>
		/// Gets the callback request handler that is used for holding script callback.
		/// </summary>
		/// <value>The callback request handler.</value>
		[DefaultValue("")]
		protected abstract string CallbackRequestHandlerKey
		{
			get;
		}

		/// <summary>
		/// Whether load content only once or every time it displayed
		/// </summary>
		/// <value>true to load only once.</value>
		[DefaultValue(false)]
		protected abstract bool LoadContentOnlyOnce
		{
			get;
		}

		#endregion

		#region Constants declaration

		/// <summary>
		/// CSS class for the loading panel.
		/// </summary>
		private const string loadingPanelCssClass = "cbackReqToolTip-loadingPnl";
		#endregion
	}
}
