/*
 * A base for non-visual ASP.NET AJAX script components that registers itself with the page's
 * ScriptManager at pre-render and registers its descriptors at render, outside design mode. Both
 * steps need a ScriptManager on the page and throw InvalidOperationException without one.
 * Subclasses hook in through EnsureControlIsValid and BuildScriptDescriptor, and script references
 * are built from the runtime type.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public abstract class ScriptComponentBase:
		Control,
		IScriptControl
	{
		#region IScriptControl Members

		public virtual IEnumerable<ScriptDescriptor> GetScriptDescriptors()
		{
			// A hidden component emits no descriptors.
			if (!Visible)
				return null;

			var builder = ScriptComponentDescriptorBuilder.CreateScriptDescriptorBuilder(this);

			// Validation runs after the builder exists but before any descriptor is built, so a
			// failing check stops the output.
			EnsureControlIsValid();

			var descriptor = builder.BuildScriptDescriptor();
			BuildScriptDescriptor(descriptor);
			return new ScriptDescriptor[] { descriptor };
		}

		public virtual IEnumerable<ScriptReference> GetScriptReferences()
		{
			var builder = new ScriptReferenceBuilder(this.GetType(), Page.ClientScript);
			return builder.BuildScriptReferences();
		}

		#endregion

		protected ViewStateAccessor ViewStateAccessor
		{
			get
			{
				// Created on first use as a wrapper around this control's ViewState.
				if (viewStateAccessor == null)
				{
					viewStateAccessor = new ViewStateAccessor(this.ViewState);
				}

				return viewStateAccessor;
			}
		}

		private ScriptManager ScriptManager
		{
			get
			{
				// GetCurrent returns null when the page has no ScriptManager, which is turned into
				// a descriptive exception.
				var current = ScriptManager.GetCurrent(Page);
				if (current == null)
				{
					var errorMessage = ExceptionHelper.FormatMessage(Strings.ErrorScriptManagerRequiredTemplate, typeof(ScriptManager).FullName);
					throw new InvalidOperationException(errorMessage);
				}
				return current;
			}
		}

		protected virtual void EnsureControlIsValid()
		{
		}

		protected virtual void BuildScriptDescriptor(ScriptComponentDescriptor descriptor)
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			ScriptManager.RegisterScriptControl<ScriptComponentBase>(this);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			base.Render(writer);

			if (!DesignMode)
				ScriptManager.RegisterScriptDescriptors(this);
		}

		private ViewStateAccessor viewStateAccessor;
	}
}
