/*
 * Holds the approval settings for a request and turns them into concrete approvers. The settings
 * are four flags for related people (the requestor's manager, the owners of the requestor's
 * container, the target's manager or owners, and the owners of the target's container), plus
 * explicit trustee and group lists and two cached lists of target-related approvers.
 * GetApproversEx resolves every enabled source into one list of user objects with no duplicates,
 * and expands groups into their members. IsApproverEx checks one candidate against the same
 * sources. CacheTargetObjectRelatedApprovers records the target's managers and owners at request
 * time so later resolution can use them, and the whole state round-trips through XML via
 * IXmlSerializable and Serialize.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
	/// <summary>
	/// XmlRoot and XmlSchemaProvider make XmlSerializer use the requestApprovers root element and
	/// the static GetSchema(XmlSchemaSet) below, and the COM attributes expose the class to COM
	/// callers under a fixed GUID.
	/// </summary>
	[Guid("D6EB6CD0-C44B-4cf2-ADD9-CB703963E153")]
	[ComVisible(true)]
	[XmlRoot(ElementName = TagRequestApprovers, Namespace = XmlSerializationHelper.AdaxesNamespace)]
	[XmlSchemaProvider("GetSchema")]
	public sealed class RequestApproversInfo : AdmMarshalByRefObject, IAdmRequestApproversInfo, IXmlSerializable,
		IDirectorySerializable, IAdmRequestApproversInfo2
	{
		/// <summary>
		/// Root element name, referenced by the XmlRoot attribute; xsdType is the schema type name
		/// that WriteXml emits as xsi:type and the static GetSchema returns.
		/// </summary>
		internal const string TagRequestApprovers = "requestApprovers";
		private const string xsdType = "RequestApprovers";

		/// <summary>
		/// Attribute and element names of the XML form; ReadXml and WriteXml must agree on them,
		/// and every GUID list stores its entries as objectGuid child elements.
		/// </summary>
		private const string attrManagerIsApprover = "managerIsApprover";
		private const string attrOwnerOfRequestorOUIsApprover = "ownerOfRequestorOUIsApprover";
		private const string attrManagerOfTargetObjectIsApprover = "managerOfTargetObjectIsApprover";
		private const string attrOwnerOfTargetObjectOUIsApprover = "ownerOfTargetObjectOUIsApprover";
		private const string tagApproverGroups = "approverGroups";
		private const string tagApproverTrustees = "approverTrustees";
		private const string tagCachedManagersOfTargetObject = "cachedManagersOfTargetObject";
		private const string tagCachedOwnersOfTargetObjectOU = "cachedOwnersOfTargetObjectOU";
		private const string tagObjectGuid = "objectGuid";

		/// <summary>
		/// Win32 error code, converted with ComHresult.FromWin32 before it is compared with
		/// COMException.ErrorCode; like E_ADS_PROPERTY_NOT_SET, it is treated below as a missing
		/// object to skip rather than a failure.
		/// </summary>
		private const int ErrorDsNoSuchObject = 8240;

		/// <summary>
		/// Both are set once in the constructor and passed to every lazily created collection and
		/// every bind, so all objects an instance produces share them.
		/// </summary>
		private bool pipelined;
		private ClientContext clientContext;

		private bool managerIsApprover;
		private bool ownerOfRequestorOUIsApprover;
		private bool managerOfTargetObjectIsApprover;
		private bool ownerOfTargetObjectOUIsApprover;

		/// <summary>
		/// Created on first access through the private properties further down; code in this class
		/// reaches the collections only through those properties, so a null field is never
		/// dereferenced.
		/// </summary>
		private ApproverGroupCollection approverGroupCollection;
		private ApproverTrusteeCollection approverTrusteeCollection;
		private CachedApproverCollection cachedManagersOfTargetObject;
		private CachedApproverCollection cachedOwnersOfTargetObjectOU;

		/// <summary>
		/// Written as the version attribute by WriteXml; ReadXml does not check it.
		/// </summary>
		private const string currentVersion = "1.0";

		/// <summary>
		/// Throws unconditionally; a usable instance needs a client context, so callers must use
		/// one of the other constructors.
		/// </summary>
		public RequestApproversInfo()
		{
			throw new InvalidOperationException();
		}

		public RequestApproversInfo(ClientContext clientContext,
			bool pipelined,
			Guid[] groupApproversGuid,
			Guid[] trusteeApproversGuid,
			Guid[] cachedManagersOfTargetObjectGuid,
			Guid[] cachedOwnersOfTargetObjectOUGuid,
			bool requestorManagerIsApprover,
			bool ownerOfRequestorOUIsApprover,
			bool managerOfTargetObjectIsApprover,
			bool ownerOfTargetObjectOUIsApprover
		)
		{
			// The GUID array assignments below go through the lazy collection properties, so all
			// four collections exist once the constructor returns; requestorManagerIsApprover
			// feeds ManagerOfTrusteeIsApprover.
			this.clientContext = clientContext;
			this.pipelined = pipelined;

			GroupApproversGuid = groupApproversGuid;
			TrusteeApproversGuid = trusteeApproversGuid;
			CachedManagersOfTargetObjectGuid = cachedManagersOfTargetObjectGuid;
			CachedOwnersOfTargetObjectOuGuid = cachedOwnersOfTargetObjectOUGuid;
			ManagerOfTrusteeIsApprover = requestorManagerIsApprover;
			OwnerOfRequestorOUIsApprover = ownerOfRequestorOUIsApprover;
			ManagerOfTargetObjectIsApprover = managerOfTargetObjectIsApprover;
			OwnerOfTargetObjectOUIsApprover = ownerOfTargetObjectOUIsApprover;
		}

		public RequestApproversInfo(ClientContext clientContext, bool pipelined)
		{
			this.clientContext = clientContext;
			this.pipelined = pipelined;

			// Starts with no approvers: empty GUID lists and all four flags off, so
			// AnyApproverSpecified is false until something is added.
			GroupApproversGuid = Array.Empty<Guid>();
			TrusteeApproversGuid = Array.Empty<Guid>();
			CachedManagersOfTargetObjectGuid = Array.Empty<Guid>();
			CachedOwnersOfTargetObjectOuGuid = Array.Empty<Guid>();
			ManagerOfTrusteeIsApprover = false;
			OwnerOfRequestorOUIsApprover = false;
			ManagerOfTargetObjectIsApprover = false;
			OwnerOfTargetObjectOUIsApprover = false;
		}

		/// <summary>
		/// Backed by managerIsApprover; GetApproversEx and IsApproverEx read it as permission for
		/// the requestor's manager to approve.
		/// </summary>
		public bool ManagerOfTrusteeIsApprover
		{
			get { return managerIsApprover; }
			set { managerIsApprover = value; }
		}

		public IAdmApproverGroups ApproverGroups
		{
			get { return ApproverGroupCollection; }
		}

		public IAdmApproverTrustees ApproverTrustees
		{
			get { return ApproverTrusteeCollection; }
		}

		public bool AnyApproverSpecified
		{
			get
			{
				// True when at least one explicit group or trustee exists or any of the four flags
				// is on; the cached target-object lists are not counted, so an instance holding
				// only cached approvers reports false.
				return ApproverGroupCollection.Count != 0
					|| ApproverTrusteeCollection.Count != 0
					|| ManagerOfTrusteeIsApprover
					|| OwnerOfRequestorOUIsApprover
					|| ManagerOfTargetObjectIsApprover
					|| OwnerOfTargetObjectOUIsApprover
				;
			}
		}

		public void AddApproversFrom(IAdmRequestApproversInfo approversInfoArg)
		{
			// Merges another rule into this one: flags are OR-ed, so a flag that is already on
			// stays on, and trustees and groups are appended by GUID; the cached target-object
			// lists are not merged.
			if (approversInfoArg == null)
			{
				throw new ArgumentNullException("approversInfoArg");
			}

			if (!managerIsApprover && approversInfoArg.ManagerOfTrusteeIsApprover)
			{
				managerIsApprover = true;
			}

			// The argument must also implement IAdmRequestApproversInfo2, or this cast throws
			// InvalidCastException after the manager flag may already have been merged.
			IAdmRequestApproversInfo2 approversInfo2 = (IAdmRequestApproversInfo2)approversInfoArg;

			if (!ownerOfRequestorOUIsApprover && approversInfo2.OwnerOfRequestorOUIsApprover)
			{
				ownerOfRequestorOUIsApprover = true;
			}

			if (!managerOfTargetObjectIsApprover && approversInfo2.ManagerOfTargetObjectIsApprover)
			{
				managerOfTargetObjectIsApprover = true;
			}

			if (!ownerOfTargetObjectOUIsApprover && approversInfo2.OwnerOfTargetObjectOUIsApprover)
			{
				ownerOfTargetObjectOUIsApprover = true;
			}

			for (int i = 0; i < approversInfoArg.ApproverTrustees.Count; i++)
			{
				// GetObjectGuid returns the GUID as a byte array, hence the cast and the
				// Guid(byte[]) constructor; trustees already in the collection are skipped.
				Guid objGuid = new Guid((byte[])approversInfoArg.ApproverTrustees.GetObjectGuid(i));

				if (!ApproverTrusteeCollection.IsInCollection(objGuid))
				{
					ApproverTrusteeCollection.AddByGuid(objGuid);
				}
			}

			for (int i = 0; i < approversInfoArg.ApproverGroups.Count; i++)
			{
				Guid objGuid = new Guid((byte[])approversInfoArg.ApproverGroups.GetObjectGuid(i));

				ApproverGroupCollection.AddByGuid(objGuid);
			}
		}

		public IAdmApprovers GetApprovers(IAdmTop requestorArg)
		{
			// With no target object, target-related approvers can come only from the cached lists
			// filled by CacheTargetObjectRelatedApprovers.
			return this.GetApproversEx(requestorArg, null);
		}

		public void Clear()
		{
			// Empties every list, including both caches, and turns every flag off; ReadXml relies
			// on this to start from a blank state.
			this.ApproverGroups.Clear();
			this.ApproverTrustees.Clear();
			this.CachedManagersOfTargetObject.Clear();
			this.CachedOwnersOfTargetObjectOU.Clear();

			this.ManagerOfTrusteeIsApprover = false;
			this.OwnerOfRequestorOUIsApprover = false;
			this.ManagerOfTargetObjectIsApprover = false;
			this.OwnerOfTargetObjectOUIsApprover = false;
		}

		public bool IsApprover(IAdmTop approverArg, IAdmTop requestorArg)
		{
			// Same as IsApproverEx with no target, so target-related rules can match only through
			// the cached lists.
			return IsApproverEx(approverArg, requestorArg, null);
		}

		public bool OwnerOfRequestorOUIsApprover
		{
			get { return ownerOfRequestorOUIsApprover; }
			set { ownerOfRequestorOUIsApprover = value; }
		}

		public bool ManagerOfTargetObjectIsApprover
		{
			get { return managerOfTargetObjectIsApprover; }
			set { managerOfTargetObjectIsApprover = value; }
		}

		public bool OwnerOfTargetObjectOUIsApprover
		{
			get { return ownerOfTargetObjectOUIsApprover; }
			set { ownerOfTargetObjectOUIsApprover = value; }
		}

		public IAdmApproverTrustees CachedManagersOfTargetObject
		{
			get { return CachedManagersOfTargetObjectCollection; }
		}

		public IAdmApproverTrustees CachedOwnersOfTargetObjectOU
		{
			get { return CachedOwnersOfTargetObjectOuCollection; }
		}

		public IAdmApprovers GetApproversEx(IAdmTop requestorArg, IAdmTop targetObjectArg)
		{
			// Sources are added in a fixed order: the requestor's manager, the owners of the
			// requestor's container, the target's manager or owners, the owners of the target's
			// container, explicit trustees, then explicit groups. approverGuids holds every GUID
			// already added (its bool value is unused), so a person reached through several
			// sources appears once, at the place of the first source. For example, a manager who
			// is also a listed trustee is added in step one and skipped in the trustee loop.
			ApproverCollection approversRes = new ApproverCollection();
			Dictionary<Guid, bool> approverGuids = new Dictionary<Guid, bool>();

			if (ManagerOfTrusteeIsApprover && requestorArg != null)
			{
				IAdmObject obj = ApprovalsHelper.GetObjectManager(requestorArg, ClientContext);

				if (obj != null)
				{
					AddApprovers(obj, approversRes, approverGuids, ClientContext, pipelined);
				}
			}

			if (OwnerOfRequestorOUIsApprover && requestorArg != null)
			{
				AddRequestorOuOwners(requestorArg, approversRes, approverGuids, ClientContext, pipelined);
			}

			if (ManagerOfTargetObjectIsApprover)
			{
				// Casting a null target gives null; the helper then uses only the cached managers,
				// if there are any.
				AddManagerOrOwnersOfTargetObject((IAdmObject)targetObjectArg, this, approversRes, approverGuids, ClientContext, pipelined);
			}

			if (OwnerOfTargetObjectOUIsApprover)
			{
				AddOwnersOfTargetObjectOu(targetObjectArg, this, approversRes, approverGuids, ClientContext, pipelined);
			}

			foreach (IAdmTop approverTrustee in ApproverTrusteeCollection)
			{
				// Class and GUID are read from a non-pipelined copy, but the object stored in the
				// result uses this instance's pipelined setting; a trustee whose class is not user
				// is dropped silently.
				IAdmTop approverTrusteeCloned = AdsiHelper.GetPipelined(approverTrustee, false);

				if (CanObjectTypeBeApprover(((IADs)approverTrusteeCloned).Class))
				{
					Guid objGuid = ((IAdmObject)approverTrusteeCloned).ObjectInfo.ObjectGuid;
					bool contains = false;

					if (objGuid != Guid.Empty)
					{
						contains = approverGuids.ContainsKey(objGuid);
					}

					if (!contains)
					{
						approversRes.Add(AdsiHelper.GetPipelined(approverTrustee, Pipelined));
						approverGuids.Add(objGuid, false);
					}
				}
			}

			foreach (IADsGroup approverGroup in ApproverGroupCollection)
			{
				// Each listed group contributes its user members, minus anyone already collected.
				AddGroupMembers((IAdmGroup)approverGroup, approversRes, approverGuids, ClientContext, Pipelined);
			}

			if (Pipelined)
			{
				// In pipelined mode the collected objects are rebound from their paths in one
				// BindToObjects call, and the result collection is rebuilt from the bound objects.
				List<AdsPath> paths = new List<AdsPath>(approversRes.Count);

				foreach (IAdmObject approverObj in approversRes)
				{
					paths.Add(approverObj.ObjectInfo.Path);
				}

				IList<IAdmObject> boundObjects = AdmObjectBinder.BindToObjects(paths, ClientContext, true, null);

				approversRes = new ApproverCollection();
				foreach (IAdmObject approverObj in boundObjects)
				{
					approversRes.Add(approverObj);
				}
			}

			return approversRes;
		}

		public bool IsApproverEx(IAdmTop approverArg, IAdmTop requestorArg, IAdmTop targetObjectArg)
		{
			// Tries the same sources as GetApproversEx but stops at the first match: explicit
			// trustees, the requestor's manager, approver groups, the owners of the requestor's
			// container, the target's manager or owners, then the owners of the target's
			// container.
			if (approverArg == null)
			{
				throw new ArgumentNullException("approverArg");
			}

			// The candidate is wrapped together with its parent groups so that group-based checks
			// and IsSameObjectOrParentGroup can match it through a group it belongs to.
			AdmObjectWithParentGroups approver = new AdmObjectWithParentGroups((IAdmObject)approverArg, true);
			IAdmObject requestor = (IAdmObject)AdsiHelper.GetPipelined(requestorArg, false);
			// The requestor checks below run only when requestor is non-null; the target is passed
			// to the helpers as is, along with this instance.
			IAdmObject targetObject = (IAdmObject)AdsiHelper.GetPipelined(targetObjectArg, false);

			if (ApproverTrusteeCollection.IsApprover(approver))
			{
				return true;
			}

			if (ManagerOfTrusteeIsApprover && requestor != null)
			{
				IAdmObject obj = ApprovalsHelper.GetObjectManager(requestor, ClientContext);
				if (obj != null && approver.IsSameObjectOrParentGroup(obj))
				{
					return true;
				}
			}

			if (ApproverGroupCollection.IsApprover(approver))
			{
				return true;
			}

			if (OwnerOfRequestorOUIsApprover
					&& requestor != null)
			{
				if (ApprovalsHelper.IsApproverAsRequestorOuOwner(approver, requestor, ClientContext))
				{
					return true;
				}
			}

			if (ManagerOfTargetObjectIsApprover
					&& ApprovalsHelper.IsApproverAsManagerOrOwnerOfTargetObject(approver, targetObject, this, ClientContext))
			{
				return true;
			}

			if (OwnerOfTargetObjectOUIsApprover
					&& ApprovalsHelper.IsApproverAsOwnerOfTargetObjectOu(approver, targetObject, this, ClientContext))
			{
				return true;
			}

			return false;
		}

		public void CacheTargetObjectRelatedApprovers(IAdmTop targetObjectArg, IAdmAction actionToApproveArg)
		{
			// Records, for later use, the target's manager (or its owners when the manager
			// property is not allowed on it) in CachedManagersOfTargetObject, and the owners of
			// its parent container in CachedOwnersOfTargetObjectOU. GetApproversEx prefers a
			// non-empty manager cache to a live lookup.
			if (targetObjectArg == null)
			{
				throw new ArgumentNullException("targetObjectArg");
			}

			IAdmObject obj = (IAdmObject)AdsiHelper.GetPipelined(targetObjectArg, false);

			// For a property-change action the pending values are copied onto a clone rather than
			// onto obj itself, so the manager or owners are read as they would be after the
			// change.
			IAdmSetPropertiesAction setPropsAction = actionToApproveArg as IAdmSetPropertiesAction;
			if (setPropsAction != null)
			{
				obj = (IAdmObject)((ICloneable)obj).Clone();
				setPropsAction.PropertyList.CopyTo((IAdmPropertyList)obj);
			}

			// Both caches are emptied before refilling, so a repeated call replaces their contents
			// instead of adding to them.
			CachedManagersOfTargetObject.Clear();
			CachedOwnersOfTargetObjectOU.Clear();

			if (ApprovalsHelper.IsManagerPropertyAllowed(obj))
			{
				IAdmObject manager = ApprovalsHelper.GetObjectManager(obj, clientContext);
				if (manager != null)
				{
					CachedManagersOfTargetObject.Add((IAdmTop)manager);
				}
			}
			else
			{
				IList<IAdmObject> owners = ApprovalsHelper.GetObjectOwners(obj, clientContext);
				if (owners != null)
				{
					foreach (IAdmObject adsiOwner in owners)
					{
						CachedManagersOfTargetObject.Add((IAdmTop)adsiOwner);
					}
				}
			}

			// The parent container is bound with managedBy and adm-ManagedByList requested; if
			// there is no parent container, the container-owner cache stays empty.
			IAdmObject parentOu = ApprovalsHelper.BindToParentContainer(
				obj, null, new string[] { "managedBy", "adm-ManagedByList" });
			if (parentOu != null)
			{
				IList<IAdmObject> owners = ApprovalsHelper.GetObjectOwners(parentOu, clientContext);
				if (owners != null)
				{
					foreach (IAdmObject adsiOwner in owners)
					{
						CachedOwnersOfTargetObjectOU.Add((IAdmTop)adsiOwner);
					}
				}
			}
		}

		public void PingIAdmRequestApproversInfo2()
		{
			// This method doesn't actually do anything.
		}

		/// <summary>
		/// Returns null, as IXmlSerializable allows; the real schema comes from the static
		/// GetSchema that the XmlSchemaProvider attribute names.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// Expects the reader on the requestApprovers element, and Clear runs first so anything
			// missing from the XML ends up empty or off. Each of the four lists is optional but is
			// recognized only in the order WriteXml emits them: groups, trustees, cached managers,
			// cached owners.
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			if (reader.NodeType != XmlNodeType.Element)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			// Clear object
			this.Clear();

			// Params
			this.ManagerOfTrusteeIsApprover = XmlSerializationHelper.ReadBoolAttribute(reader, attrManagerIsApprover, (string)null, true);
			// The manager flag above passes true as the last argument; these three pass false.
			this.OwnerOfRequestorOUIsApprover = XmlSerializationHelper.ReadBoolAttribute(reader, attrOwnerOfRequestorOUIsApprover, (string)null, false);
			this.ManagerOfTargetObjectIsApprover = XmlSerializationHelper.ReadBoolAttribute(reader, attrManagerOfTargetObjectIsApprover, (string)null, false);
			this.OwnerOfTargetObjectOUIsApprover = XmlSerializationHelper.ReadBoolAttribute(reader, attrOwnerOfTargetObjectOUIsApprover, (string)null, false);

			// Nested elements
			if (!reader.IsEmptyElement)
			{
				// Moves from the root element to its first child; each list block below ends with
				// a Read that steps past its end tag, or past the element itself when it is empty.
				reader.Read();

				if (reader.IsStartElement(tagApproverGroups, XmlSerializationHelper.AdaxesNamespace))
				{
					List<Guid> approverGroupsList = new List<Guid>();

					if (!reader.IsEmptyElement)
					{
						reader.Read();

						while (reader.IsStartElement(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace))
						{
							// ReadString returns the element text and leaves the reader on its end
							// tag, and the following Read moves on to the next sibling; text that
							// is not a GUID makes the Guid constructor throw FormatException.
							approverGroupsList.Add(new Guid(reader.ReadString()));
							reader.Read();
						}
					}

					// Stored through the same GUID property the constructors use.
					this.GroupApproversGuid = approverGroupsList.ToArray();
					reader.Read();
				}

				if (reader.IsStartElement(tagApproverTrustees, XmlSerializationHelper.AdaxesNamespace))
				{
					List<Guid> approverTrusteesList = new List<Guid>();

					if (!reader.IsEmptyElement)
					{
						reader.Read();

						while (reader.IsStartElement(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace))
						{
							approverTrusteesList.Add(new Guid(reader.ReadString()));
							reader.Read();
						}
					}

					this.TrusteeApproversGuid = approverTrusteesList.ToArray();
					reader.Read();
				}

				if (reader.IsStartElement(tagCachedManagersOfTargetObject, XmlSerializationHelper.AdaxesNamespace))
				{
					List<Guid> cachedManagersList = new List<Guid>();

					if (!reader.IsEmptyElement)
					{
						reader.Read();

						while (reader.IsStartElement(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace))
						{
							cachedManagersList.Add(new Guid(reader.ReadString()));
							reader.Read();
						}
					}

					this.CachedManagersOfTargetObjectGuid = cachedManagersList.ToArray();
					reader.Read();
				}

				if (reader.IsStartElement(tagCachedOwnersOfTargetObjectOU, XmlSerializationHelper.AdaxesNamespace))
				{
					List<Guid> cachedOwnersList = new List<Guid>();

					if (!reader.IsEmptyElement)
					{
						reader.Read();

						while (reader.IsStartElement(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace))
						{
							cachedOwnersList.Add(new Guid(reader.ReadString()));
							reader.Read();
						}
					}

					this.CachedOwnersOfTargetObjectOuGuid = cachedOwnersList.ToArray();
					reader.Read();
				}
			}
		}

		public void WriteXml(XmlWriter writer)
		{
			// Writes xsi:type and the version, then the four flags as attributes, then the four
			// lists as wrapper elements. Each wrapper is written even when empty, and each GUID is
			// written with Guid.ToString(), whose hyphenated form ReadXml's Guid(string) parses
			// back.
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			XmlSerializationHelper.WriteXsiTypeAttribute(writer, new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace));
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

			// Params
			XmlSerializationHelper.WriteBoolAttribute(writer, attrManagerIsApprover, (string)null, ManagerOfTrusteeIsApprover);
			XmlSerializationHelper.WriteBoolAttribute(writer, attrOwnerOfRequestorOUIsApprover, (string)null, OwnerOfRequestorOUIsApprover);
			XmlSerializationHelper.WriteBoolAttribute(writer, attrManagerOfTargetObjectIsApprover, (string)null, ManagerOfTargetObjectIsApprover);
			XmlSerializationHelper.WriteBoolAttribute(writer, attrOwnerOfTargetObjectOUIsApprover, (string)null, OwnerOfTargetObjectOUIsApprover);

			// Nested elements
			writer.WriteStartElement(tagApproverGroups, XmlSerializationHelper.AdaxesNamespace);
			if (this.ApproverGroupCollection != null)
			{
				foreach (Guid approverGroupGuid in this.GroupApproversGuid)
				{
					writer.WriteStartElement(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace);
					writer.WriteString(approverGroupGuid.ToString());
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();

			writer.WriteStartElement(tagApproverTrustees, XmlSerializationHelper.AdaxesNamespace);
			if (this.ApproverTrusteeCollection != null)
			{
				foreach (Guid approverTrusteeGuid in this.TrusteeApproversGuid)
				{
					writer.WriteElementString(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace,
						approverTrusteeGuid.ToString());
				}
			}
			writer.WriteEndElement();

			writer.WriteStartElement(tagCachedManagersOfTargetObject, XmlSerializationHelper.AdaxesNamespace);
			if (this.CachedManagersOfTargetObjectCollection != null)
			{
				foreach (Guid cachedManagerGuid in this.CachedManagersOfTargetObjectGuid)
				{
					writer.WriteElementString(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace,
						cachedManagerGuid.ToString());
				}
			}
			writer.WriteEndElement();

			writer.WriteStartElement(tagCachedOwnersOfTargetObjectOU, XmlSerializationHelper.AdaxesNamespace);
			if (this.CachedOwnersOfTargetObjectOU != null)
			{
				foreach (Guid cachedOwnerGuid in this.CachedOwnersOfTargetObjectOuGuid)
				{
					writer.WriteElementString(tagObjectGuid, XmlSerializationHelper.AdaxesNamespace,
						cachedOwnerGuid.ToString());
				}
			}
			writer.WriteEndElement();
		}

		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			// XmlSerializer calls this through the XmlSchemaProvider attribute to register the
			// core schema and learn the type name, which matches the xsi:type that WriteXml
			// writes.
			if (schemas == null)
			{
				throw new ArgumentNullException("schemas");
			}

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);

			return new XmlQualifiedName(xsdType, XmlSerializationHelper.AdaxesNamespace);
		}

		public void Serialize(IAdmTop targetObjectArg)
		{
			// Serializes this instance with XmlSerializer, which calls WriteXml through
			// IXmlSerializable, as UTF-8 without indentation, and puts the bytes into the target's
			// adm-ActionApproversInfo property.
			if (targetObjectArg == null)
			{
				throw new ArgumentNullException("targetObjectArg");
			}

			using (MemoryStream memStream = new MemoryStream())
			{
				XmlSerializer xmlSer = new XmlSerializer(this.GetType());

				XmlWriterSettings writerSett = new XmlWriterSettings();
				writerSett.Encoding = Encoding.UTF8;
				writerSett.Indent = false;

				// The writer is disposed before ToArray so all buffered output is flushed into the
				// stream first.
				using (XmlWriter xmlWriter = XmlWriter.Create(memStream, writerSett))
				{
					xmlSer.Serialize(xmlWriter, this);
				}

				((IADs)targetObjectArg).Put("adm-ActionApproversInfo", memStream.ToArray());
			}
		}

		/// <summary>
		/// These four properties expose the lists as GUID arrays for construction and
		/// serialization; reading or writing any of them first creates the underlying collection if
		/// needed.
		/// </summary>
		internal Guid[] GroupApproversGuid
		{
			get { return this.ApproverGroupCollection.ObjectGuids; }
			set { this.ApproverGroupCollection.ObjectGuids = value; }
		}

		internal Guid[] TrusteeApproversGuid
		{
			get { return this.ApproverTrusteeCollection.ObjectGuids; }
			set { this.ApproverTrusteeCollection.ObjectGuids = value; }
		}

		internal Guid[] CachedManagersOfTargetObjectGuid
		{
			get { return CachedManagersOfTargetObjectCollection.ObjectGuids; }
			set { CachedManagersOfTargetObjectCollection.ObjectGuids = value; }
		}

		internal Guid[] CachedOwnersOfTargetObjectOuGuid
		{
			get { return CachedOwnersOfTargetObjectOuCollection.ObjectGuids; }
			set { CachedOwnersOfTargetObjectOuCollection.ObjectGuids = value; }
		}

		private ApproverGroupCollection ApproverGroupCollection
		{
			get
			{
				if (approverGroupCollection == null)
				{
					// Created on first use with the instance's context and pipelined flag; the
					// other three lazy properties follow the same pattern.
					approverGroupCollection = new ApproverGroupCollection(ClientContext, Pipelined);
				}

				return approverGroupCollection;
			}
		}

		private ApproverTrusteeCollection ApproverTrusteeCollection
		{
			get
			{
				if (approverTrusteeCollection == null)
				{
					approverTrusteeCollection = new ApproverTrusteeCollection(ClientContext, Pipelined);
				}

				return approverTrusteeCollection;
			}
		}

		private CachedApproverCollection CachedManagersOfTargetObjectCollection
		{
			get
			{
				if (cachedManagersOfTargetObject == null)
				{
					cachedManagersOfTargetObject = new CachedApproverCollection(clientContext, pipelined);
				}

				return cachedManagersOfTargetObject;
			}
		}

		private CachedApproverCollection CachedOwnersOfTargetObjectOuCollection
		{
			get
			{
				if (cachedOwnersOfTargetObjectOU == null)
				{
					cachedOwnersOfTargetObjectOU = new CachedApproverCollection(clientContext, pipelined);
				}

				return cachedOwnersOfTargetObjectOU;
			}
		}

		private bool Pipelined
		{
			get { return pipelined; }
		}

		private ClientContext ClientContext
		{
			get { return clientContext; }
		}

		/// <summary>
		/// Adds the owners of the requestor's parent container; returns with no change when there
		/// is no requestor or no parent container.
		/// </summary>
		private static void AddRequestorOuOwners(IAdmTop requestor, ApproverCollection approvers, Dictionary<Guid, bool> approverGuids, ClientContext clientContext,
			bool pipelined)
		{
			if (requestor == null)
			{
				return;
			}

			IAdmObject parentOU = ApprovalsHelper.BindToParentContainer(
				(IAdmObject)requestor, clientContext,
				new string[] { "managedBy", "adm-ManagedByList" });

			if (parentOU == null)
			{
				return;
			}

			AddObjectOwners(parentOU, approvers, approverGuids, clientContext, pipelined);
		}

		private static void AddOwnersOfTargetObjectOu(
			IAdmTop targetObject,
			IAdmRequestApproversInfo2 approversInfo,
			ApproverCollection approvers,
			Dictionary<Guid, bool> approverGuids,
			ClientContext clientContext,
			bool pipelined)
		{
			// Cached owners, if any, are added first. Unlike the manager path, the live lookup of
			// the target's parent container still runs afterwards whenever a target is given, and
			// approverGuids filters out anyone that both sources yield.
			if (approversInfo != null
				&& approversInfo.CachedOwnersOfTargetObjectOU.Count > 0)
			{
				for (int i = 0; i < approversInfo.CachedOwnersOfTargetObjectOU.Count; i++)
				{
					IAdmObject owner;
					try
					{
						// GetObject may throw for an entry whose object no longer exists or whose
						// property is unset; those two errors skip the entry, and any other error
						// propagates.
						owner = (IAdmObject)approversInfo.CachedOwnersOfTargetObjectOU.GetObject(i);
					}
					catch (COMException exc)
					{
						if (exc.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_SET
								|| exc.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
						{
							owner = null;
						}
						else
						{
							throw;
						}
					}

					if (owner != null)
					{
						AddApprovers(owner, approvers, approverGuids, clientContext, pipelined);
					}
				}
			}

			if (targetObject != null)
			{
				IAdmObject parentOU = ApprovalsHelper.BindToParentContainer(
					(IAdmObject)targetObject, clientContext,
					new string[] { "managedBy", "adm-ManagedByList" });

				if (parentOU == null)
				{
					return;
				}

				AddObjectOwners(parentOU, approvers, approverGuids, clientContext, pipelined);
			}
		}

		private static void AddManagerOrOwnersOfTargetObject(
			IAdmObject targetObject,
			IAdmRequestApproversInfo2 approversInfo,
			ApproverCollection approvers,
			Dictionary<Guid, bool> approverGuids,
			ClientContext clientContext,
			bool pipelined)
		{
			// A non-empty cache replaces the live lookup, which runs only when there is no cache
			// and a target is given. For example, a target whose manager changed after
			// CacheTargetObjectRelatedApprovers still resolves to the cached manager.
			if (approversInfo != null
				&& approversInfo.CachedManagersOfTargetObject.Count > 0)
			{
				for (int i = 0; i < approversInfo.CachedManagersOfTargetObject.Count; i++)
				{
					IAdmObject obj;
					try
					{
						obj = (IAdmObject)approversInfo.CachedManagersOfTargetObject.GetObject(i);
					}
					catch (COMException exc)
					{
						if (exc.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_SET
								|| exc.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
						{
							obj = null;
						}
						else
						{
							throw;
						}
					}

					if (obj != null)
					{
						AddApprovers(obj, approvers, approverGuids, clientContext, pipelined);
					}
				}
			}
			else if (targetObject != null)
			{
				FetchAndAddManagerOrOwnersOfTargetObject(targetObject, approvers, approverGuids, clientContext, pipelined);
			}
		}

		private static void FetchAndAddManagerOrOwnersOfTargetObject(
			IAdmObject targetObject,
			ApproverCollection approvers,
			Dictionary<Guid, bool> approverGuids,
			ClientContext clientContext,
			bool pipelined)
		{
			if (targetObject == null)
			{
				return;
			}

			// Makes the same choice as CacheTargetObjectRelatedApprovers: the manager when the
			// manager property is allowed on the target, otherwise the target's owners.
			if (ApprovalsHelper.IsManagerPropertyAllowed(targetObject))
			{
				IAdmObject manager = ApprovalsHelper.GetObjectManager(targetObject, clientContext);

				if (manager == null)
				{
					return;
				}

				AddApprovers(manager, approvers, approverGuids, clientContext, pipelined);
			}
			else
			{
				AddObjectOwners(targetObject, approvers, approverGuids, clientContext, pipelined);
			}
		}

		private static void AddObjectOwners(
			IAdmObject obj,
			ApproverCollection approvers,
			Dictionary<Guid, bool> approverGuids,
			ClientContext clientContext,
			bool pipelined)
		{
			if (obj == null)
			{
				return;
			}

			// Owners are looked up on a non-pipelined view of the object, and each one then goes
			// through AddApprovers, so owner groups are expanded into their members.
			IList<IAdmObject> owners = ApprovalsHelper.GetObjectOwners(AdsiHelper.GetPipelined(obj, false), clientContext);
			if (owners != null)
			{
				foreach (IAdmObject owner in owners)
				{
					AddApprovers(owner, approvers, approverGuids, clientContext, pipelined);
				}
			}
		}

		private static void AddApprovers(
			IAdmObject obj,
			ApproverCollection approvers,
			Dictionary<Guid, bool> approverGuids,
			ClientContext clientContext,
			bool pipelined)
		{
			if (obj == null)
			{
				return;
			}

			// A group is expanded into its user members; any other object is added once, keyed by
			// its GUID. Only the group class is checked here, so a non-group object is added
			// whatever its class.
			if (string.Equals(((IADs)obj).Class, "group", StringComparison.OrdinalIgnoreCase))
			{
				AddGroupMembers((IAdmGroup)obj, approvers, approverGuids, clientContext, pipelined);
			}
			else
			{
				if (!approverGuids.ContainsKey(obj.ObjectInfo.ObjectGuid))
				{
					approvers.Add(AdsiHelper.GetPipelined(obj, pipelined));
					approverGuids.Add(obj.ObjectInfo.ObjectGuid, false);
				}
			}
		}

		private static void AddGroupMembers(
			IAdmGroup group,
			ApproverCollection approvers,
			Dictionary<Guid, bool> approverGuids,
			ClientContext clientContext,
			bool pipelined)
		{
			// AllMembers is read as an array of GUID byte arrays, and each member not yet seen is
			// bound by GUID. A group whose member list is unset or which no longer exists adds
			// nothing, and a member that cannot be found is skipped.
			IAdmGroup groupPipelined = AdsiHelper.GetPipelined(group, false);
			object[] groupMembers;
			try
			{
				groupMembers = (object[])groupPipelined.AllMembers;
			}
			catch (COMException exc)
			{
				if (exc.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_SET
						|| exc.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
				{
					return;
				}
				else
				{
					throw;
				}
			}

			foreach (byte[] memberGuidArr in groupMembers)
			{
				Guid memberGuid = new Guid(memberGuidArr);

				if (!approverGuids.ContainsKey(memberGuid))
				{
					IAdmTop approverTrustee = null;
					try
					{
						approverTrustee = AdmObjectBinder.BindToObject(
							memberGuid, clientContext, false, (string[])null);
					}
					catch (COMException exc)
					{
						if (exc.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
						{
							throw;
						}
					}

					if (approverTrustee != null)
					{
						// Only users are added and recorded in approverGuids; other member classes
						// are left out.
						if (CanObjectTypeBeApprover(((IADs)approverTrustee).Class))
						{
							approvers.Add(AdsiHelper.GetPipelined(approverTrustee, pipelined));
							approverGuids.Add(memberGuid, false);
						}
					}
				}
			}
		}

		private static bool CanObjectTypeBeApprover(string objectType)
		{
			// Only the user class qualifies, compared without regard to case: "User" passes, while
			// "group" or "computer" does not.
			return StringComparer.OrdinalIgnoreCase.Equals(objectType, "user");
		}
	}
}
