using System;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Represents a notication for Adaxes Service about a configuration change.
	/// </summary>
	[ComVisible(true)]
	[Serializable]
	public sealed class AdmServiceNotice : IAdmServiceNotice
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmServiceNotice" /> class.
		/// </summary>
		public AdmServiceNotice()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmServiceNotice"/> class.
		/// </summary>
		/// <param name="text">The notice text.</param>
		/// <param name="type">The notice type.</param>
		/// <param name="id">The sender unique id.</param>
		/// <param name="extraData">Any extra data sent with the notification.</param>
		public AdmServiceNotice(string text, ADM_SERVICENOTICETYPE_ENUM type, string id, string extraData)
		{
			this.text = text;
			this.type = type;
			this.id = id;
			this.extraData = extraData;
		}

		/// <summary>
		/// Gets the notice text.
		/// </summary>
		public string Text
		{
			get { return text; }
		}

		/// <summary>
		/// Gets the notice type.
		/// </summary>
		public ADM_SERVICENOTICETYPE_ENUM Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets the sender's unique id.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		/// <summary>
		/// Gets the extra data sent with the notification.
		/// </summary>
		public string ExtraData
		{
			get { return extraData; }
		}

		private string text;
		private ADM_SERVICENOTICETYPE_ENUM type;
		private string id;
		private string extraData;
	}
}
