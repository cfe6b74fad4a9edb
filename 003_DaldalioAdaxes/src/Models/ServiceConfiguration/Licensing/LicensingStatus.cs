/*
 * Licensing status: Ok is 0, EvaluationExpired 1, Violation 2.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.Licensing
{
	public enum LicensingStatus // ADM_LICENSESTATUS_ENUM
	{
		Ok = 0,
		EvaluationExpired,
		Violation,
	}
}
