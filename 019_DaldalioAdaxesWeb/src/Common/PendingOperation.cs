/*
 * Base for an operation whose status is read under a lock and replaced through the protected
 * setter, while other callers flag it as cancelled or left. Cancel and Leave only set an int flag
 * from 0 to 1 with a volatile write; derived classes read those flags through Canceled and IsLeft.
 * The explicit interface members forward to the public ones.
 */
using System;
using System.Threading;

namespace Daldalio.Adaxes.Web.Common
{
	public abstract class PendingOperation : IPendingOperation
	{
		private PendingOperationStatus status;
		private int canceled;
		private int isLeft;

		protected PendingOperation(PendingOperationStatus status)
		{
			if (status == null)
				throw new ArgumentNullException("status");

			this.status = status;
		}

		PendingOperationStatus IPendingOperation.Status
		{
			get { return this.Status; }
		}

		void IPendingOperation.Cancel()
		{
			this.Cancel();
		}

		void IPendingOperation.Leave()
		{
			this.Leave();
		}

		public PendingOperationStatus Status
		{
			get
			{
				PendingOperationStatus retVal;
				lock (this)
				{
					retVal = this.status;
				}

				return retVal;
			}
			protected set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				lock (this.status)
				{
					this.status = value;
				}
			}
		}

		protected bool Canceled
		{
			get { return this.canceled != 0; }
		}

		protected bool IsLeft
		{
			get { return this.isLeft != 0; }
		}

		public void Cancel()
		{
			Thread.VolatileWrite(ref this.canceled, 1);
		}

		public void Leave()
		{
			Thread.VolatileWrite(ref this.isLeft, 1);
		}
	}
}
