using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Implements <see cref="IAdmServiceNoticeBoardManager"/> interface by providing access to in-memory notice board in Service.
	/// </summary>
	public class AdmServiceNoticeBoardManager
		: Daldalio.Remoting.MarshalByRefObjectBase, IAdmServiceNoticeBoardManager, IAdmServiceNoticeBoard, IServiceNoticeBoardPublisher
	{
        /// <summary>
        /// Returning null gives this remoting object an unlimited lease, so lifetime management
        /// never expires the singleton.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

		#region IAdmServiceNoticeBoardManager Members

		/// <summary>
		/// Gets an instance of Service Notice Board.
		/// </summary>
		public IAdmServiceNoticeBoard NoticeBoard
		{
			get
			{
				return GetInstance();
			}
		}
		
		#endregion //IAdmServiceNoticeBoardManager Members

		#region IAdmServiceNoticeBoard Members

		/// <summary>
		/// Gets notice item by notice ID or index.
		/// </summary>
		/// <param name="noticeId">Notice ID (subject and action ID)</param>
		/// <returns></returns>
		/// <exception cref="KeyNotFoundException">Specified notice doesn't exist.</exception>
		public IAdmServiceNotice GetItem(object noticeId)
		{
			// All access to notices happens under this lock. GetNoticeIndex takes the lock again,
			// which is allowed because Monitor locks are reentrant.
			lock (notices)
			{
				int index = GetNoticeIndex(noticeId);
				if (index == -1)
				{
					throw new KeyNotFoundException();
				}
				return notices[index];
			}
		}

		/// <summary>
		/// Gets notice count.
		/// </summary>
		public int Count
		{
			get
			{
				lock (notices)
				{
					return notices.Count;
				}
			}
		}

		#endregion //IAdmServiceNoticeBoard Members

		#region IServiceNoticeBoardPublisher members

		/// <summary>
		/// Publishes a notice on the notice board, replacing an existing notice with the same ID.
		/// </summary>
		/// <param name="textArg">Notice text.</param>
		/// <param name="typeArg">Notice type.</param>
		/// <param name="idArg">Notice ID.</param>
		/// <param name="extraDataArg">Extra data of the notice.</param>
		public void PublishNotice(string textArg, ADM_SERVICENOTICETYPE_ENUM typeArg, string idArg, string extraDataArg)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(textArg, "textArg");

			lock (notices)
			{
				// A notice without an ID never replaces another, so several ID-less notices can
				// coexist. An existing notice with the same ID is removed before the new one is
				// added.
				if (!string.IsNullOrEmpty(idArg))
				{
					int index = GetNoticeIndex(idArg);

					if (index != -1)
					{
						// An int argument is taken as a position, so this removes exactly the
						// index just found.
						DeleteNotice(index);
					}
				}

				// New notices are appended. Removing an earlier notice shifts the integer indexes
				// of all later ones down by one.
				notices.Add(new AdmServiceNotice(textArg, typeArg, idArg, extraDataArg));
			}
		}

		/// <summary>
		/// Deletes specified notice from the notice board.
		/// </summary>
		/// <param name="noticeIdArg">Notice ID to delete.</param>
		/// <exception cref="KeyNotFoundException">Specified notice doesn't exist.</exception>
		public void DeleteNotice(object noticeIdArg)
		{
			lock (notices)
			{
				int index = GetNoticeIndex(noticeIdArg);
				if (index == -1)
				{
					throw new KeyNotFoundException();
				}
				notices.RemoveAt(index);
			}
		}

		/// <summary>
		/// Gets the instance of the notice board.
		/// </summary>
		internal static AdmServiceNoticeBoardManager GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Gets the notice index by notice ID.
		/// </summary>
		internal int GetNoticeIndex(object noticeId)
		{
			if (noticeId == null)
			{
				throw new ArgumentNullException("noticeId");
			}

			string textNoticeId = noticeId as string;

			if (textNoticeId != null)
			{
				lock (notices)
				{
					for (int i = 0; i < notices.Count; i++)
					{
						// String IDs match by ordinal, case-sensitive equality.
						if (notices[i].Id == textNoticeId)
						{
							return i;
						}
					}
				}

				return -1;
			}

			// An int is returned unchanged as the index. Any other type gives -1, which makes the
			// callers throw KeyNotFoundException.
			if (noticeId is int)
			{
				int intNoticeId = (int)noticeId;
				return intNoticeId;
			}

			return -1;
		}

		#endregion //IServiceNoticeBoardPublisher members

		#region Fields

		private readonly List<AdmServiceNotice> notices = new List<AdmServiceNotice>();

		private static readonly AdmServiceNoticeBoardManager instance = new AdmServiceNoticeBoardManager();

		#endregion
	}
}
