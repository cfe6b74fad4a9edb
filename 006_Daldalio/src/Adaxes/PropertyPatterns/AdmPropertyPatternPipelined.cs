/*
 * Exposes a property pattern to COM as a pipelined wrapper around the non-pipelined
 * AdmPropertyPattern object. PatternName is read straight from the wrapped object. Description,
 * the disabled flag, the object types and both item collections go through
 * AdmPropertyPatternHelper, with this wrapper passed in rather than the wrapped object. The two
 * collections are built on first access and kept for later calls. FindAffectedObjects returns a
 * pipelined directory search.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;


namespace Daldalio.Adaxes.PropertyPatterns {
  [ComVisible (true)]
  public class AdmPropertyPatternPipelined : AdmContainerPipelined,
    IAdmPropertyPattern
  {
    /// <summary>
    /// Both fields stay null until the matching property is first read. After that they hold the
    /// cached collection.
    /// </summary>
    private IAdmCollection items;
    private IAdmCollection activityScopeItems;

    public AdmPropertyPatternPipelined (AdmPropertyPattern nonPipelinedObject) : base (nonPipelinedObject) {
    }

    public string PatternName {
      // Read-only here, with no setter. The value comes from the wrapped object, not from the
      // helper.
      get { return ((IAdmPropertyPattern)NonPipelinedObject).PatternName; }
    }

    public string Description {
      get { return AdmPropertyPatternHelper.GetDescription (this); }
      set { AdmPropertyPatternHelper.SetDescription (this, value); }
    }

    public bool Disabled {
      get { return AdmPropertyPatternHelper.GetDisabled (this); }
      set { AdmPropertyPatternHelper.SetDisabled (this, value); }
    }

    public string ObjectType {
      get { return AdmPropertyPatternHelper.GetObjectType (this); }
      set { AdmPropertyPatternHelper.SetObjectType (this, value); }
    }

    public string AdditionalObjectType {
      get { return AdmPropertyPatternHelper.GetAdditionalObjectType (this); }
      set { AdmPropertyPatternHelper.SetAdditionalObjectType (this, value); }
    }

    public IAdmCollection ActivityScopeItems {
      get {
        // Built once per wrapper. Later reads return the same collection instance.
        return activityScopeItems ??
               (activityScopeItems = AdmPropertyPatternHelper.CreateActivityScopeItems (this));
      }
    }

    public IAdmCollection Items {
      get { return items ?? (items = AdmPropertyPatternHelper.CreateItems (this)); }
    }

    public object FindAffectedObjects () {
      // Search parameters are built from this pipelined object.
      var searchParameters =
        FindAffectedObjectsHelper.GetFindAffectedObjectsSearchParameters ((IAdmObject) this, true);

      // The search runs in the client context taken from this object's ObjectInfo.
      return new AdmDirectorySearchPipelined (searchParameters, ObjectInfo.ClientContext);
    }
  }
}
