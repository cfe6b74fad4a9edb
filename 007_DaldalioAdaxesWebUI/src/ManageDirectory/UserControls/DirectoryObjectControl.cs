/*
 * Base for user controls bound to one directory object: assigning a different non-null
 * TargetObject calls OnTargetObjectSet, which subclasses override to hand the object to their
 * child controls. Required property names are collected through the presenter, and Configure is
 * left to subclasses.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.UserControls
{	
	public abstract class DirectoryObjectControl : ViewUserControlBase, IDirectoryObjectControl
	{
		private BoundDirectoryObjectInfo targetObject;
		
		#region IDirectoryObjectControl Members
		
		public virtual BoundDirectoryObjectInfo TargetObject
		{
			get { return targetObject; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Reassigning the same object skips the notification.
				if (value != targetObject)
				{
					targetObject = value;
					OnTargetObjectSet();
				}
			}
		}


		/// <summary>
		/// Presenter must be a DirectoryObjectControlPresenter, or the cast throws
		/// InvalidCastException.
		/// </summary>
		public virtual void AddRequiredProperties(HashSet<string> requiredProperties)
		{
			if (requiredProperties == null)
			{
				throw new ArgumentNullException("requiredProperties");
			}

			((DirectoryObjectControlPresenter)Presenter).AddRequiredProperties(requiredProperties);
		}


		public abstract void Configure(DirectoryObjectControlElement controlElement, DirectoryObjectTypeElementFacade objectTypeElementFacade);
		
		
		protected virtual void OnTargetObjectSet()
		{
		}
		
		#endregion
	}
}
