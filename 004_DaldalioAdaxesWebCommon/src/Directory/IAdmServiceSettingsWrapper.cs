/*
 * Adds mail sending that returns an OperationResult, and a flag telling whether mail settings are
 * configured.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdmServiceSettingsWrapper : IAdmTopWrapper
    {
        OperationResult SendMail(string fromAddress, string toAddress, string subject, string text);

        bool IsMailSettingsConfigured { get; }
    }
}
