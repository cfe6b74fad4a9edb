/*
 * Pairs a directory object key with the Exchange mail parameters to apply to it. The modifications
 * are set in the constructor but remain settable, and they are required for model validation.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;
using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using System.ComponentModel.DataAnnotations;
using ExchangeMailParameters = Daldalio.Adaxes.Web.Common.Directory.Exchange.ExchangeMailParameters;

namespace Daldalio.Adaxes.Web.App.Directory.Api.Exchange
{
  public class ModifyExchangePropertiesRequest
    : DirectoryObjectRequestBase
  {
    private ExchangeMailParameters modifications;

    public ModifyExchangePropertiesRequest(
      DirectoryObjectKey directoryObject, ExchangeMailParameters modifications)
      : base(directoryObject)
    {
      this.modifications = modifications;
    }

    [Required]
    public ExchangeMailParameters Modifications
    {
      get { return modifications; }
      set { modifications = value; }
    }
  }
}
