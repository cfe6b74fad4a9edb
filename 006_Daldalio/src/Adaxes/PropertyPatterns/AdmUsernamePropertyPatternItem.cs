/*
 * Directory object class for "adm-UsernamePropertyPatternItem". Its DomainOptions are stored as
 * string values in the attribute adm-UsernameDomainSelectionOptions. Both this class and its
 * pipelined counterpart read and write that attribute through the internal helper below. The
 * helper converts between key-value pairs and directory strings. The static type info links this
 * class to its pipelined type and COM interface, and CreatePipelinedObject wraps this instance in
 * that pipelined type.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;


namespace Daldalio.Adaxes.PropertyPatterns {
  [DirectoryObjectType ("adm-UsernamePropertyPatternItem")]
  public class AdmUsernamePropertyPatternItem : AdmPropertyPatternItem,
    IAdmUsernamePropertyPatternItem
  {
    /// <summary>
    /// Static and shared by every instance of this class.
    /// </summary>
    private static readonly AdmObjectTypeInfo objectTypeInfo =
      new AdmObjectTypeInfo (typeof (AdmUsernamePropertyPatternItemPipelined),
                             typeof (IAdmUsernamePropertyPatternItem));

    public AdmUsernamePropertyPatternItem () {
    }

    public AdmUsernamePropertyPatternItem (AdmObjectInfo objectInfo, AdmSearchResult entry) :
      base (objectInfo, entry)
    {
    }

    public IAdmKeyValuePair[] DomainOptions {
      get { return AdmUsernamePropertyPatternItemHelper.GetDomainOptions (this); }
      set { AdmUsernamePropertyPatternItemHelper.SetDomainOptions (this, value); }
    }

    public override AdmObjectTypeInfo ObjectTypeInfo {
      get { return objectTypeInfo; }
    }

    protected override AdmObjectPipelined CreatePipelinedObject () {
      // Passes this instance so the wrapper can reach it as its non-pipelined object.
      return new AdmUsernamePropertyPatternItemPipelined (this);
    }
  }


  internal static class AdmUsernamePropertyPatternItemHelper {
    /// <summary>
    /// Reads the attribute's string values, then converts them into key-value pairs.
    /// </summary>
    public static IAdmKeyValuePair[] GetDomainOptions (IAdmObject obj) {
      string[] options =
        AdsiHelper.GetAttributeValues<string>(obj, "adm-UsernameDomainSelectionOptions", false);

      return UsernameDomainSelectionOptionsConverter.FromDirectoryValue (options);
    }

    /// <summary>
    /// Converts the pairs to strings and writes them with ADSI Put. Put only changes the property
    /// cache, so the value reaches the directory after SetInfo is called.
    /// </summary>
    public static void SetDomainOptions (IAdmObject obj, IAdmKeyValuePair[] options) {
      string[] optionValues = UsernameDomainSelectionOptionsConverter.ToDirectoryValue (options);

      ((IADs) obj).Put ("adm-UsernameDomainSelectionOptions", optionValues);
    }
  }
}
