/*
 * Holds mailbox-creation options as plain fields, each behind a get/set property that
 * XmlSerializer writes as an attribute named after it; nothing here checks how the flags relate to
 * the string values.
 */
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Exchange
{
	[Serializable]
	public class AdmWebUICreateExchangeMailboxSettings: Interop.Adsi.Management.WebUI.Exchange.IAdmWebUICreateExchangeMailboxSettings
	{
		#region Properties
		/// <summary>
		/// Bool attributes are always written, and a missing one deserializes to false.
		/// </summary>
		private bool customAliasEnabled;
		[XmlAttribute("customAliasEnabled")]
		public bool CustomAliasEnabled
		{
			get { return customAliasEnabled; }
			set { customAliasEnabled = value; }
		}
		
		/// <summary>
		/// XmlSerializer writes no attribute for a null string, so an unset alias or database id
		/// reads back as null, not as an empty string.
		/// </summary>
		private string customAlias;
		[XmlAttribute("customAlias")]
		public string CustomAlias
		{
			get { return customAlias; }
			set { customAlias = value; }
		}

		private bool aliasHidden;
		[XmlAttribute("aliasHidden")]
		public bool AliasHidden
		{
			get { return aliasHidden; }
			set { aliasHidden = value; }
		}

		private bool defaultMailboxDBEnabled;
		[XmlAttribute("defaultMailboxDBEnabled")]
		public bool DefaultMailboxDBEnabled
		{
			get { return defaultMailboxDBEnabled; }
			set { defaultMailboxDBEnabled = value; }
		}

		private string defaultMailboxDBId;
		[XmlAttribute("defaultMailboxDBId")]
		public string DefaultMailboxDBId
		{
			get { return defaultMailboxDBId; }
			set { defaultMailboxDBId = value; }
		}

		private bool targetMailboxDBHidden;
		[XmlAttribute("targetMailboxDBHidden")]
		public bool TargetMailboxDBHidden
		{
			get { return targetMailboxDBHidden; }
			set { targetMailboxDBHidden = value; }
		}

		#endregion Properties
	}
}
