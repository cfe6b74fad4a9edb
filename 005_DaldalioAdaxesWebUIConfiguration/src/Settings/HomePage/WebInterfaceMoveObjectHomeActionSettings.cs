/*
 * Editable settings for a home action that moves a target object into a chosen container. It adds
 * nested container-selection settings on top of the target-object action settings. Binding casts
 * the element, points the nested settings at its TargetContainerSelectionInfo, and forwards the
 * element to the base class; defaults follow the same path. Load, Save, IsModified and CopyTo each
 * handle the container selection first and then defer to the base class. When no element is bound,
 * Save creates one and binds both parts to it before writing.
 */
using Daldalio.Adaxes.Web.Configuration.Home;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Is not a big hierarchy.")]
	internal class WebInterfaceMoveObjectHomeActionSettings : WebInterfaceTargetObjectHomeActionSettings
	{
		private MoveObjectHomeActionElement moveObjectActionElement;
		/// <summary>
		/// Created once in the constructor and rebound whenever the element changes, so
		/// TargetContainerSelectionInfoSettings always returns the same instance.
		/// </summary>
		private WebInterfaceContainerSelectionSettings containerSelectionSettings;

		public WebInterfaceMoveObjectHomeActionSettings(string configurationType)
			: base(configurationType)
		{
			this.containerSelectionSettings = new WebInterfaceContainerSelectionSettings(configurationType);
		}

		public WebInterfaceContainerSelectionSettings TargetContainerSelectionInfoSettings
		{
			get { return containerSelectionSettings; }
		}

		public override object ConfigurationObject
		{
			get
			{
				return moveObjectActionElement;
			}
			set
			{
				this.moveObjectActionElement = value as MoveObjectHomeActionElement;
				if (this.moveObjectActionElement == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(MoveObjectHomeActionElement));
				}

				// Binding the child element lets the nested settings read and write the target
				// container part of the action directly.
				containerSelectionSettings.ConfigurationObject = moveObjectActionElement.TargetContainerSelectionInfo;

				base.ConfigurationObject = value;
			}
		}

		public override object DefaultConfigurationObject
		{
			set
			{
				MoveObjectHomeActionElement ch = value as MoveObjectHomeActionElement;
				if (ch == null)
				{
					ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(MoveObjectHomeActionElement));
				}

				// Defaults are split in the same way: the container part goes to the nested
				// settings, and the whole element goes to the base class.
				containerSelectionSettings.DefaultConfigurationObject = ch.TargetContainerSelectionInfo;

				base.DefaultConfigurationObject = value;
			}
		}

		public override bool IsModified()
		{
			if (this.moveObjectActionElement == null)
			{
				// An unbound action has nothing stored and counts as changed.
				return true;
			}

			// The base comparison runs only when the container selection is unchanged.
			return this.containerSelectionSettings.IsModified() ||
				   base.IsModified();
		}

		public override void Load()
		{
			ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.moveObjectActionElement);

			this.containerSelectionSettings.Load();

			base.Load();
		}

		public override void Save()
		{
			if (this.moveObjectActionElement == null)
			{
				// The nested settings must be bound to the new element's
				// TargetContainerSelectionInfo before their Save below, otherwise they would write
				// into whatever they were bound to before, or into nothing.
				this.moveObjectActionElement = new MoveObjectHomeActionElement();

				this.containerSelectionSettings.ConfigurationObject = this.moveObjectActionElement.TargetContainerSelectionInfo;

				base.ConfigurationObject = this.moveObjectActionElement;
			}

			this.containerSelectionSettings.Save();

			base.Save();
		}

		public override void CopyTo(object copy)
		{
			// A copy target of another type is silently ignored.
			WebInterfaceMoveObjectHomeActionSettings WebInterfaceMoveObjectHomeActionSettings = copy as WebInterfaceMoveObjectHomeActionSettings;
			if (WebInterfaceMoveObjectHomeActionSettings == null)
			{
				return;
			}

			// Passes the target's own nested container settings, so the two instances keep
			// separate container-selection objects.
			this.containerSelectionSettings.CopyTo(WebInterfaceMoveObjectHomeActionSettings.containerSelectionSettings);

			base.CopyTo(copy);
		}
	}
}
