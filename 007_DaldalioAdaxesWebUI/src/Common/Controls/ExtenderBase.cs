namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Security.Permissions;
	using System.Web;
	using System.Web.UI;
	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// The base class for all extender controls.
	/// </summary>
	/// <remarks>Extender control are typically used to extend the functionality of standard Web server controls.</remarks>
	[RequiredScript(typeof(CommonScripts))]
	[ParseChildren(true)]
	[PersistChildren(false)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class ExtenderBase : ExtenderControl
	{
		private static readonly object controlIsNotResolvedKey = new object();

		private HiddenField clientStateField;
		private ControlResolver controlResolver;
		private ViewStateAccessor viewStateAccessor;

		/// <summary>
		/// Occurs when a control (for which extender has to work) is not resolved by specified identifier.
		/// </summary>
		public event EventHandler<ResolveControlEventArgs> ControlIsNotResolved
		{
			add { Events.AddHandler(controlIsNotResolvedKey, value); }
			remove { Events.RemoveHandler(controlIsNotResolvedKey, value); }
		}

		/// <summary>
		/// Gets or sets client script behavior identifier.
		/// </summary>
		/// <remarks>This property gets the ClientID of the extender if BehaviorID is not set.</remarks>
		/// <value>The behavior ID.</value>
		[ClientProperty]
		[ClientPropertyName("id")]
		public string BehaviorID
		{
			get
			{
				string behaviorID = ViewStateAccessor.GetValue("BehaviorID", string.Empty);

				// An empty or unset behavior ID falls back to ClientID, so the client script
				// always receives a non-empty id.
				return (string.IsNullOrEmpty(behaviorID)) ? ClientID : behaviorID;
			}
			set
			{
				ViewStateAccessor.SetValue("BehaviorID", value);
			}
		}

		/// <summary>
		/// Specifies client state, on server or on client.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public string ClientState
		{
			get
			{
				EnsureChildControls();
				return clientStateField != null ? clientStateField.Value : string.Empty;
			}
			set
			{
				EnsureChildControls();
				if (clientStateField != null)
				{
					clientStateField.Value = value;
				}
			}
		}

		/// <summary>
		/// Client id for the HiddenField component containing the client state information.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("clientStateFieldID")]
		[DefaultValue("")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ClientStateFieldID
		{
			get
			{
				EnsureChildControls();
				return clientStateField != null ? clientStateField.ClientID : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this control is enabled.
		/// </summary>
		/// <value><c>true</c> if the extender control is enabled; otherwise, <c>false</c>.</value>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool Enabled
		{
			get
			{
				return ViewStateAccessor.GetValue("Enabled", true);
			}
			set
			{
				ViewStateAccessor.SetValue("Enabled", value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether client state is property enabled.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool EnabledClientState
		{
			get
			{
				return ViewStateAccessor.GetValue ("EnabledClientState", false);
			}
			set
			{
				ViewStateAccessor.SetValue("EnabledClientState", value);
			}
		}

		/// <summary>
		/// Gets or sets path for the script.
		/// </summary>
		public string ScriptPath
		{
			get { return ViewStateAccessor.GetValue("ScriptPath", string.Empty); }
			set 
			{
				// Derived extenders can forbid a custom script path by overriding AllowScriptPath.
				// In that case the setter throws even when the value is empty.
				if (!AllowScriptPath)
				{
					throw new InvalidOperationException(
						ExceptionHelper.FormatMessage(global::Resources.Strings.ErrorPropertyIsNotAllowedSetTemplate, "ScriptPath"));
				}

				ViewStateAccessor.SetValue("ScriptPath", value); 
			}
		}

		/// <summary>
		/// Gets a value indicating whether ScriptPath is allowed.
		/// </summary>
		protected virtual bool AllowScriptPath
		{
			get { return true; }
		}

		/// <summary>
		/// Extended control.
		/// </summary>
		protected Control TargetControl
		{
			get { return ResolveControl(TargetControlID); }
		}

		/// <summary>
		/// Defines control resolver.
		/// </summary>
		private ControlResolver ControlResolver
		{
			get
			{
				// The resolver is created lazily and subscribed exactly once, so unresolved IDs
				// met through TargetControl or ResolveControl raise ControlIsNotResolved for this
				// extender.
				if (controlResolver == null)
				{
					controlResolver = new ControlResolver(this);
					controlResolver.ControlIsNotResolved += ControlIsNotResolvedHandler;
				}
				return controlResolver;
			}
		}

		/// <summary>
		/// Gets ViewStateAccessor.
		/// </summary>
		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				if (viewStateAccessor == null)
				{
					viewStateAccessor = new ViewStateAccessor(ViewState);
				}
				return viewStateAccessor;
			}
		}

		/// <summary>
		/// Builds the script descriptor.
		/// </summary>
		/// <param name="descriptor">The descriptor.</param>
		protected virtual void BuildScriptDescriptor(ScriptBehaviorDescriptor descriptor)
		{

		}

		/// <summary>
		/// Creates child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// The hidden field exists only when EnabledClientState is already true at the time
			// child controls are created. OnInit creates them, so setting the flag after Init has
			// no effect and ClientState then reads as an empty string.
			if (EnabledClientState)
			{
				clientStateField = new HiddenField();
				// The field ID is derived from the extender's own ID, for example "Ext1" becomes
				// "Ext1_ClientState", so it stays unique among the extenders in one naming
				// container.
				clientStateField.ID = ID + "_ClientState";
				Controls.Add(clientStateField);
			}
		}

		/// <summary>
		/// Ensures the control is valid.
		/// </summary>
		/// <remarks>Override this method to check if the control has valid content.</remarks>
		protected virtual void EnsureControlIsValid()
		{
		}

		/// <summary>
		/// Retrieves the client script behaviors for this control instance.
		/// </summary>
		/// <param name="targetControl"></param>
		/// <returns>Returns an enumeration of <see cref="T:System.Web.UI.ScriptDescriptor"/> objects representing client script behaviors required for this control.</returns>
		protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors(Control targetControl)
		{
			// Returning null instead of an empty list means a disabled extender, or one whose
			// target is hidden, emits no client behavior at all. TargetControl is resolved on
			// every call, so an unresolvable TargetControlID also surfaces at this point.
			if (!Enabled || !TargetControl.Visible)
			{
				return null;
			}

			ScriptBehaviorDescriptorBuilder scriptDescriptorBuilder =
				ScriptBehaviorDescriptorBuilder.CreateScriptDescriptorBuilder(TargetControl, this);

			ControlResolver controlResolver = scriptDescriptorBuilder.ControlResolver;
			
			try
			{
				// The handler is attached only for the time the descriptor is built and is removed
				// in the finally block, so repeated calls never leave duplicate subscriptions on
				// the builder's resolver.
				controlResolver.ControlIsNotResolved += ControlIsNotResolvedHandler;
				EnsureControlIsValid();
				ScriptBehaviorDescriptor descriptor = scriptDescriptorBuilder.BuildScriptDescriptor();
				BuildScriptDescriptor(descriptor);
				return new List<ScriptDescriptor> { descriptor };
			}
			finally
			{
				controlResolver.ControlIsNotResolved -= ControlIsNotResolvedHandler;
			}
		}

		/// <summary>
		/// Returns Script references.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<ScriptReference> GetScriptReferences()
		{
			// This uses the same Enabled and target visibility test as GetScriptDescriptors and
			// Render, so scripts are never referenced for a behavior that is not emitted. Keep the
			// three tests in step.
			if (Enabled && TargetControl.Visible)
			{
				ScriptReferenceBuilder builder = new ScriptReferenceBuilder(GetType(), Page.ClientScript);
				return builder.BuildScriptReferences();
			}
			return null;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.Init"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Building child controls at Init ensures the client state field exists before view
			// state and postback data are loaded.
			EnsureChildControls();
		}

		/// <summary>
		/// This event is raised when a control (for which extender has to work) is not resolved by specified identifier.
		/// </summary>
		/// <param name="e">The <see cref="Daldalio.Adaxes.Web.UI.Common.Controls.ResolveControlEventArgs" /> instance containing the event data.</param>
		protected virtual void OnControlIsNotResolved(ResolveControlEventArgs e)
		{
			EventHandler<ResolveControlEventArgs> handler = (EventHandler<ResolveControlEventArgs>) Events[controlIsNotResolvedKey];
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Outputs control content to the specified HTML text writer object.
		/// </summary>
		/// <param name="writer">An <see cref="T:System.Web.UI.HtmlTextWriter"/> object that represents the output stream.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// The extender renders nothing unless it is enabled and its target is visible.
			if (Enabled && TargetControl.Visible)
			{
				base.Render(writer);
			}
		}

		/// <summary>
		/// Resolves the control by identifier specified. 
		/// The identifier can be ClientID, ID or ControlToValidate.
		/// </summary>
		/// <param name="controlID">The ID, ClientID or ValidationControlID.</param>
		/// <returns>Control with the ID specified.</returns>
		protected Control ResolveControl(string controlID)
		{
			// A null or empty ID throws here rather than being passed to the resolver.
			ExceptionHelper.ThrowIfNullOrEmpty(controlID, "controlID");
			return ControlResolver.Resolve(controlID);
		}

		/// <summary>
		/// ClientStateFieldID should be serialized.
		/// </summary>
		internal bool ShouldSerializeClientStateFieldID()
		{
			// The field ID is serialized only when the hidden field exists, that is, when
			// EnabledClientState was true at creation.
			return !string.IsNullOrEmpty(ClientStateFieldID);
		}

		/// <summary>
		/// Handles the <c>ControlIsNotResolved</c> event of the <see cref="ControlResolver" />.
		/// </summary>
		/// <param name="sender">The control resolver.</param>
		/// <param name="args">The Daldalio.Adaxes.Web.UI.Common.Controls.ResolveControlEventArgs instance containing the event data.</param>
		private void ControlIsNotResolvedHandler(object sender, ResolveControlEventArgs args)
		{
			OnControlIsNotResolved(args);
		}
	}
}
