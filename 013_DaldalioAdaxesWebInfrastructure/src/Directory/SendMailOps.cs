/*
 * Sends mail synchronously through the adaptee and returns an already completed task. Failures
 * inside the send come back as an OperationResult holding the caught exception rather than as a
 * thrown exception.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory;

[ServiceRegistration(typeof(ISendMailOps))]
public class SendMailOps : BaseAdmTopAdapter<IAdmSendMail>, ISendMailOps
{
	public SendMailOps(IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context) { }

	public Task<OperationResult> SendMailAsync(string subject, string body, bool bodyAsHtml)
	{
		try
		{
			// The fourth argument is always null here.
			Adaptee.SendMail(subject, body, bodyAsHtml, null);
			return Task.FromResult(OperationResult.Success);
		}
		catch (Exception ex)
		{
			return Task.FromResult(new OperationResult(ex));
		}
	}
}
