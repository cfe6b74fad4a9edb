/*
 * Holds browsing and navigation flags as XML attributes, along with an optional top-level node.
 * The node is kept as an AdmObjectReference and persisted as a string attribute through
 * TopLevelNodeSerialized, while TopLevelNode is the interface view of the same field. After
 * deserialization, the node read from XML is passed to the context so it can be resolved. Because
 * of this, the order is: XmlSerializer fills the string attribute first, and AfterDeserialization
 * handles it afterwards.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Resources;
namespace Daldalio.Adaxes.Management.WebUI
{
	[XmlRoot("browsingNavigationSettings", Namespace="http://daldalio.com/adaxes")]
	public class AdmWebUIBrowsingNavigationSettings : AdmWebUIConfigurationSettingsContainer,
		IAdmWebUIBrowsingNavigationSettings
	{
		[XmlAttribute("browseDialogEnabled")]
		public bool BrowseDialogEnabled
		{
			get
			{
				return browseDialogEnabled;
			}
			set
			{
				browseDialogEnabled = value;
			}
		}
		private bool browseDialogEnabled;

		[XmlAttribute("browseDialogInADSearchEnabled")]
		public bool BrowseDialogInADSearchEnabled
		{
			get
			{
				return browseDialogInADSearchEnabled;
			}
			set
			{
				browseDialogInADSearchEnabled = value;
			}
		}
		private bool browseDialogInADSearchEnabled;

		[XmlAttribute("browseDialogInSelectObjectEnabled")]
		public bool BrowseDialogInSelectObjectEnabled
		{
			get
			{
				return browseDialogInSelectObjectEnabled;
			}
			set
			{
				browseDialogInSelectObjectEnabled = value;
			}
		}
		private bool browseDialogInSelectObjectEnabled;

		[XmlAttribute("browseDialogInMainMenuEnabled")]
		public bool BrowseDialogInMainMenuEnabled
		{
			get
			{
				return browseDialogInMainMenuEnabled;
			}
			set
			{
				browseDialogInMainMenuEnabled = value;
			}
		}
		private bool browseDialogInMainMenuEnabled;

		[XmlAttribute("browseDialogInMainMenuDisplayADNodeEnabled")]
		public bool BrowseDialogInMainMenuDisplayADNodeEnabled
		{
			get
			{
				return browseDialogInMainMenuDisplayADNodeEnabled;
			}
			set
			{
				browseDialogInMainMenuDisplayADNodeEnabled = value;
			}
		}
		private bool browseDialogInMainMenuDisplayADNodeEnabled;

		[XmlAttribute("browseDialogInMainMenuDisplayBUNodeEnabled")]
		public bool BrowseDialogInMainMenuDisplayBUNodeEnabled
		{
			get
			{
				return browseDialogInMainMenuDisplayBUNodeEnabled;
			}
			set
			{
				browseDialogInMainMenuDisplayBUNodeEnabled = value;
			}
		}
		private bool browseDialogInMainMenuDisplayBUNodeEnabled;

		/// <summary>
		/// Excluded from XML; persisted through TopLevelNodeSerialized, which shares the
		/// topLevelNode field.
		/// </summary>
		[XmlIgnore]
		public IAdmObjectReference TopLevelNode
		{
			get
			{
				return topLevelNode;
			}
			set
			{
				if (value == null)
				{
					topLevelNode = null;
				}
				else
				{
					// Converts any IAdmObjectReference into the concrete type, so that Serialize
					// is available when writing XML.
					topLevelNode = AdmObjectReference.ToAdmObjectReference(value);
				}
			}
		}
		private AdmObjectReference topLevelNode;

		[XmlAttribute("adPathsEnabled")]
		public bool ADPathsEnabled
		{
			get
			{
				return adPathsEnabled;
			}
			set
			{
				adPathsEnabled = value;
			}
		}
		private bool adPathsEnabled;

		[XmlAttribute("adPathsInObjectViewEnabled")]
		public bool ADPathsInObjectViewEnabled
		{
			get
			{
				return adPathsInObjectViewEnabled;
			}
			set
			{
				adPathsInObjectViewEnabled = value;
			}
		}
		private bool adPathsInObjectViewEnabled;

		[XmlAttribute("adPathsInMouseoverHintEnabled")]
		public bool ADPathsInMouseoverHintEnabled
		{
			get
			{
				return adPathsInMouseoverHintEnabled;
			}
			set
			{
				adPathsInMouseoverHintEnabled = value;
			}
		}
		private bool adPathsInMouseoverHintEnabled;

		[XmlAttribute("adPathsInAutocompleteItemsEnabled")]
		public bool ADPathsInAutocompleteItemsEnabled
		{
			get
			{
				return adPathsInAutocompleteItemsEnabled;
			}
			set
			{
				adPathsInAutocompleteItemsEnabled = value;
			}
		}
		private bool adPathsInAutocompleteItemsEnabled;

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			// The null check runs before the base call, so a null context throws
			// ArgumentNullException before any base processing.
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			base.AfterDeserialization(context);
			// Hands the reference built from the XML string to the context for resolution. When no
			// node was stored, the argument is null.
			context.AddAdmObjectReferencesToResolve(topLevelNode);
		}

		[XmlAttribute("topLevelNode")]
		public string TopLevelNodeSerialized
		{
			get
			{
				// Returns null when no node is set, and XmlSerializer then omits the
				// "topLevelNode" attribute.
				if (topLevelNode != null)
				{
					return topLevelNode.Serialize();
				}
				return null;
			}
			set
			{
				// Only builds a reference from the stored string; resolving it is left to
				// AfterDeserialization.
				topLevelNode = value == null ? null : new AdmObjectReference(value);
			}
		}
	}
}
