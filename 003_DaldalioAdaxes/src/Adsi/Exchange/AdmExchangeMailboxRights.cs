/*
 * Holds the rights state of one mailbox for COM callers and for XML: an optional owner, one merged
 * permission per trustee with allowed, denied and inherited bit masks, a list of rights
 * modifications, and an auto-mapping state per trustee. The public interface methods copy their
 * arguments and hand them to the Internal methods. Those methods check trustees, merge bit masks
 * and turn on the modification-enabled flags. The auto-mapping map follows the trustees of
 * permissions and modifications: removals and replacements move or prune its entries, and so does
 * every XML write. A loader attached through SetParametersLoader supplies states lazily.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	using System;
	using Interop.Adsi;
	using Interop.Adsi.Exchange;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Utils.ValueReferences;
	using Resources;
	using Utils;
	using Interop.Adsi.Cache;
	using Exceptions;

	/// <summary>
	/// Exposed to COM under a fixed class id and prog id. XML serialization goes through
	/// IXmlSerializable, and the static GetSchema named by XmlSchemaProvider gives the schema type
	/// name.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	[Guid("43A14CF0-334E-4CA0-8C0B-C540C2F29E8C")]
	[ProgId("Adaxes.AdmExchangeMailboxRights")]
	[XmlRoot(ElementName = "mailboxRights", Namespace = AdmExchangeMailboxRights.ServiceNamespace)]
	[XmlSchemaProvider("GetSchema")]
	public class AdmExchangeMailboxRights : IAdmExchangeMailboxRights2, IAdmExchangeMailboxRights, IXmlSerializable
	{
		#region Constructors
		/// <summary>
		/// Starts with an empty auto-mapping map, so the auto-mapping methods work. A null map is
		/// treated as unsupported and makes the public auto-mapping accessors throw.
		/// </summary>
		public AdmExchangeMailboxRights()
		{
			autoMappings = new Dictionary<AdmObjectReference, ExchangeMailboxAutoMappingInfo>();
		}

		/// <summary>
		/// Copies a prototype through its interface. Owner and permissions are cloned, and
		/// permissions go through AddPermissionInternal so duplicates per trustee merge.
		/// Auto-mapping states are copied only when the prototype is this concrete class. For any
		/// other implementation autoMappings stays null until ReadXml meets an autoMappings
		/// element.
		/// </summary>
		public AdmExchangeMailboxRights(IAdmExchangeMailboxRights prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}

			if (prototype.Owner != null)
			{
				owner = new AdmObjectReference(prototype.Owner);
			}

			// The owner field was set directly above rather than through OwnerInternal, whose
			// setter forces this flag to true. Because of that, the prototype's value survives
			// here.
			ownerModificationEnabled = prototype.OwnerModificationEnabled;

			foreach (IAdmExchangeMailboxPermission permission in prototype.GetPermissions())
			{
				AddPermissionInternal(AdmExchangeMailboxPermission.ConvertToAdmPermission(permission));
			}

			// Assigned after the loop because AddPermissionInternal turns this flag on for every
			// new trustee. This restores the prototype's own value.
			permissionsModificationEnabled = prototype.PermissionsModificationEnabled;
			foreach (IAdmExchangeMailboxRightsModification modification in prototype.GetModifications())
			{
				modifications.Add(AdmExchangeMailboxRightsModification.ConvertToAdmModification(modification));
			}

			AdmExchangeMailboxRights right = prototype as AdmExchangeMailboxRights;
			if (right != null && right.autoMappings != null)
			{
				// A separate dictionary, so later changes to either object's map do not show in
				// the other.
				autoMappings = new Dictionary<AdmObjectReference, ExchangeMailboxAutoMappingInfo>(right.autoMappings);
			}
		}
		#endregion

		#region xml constants
		/// <summary>
		/// Namespace of the root and every child element. It is used both when writing and when
		/// matching element names on read.
		/// </summary>
		internal const string ServiceNamespace = "http://vendor.example/adaxes";

		private const string xsdType = "ExchangeMailboxRights";
		private const string xmlElementPermissions = "permissions";
		private const string xmlElementPermission = "permission";
		private const string xmlElementModifications = "modifications";
		private const string xmlElementModification = "modification";
		private const string xmlElementAutoMappings = "autoMappings";
		private const string xmlElementItem = "item";

		private const string xmlAttributeOwner = "owner";
		private const string xmlAttributeOwnerModificationEnabled = "ownerModificationEnabled";

		private const string xmlAttributeAllowedRights = "allowedRights";
		private const string xmlAttributeInheritedAllowedRights = "inheritedAllowedRights";
		private const string xmlAttributeDeniedRights = "deniedRights";
		private const string xmlAttributeInheritedDeniedRights = "inheritedDeniedRights";
		private const string xmlAttributeTrustee = "trustee";
		private const string xmlAttributeOperation = "operation";
		private const string xmlAttributePermissionsModificationEnabled = "permissionsModificationEnabled";
		private const string xmlAttributeEnabled = "enabled";
		private const string xmlAttributeIsModified = "isModified";

		/// <summary>
		/// Written as the version attribute on each serialized root. ReadXml does not read it back.
		/// </summary>
		private const string currentVersion = "1.0";
		#endregion

		/// <summary>
		/// Null when no owner is set, and then the owner attribute is not written.
		/// </summary>
		private AdmObjectReference owner;
		/// <summary>
		/// Becomes true whenever OwnerInternal receives a different owner. It is written to XML
		/// only when true.
		/// </summary>
		private bool ownerModificationEnabled;

		/// <summary>
		/// One entry per trustee, keyed by the permission's TrusteeInternal. AddPermissionInternal
		/// merges new rights for a known trustee into that trustee's entry.
		/// </summary>
		private Dictionary<AdmObjectReference, AdmExchangeMailboxPermission> permissions =
			new Dictionary<AdmObjectReference, AdmExchangeMailboxPermission>();
		/// <summary>
		/// Kept in insertion order. Equal modifications can appear more than once, and removal
		/// takes the first one that compares equal.
		/// </summary>
		private List<AdmExchangeMailboxRightsModification> modifications =
			new List<AdmExchangeMailboxRightsModification>();
		/// <summary>
		/// Turned on by every effective change to permissions. It goes back to false only through
		/// the property setter, the prototype constructor or ReadXml.
		/// </summary>
		private bool permissionsModificationEnabled;

		/// <summary>
		/// Auto-mapping state per trustee. When null, the public auto-mapping methods throw
		/// DirectoryComException.
		/// </summary>
		private Dictionary<AdmObjectReference, ExchangeMailboxAutoMappingInfo> autoMappings;

		/// <summary>
		/// Not part of binary serialization. A deserialized copy therefore keeps only the states
		/// already in autoMappings and cannot fetch more.
		/// </summary>
		[NonSerialized]
		private MailboxPermissionLoaderProxy parametersLoader;

		#region IAdmExchangeMailboxRights implementation
		public bool PermissionsModificationEnabled
		{
			get { return permissionsModificationEnabled; }
			set { permissionsModificationEnabled = value; }
		}

		/// <summary>
		/// The getter returns a copy, so callers cannot change the stored reference. The setter
		/// rejects null and goes through OwnerInternal, which marks the owner as modified only when
		/// the new value differs.
		/// </summary>
		public IAdmObjectReference Owner
		{
			get
			{
				if (OwnerInternal == null)
				{
					return null;
				}

				return new AdmObjectReference(OwnerInternal);
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				OwnerInternal = new AdmObjectReference(value);
			}
		}

		public bool OwnerModificationEnabled
		{
			get { return ownerModificationEnabled; }
			set { ownerModificationEnabled = value; }
		}

		/// <summary>
		/// The argument is copied before it is merged, so later changes to the caller's object do
		/// not reach the stored permission.
		/// </summary>
		public void AddPermission(IAdmExchangeMailboxPermission permissionArg)
		{
			if (permissionArg == null)
			{
				throw new ArgumentNullException("permissionArg");
			}

			AdmExchangeMailboxPermission permission = new AdmExchangeMailboxPermission(permissionArg);
			AddPermissionInternal(permission);
		}

		/// <summary>
		/// Copied before storing, so the caller keeps no handle on the stored modification.
		/// </summary>
		public void AddModification(IAdmExchangeMailboxRightsModification modificationArg)
		{
			if (modificationArg == null)
			{
				throw new ArgumentNullException("modificationArg");
			}

			AdmExchangeMailboxRightsModification modification =
				new AdmExchangeMailboxRightsModification(modificationArg);
			AddModificationInternal(modification);
		}

		/// <summary>
		/// Returns copies in dictionary enumeration order, so changing the returned objects has no
		/// effect on this object.
		/// </summary>
		public IAdmExchangeMailboxPermission[] GetPermissions()
		{
			List<IAdmExchangeMailboxPermission> list = new List<IAdmExchangeMailboxPermission>(permissions.Count);
			foreach (AdmExchangeMailboxPermission permission in permissions.Values)
			{
				list.Add(new AdmExchangeMailboxPermission(permission));
			}
			return list.ToArray();
		}

		public IAdmExchangeMailboxRightsModification[] GetModifications()
		{
			List<IAdmExchangeMailboxRightsModification> list =
				new List<IAdmExchangeMailboxRightsModification>(modifications.Count);
			foreach (AdmExchangeMailboxRightsModification modification in modifications)
			{
				list.Add(new AdmExchangeMailboxRightsModification(modification));
			}
			return list.ToArray();
		}

		/// <summary>
		/// Only the trustee and the allowed and denied masks of the argument are used.
		/// RemovePermissionInternal explains how inherited bits are turned into the opposite flag
		/// instead of being cleared.
		/// </summary>
		public void RemovePermission(IAdmExchangeMailboxPermission permissionArg)
		{
			if (permissionArg == null)
			{
				throw new ArgumentNullException("permissionArg");
			}

			AdmExchangeMailboxPermission permission = new AdmExchangeMailboxPermission(permissionArg);
			RemovePermissionInternal(permission);
		}

		public void RemoveModification(IAdmExchangeMailboxRightsModification modificationArg)
		{
			if (modificationArg == null)
			{
				throw new ArgumentNullException("modificationArg");
			}

			AdmExchangeMailboxRightsModification modification =
				new AdmExchangeMailboxRightsModification(modificationArg);
			RemoveModificationInternal(modification);
		}

		/// <summary>
		/// A null array counts as empty, which clears every stored permission when there are any.
		/// </summary>
		public void SetPermissions(IAdmExchangeMailboxPermission[] permissionsArg)
		{
			List<AdmExchangeMailboxPermission> permissionList = new List<AdmExchangeMailboxPermission>();

			if (permissionsArg != null)
			{
				foreach (IAdmExchangeMailboxPermission permissionArg in permissionsArg)
				{
					permissionList.Add(new AdmExchangeMailboxPermission(permissionArg));
				}
			}

			SetPermissionsInternal(permissionList.ToArray());
		}

		/// <summary>
		/// A null array clears all modifications.
		/// </summary>
		public void SetModifications(IAdmExchangeMailboxRightsModification[] modificationsArg)
		{
			List<AdmExchangeMailboxRightsModification> modificationList =
				new List<AdmExchangeMailboxRightsModification>();

			if (modificationsArg != null)
			{
				foreach (IAdmExchangeMailboxRightsModification modificationArg in modificationsArg)
				{
					modificationList.Add(new AdmExchangeMailboxRightsModification(modificationArg));
				}
			}

			SetModificationsInternal(modificationList.ToArray());
		}

		/// <summary>
		/// Counts inherited allows as grants. The three-argument overload gives the evaluation
		/// order.
		/// </summary>
		public IAdmObjectReference[] GetTrusteesGrantedRights(ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg)
		{
			return GetTrusteesGrantedRights(rightsArg, true);
		}

		public void SetTrusteesGrantedRights(IAdmObjectReference[] trusteesArg,
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg)
		{
			SetTrusteesGrantedRights(trusteesArg, rightsArg, true);
		}

		public ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM GetAutoMappingFor(IAdmObjectReference trusteeArg)
		{
			if (trusteeArg == null)
			{
				throw new ArgumentNullException("trusteeArg");
			}

			// Uses the batch lookup with one element, so the same lazy loading from the attached
			// loader applies.
			ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM[] result = GetAutoMappingsFor(new IAdmObjectReference[]{trusteeArg});
			if (result.Length != 1)
			{
				return ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM.ADM_EXCHANGE_AUTOMAPINGSTATE_UNKNOWN;
			}

			return result[0];
		}

		/// <summary>
		/// Stores the state as locally modified. An existing entry is replaced only when the
		/// enabled value changes. Example: a loaded entry (enabled, not modified) set to true stays
		/// unmodified, but set to false it becomes (disabled, modified). An entry for a trustee
		/// that is in neither permissions nor modifications is dropped at the next cleanup,
		/// including the one in WriteXml.
		/// </summary>
		public void SetAutoMappingFor(IAdmObjectReference trusteeArg, bool valueArg)
		{
			if (trusteeArg == null)
			{
				throw new ArgumentNullException("trusteeArg");
			}

			if (autoMappings == null)
			{
				// Raised whenever autoMappings is null, that is when the object was built from a
				// prototype of another type and no autoMappings element has been read.
				throw new DirectoryComException(Strings.AdaxesServiceNotSupportFeature, -2147463162);
			}

			AdmObjectReference trustee = new AdmObjectReference(trusteeArg);
			ExchangeMailboxAutoMappingInfo info;
			if (autoMappings.TryGetValue(trustee, out info))
			{
				if (info.Enabled != valueArg)
				{
					autoMappings[trustee] = new ExchangeMailboxAutoMappingInfo(valueArg, true);
				}
			}
			else
			{
				autoMappings.Add(trustee, new ExchangeMailboxAutoMappingInfo(valueArg, true));
			}
		}

		/// <summary>
		/// Returns one state per input position. Null entries are skipped and keep the array's
		/// default enum value.
		/// </summary>
		public ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM[] GetAutoMappingsFor(IAdmObjectReference[] trusteesArg)
		{
			if (trusteesArg == null)
			{
				throw new ArgumentNullException("trusteesArg");
			}

			if (autoMappings == null)
			{
				throw new DirectoryComException(Strings.AdaxesServiceNotSupportFeature, -2147463162);
			}

			// With a loader attached, states are fetched in one batch call. Only trustees that
			// hold the full-access bit in their allowed mask, inherited or not, and have no entry
			// yet are fetched. Trustees without a permission entry are never fetched.
			if (parametersLoader != null)
			{
				// Mailbox permissions were loaded by use of the loader created from mailbox. It means that
				// autoMappings = AutoMapping settings for the mailbox + AutoMapping settings for all other
				// mailboxes processed by the loader.

				List<AdmObjectReference> trustees = new List<AdmObjectReference>();
				for (int i = 0; i < trusteesArg.Length; i++)
				{
					IAdmObjectReference trustee = trusteesArg[i];
					if (trustee == null)
					{
						continue;
					}

					AdmObjectReference trusteeInternal = AdmObjectReference.ToAdmObjectReference(trustee);
					AdmExchangeMailboxPermission permission;
					if (permissions.TryGetValue(trusteeInternal, out permission))
					{
						if ((permission.AllowedRights & ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.
							ADM_EXCHANGE_MAILBOX_RIGHTS_FULL_ACCESS) != 0)
						{
							if (!autoMappings.ContainsKey(trusteeInternal))
							{
								trustees.Add(trusteeInternal);
							}
						}
					}
				}

				if (trustees.Count > 0)
				{
					// Results are matched to trustees by index, so the array must hold at least
					// trustees.Count values in list order. Each one is stored as unmodified, so
					// GetAutoMappingModification does not report it.
					bool[] states = parametersLoader.GetAutoMappingsFor(trustees);
					for (int i = 0; i < trustees.Count; ++i)
					{
						autoMappings[trustees[i]] = new ExchangeMailboxAutoMappingInfo(states[i]);
					}
				}
			}

			// Trustees without an entry report the unknown state, including trustees without full
			// access.
			ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM[] result = new ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM[trusteesArg.Length];
			for (int i = 0; i < trusteesArg.Length; i++)
			{
				IAdmObjectReference trustee = trusteesArg[i];
				if (trustee == null)
				{
					continue;
				}

				AdmObjectReference trusteeInternal = AdmObjectReference.ToAdmObjectReference(trustee);
				ExchangeMailboxAutoMappingInfo outInfo;
				if (autoMappings.TryGetValue(trusteeInternal, out outInfo))
				{
					result[i] = outInfo.Enabled
						? ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM.ADM_EXCHANGE_AUTOMAPINGSTATE_ENABLED
						: ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM.ADM_EXCHANGE_AUTOMAPINGSTATE_DISABLED;
				}
				else
				{
					result[i] = ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM.ADM_EXCHANGE_AUTOMAPINGSTATE_UNKNOWN;
				}
			}
			return result;
		}

		/// <summary>
		/// A trustee qualifies only when every requested bit is granted and none is blocked.
		/// Explicit denials exclude first, then explicit allows cover their bits, then inherited
		/// denials exclude what remains, and inherited allows cover the rest. Example: request A|B
		/// from a trustee with explicit allow A and inherited allow B: A clears in the explicit
		/// step, B in the inherited step, so it is returned. Without inherited permissions, any
		/// trustee holding any inherited allowed bit is skipped, even a bit that was not requested.
		/// </summary>
		public IAdmObjectReference[] GetTrusteesGrantedRights(
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg, bool includeInheritedPermissions)
		{
			// An empty request would leave checkingRights at zero and match every trustee, so it
			// is rejected.
			if (rightsArg == ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_NONE)
			{
				throw new ArgumentOutOfRangeException("rightsArg");
			}

			List<IAdmObjectReference> result = new List<IAdmObjectReference>();

			foreach (KeyValuePair<AdmObjectReference, AdmExchangeMailboxPermission> pair in permissions)
			{
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM checkingRights = rightsArg;
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM notInheritedDeniedRights =
					pair.Value.DeniedRights & ~pair.Value.InheritedDeniedRights;

				if ((checkingRights & notInheritedDeniedRights) != 0)
				{
					// at least one of requested rights is granted denied permissions
					continue;
				}

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM notInheritedAllowedRights =
					pair.Value.AllowedRights & ~pair.Value.InheritedAllowedRights;

				// Bits covered by explicit allows need no further check, so an inherited denial on
				// them cannot exclude the trustee.
				checkingRights &= ~notInheritedAllowedRights;

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedDeniedRights =
					pair.Value.DeniedRights & pair.Value.InheritedDeniedRights;

				if ((checkingRights & inheritedDeniedRights) != 0)
				{
					// at least one of the requested rights denied permissions are inherited
					continue;
				}

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedAllowedRights =
					pair.Value.AllowedRights & pair.Value.InheritedAllowedRights;
				if (!includeInheritedPermissions && inheritedAllowedRights != 0)
				{
					continue;
				}

				checkingRights &= ~inheritedAllowedRights;

				if (checkingRights == 0)
				{
					// Clones are returned so callers cannot change the dictionary keys.
					result.Add((IAdmObjectReference)pair.Key.Clone());
				}
			}

			return result.ToArray();
		}

		/// <summary>
		/// Makes the given trustees exactly the set that holds rightsArg. Holders that are not
		/// listed lose those bits, listed holders are left alone, and the rest get an explicit
		/// allow merged in. Example: holders {X, Y} and input {Y, Z}: X loses the bits, Y is
		/// untouched and Z is added. Null and duplicate inputs collapse in the set.
		/// </summary>
		public void SetTrusteesGrantedRights(IAdmObjectReference[] trusteesArg,
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM rightsArg, bool includeInheritedPermissions)
		{
			if (trusteesArg == null)
			{
				throw new ArgumentNullException("trusteesArg");
			}

			if (rightsArg == ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_NONE)
			{
				throw new ArgumentOutOfRangeException("rightsArg");
			}

			HashSet<AdmObjectReference> trustees = new HashSet<AdmObjectReference>();
			foreach (IAdmObjectReference trustee in trusteesArg)
			{
				if (trustee == null)
				{
					continue;
				}

				trustees.Add(AdmObjectReference.ToAdmObjectReference(trustee));
			}

			IAdmObjectReference[] allSpecified = GetTrusteesGrantedRights(rightsArg, includeInheritedPermissions);
			foreach (IAdmObjectReference existing in allSpecified)
			{
				AdmObjectReference existingTrustee = AdmObjectReference.ToAdmObjectReference(existing);
				if (!trustees.Contains(existingTrustee))
				{
					// Removing with the requested bits as allowed rights clears the explicit ones.
					// RemovePermissionInternal turns the inherited ones into denials.
					RemovePermissionInternal(new AdmExchangeMailboxPermission(rightsArg,
						ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_NONE, existingTrustee));
				}
				else
				{
					// Dropped from the set so that the loop below adds only trustees that still
					// lack the rights.
					trustees.Remove(existingTrustee);
				}
			}

			foreach (AdmObjectReference trustee in trustees)
			{
				AddPermissionInternal(new AdmExchangeMailboxPermission(rightsArg,
					ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM.ADM_EXCHANGE_MAILBOX_RIGHTS_NONE, trustee));
			}
		}
		#endregion

		#region XML Serialization
		/// <summary>
		/// Adds the shared core schema to the set and names the complex type used for the root
		/// element.
		/// </summary>
		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return new XmlQualifiedName(xsdType, ServiceNamespace);
		}

		/// <summary>
		/// Returns null because the schema comes from the static GetSchema named by
		/// XmlSchemaProvider.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Reads into the current object without clearing it first. The owner is replaced only when
		/// its attribute is present. Permissions are merged through AddPermissionInternal,
		/// modifications are appended, and auto-mapping items overwrite entries with the same
		/// trustee. Child elements are recognized by name and namespace in any order until the
		/// root's end element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			// Assigned to the field directly, so ownerModificationEnabled is not forced on. It
			// comes from its own attribute below.
			string ownerStr = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeOwner, null, false);
			if (ownerStr != null)
			{
				owner = new AdmObjectReference(ownerStr);
			}

			ownerModificationEnabled = XmlSerializationHelper.ReadBoolAttribute(
				reader, xmlAttributeOwnerModificationEnabled, null, false);
			// Held in a local because ReadPermissions goes through AddPermissionInternal, which
			// sets the field to true. The serialized value is applied after all children have been
			// read, so it wins.
			bool permissionsModificationEnabled = XmlSerializationHelper.ReadBoolAttribute(
				reader, xmlAttributePermissionsModificationEnabled, null, false);

			if (!reader.IsEmptyElement)
			{
				// The root's name and namespace are saved so the loop can recognize the root's own
				// end element after the child readers have moved past theirs.
				string elementName = reader.LocalName;
				string elementNamespace = reader.NamespaceURI;

				reader.ReadStartElement();
				reader.MoveToContent();

				while (!reader.EOF)
				{
					if (reader.LocalName == xmlElementPermissions && reader.NamespaceURI == ServiceNamespace &&
						reader.NodeType == XmlNodeType.Element)
					{
						ReadPermissions(reader);
						reader.MoveToContent();
					}
					else if (reader.LocalName == xmlElementModifications && reader.NamespaceURI == ServiceNamespace &&
						reader.NodeType == XmlNodeType.Element)
					{
						ReadModifications(reader);
						reader.MoveToContent();
					}
					else if (reader.LocalName == xmlElementAutoMappings && reader.NamespaceURI == ServiceNamespace &&
						reader.NodeType == XmlNodeType.Element)
					{
						ReadAutoMappings(reader);
						reader.MoveToContent();
					}
					else if (reader.LocalName == elementName && reader.NamespaceURI == elementNamespace &&
						reader.NodeType == XmlNodeType.EndElement)
					{
						break;
					}
					else
					{
						// Text, whitespace and unknown elements are skipped one node at a time.
						reader.Read();
					}
				}
			}

			this.permissionsModificationEnabled = permissionsModificationEnabled;
		}

		/// <summary>
		/// Prunes auto-mapping entries first, so only states for trustees in permissions or
		/// modifications are written. Boolean flags are written only when true. The permissions
		/// element is always written, even when empty, while modifications and autoMappings are
		/// left out when empty.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			CleanupAutoMappings();

			XmlSerializationHelper.WriteXsiTypeAttribute(writer, new XmlQualifiedName(xsdType, ServiceNamespace));
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

			if (owner != null)
			{
				writer.WriteAttributeString(xmlAttributeOwner, null, owner.Serialize());
			}

			if (ownerModificationEnabled)
			{
				XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeOwnerModificationEnabled, null,
					ownerModificationEnabled);
			}

			if (permissionsModificationEnabled)
			{
				XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributePermissionsModificationEnabled, null,
					permissionsModificationEnabled);
			}

			writer.WriteStartElement(xmlElementPermissions, ServiceNamespace);
			foreach (AdmExchangeMailboxPermission permission in permissions.Values)
			{
				WritePermission(writer, permission);
			}
			writer.WriteEndElement(); // xmlElementPermissions

			if (modifications.Count > 0)
			{
				writer.WriteStartElement(xmlElementModifications, ServiceNamespace);
				foreach (AdmExchangeMailboxRightsModification modification in modifications)
				{
					writer.WriteStartElement(xmlElementModification, ServiceNamespace);
					// The operation is stored as its integer value, and ReadModification casts it
					// back.
					XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeOperation, null,
						(int)modification.Operation);
					WritePermission(writer, modification.PermissionInternal);
					writer.WriteEndElement(); // xmlElementModification
				}
				writer.WriteEndElement(); // xmlElementModifications
			}

			if (autoMappings != null && autoMappings.Count > 0)
			{
				writer.WriteStartElement(xmlElementAutoMappings, ServiceNamespace);
				foreach (KeyValuePair<AdmObjectReference, ExchangeMailboxAutoMappingInfo> pair in autoMappings)
				{
					writer.WriteStartElement(xmlElementItem, ServiceNamespace);
					// Each item carries the trustee with both flags, so a round trip keeps which
					// states were changed locally and which were loaded.
					writer.WriteAttributeString(xmlAttributeTrustee, pair.Key.Serialize());
					XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeEnabled, null, pair.Value.Enabled);
					XmlSerializationHelper.WriteBoolAttribute(
						writer, xmlAttributeIsModified, null, pair.Value.IsModified);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}
		#endregion

		/// <summary>
		/// Runs owner and trustee references through the resolver, naming the parameter for each
		/// kind. Permissions are taken out and re-added through AddPermissionInternal. Two entries
		/// that resolve to the same trustee therefore merge, entries that resolve to null are
		/// dropped, and every re-added entry counts as new and sets permissionsModificationEnabled.
		/// Each auto-mapping state moves to its resolved trustee.
		/// </summary>
		internal void ResolveValueReferences(ResolveValueReferenceContext context, List<string> warnings)
		{
			ExchangeParameterValueReferenceResolver owningResolver =
				ExchangeParameterValueReferenceResolver.Create(typeof(AdmObjectReference));

			if (owner != null)
			{
				// Assigned to the field directly, so resolution leaves ownerModificationEnabled
				// unchanged.
				owner = (AdmObjectReference)owningResolver.ResolveValueReferences(owner, context,
					ExchangeParameterNames.MailboxOwner, warnings);
			}

			if (permissions.Count > 0)
			{
				AdmExchangeMailboxPermission[] permissionArray = new AdmExchangeMailboxPermission[permissions.Count];
				permissions.Values.CopyTo(permissionArray, 0);
				permissions.Clear();

				foreach (AdmExchangeMailboxPermission permission in permissionArray)
				{
					// Captured before the resolver runs so that ReplaceAutoMappingTrustee can find
					// the state under its old key.
					AdmObjectReference oldTrustee = new AdmObjectReference(permission.TrusteeInternal);
					permission.TrusteeInternal = (AdmObjectReference)owningResolver.ResolveValueReferences(
						permission.TrusteeInternal, context, ExchangeParameterNames.MailboxPermission, warnings);
					if (permission.TrusteeInternal != null)
					{
						AddPermissionInternal(permission);
					}
					ReplaceAutoMappingTrustee(oldTrustee, permission.TrusteeInternal);
				}
			}

			if (modifications.Count > 0)
			{
				AdmExchangeMailboxRightsModification[] modificationsArray =
					new AdmExchangeMailboxRightsModification[modifications.Count];
				// Unlike permissions, modifications are re-added directly, so entries that resolve
				// to the same trustee stay separate.
				modifications.CopyTo(modificationsArray);
				modifications.Clear();

				foreach (AdmExchangeMailboxRightsModification modification in modificationsArray)
				{
					AdmObjectReference oldTrustee = new AdmObjectReference(
						modification.PermissionInternal.TrusteeInternal);
					modification.PermissionInternal.TrusteeInternal = (AdmObjectReference)owningResolver
						.ResolveValueReferences(modification.PermissionInternal.TrusteeInternal, context,
						ExchangeParameterNames.MailboxPermission, warnings);
					if (modification.PermissionInternal.TrusteeInternal != null)
					{
						modifications.Add(modification);
					}
					ReplaceAutoMappingTrustee(oldTrustee, modification.PermissionInternal.TrusteeInternal);
				}
			}
		}

		/// <summary>
		/// Setting an equal owner does nothing. Any change, including a change to null, marks the
		/// owner as modified.
		/// </summary>
		internal AdmObjectReference OwnerInternal
		{
			get
			{
				return owner;
			}
			set
			{
				if (Equals(owner, value))
				{
					return;
				}

				owner = value;
				ownerModificationEnabled = true;
			}
		}

		/// <summary>
		/// A new trustee is stored as the given instance. A known trustee is merged by
		/// MergePermissions into a fresh object, which replaces the entry only when the merge
		/// changed something. Re-adding rights already present therefore leaves
		/// permissionsModificationEnabled as it was.
		/// </summary>
		internal void AddPermissionInternal(AdmExchangeMailboxPermission permission)
		{
			if (permission == null)
			{
				throw new ArgumentNullException(xmlElementPermission);
			}

			// validate Trustee
			ValidateNewPermission(permission);

			AdmExchangeMailboxPermission existingPermission;
			if (!permissions.TryGetValue(permission.TrusteeInternal, out existingPermission))
			{
				permissions.Add(permission.TrusteeInternal, permission);
				permissionsModificationEnabled = true;
			}
			else
			{
				AdmExchangeMailboxPermission mergedPermission = MergePermissions(existingPermission, permission);
				if (!mergedPermission.Equals(existingPermission))
				{
					permissions[permission.TrusteeInternal] = mergedPermission;
					permissionsModificationEnabled = true;
				}
			}
		}

		/// <summary>
		/// Appended without merging or an equality check, so adding the same modification twice
		/// keeps both.
		/// </summary>
		internal void AddModificationInternal(AdmExchangeMailboxRightsModification modification)
		{
			if (modification == null)
			{
				throw new ArgumentNullException(xmlElementModification);
			}

			ValidateNewModification(modification);

			modifications.Add(modification);
		}

		/// <summary>
		/// Returns the stored instances, not copies, so code in the same assembly can change them
		/// in place.
		/// </summary>
		internal AdmExchangeMailboxPermission[] GetPermissionsInternal()
		{
			AdmExchangeMailboxPermission[] result = new AdmExchangeMailboxPermission[permissions.Count];
			permissions.Values.CopyTo(result, 0);
			return result;
		}

		internal AdmExchangeMailboxRightsModification[] GetModificationsInternal()
		{
			AdmExchangeMailboxRightsModification[] result = new AdmExchangeMailboxRightsModification[modifications.Count];
			modifications.CopyTo(result);
			return result;
		}

		/// <summary>
		/// Returns the enabled value only for states set through SetAutoMappingFor or read back as
		/// modified. Loaded states and trustees without an entry give null.
		/// </summary>
		internal bool? GetAutoMappingModification(AdmObjectReference trustee)
		{
			ExchangeMailboxAutoMappingInfo info;
			if (!autoMappings.TryGetValue(trustee, out info))
			{
				return null;
			}

			return info.IsModified ? info.Enabled : (bool?)null;
		}

		/// <summary>
		/// The stored entry is changed in place. Explicit bits are cleared, and inherited bits that
		/// match are answered with the opposite flag. Example: an existing allow A|B with B
		/// inherited, given a removal of allow A|B: A leaves AllowedRights and B is added to
		/// DeniedRights, so the entry keeps the inherited allow B plus deny B.
		/// </summary>
		internal void RemovePermissionInternal(AdmExchangeMailboxPermission permission)
		{
			if (permission == null)
			{
				throw new ArgumentNullException(xmlElementPermission);
			}

			AdmExchangeMailboxPermission existingPermission;
			if (!permissions.TryGetValue(permission.TrusteeInternal, out existingPermission))
			{
				return;
			}

			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM sameAllowedRights = permission.AllowedRights & existingPermission.AllowedRights;
			if (sameAllowedRights != 0)
			{
				// check for inherited permissions
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM usualAllowedRights =
					sameAllowedRights & ~existingPermission.InheritedAllowedRights;
				existingPermission.AllowedRights &= ~usualAllowedRights;

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedAllowedRights =
					sameAllowedRights & existingPermission.InheritedAllowedRights;
				existingPermission.DeniedRights |= inheritedAllowedRights;

				permissionsModificationEnabled = true;
			}

			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM sameDeniedRights = permission.DeniedRights & existingPermission.DeniedRights;
			if (sameDeniedRights != 0)
			{
				// check for inherited permissions
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM usualDeniedRights =
					sameDeniedRights & ~existingPermission.InheritedDeniedRights;
				existingPermission.DeniedRights &= ~usualDeniedRights;

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedDeniedRights =
					sameDeniedRights & existingPermission.InheritedDeniedRights;
				existingPermission.AllowedRights |= inheritedDeniedRights;

				permissionsModificationEnabled = true;
			}

			// An entry with no allowed and no denied bits is dropped. Inherited masks alone do not
			// keep it.
			if (existingPermission.AllowedRights == 0 && existingPermission.DeniedRights == 0)
			{
				permissions.Remove(existingPermission.TrusteeInternal);
			}

			// Runs even when nothing changed. The state is dropped only when the trustee is in
			// neither permissions nor modifications.
			CleanupAutoMappingFor(permission.TrusteeInternal);
		}

		/// <summary>
		/// The auto-mapping state is checked only when a matching modification was actually
		/// removed.
		/// </summary>
		internal void RemoveModificationInternal(AdmExchangeMailboxRightsModification modification)
		{
			if (modification == null)
			{
				throw new ArgumentNullException(xmlElementModification);
			}

			if (modifications.Remove(modification))
			{
				CleanupAutoMappingFor(modification.PermissionInternal.TrusteeInternal);
			}
		}

		/// <summary>
		/// Every entry is checked before any change, so an entry without a trustee leaves the map
		/// untouched. The local equals ends up true when the new set differs in count, trustees or
		/// values. An identical set returns early without touching permissionsModificationEnabled.
		/// </summary>
		internal void SetPermissionsInternal(AdmExchangeMailboxPermission[] newPermissions)
		{
			if (newPermissions == null)
			{
				throw new ArgumentNullException("newPermissions");
			}

			// validate permissions
			foreach (AdmExchangeMailboxPermission permission in newPermissions)
			{
				ValidateNewPermission(permission);
			}

			bool equals = false;
			if (newPermissions.Length == permissions.Count)
			{
				foreach (AdmExchangeMailboxPermission permission in newPermissions)
				{
					AdmExchangeMailboxPermission existing;
					if (!permissions.TryGetValue(permission.TrusteeInternal, out existing))
					{
						equals = true;
						break;
					}

					if (!existing.Equals(permission))
					{
						equals = true;
						break;
					}
				}
			}
			else
			{
				equals = true;
			}

			if (!equals)
			{
				return;
			}

			// Cleared before re-adding so that removed trustees do not survive.
			// AddPermissionInternal merges duplicate trustees in the input, and the states of
			// dropped trustees are pruned afterwards.
			permissions.Clear();
			foreach (AdmExchangeMailboxPermission permission in newPermissions)
			{
				AddPermissionInternal(permission);
			}

			permissionsModificationEnabled = true;
			CleanupAutoMappings();
		}

		/// <summary>
		/// Checked first, then replaced as a whole with no equality test. The caller's instances
		/// are stored.
		/// </summary>
		internal void SetModificationsInternal(AdmExchangeMailboxRightsModification[] newModifications)
		{
			if (newModifications == null)
			{
				throw new ArgumentNullException("newModifications");
			}

			// validate modifications
			foreach (AdmExchangeMailboxRightsModification modification in newModifications)
			{
				ValidateNewModification(modification);
			}

			modifications.Clear();
			modifications.AddRange(newModifications);
			CleanupAutoMappings();
		}

		/// <summary>
		/// Attaches the loader used for lazy lookups and seeds autoMappings with its cached states
		/// as unmodified entries. Existing entries, including local changes, are kept. value and
		/// autoMappings must not be null.
		/// </summary>
		internal void SetParametersLoader(MailboxPermissionLoaderProxy value)
		{
			parametersLoader = value;

			foreach (KeyValuePair<AdmObjectReference, bool> pair in value.AutoMappingCache)
			{
				if (!autoMappings.ContainsKey(pair.Key))
				{
					autoMappings.Add(pair.Key, new ExchangeMailboxAutoMappingInfo(pair.Value));
				}
			}
		}

		#region Private methods
		/// <summary>
		/// Keeps the state while the trustee is still a permission key or the trustee of any
		/// modification.
		/// </summary>
		private void CleanupAutoMappingFor(AdmObjectReference trustee)
		{
			if (autoMappings == null)
			{
				return;
			}

			if (permissions.ContainsKey(trustee))
			{
				return;
			}

			foreach (AdmExchangeMailboxRightsModification modification in modifications)
			{
				if (trustee.Equals(modification.PermissionInternal.TrusteeInternal))
				{
					return;
				}
			}

			autoMappings.Remove(trustee);
		}

		/// <summary>
		/// Collects every trustee still referenced, then removes the others in a second pass,
		/// because a dictionary cannot be changed while it is being enumerated.
		/// </summary>
		private void CleanupAutoMappings()
		{
			HashSet<AdmObjectReference> trustees = new HashSet<AdmObjectReference>();
			if (autoMappings == null)
			{
				return;
			}

			if (autoMappings.Count == 0)
			{
				return;
			}

			foreach (KeyValuePair<AdmObjectReference, AdmExchangeMailboxPermission> pair in permissions)
			{
				trustees.Add(pair.Key);
			}

			foreach (AdmExchangeMailboxRightsModification modification in modifications)
			{
				trustees.Add(modification.PermissionInternal.TrusteeInternal);
			}

			List<AdmObjectReference> removingTrustees = new List<AdmObjectReference>(autoMappings.Count);
			foreach (KeyValuePair<AdmObjectReference, ExchangeMailboxAutoMappingInfo> pair in autoMappings)
			{
				if (!trustees.Contains(pair.Key))
				{
					// remove unnecessary info
					removingTrustees.Add(pair.Key);
				}
			}

			foreach (AdmObjectReference trustee in removingTrustees)
			{
				autoMappings.Remove(trustee);
			}
		}

		/// <summary>
		/// Only the trustee is checked, so a permission with empty masks is accepted.
		/// </summary>
		private static void ValidateNewPermission(AdmExchangeMailboxPermission permission)
		{
			if (permission.TrusteeInternal == null)
			{
				throw new ArgumentException(AdsiStrings.ErrorPermissionWithoutTrustee);
			}
		}

		/// <summary>
		/// Requires a permission and a trustee. The rights and the operation are not checked.
		/// </summary>
		private static void ValidateNewModification(AdmExchangeMailboxRightsModification modification)
		{
			if (modification.PermissionInternal == null)
			{
				throw new ArgumentException(AdsiStrings.ErrorModificationWithoutPermission);
			}
			if (modification.PermissionInternal.TrusteeInternal == null)
			{
				throw new ArgumentException(AdsiStrings.ErrorPermissionWithoutTrustee);
			}
		}

		/// <summary>
		/// Works on a copy of the existing entry, so the stored one is not changed here. Explicit
		/// allows override any denial, while inherited allows override only inherited denials and
		/// are dropped where an explicit denial exists. Denied bits follow the same rules with the
		/// roles swapped. Because the denied step runs second, a new permission that explicitly
		/// allows and denies the same bit ends with the denial.
		/// </summary>
		private static AdmExchangeMailboxPermission MergePermissions(AdmExchangeMailboxPermission existentPermission,
			AdmExchangeMailboxPermission newPermission)
		{
			AdmExchangeMailboxPermission resultPermission = new AdmExchangeMailboxPermission(existentPermission);

			if (newPermission.AllowedRights != 0)
			{
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM notInheritedAllowedRights =
					newPermission.AllowedRights & ~newPermission.InheritedAllowedRights;
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedOwnAllowedRights = newPermission.AllowedRights &
					newPermission.InheritedAllowedRights;

				// don't merge inherited permissions with not inherited denied rights
				inheritedOwnAllowedRights &= ~(resultPermission.DeniedRights & ~resultPermission.InheritedDeniedRights);

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM affectedDeniedRights = notInheritedAllowedRights &
					resultPermission.DeniedRights;
				if (affectedDeniedRights != 0)
				{
					// Example: an existing inherited deny A meets a new explicit allow A. A leaves
					// both denied masks, then becomes an explicit allow below.
					resultPermission.DeniedRights &= ~affectedDeniedRights;
					resultPermission.InheritedDeniedRights &= ~affectedDeniedRights;
				}

				affectedDeniedRights = inheritedOwnAllowedRights &
					(resultPermission.DeniedRights & resultPermission.InheritedDeniedRights);
				if (affectedDeniedRights != 0)
				{
					resultPermission.DeniedRights &= ~affectedDeniedRights;
					resultPermission.InheritedDeniedRights &= ~affectedDeniedRights;
				}

				// Example: an existing explicit deny A meets a new inherited allow A|B. A was
				// masked out above, so only B is added and marked inherited, and deny A stays.
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM addingRights =
					(notInheritedAllowedRights | inheritedOwnAllowedRights) & ~resultPermission.AllowedRights;
				resultPermission.AllowedRights |= addingRights;
				// Only newly added bits take the inherited mark, so a bit that is already allowed
				// explicitly stays explicit.
				resultPermission.InheritedAllowedRights |= inheritedOwnAllowedRights & addingRights;

				// 'inherited+allowed' values are cleared for '!inherited+allowed' new modification.
				resultPermission.InheritedAllowedRights &= ~notInheritedAllowedRights;
			}

			// Mirror of the allowed step: explicit denials replace any allow on the same bits, and
			// inherited denials replace only inherited allows.
			if (newPermission.DeniedRights != 0)
			{
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM insertingNotInheritedDeniedRights = newPermission.DeniedRights &
					~newPermission.InheritedDeniedRights;
				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM insertingInheritedDeniedRights = newPermission.DeniedRights &
					newPermission.InheritedDeniedRights;

				// don't merge inherited permissions with not inherited allowed rights
				insertingInheritedDeniedRights &=
					~(resultPermission.AllowedRights & ~resultPermission.InheritedAllowedRights);

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM affectedAllowedRights = insertingNotInheritedDeniedRights &
					resultPermission.AllowedRights;
				if (affectedAllowedRights != 0)
				{
					resultPermission.AllowedRights &= ~affectedAllowedRights;
					resultPermission.InheritedAllowedRights &= ~affectedAllowedRights;
				}

				affectedAllowedRights = insertingInheritedDeniedRights &
					(resultPermission.AllowedRights & resultPermission.InheritedAllowedRights);
				if (affectedAllowedRights != 0)
				{
					resultPermission.AllowedRights &= ~affectedAllowedRights;
					resultPermission.InheritedAllowedRights &= ~affectedAllowedRights;
				}

				ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM addingRights =
					(insertingNotInheritedDeniedRights | insertingInheritedDeniedRights) &
					~resultPermission.DeniedRights;
				resultPermission.DeniedRights |= addingRights;
				resultPermission.InheritedDeniedRights |= insertingInheritedDeniedRights & addingRights;

				// 'inherited+denied' values are cleared for '!inherited+denied' new modification.
				resultPermission.InheritedDeniedRights &= ~insertingNotInheritedDeniedRights;
			}

			return resultPermission;
		}

		/// <summary>
		/// Moves the state to the resolved trustee and overwrites any entry already under the new
		/// key. A null new trustee just drops the state, and equal references leave the map
		/// unchanged. trustee must not be null.
		/// </summary>
		private void ReplaceAutoMappingTrustee(AdmObjectReference trustee, AdmObjectReference newTrustee)
		{
			if (autoMappings == null)
			{
				return;
			}

			if (trustee.Equals(newTrustee))
			{
				return;
			}

			ExchangeMailboxAutoMappingInfo info;
			if (!autoMappings.TryGetValue(trustee, out info))
			{
				return;
			}

			autoMappings.Remove(trustee);

			if (newTrustee != null)
			{
				autoMappings[newTrustee] = info;
			}
		}

		/// <summary>
		/// Masks are written as integers, and zero masks are left out. The trustee attribute is
		/// always written, so TrusteeInternal must not be null.
		/// </summary>
		private static void WritePermission(XmlWriter writer, AdmExchangeMailboxPermission permission)
		{
			writer.WriteStartElement(xmlElementPermission, ServiceNamespace);

			if (permission.AllowedRights != 0)
			{
				XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeAllowedRights, null,
					(int)permission.AllowedRights);
			}
			if (permission.InheritedAllowedRights != 0)
			{
				XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeInheritedAllowedRights, null,
					(int)permission.InheritedAllowedRights);
			}
			if (permission.DeniedRights != 0)
			{
				XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeDeniedRights, null,
					(int)permission.DeniedRights);
			}
			if (permission.InheritedDeniedRights != 0)
			{
				XmlSerializationHelper.WriteIntAttribute(writer, xmlAttributeInheritedDeniedRights, null,
					(int)permission.InheritedDeniedRights);
			}

			writer.WriteAttributeString(xmlAttributeTrustee, permission.TrusteeInternal.Serialize());

			writer.WriteEndElement(); // xmlElementPermission
		}

		/// <summary>
		/// Each child goes through AddPermissionInternal, so repeated trustees merge. Reading stops
		/// at the first node that is not a permission element, where the collection's end element
		/// must be.
		/// </summary>
		private void ReadPermissions(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				return;
			}
			reader.ReadStartElement();
			reader.MoveToContent();

			while (reader.LocalName == xmlElementPermission && reader.NamespaceURI == ServiceNamespace &&
				reader.NodeType == XmlNodeType.Element)
			{
				AdmExchangeMailboxPermission permission = ReadPermission(reader);
				AddPermissionInternal(permission);
				reader.MoveToContent();
			}

			reader.ReadEndElement(); // xmlElementPermissions
		}

		/// <summary>
		/// The masks and trustee are read from the attributes before ReadStartElement moves off the
		/// element. An end tag is consumed only when the element was not written as empty.
		/// </summary>
		private static AdmExchangeMailboxPermission ReadPermission(XmlReader reader)
		{
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM allowedRights = (ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM)
				XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeAllowedRights, null, false);
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inheritedAllowedRights = (ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM)
				XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeInheritedAllowedRights, null, false);
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM deniedRights = (ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM)
				XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeDeniedRights, null, false);
			ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM inhertedDeniedRights = (ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM)
				XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeInheritedDeniedRights, null, false);

			AdmObjectReference trustee = new AdmObjectReference(
				XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeTrustee, null, true));

			AdmExchangeMailboxPermission permission = new AdmExchangeMailboxPermission(allowedRights,
				inheritedAllowedRights, deniedRights, inhertedDeniedRights, trustee);

			reader.ReadStartElement();
			if (reader.LocalName == xmlElementPermission && reader.NamespaceURI == ServiceNamespace &&
				reader.NodeType == XmlNodeType.EndElement)
			{
				reader.ReadEndElement();
			}

			return permission;
		}

		/// <summary>
		/// Modifications are appended directly, without the checks or merging in
		/// AddModificationInternal. ReadModification makes sure each one has a permission.
		/// </summary>
		private void ReadModifications(XmlReader reader)
		{
			if (reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				return;
			}
			reader.ReadStartElement();
			reader.MoveToContent();

			while (reader.LocalName == xmlElementModification && reader.NamespaceURI == ServiceNamespace &&
				reader.NodeType == XmlNodeType.Element)
			{
				AdmExchangeMailboxRightsModification modification = ReadModification(reader);
				modifications.Add(modification);
				reader.MoveToContent();
			}

			reader.ReadEndElement(); // xmlElementModifications
		}

		/// <summary>
		/// Scans the children until the modification's end element. If several permission children
		/// appear, the last one wins. When there is no permission child, the element is consumed
		/// first and then a SerializationException is thrown.
		/// </summary>
		private static AdmExchangeMailboxRightsModification ReadModification(XmlReader reader)
		{
			ADS_PROPERTY_OPERATION_ENUM operation = (ADS_PROPERTY_OPERATION_ENUM)
				XmlSerializationHelper.ReadIntAttribute(reader, xmlAttributeOperation, null, true);

			AdmExchangeMailboxPermission permission = null;

			// Captured before ReadStartElement moves off the element.
			bool isEmpty = reader.IsEmptyElement;

			reader.ReadStartElement();
			if (!isEmpty)
			{
				while (!reader.EOF)
				{
					reader.MoveToContent();
					if (reader.LocalName == xmlElementModification && reader.NamespaceURI == ServiceNamespace &&
						reader.NodeType == XmlNodeType.EndElement)
					{
						break;
					}

					if (reader.LocalName == xmlElementPermission && reader.NamespaceURI == ServiceNamespace &&
						reader.NodeType == XmlNodeType.Element)
					{
						permission = ReadPermission(reader);
					}
					else
					{
						reader.Read();
					}
				}
			}

			if (reader.LocalName == xmlElementModification && reader.NamespaceURI == ServiceNamespace &&
				reader.NodeType == XmlNodeType.EndElement)
			{
				reader.ReadEndElement(); // xmlElementModification
			}

			if (permission == null)
			{
				throw new System.Runtime.Serialization.
					SerializationException(AdsiStrings.ErrorModificationWithoutPermission);
			}

			return new AdmExchangeMailboxRightsModification { Operation = operation, PermissionInternal = permission };
		}

		/// <summary>
		/// Creates the map when it is null, so reading XML turns on auto-mapping support even for
		/// objects copied from another implementation. A later item for the same trustee overwrites
		/// an earlier one.
		/// </summary>
		private void ReadAutoMappings(XmlReader reader)
		{
			if (autoMappings == null)
			{
				autoMappings = new Dictionary<AdmObjectReference, ExchangeMailboxAutoMappingInfo>();
			}

			if (reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				return;
			}

			reader.ReadStartElement();
			reader.MoveToContent();

			while (reader.LocalName == xmlElementItem && reader.NamespaceURI == ServiceNamespace &&
				reader.NodeType == XmlNodeType.Element)
			{
				AdmObjectReference trustee = new AdmObjectReference(
					XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeTrustee, null, true));
				bool enabled = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeEnabled, null, true);
				bool isModified = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeIsModified, null, true);

				autoMappings[trustee] = new ExchangeMailboxAutoMappingInfo(enabled, isModified);

				reader.ReadStartElement();
				if (reader.LocalName == xmlElementItem && reader.NamespaceURI == ServiceNamespace &&
					reader.NodeType == XmlNodeType.EndElement)
				{
					reader.ReadEndElement();
				}
				reader.MoveToContent();
			}

			reader.ReadEndElement(); // xmlElementAutoMappings
		}
		#endregion

		/// <summary>
		/// Immutable pair of an auto-mapping state and whether it was changed locally rather than
		/// loaded. It is stored by value, so an update replaces the whole dictionary entry.
		/// </summary>
		[Serializable]
		struct ExchangeMailboxAutoMappingInfo
		{
			private readonly bool enabled;
			private readonly bool isModified;

			/// <summary>
			/// Used for loaded states, which are never marked modified.
			/// </summary>
			public ExchangeMailboxAutoMappingInfo(bool enabled)
			{
				this = new ExchangeMailboxAutoMappingInfo();
				this.enabled = enabled;
				this.isModified = false;
			}

			public ExchangeMailboxAutoMappingInfo(bool enabled, bool isModified)
			{
				this.enabled = enabled;
				this.isModified = isModified;
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				// Exact type check, so boxed values of any other type never compare equal.
				if (obj.GetType() != typeof(ExchangeMailboxAutoMappingInfo))
				{
					return false;
				}

				return this.Equals((ExchangeMailboxAutoMappingInfo)obj);
			}

			public override int GetHashCode()
			{
				// The four flag combinations hash to distinct values: both false gives 0, only
				// modified gives 1, only enabled gives 397, and both give 397 xor 1 = 396.
				return this.enabled.GetHashCode() * 397 ^ this.isModified.GetHashCode();
			}

			public bool Enabled { get { return this.enabled; } }

			public bool IsModified { get { return this.isModified; } }

			#region Private methods
			private bool Equals(ExchangeMailboxAutoMappingInfo other)
			{
				return this.enabled.Equals(other.enabled) && this.isModified.Equals(other.isModified);
			}
			#endregion
		}
	}
}
