/*
 * Copies a directory grid view's usage and photo display settings from a prototype; the photo
 * settings can be changed here. PassChanges writes the three photo settings back to the target
 * after the base class passes its own changes. Members that need a real grid throw
 * NotSupportedException.
 */
using System;

using Daldalio.Adaxes.Web;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public abstract class CollectDirectoryGridViewBase : CollectGridView, IDirectoryGridViewBase
	{
		/// <summary>
		/// Usage is read-only here and is not written back by PassChanges.
		/// </summary>
		private DirectoryGridViewUsage usage;
		private bool displayPhotoInsteadIcon;
		private int photoWidth;
		private int photoHeight;

		protected CollectDirectoryGridViewBase(IDirectoryGridViewBase prototype)
			: base(prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}
			this.usage = prototype.Usage;
			this.displayPhotoInsteadIcon = prototype.DisplayPhotoInsteadIcon;
			this.photoWidth = prototype.PhotoWidth;
			this.photoHeight = prototype.PhotoHeight;
		}

		public bool IncludeAddToBasketOperation
		{
			get { throw new NotSupportedException(); }
		}

		public DirectoryGridViewUsage Usage
		{
			get { return this.usage; }
		}

		public bool DisplayPhotoInsteadIcon
		{
			get
			{
				return displayPhotoInsteadIcon;
			}
			set
			{
				displayPhotoInsteadIcon = value;
			}
		}

		public int PhotoWidth
		{
			get { return photoWidth; }
			set { photoWidth = value; }
		}

		public int PhotoHeight
		{
			get { return photoHeight; }
			set { photoHeight = value; }
		}

		public IGridViewColumn CreateDirectoryPropertyColumn(string propertyName)
		{
			throw new NotSupportedException();
		}

		public IGridViewSelectedRowOperation CreateSelectedRowOperation(string operationName)
		{
			throw new NotSupportedException();
		}

		public override void PassChanges(IView targetView)
		{
			if (targetView == null)
			{
				throw new ArgumentNullException("targetView");
			}

			base.PassChanges(targetView);
			
			// The cast throws if the target is not an IDirectoryGridViewBase.
			IDirectoryGridViewBase directoryGridViewBase = (IDirectoryGridViewBase)targetView;
			// All three photo settings are written whether or not they were changed.
			directoryGridViewBase.DisplayPhotoInsteadIcon = this.displayPhotoInsteadIcon;
			directoryGridViewBase.PhotoWidth = this.photoWidth;
			directoryGridViewBase.PhotoHeight = this.photoHeight;
		}
	}
}
