/*
 * Represents a reference to a directory object as exactly one typed identifier, held in a private
 * IdHolder subclass: a template name, an object GUID, a SID, a distinguished name or an unknown
 * custom id. It also keeps an optional cached AdmSearchResult with attributes already fetched for
 * that object. The identifier round-trips as a "type:value" string through the Identifier
 * property, and any setter that really changes the identifier discards the cached search result.
 * Serialize writes resolvable identifiers as that plain string; non-resolvable ones are wrapped,
 * together with a base64 search result, in a small XML document that the string constructor reads
 * back. Static helpers convert interface instances, build ADSI paths and pull a GUID, SID or DN
 * out of either the identifier or the cached result.
 */
namespace Daldalio.Adaxes.Adsi
{
  using System;
  using System.Text;
  using System.Runtime.InteropServices;
  using System.Xml.Serialization;
  using System.Xml;
  using System.Runtime.Serialization;
  using Daldalio.Adaxes.Utils;
  using Daldalio.Adaxes.Adsi.Search;
  using Daldalio.Adaxes.Adsi.Resources;
  using Daldalio.Adaxes.Adsi.Exceptions;
  using Daldalio.Adaxes.Interop.Adsi.Search;
  using Daldalio.Adaxes.Interop.Adsi;
  using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
  using Daldalio.Adaxes.Ldap;

  /// <summary>
  /// Equality and hashing depend only on the identifier holder. Two references with the same
  /// identifier but different cached search results compare equal.
  /// </summary>
  [Serializable]
  [Guid("07EE36F0-8992-41C5-93B4-B94FA5C07AB2")]
  [ComVisible(true)]
  public class AdmObjectReference : IAdmObjectReference, System.ICloneable
  {
    /// <summary>
    /// Type prefixes used in the "type:value" form. CreateIdHolder matches them case-insensitively,
    /// each holder's IdType returns one of them, and the string constructor uses them to tell a
    /// plain identifier from XML.
    /// </summary>
    private const string templateType = "template";
    private const string guidType = "guid";
    private const string sidType = "sid";
    private const string dnType = "dn";
    private const string unknownType = "unknown";
    /// <summary>
    /// Only the first occurrence splits type from value, so values such as DNs may themselves
    /// contain this character.
    /// </summary>
    private const char typeValueSeparator = ':';

    /// <summary>
    /// Null means an empty reference: Identifier returns an empty string, Serialize returns null,
    /// GetHashCode returns 0 and GetDisplayName returns an empty string.
    /// </summary>
    private IdHolder identifierHolder;
    /// <summary>
    /// Cached attributes for the referenced object. Every identifier setter clears this when the
    /// holder really changes, so the cache never describes a previous identifier.
    /// </summary>
    private AdmSearchResult searchResult;

    /// <summary>
    /// Constructs an empty instance of <see cref="AdmObjectReference"/>.
    /// </summary>
    public AdmObjectReference()
    {
    }

    /// <summary>
    /// Constructs an instance of <see cref="AdmObjectReference"/> from its serialized form.
    /// </summary>
    /// <param name="serializedValue">A string containing a serialized representation of an
    /// <see cref="AdmObjectReference"/> instance obtained using the 
    /// <see cref="Serialize"/> method.</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="serializedValue"/> is 
    /// <see langword="null"/></exception>
    /// <exception cref="System.FormatException"><paramref name="serializedValue"/> is not a
    /// valid serialized representation of an <see cref="AdmObjectReference"/> instance.
    /// </exception>
    /// <exception cref="ArgumentException"><paramref name="serializedValue"/> is empty.</exception>
    public AdmObjectReference(string serializedValue)
    {
      // Null or empty input is rejected before any prefix test.
      ExceptionHelper.ThrowIfNullOrEmpty(serializedValue, "value");

      // A string starting with a known type prefix is taken as the plain "type:value" form and
      // parsed by the Identifier setter. Anything else is treated as the XML document written by
      // Serialize.
      if (
        serializedValue.StartsWith(templateType, StringComparison.OrdinalIgnoreCase) ||
        serializedValue.StartsWith(guidType, StringComparison.OrdinalIgnoreCase) ||
        serializedValue.StartsWith(sidType, StringComparison.OrdinalIgnoreCase) ||
        serializedValue.StartsWith(dnType, StringComparison.OrdinalIgnoreCase) ||
        serializedValue.StartsWith(unknownType, StringComparison.OrdinalIgnoreCase))
      {
        // Errors from the setter, such as a missing separator (FormatException) or an unrecognized
        // type (ArgumentOutOfRangeException), propagate unchanged.
        Identifier = serializedValue;
        return;
      }

      AdmObjectReferenceXmlDocument document;
      try
      {
        // XML parse errors and document-shape errors are both turned into FormatException with the
        // same message, keeping the documented contract for malformed input.
        document = XmlSerializationHelper.DeserializeObjectByXmlSerializer<AdmObjectReferenceXmlDocument>(serializedValue);
      }
      catch (InvalidOperationException ex)
      {
        throw new FormatException(ex.Message);
      }
      catch (XmlException ex)
      {
        throw new FormatException(ex.Message);
      }

      // Identifier is assigned first because its setter clears the search result. Assigning
      // searchResult afterwards keeps the deserialized value.
      this.Identifier = document.Identifier;
      this.searchResult = (AdmSearchResult)XmlSerializationHelper.DeserializeObjectFromBase64(document.SerializedSearchResult);
    }

    /// <summary>
    /// Constructs an instance of <see cref="AdmObjectReference"/> from another instance.
    /// </summary>
    /// <param name="prototype">An <see cref="IAdmObjectReference"/> instance.</param>
    /// <exception cref="System.ArgumentNullException"><paramref name="prototype"/> is 
    /// <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException"><paramref name="prototype"/>.Identifier is empty.</exception>
    public AdmObjectReference(IAdmObjectReference prototype)
    {
      // A null prototype is rejected explicitly before any member is read.
      if (prototype == null)
      {
        throw new System.ArgumentNullException("prototype");
      }

      // An empty prototype identifier leaves this instance empty, instead of letting the
      // Identifier setter throw.
      if (!string.IsNullOrEmpty(prototype.Identifier))
      {
        this.Identifier = prototype.Identifier;
      }
      
      // The identifier is copied through its string form, so a new holder is parsed. The search
      // result is rebuilt as a new AdmSearchResult. Reading it through the interface throws when
      // the prototype has none; a COMException leaves searchResult null, so the copy carries only
      // the identifier.
      try
      {
        this.searchResult = new AdmSearchResult(prototype.SearchResult);
      }
      catch (COMException)
      {
      }
    }

    /// <summary>
    /// Used by the factory methods to install a ready-made holder without string parsing.
    /// </summary>
    private AdmObjectReference(IdHolder identifierHolder)
    {
      this.identifierHolder = identifierHolder;
    }
    
    #region Public properties

    /// <summary>
    /// Gets or sets a string in one of the possible identifier formats.
    /// </summary>
    /// <value>One of the formats: 
    /// <para/>"template:template_name" - for an identifier containing template,
    /// <para/>"guid:objectGuid" - for an identifier containing object guid, 
    /// <para/>"sid:objectSid" - for an identifier containing a security identifier,
    /// <para/>"dn:object_DN" - for an identifier containing a distinguished name.
    /// </value>
    public string Identifier
    {
      // Rebuilt from the holder on every read, so the value part is normalized by the holder. For
      // example, "guid:" followed by a bare GUID comes back with the GUID in braces, and a DN
      // comes back as its DN.ToString() output.
      get 
      {
        if(identifierHolder == null)
        {
          return string.Empty;
        }
        return string.Concat(identifierHolder.IdType, typeValueSeparator, identifierHolder.Value);
      }

      set
      {        
        // Null or empty input is rejected; an empty reference cannot be restored through this
        // setter.
        ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

        // The split limit of 2 splits only at the first separator.
        // "dn:OU=Support,DC=example,DC=com" gives "dn" and "OU=Support,DC=example,DC=com". Input
        // with no separator yields one element and a FormatException.
        string[] valuePair = value.Split(new char[]{AdmObjectReference.typeValueSeparator}, 2 );
        if( valuePair.Length != 2 )
          throw new System.FormatException();

        // An empty value after the separator, as in "sid:", is rejected by ExceptionHelper inside
        // CreateIdHolder. An unlisted type throws ArgumentOutOfRangeException.
        IdHolder newHolder = CreateIdHolder(valuePair[0], valuePair[1]);

        // Setting an identifier equal to the current one is a no-op and keeps the cached search
        // result; only a real change discards it.
        if(newHolder.Equals(this.identifierHolder))
          return;
        
        this.identifierHolder = newHolder;
        this.ClearSearchResult();
      }
    }

    /// <summary>
    /// Gets or sets the LDAP name of the template stored in this AdmObjectReference.
    /// </summary>
    /// <exception cref="ArgumentException">Setting to empty string.</exception>
    public string Template
    {
      // Returns an empty string whenever the holder is absent or of another type, so these getters
      // also act as type tests; ToAdsPath relies on this.
      get { TemplateHolder templateHolder = this.identifierHolder as TemplateHolder; return templateHolder != null ? templateHolder.Value : string.Empty; }
      set
      {
        ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

        // Template names compare ordinally, so a change in letter case counts as a new identifier
        // and clears the search result.
        TemplateHolder newHolder = new TemplateHolder(value);
        if(newHolder.Equals(this.identifierHolder))
          return;

        // The clear happens before the assignment here and after it in the Identifier setter. Both
        // orders leave the new holder with no search result.
        this.ClearSearchResult();
        this.identifierHolder = newHolder;
      }
    }

    /// <summary>
    /// Gets or sets an object guid stored in this AdmObjectReference.
    /// </summary>
    /// <value>The object guid stored in a GUID
    /// format (e.g. 4d5c6ce4-48b4-4101-be6b-b904d1b99e96) or an empty string
    /// if object guid is not set.</value>
    /// <exception cref="ArgumentException">Setting to empty string.</exception>
    public string ObjectGuid
    {
      // The value comes from GuidHolder.Value, so it is returned in braced form, e.g.
      // {4d5c6ce4-48b4-4101-be6b-b904d1b99e96}.
      get { GuidHolder guidHolder = this.identifierHolder as GuidHolder; return guidHolder != null ? guidHolder.Value : string.Empty; }
      set
      {
        ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

        // The string is parsed by Guid's constructor, so a malformed GUID throws before any state
        // changes. Equality compares Guid values, not text.
        GuidHolder newHolder = new GuidHolder(value);
        if (newHolder.Equals(this.identifierHolder))
          return;

        this.ClearSearchResult();
        this.identifierHolder = newHolder;
      }
    }

    /// <summary>
    /// Gets or sets a security identifier of the object stored in this AdmObjectReference.
    /// </summary>
    /// <exception cref="ArgumentException">Setting to empty string.</exception>
    public string ObjectSid
    {
      get { SidHolder sidHolder = this.identifierHolder as SidHolder; return sidHolder != null ? sidHolder.Value : string.Empty; }
      set
      {
        ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

        // The string is parsed into a Sid first. Equality then compares Sid values, so a different
        // textual spelling of the same SID changes nothing.
        SidHolder newHolder = new SidHolder(value);
        if(newHolder.Equals(this.identifierHolder))
          return;
        
        this.ClearSearchResult();
        this.identifierHolder = newHolder;

      }
    }

    /// <summary>
    /// Gets or sets a distinguished name of the object stored in this AdmObjectReference.
    /// </summary>
    /// <remarks>A distinguished name is in LDAP format. E.g.: "ou=Support,DC=Adaxes,DC=local"</remarks>
    /// <exception cref="ArgumentException">Setting to empty string.</exception>
    public string ObjectDN
    {
      get { DnHolder dnHolder = this.identifierHolder as DnHolder; return dnHolder != null ? dnHolder.Value : string.Empty; }
      set
      {
        ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

        // The value is parsed into a DN, and equality is decided by DN.Equals. Two spellings that
        // DN treats as equal leave the reference and its cached result untouched.
        DnHolder newHolder = new DnHolder(new DN(value));
        if (newHolder.Equals(this.identifierHolder))
          return;
        
        this.ClearSearchResult();
        this.identifierHolder = newHolder;

      }
    }

    /// <summary>
    /// Gets the search result which may hold some attributes which can be retrieved from the 
    /// directory when resolving a given identifier.
    /// </summary>
    /// <value>
    /// The search result which may hold some attributes which can be retrieved from the 
    /// directory when resolving a given identifier.
    /// </value>
    IAdmSearchResult IAdmObjectReference.SearchResult
    {
      get
      {
        // Unlike the public SearchResult property, which returns null, this interface view throws
        // a DirectoryComException when nothing is cached. The copy constructor guards its read of
        // this property with a catch.
        if(this.searchResult == null)
          throw new DirectoryComException(AdsiStrings.ErrorPropertyWasNotSet, unchecked((int)0x80005005));

        return this.searchResult;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the reference represents a real directory object.
    /// </summary>
    public bool IsRealObject
    {
      get
      {
        // Empty, unknown-id and template references never denote a directory object, and neither
        // does a SID listed as a well-known security principal. Any GUID, any DN and any other SID
        // count as real.
        if (this.identifierHolder == null)
        {
          return false;
        }
        if (this.identifierHolder is UnknownIdHolder)
        {
          return false;
        }
        if (this.identifierHolder is TemplateHolder)
        {
          return false;
        }
        SidHolder sidHolder = this.identifierHolder as SidHolder;
        if (sidHolder != null && WellKnownSecurityPrincipalInfo.IsWellKnown(sidHolder.ObjectSid))
        {
          return false;
        }
        return true;
      }
    }

    #endregion Public properties

    /// <summary>
    /// Returns the shortest display name which can be built for the given object without
    /// querying the directory.
    /// </summary>
    /// <param name="context">Service context to use for display name building.</param>
    /// <param name="detailed">Indicates whether detailed information about the object should be
    /// included in the resulting display name.</param>
    /// <returns>A string containing the object's display name.</returns>
    public string GetDisplayName(IAdmServiceContext context, bool detailed)
    {
      // An empty reference has no name, even when a search result is cached.
      if (this.identifierHolder == null)
      {
        return string.Empty;
      }

      DN dn = null;
      // Preference order: a cached displayName attribute is returned as is. Otherwise a DN is
      // taken from the cached ADSI path, then from a DN identifier, and shortened by
      // DisplayNameBuilder.GetNameOnly.
      if(this.searchResult != null)
      {
        if(this.searchResult.Properties.Contains("displayName"))
        {
          // This returns before the detailed branch, so no parenthesized suffix is added when
          // displayName is cached.
          return (string)this.searchResult.Properties["displayName"].Value;
        }
        
        if(this.searchResult.AdsPath.PathType == AdsPathType.DN)
        {
          dn = new DN(this.searchResult.AdsPath.DN);
        }
      }
      if(dn == null)
      {
        DnHolder dnHolder = this.identifierHolder as DnHolder;
        if(dnHolder != null)
        {
          dn = dnHolder.DN;
        }
      }

      string displayName;
      if (dn != null)
      {
        displayName = DisplayNameBuilder.GetNameOnly(dn, context);
      }
      else
      {
        // Without a DN, unknown ids go through the overridable GetDisplayNameFromUnknownId hook.
        // Other holders fall back to ToString: the template name, the braced GUID, or a SID's
        // well-known display name or SID string.
        UnknownIdHolder unknownHolder = this.identifierHolder as UnknownIdHolder;
        if(unknownHolder != null)
        {
          displayName = GetDisplayNameFromUnknownId(unknownHolder.Value);
        }
        else
        {
          displayName = this.identifierHolder.ToString();
        }
      }
      
      if(!detailed)
      {
        return displayName;
      }

      StringBuilder builder = new StringBuilder(displayName);
      string detailedInfo = this.GetDisplayNameDetailedInfo(context);
      if(!string.IsNullOrEmpty(detailedInfo))
      {
        builder.Append(" (");
        builder.Append(detailedInfo);
        builder.Append(")");
      }

      return builder.ToString();
    }

    /// <summary>
    /// Creates a new <see cref="AdmObjectReference"/> copy.
    /// </summary>
    /// <returns>A cloned object.</returns>
    public virtual object Clone()
    {
      // Goes through the copy constructor, which re-parses the identifier string and builds a new
      // AdmSearchResult from the cached one.
      return new AdmObjectReference(this);
    }

    /// <summary>
    /// Returns a string representation of the object.
    /// </summary>
    /// <returns>A string representation of the object.</returns>
    public override string ToString()
    {
      // Passes a null context and asks for the detailed form, so ToString output includes the
      // parenthesized info when any is available.
      return this.ToString(null);
    }
    
    /// <summary>
    /// Returns a string representation of the object.
    /// </summary>
    /// <param name="context">Service context to use for display name building.</param>
    /// <returns>A string representation of the object.</returns>
    public string ToString(IAdmServiceContext context)
    {
      return GetDisplayName(context, true);
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    /// True if the specified object is equal to the current object; otherwise, False.
    /// </returns>
    public override bool Equals(object obj)
    {
      if(obj == null)
        return false;
      if(System.Object.ReferenceEquals(this, obj))
        return true;

      AdmObjectReference other = obj as AdmObjectReference;
      if (other == null)
        return false;

      // Only the identifier holders are compared, each type with its own rule; cached search
      // results are ignored. object.Equals makes two empty references equal.
      return object.Equals(this.identifierHolder, other.identifierHolder);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
    public override int GetHashCode()
    {
      // An empty reference hashes to 0, consistent with Equals treating two empty references as
      // equal.
      if(this.identifierHolder == null)
        return 0;
      return this.identifierHolder.GetHashCode();
    }
    
    /// <summary>
    /// Gets or sets the search result. Attributes in the search result may be used to resolve
    /// the AdmObjectReference. If the returned search result doesn't contain the require attributes
    /// they will be retrieved from the directory.
    /// </summary>
    public AdmSearchResult SearchResult
    {
      get
      {
        return this.searchResult;
      }

      // Only code in this assembly can attach a search result, and doing so leaves the identifier
      // unchanged.
      internal set
      {
        this.searchResult = value;
      }
    }

    /// <summary>
    /// Holds an identifier that names none of the typed forms. IsRealObject reports false for it,
    /// ToAdsPath throws, and Serialize keeps its search result in XML.
    /// </summary>
    public string UnknownObjectId
    {
      get { UnknownIdHolder unknownHolder = this.identifierHolder as UnknownIdHolder; return unknownHolder != null ? unknownHolder.Value : string.Empty; }
      set
      {
        ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

        UnknownIdHolder newHolder = new UnknownIdHolder(value);
        if(newHolder.Equals(this.identifierHolder))
          return;

        // Unlike the typed setters, the holder is replaced before the cache is cleared; the end
        // state is the same.
        this.identifierHolder = newHolder;
        this.ClearSearchResult();
      }
    }

    /// <summary>
    /// True only for a non-null reference whose identifier is empty; a null reference yields false.
    /// </summary>
    public static bool IsEmpty(IAdmObjectReference reference)
    {
      return reference != null && String.IsNullOrEmpty(reference.Identifier);
    }

    /// <summary>
    /// Converts a given object that implements IAdmObjectReference interface
    /// to an instance of AdmObjectReference class.
    /// </summary>
    /// <param name="interfaceInstance">An object implementing IAdmObjectReference.</param>
    /// <returns>The same object if it is an instance of AdmObjectReference or
    /// a new instance of AdmObjectReference otherwise.</returns>
    public static AdmObjectReference ToAdmObjectReference(IAdmObjectReference interfaceInstance)
    {
      if (interfaceInstance == null)
      {
        throw new ArgumentNullException("interfaceInstance");
      }
      // Returns the same instance when possible, so the Extract helpers read this object's own
      // holder and cache. Other implementations are copied through the prototype constructor.
      return interfaceInstance as AdmObjectReference ?? new AdmObjectReference(interfaceInstance);
    }

    /// <summary>
    /// Converts specified reference to appropriate adsi path
    /// </summary>
    /// <param name="reference">Object reference</param>
    /// <returns>AdsPath, representing the object</returns>
    /// <exception cref="ArgumentException">reference contains unknown id</exception>
    /// <exception cref="ArgumentNullException">reference is <see langword="null"/></exception>
    public static AdsPath ToAdsPath(IAdmObjectReference reference)
    {
      if (reference == null)
      {
        throw new ArgumentNullException("reference");
      }
      // Checked in the order GUID, SID, DN, and the first non-empty one decides the path. Template
      // and unknown-id references have none of these and fall through to the ArgumentException.
      string objectGuid = reference.ObjectGuid;
      if (!String.IsNullOrEmpty(objectGuid))
      {
        return new AdsPath(new Guid(objectGuid));
      }
      string objectSid = reference.ObjectSid;
      if (!String.IsNullOrEmpty(objectSid))
      {
        return new AdsPath("Adaxes", null, new Sid(objectSid));
      }
      string objectDN = reference.ObjectDN;
      if (!String.IsNullOrEmpty(objectDN))
      {
        return new AdsPath("Adaxes", null, objectDN);
      }

      throw new ArgumentException(Strings.ErrorUnknownObjectReferenceType);
    }
    
    /// <summary>
    /// Wraps the Guid directly, skipping the string parsing done by the ObjectGuid setter.
    /// </summary>
    public static AdmObjectReference CreateFromGuid(Guid objectGuid)
    {
      return new AdmObjectReference(new GuidHolder(objectGuid));
    }

    public static AdmObjectReference CreateFromSid(Sid objectSid)
    {
      if(objectSid == null)
        throw new System.ArgumentNullException("objectSid");

      return new AdmObjectReference(new SidHolder(objectSid));
    }

    /// <summary>
    /// Sets the private field in an object initializer, bypassing the ObjectDN setter; a new
    /// reference has no search result to clear.
    /// </summary>
    public static AdmObjectReference CreateFromDN(string objectDN)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(objectDN, "objectDN");
      
      return new AdmObjectReference()
      {
        identifierHolder = new DnHolder(new DN(objectDN))
      };
    }

    /// <exception cref="ArgumentException">Thrown if identifier is <see langword="null"/>
    /// or <see cref="String.Empty"/></exception>
    public static AdmObjectReference CreateFromCustomId(string identifier)
    {
      ExceptionHelper.ThrowIfNullOrEmpty(identifier, "identifier");
      
      // The UnknownObjectId setter repeats the null-or-empty check and stores the string
      // unchanged.
      return new AdmObjectReference
      {
        UnknownObjectId = identifier
      };
    }

    public static AdmObjectReference CreateFromCustomId(AdmObjectReferenceCustomId identifier)
    {
      // Stores the custom id's ToString output as an unknown identifier.
      return new AdmObjectReference
      {
        UnknownObjectId = identifier.ToString()
      };
    }

    /// <summary>
    /// Extracts object guid from supplied IAdmObjectReference.
    /// If the reference doesn't contain the object guid, the object
    /// guid is searched in its search result.
    /// </summary>
    /// <param name="objReference">Instance of IAdmObject reference to extract guid from.</param>
    /// <returns>Object guid or <see langword="null"/> if it can't be found.</returns>
    /// <exception cref="ArgumentNullException">objReference is <see langword="null"/></exception>
    public static Guid? ExtractObjectGuid(IAdmObjectReference objReference)
    {
      if(objReference == null)
        throw new System.ArgumentNullException("objReference");
      
      // Looks at the identifier first, then the cached search result. A GUID identifier wins;
      // otherwise a GUID-type ADSI path; otherwise the raw objectGuid attribute bytes, converted
      // by Guid's byte-array constructor.
      AdmObjectReference rf = AdmObjectReference.ToAdmObjectReference(objReference);

      // IdType returns the shared constant, so this string test identifies a GuidHolder and the
      // cast that follows cannot yield null.
      if(rf.identifierHolder != null && rf.identifierHolder.IdType == AdmObjectReference.guidType)
        return (rf.identifierHolder as GuidHolder).ObjectGuid;

      AdmSearchResult sr = rf.SearchResult;
      if(sr != null)
      {
        // A missing AdsPath is tolerated here and simply skips to the attribute check.
        if(sr.AdsPath != null && sr.AdsPath.PathType == AdsPathType.Guid)
          return sr.AdsPath.Guid;
      
        if(sr.ContainsProperty("objectGuid"))
          return new Guid((byte[])AdmSearchResult.ExtractValue(sr, "objectGuid"));
      }
      return null;
    }

    /// <summary>
    /// Extracts object SID from supplied IAdmObjectReference.
    /// If the reference doesn't contain the object SID, the object
    /// SID is searched in its search result.
    /// </summary>
    /// <param name="objReference">Instance of IAdmObject reference to extract SID from.</param>
    /// <returns>Object SID or <see langword="null"/> if it can't be found.</returns>
    /// <exception cref="ArgumentNullException">objReference is <see langword="null"/></exception>
    public static Sid ExtractObjectSid(IAdmObjectReference objReference)
    {
      if (objReference == null)
        throw new System.ArgumentNullException("objReference");

      // Same order as ExtractObjectGuid: a SID identifier first, then a SID-type ADSI path, then
      // the objectSid attribute bytes.
      AdmObjectReference rf = AdmObjectReference.ToAdmObjectReference(objReference);

      if (rf.identifierHolder != null && rf.identifierHolder.IdType == AdmObjectReference.sidType)
        return (rf.identifierHolder as SidHolder).ObjectSid;
      AdmSearchResult sr = rf.SearchResult;
      if (sr != null)
      {
        if (sr.AdsPath != null && sr.AdsPath.PathType == AdsPathType.Sid)
          return sr.AdsPath.Sid;
        if (sr.ContainsProperty("objectSid"))
          return new Sid((byte[])AdmSearchResult.ExtractValue(sr, "objectSid"), 0);
      }
      return null;
    }

    /// <summary>
    /// Extracts object DN from supplied IAdmObjectReference.
    /// If the reference doesn't contain the object DN, the object
    /// DN is searched in its search result.
    /// </summary>
    /// <param name="objReference">Instance of IAdmObject reference to extract DN from.</param>
    /// <returns>Object DN or <see langword="null"/> if it can't be found.</returns>
    /// <exception cref="ArgumentNullException">objReference is <see langword="null"/></exception>
    public static string ExtractObjectDN(IAdmObjectReference objReference)
    {
      return ExtractObjectDN(objReference, EscapeAttributeValueOptions.None);
    }

    /// <summary>
    /// Extracts object DN from supplied IAdmObjectReference.
    /// If the reference doesn't contain the object DN, the object
    /// DN is searched in its search result.
    /// </summary>
    /// <param name="objReference">Instance of IAdmObject reference to extract DN from.</param>
    /// <param name="options">The options to use when escaping attribute values in the resulting DN.</param>
    /// <returns>Object DN or <see langword="null"/> if it can't be found.</returns>
    /// <exception cref="ArgumentNullException">objReference is <see langword="null"/></exception>
    public static string ExtractObjectDN(IAdmObjectReference objReference, EscapeAttributeValueOptions options)
    {
      if (objReference == null)
        throw new System.ArgumentNullException("objReference");
      
      AdmObjectReference rf = AdmObjectReference.ToAdmObjectReference(objReference);

      // A DN identifier is re-rendered with the requested escaping options. DNs taken from the
      // search result are returned as stored, and the options do not apply to them.
      if (rf.identifierHolder != null && rf.identifierHolder.IdType == AdmObjectReference.dnType)
        return (rf.identifierHolder as DnHolder).DN.ToString(options);

      AdmSearchResult sr = rf.SearchResult;
      if (sr != null)
      {
        if (sr.AdsPath != null && sr.AdsPath.PathType == AdsPathType.DN)
          return sr.AdsPath.DN;
        
        if (sr.ContainsProperty("distinguishedName"))
          return (string)AdmSearchResult.ExtractValue(sr, "distinguishedName");
      }
      return null;
    }

    /// <summary>
    /// Extracts string representation of reference value from supplied IAdmObjectReference.
    /// </summary>
    /// <param name="objReference">Instance of IAdmObject reference to extract string representation of reference value from.</param>
    /// <returns>String representation of reference value or <see langword="null"/> if it can't be found.</returns>
    /// <exception cref="ArgumentNullException">Argument is <see langword="null"/></exception>
    public static string ExtractIdentifierValue(IAdmObjectReference objReference)
    {
      if (objReference == null)
      {
        throw new System.ArgumentNullException("objReference");
      }
      // Returns the bare value without its type prefix, e.g. "OU=Support,DC=example,DC=com" for a
      // DN reference, and null for an empty reference.
      return ToAdmObjectReference(objReference).identifierHolder?.Value;
    }
    
    /// <summary>
    /// Serializes the object reference to string.
    /// </summary>
    /// <returns>A string representation of the object.</returns>
    public string Serialize()
    {
      // An empty reference serializes to null.
      if (this.identifierHolder == null)
        return null;

      // GUID, SID and DN identifiers are written as the plain "type:value" string, and the cached
      // search result is not included.
      if (this.identifierHolder.Resolvable)
        return this.Identifier;

      // A template or unknown id with no cached result also falls back to the plain string, which
      // the string constructor recognizes by its prefix.
      if (this.searchResult == null)
        return this.Identifier;

      // The XML form stores the identifier and the base64 form of the search result as attributes
      // of the root element. It begins with that element rather than a type prefix, so the string
      // constructor takes its XML branch.
      return XmlSerializationHelper.SerializeObjectByXmlSerializer(new AdmObjectReferenceXmlDocument()
      {
        Identifier = this.Identifier,
        SerializedSearchResult = XmlSerializationHelper.SerializeObjectAsBase64(this.searchResult)
      }, 
      false, // do not include a <?xml ...?> directive
      false // do not indent
      );
    }
    
    
    /// <summary>
    /// Returns additional display name which can be built for the given object without
    /// querying the directory.
    /// </summary>
    /// <returns>E-mail or upn if found, canonical name if found, otherwise <see langword="null"/></returns>
    protected virtual string GetDisplayNameDetailedInfo(IAdmServiceContext context)
    {
      // Preference order: cached mail, then cached userPrincipalName, then the canonical name of
      // the object's parent container. That parent comes from a DN found the same way as in
      // GetDisplayName.
      DN dn = null;
      if (this.searchResult != null)
      {
        if (this.searchResult.Properties.Contains("mail"))
        {
          return (string)this.searchResult.Properties["mail"].Value;
        }
        if (this.searchResult.Properties.Contains("userPrincipalName"))
        {
          return (string)this.searchResult.Properties["userPrincipalName"].Value;
        }
        if (this.searchResult.AdsPath.PathType == AdsPathType.DN)
        {
          dn = new DN(this.searchResult.AdsPath.DN);
        }
      }
      if (dn == null)
      {
        DnHolder dnHolder = this.identifierHolder as DnHolder;
        if (dnHolder != null)
        {
          dn = dnHolder.DN;
        }
      }
      if (dn == null)
      {
        return null;
      }
      // Uses the parent, so for "CN=Sales,OU=Support,DC=example,DC=com" the info describes
      // "OU=Support,DC=example,DC=com", the container holding the object.
      return DisplayNameBuilder.GetCanonicalName(dn.Parent, context);
    }
    
    
    #region Private methods

    /// <summary>
    /// Creates either a DnHolder, a SidHolder, a GuidHolder, a TemplateHolder or an UnknownIdHolder.
    /// </summary>
    /// <param name="idType">A name of the identifier's type.</param>
    /// <param name="value">An identifier</param>
    /// <exception cref="ArgumentNullException"><paramref name="idType"/> is 
    /// <see langword="null"/> or emtpy string.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="value"/> is 
    /// <see langword="null"/> or emtpy string.</exception>
    /// <exception cref="FormatException"><paramref name="value"/></exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="idType"/></exception>
    private static IdHolder CreateIdHolder(string idType, string value)
    {
      // Both parts must be non-empty. Type names match case-insensitively, so "DN:x" and "dn:x"
      // give the same kind of holder.
      ExceptionHelper.ThrowIfNullOrEmpty(idType, "idType");
      ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

      if(StringComparer.OrdinalIgnoreCase.Equals(idType, templateType))
        return new TemplateHolder(value);
      if(StringComparer.OrdinalIgnoreCase.Equals(idType, guidType))
        return new GuidHolder(value);
      if (StringComparer.OrdinalIgnoreCase.Equals(idType, sidType))
        return new SidHolder(value);
      if(StringComparer.OrdinalIgnoreCase.Equals(idType, dnType))
        return new DnHolder(new DN(value));
      if (StringComparer.OrdinalIgnoreCase.Equals(idType, unknownType))
        return new UnknownIdHolder(value);

      throw new System.ArgumentOutOfRangeException("idType");
    }
    
    /// <summary>
    /// Called by the identifier setters after a real change, so attributes of a previous object are
    /// not kept with a new identifier.
    /// </summary>
    protected void ClearSearchResult()
    {
      this.searchResult = null;
    }

    /// <summary>
    /// Overridable hook used by GetDisplayName for unknown ids; the base returns the id unchanged.
    /// </summary>
    protected virtual string GetDisplayNameFromUnknownId(string unknownId)
    {
      return unknownId;
    }

    #endregion
    

    #region IdHolder classes

    /// <summary>
    /// Base class for classes keeping a ID + ID type couple. Supports serialization and equality
    /// comparison.
    /// </summary>
    [Serializable]
    private abstract class IdHolder
    {
      /// <summary>
      /// Gets the type of the ID.
      /// </summary>
      /// <value>The type of the ID.</value>
      public abstract string IdType { get; }
      
      /// <summary>
      /// Gets the value of the ID.
      /// </summary>
      /// <value>The value of the ID.</value>
      public abstract string Value { get; }

      /// <summary>
      /// Gets a value indicating whether this <see cref="IdHolder"/> instance has enough information
      /// to resolve an object reference represented by it.
      /// </summary>
      /// <value>
      /// True if the object reference may be resolved based on the identifier information held in 
      /// this instance; otherwise, False.
      /// </value>
      public abstract bool Resolvable { get; }

      
      /// <summary>
      /// Returns a string that represents the current object.
      /// </summary>
      /// <returns>
      /// A string that represents the current object.
      /// </returns>
      public override string ToString()
      {
        // Used by GetDisplayName as the fallback display text; SidHolder overrides it.
        return this.Value;
      }

    }
    
    /// <summary>
    /// Template identifier. It is not resolvable, so Serialize keeps its search result in the XML
    /// form.
    /// </summary>
    [Serializable]
    private class TemplateHolder : IdHolder
    {
      private string template;

      public TemplateHolder(string template)
      {
        this.template = template;
      }

      public override string IdType
      {
        get { return AdmObjectReference.templateType; }
      }

      public override string Value
      {
        get { return this.template; }
      }
      
      /// <summary>
      /// The Resolvable flag decides the Serialize format: only non-resolvable holders ever carry
      /// their search result into serialized output.
      /// </summary>
      public override bool Resolvable
      {
        get
        {
          return false;
        }
      }

      public override bool Equals(object obj)
      {
        if(obj == null)
          return false;
        if(System.Object.ReferenceEquals(this, obj))
          return true;
        
        TemplateHolder other = obj as TemplateHolder;
        if(other == null)
          return false;
        
        // Ordinal comparison: case-sensitive and culture-independent. GetHashCode uses the same
        // comparer so hashing agrees with equality.
        return StringComparer.Ordinal.Equals(template, other.template);
      }

      public override int GetHashCode()
      {
        return StringComparer.Ordinal.GetHashCode(this.template);
      }
    }
    
    /// <summary>
    /// Equality and hashing use the Guid value, so different string spellings of the same GUID
    /// produce equal holders.
    /// </summary>
    [Serializable]
    private class GuidHolder : IdHolder
    {
      private Guid objectGuid;
      
      public GuidHolder(string str)
        : this(new Guid(str))
      {
      }

      public GuidHolder(Guid objectGuid)
      {
        this.objectGuid = objectGuid;
      }

      public override string IdType
      {
        get { return AdmObjectReference.guidType; }
      }

      public override string Value
      {
        // The "B" format gives 32 hex digits in hyphen-separated groups inside braces.
        get { return this.objectGuid.ToString("B", System.Globalization.CultureInfo.CurrentCulture); }
      }
      
      public override bool Resolvable
      {
        get
        {
          return true;
        }
      }

      public override bool Equals(object obj)
      {
        if(obj == null)
          return false;
        if(System.Object.ReferenceEquals(this, obj))
          return true;
        
        GuidHolder other = obj as GuidHolder;
        if(other == null)
          return false;
        
        return this.objectGuid.Equals(other.objectGuid);
      }

      public override int GetHashCode()
      {
        return this.objectGuid.GetHashCode();
      }

      public Guid ObjectGuid
      {
        get { return this.objectGuid; }
      }
    }
    
    /// <summary>
    /// SID identifier; equality and hashing delegate to Sid.
    /// </summary>
    [Serializable]
    private class SidHolder : IdHolder
    {
      private Sid objectSid;
      
      public SidHolder(string str)
        : this(new Sid(str))
      {
      }

      public SidHolder(Sid objectSid)
      {
        this.objectSid = objectSid;
      }

      public override string IdType
      {
        get { return AdmObjectReference.sidType; }
      }

      public override string Value
      {
        // Value stays the SID string even for well-known principals, so Identifier and Serialize
        // carry the SID itself.
        get { return this.objectSid.ToString(); }
      }
      
      public override bool Resolvable
      {
        get
        {
          return true;
        }
      }

      public override bool Equals(object obj)
      {
        if(obj == null)
          return false;
        if(System.Object.ReferenceEquals(this, obj))
          return true;
        
        SidHolder other = obj as SidHolder;
        if(other == null)
          return false;
        
        return this.objectSid.Equals(other.objectSid);
      }

      public override int GetHashCode()
      {
        return this.objectSid.GetHashCode();
      }

      /// <summary>
      /// Returns a string that represents the current object.
      /// </summary>
      /// <returns>
      /// A string that represents the current object.
      /// </returns>
      public override string ToString()
      {
        // Well-known principals show their registered display name instead of the SID string; only
        // the display path goes through this override.
        if (WellKnownSecurityPrincipalInfo.IsWellKnown(this.objectSid))
          return WellKnownSecurityPrincipalInfo.GetInfo(this.objectSid).DisplayName;
        else
          return base.ToString();
      }

      public Sid ObjectSid
      {
        get { return this.objectSid; }
      }
    }
    
    /// <summary>
    /// Controls its own serialization through ISerializable, writing only the DN's string form
    /// under the "DN" key.
    /// </summary>
    [Serializable]
    private class DnHolder : IdHolder, ISerializable
    {
      private DN dn;
      private const string dnFieldName = "DN";

      public DnHolder(DN dn)
      {
        this.dn = dn;
      }

      /// <summary>
      /// Deserialization constructor: parses the stored string back into a DN. If the key is
      /// missing, GetString throws.
      /// </summary>
      protected DnHolder(SerializationInfo info, StreamingContext context)
      {
        if(info == null)
          throw new ArgumentNullException("info");

        this.dn = new DN(info.GetString(DnHolder.dnFieldName));
      }

      #region ISerializable Members

      /// <summary>
      /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> with the data needed to serialize the target object.
      /// </summary>
      /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"></see> to populate with data.</param>
      /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"></see>) for this serialization.</param>
      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
        if(info == null)
          throw new ArgumentNullException("info");
        
        // Stores the DN's default ToString output, which the constructor above parses again.
        info.AddValue(dnFieldName, this.dn.ToString());
      }

      #endregion
      
      public override string IdType
      {
        get { return AdmObjectReference.dnType; }
      }

      public override string Value
      {
        // Default DN rendering, used by the Identifier getter and therefore by Serialize.
        get { return this.dn.ToString(); }
      }

      
      public override bool Resolvable
      {
        get
        {
          return true;
        }
      }


      public DN DN
      {
        get { return this.dn; }
      }

      public override bool Equals(object obj)
      {
        if(obj == null)
          return false;
        if(System.Object.ReferenceEquals(this, obj))
          return true;
        
        DnHolder other = obj as DnHolder;
        if(other == null)
          return false;
        
        // Delegates to DN equality through object.Equals.
        return object.Equals(this.dn, other.dn);
      }

      public override int GetHashCode()
      {
        return this.dn.GetHashCode();
      }
    }
    
    /// <summary>
    /// Holds an arbitrary custom id string. It is compared ordinally and is never resolvable.
    /// </summary>
    [Serializable]
    private class UnknownIdHolder : IdHolder
    {
      private string value;

      public UnknownIdHolder(string value)
      {
        this.value = value;
      }

      public override string IdType
      {
        get { return AdmObjectReference.unknownType; }
      }

      public override string Value
      {
        get { return this.value; }
      }
      
      public override bool Resolvable
      {
        get
        {
          return false;
        }
      }


      public override bool Equals(System.Object obj)
      {
        if(obj == null)
          return false;
        if(System.Object.ReferenceEquals(this, obj))
          return true;
        
        UnknownIdHolder other = obj as UnknownIdHolder;
        if(other == null)
          return false;
        
        return StringComparer.Ordinal.Equals(value, other.value);
      }

      
      public override int GetHashCode()
      {
        return StringComparer.Ordinal.GetHashCode(this.value);
      }
    }
    
    #endregion

    /// <summary>
    /// XML shape shared by Serialize and the string constructor: one root element named reference
    /// with identifier and searchResult attributes. The second attribute holds the base64 search
    /// result.
    /// </summary>
    [XmlRoot("reference", Namespace = "http://vendor.example/adaxes")] public class AdmObjectReferenceXmlDocument
    {
      private string identifier;
      private string serializedSearchResult;

      [XmlAttribute("identifier")]
      public string Identifier
      {
        get { return this.identifier; }
        set { this.identifier = value; }
      }

      [XmlAttribute("searchResult")]
      public string SerializedSearchResult
      {
        get { return this.serializedSearchResult; }
        set { this.serializedSearchResult = value; }
      }

    }
    

  }
}
