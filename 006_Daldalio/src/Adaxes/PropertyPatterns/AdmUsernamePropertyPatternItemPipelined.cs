/*
 * Exposes the username pattern item to COM through a pipelined wrapper. DomainOptions goes through
 * the same helper as the non-pipelined class, with this wrapper passed as the object to read from
 * and write to.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;


namespace Daldalio.Adaxes.PropertyPatterns {
  [ComVisible (true)]
  public class AdmUsernamePropertyPatternItemPipelined : AdmPropertyPatternItemPipelined,
    IAdmUsernamePropertyPatternItem
  {
    public AdmUsernamePropertyPatternItemPipelined (AdmUsernamePropertyPatternItem nonPipelinedObject)
      : base (nonPipelinedObject)
    {
    }

    public IAdmKeyValuePair[] DomainOptions {
      get { return AdmUsernamePropertyPatternItemHelper.GetDomainOptions (this); }
      set { AdmUsernamePropertyPatternItemHelper.SetDomainOptions (this, value); }
    }
  }
}
