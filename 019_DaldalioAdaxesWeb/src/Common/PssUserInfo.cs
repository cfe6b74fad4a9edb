/*
 * Wraps one password self-service operations object for a user and caches, per instance, the
 * enrollment state and policy parameters, fetching each on its first read. EnrollUser and
 * DisenrollUser run the operation and read the last-operation info after success or failure. They
 * wrap that info in an OperationResult and then clear every cache, so later reads query the
 * service again. The caches are plain fields with no locking.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    public sealed class PssUserInfo
    {
        private IAdmPasswordSelfServiceOps passwordSelfServiceOps;
        /// <summary>
        /// Null means not read yet; the nullable type tells that apart from a cached false.
        /// </summary>
        private bool? isEnrolled;
        private IAdmPasswordSelfServiceEnrollmentParameters2 enrollmentPolicyParameters;
        /// <summary>
        /// A separate flag is needed because null is also a valid cached value after a failed
        /// fetch. Without the flag, a failing call would repeat on every read.
        /// </summary>
        private bool enrollmentPolicyParametersRequested;
        private IAdmPasswordSelfServiceEnrollmentParameters2 effectivePolicyParameters;
        private bool effectivePolicyParametersRequested;

        public PssUserInfo(IAdmPasswordSelfServiceOps passwordSelfServiceOps)
        {
            if (passwordSelfServiceOps == null)
            {
                throw new ArgumentNullException("passwordSelfServiceOps");
            }
            this.passwordSelfServiceOps = passwordSelfServiceOps;
        }

        public bool IsEnrolled
        {
            get 
            {
                // Only the first read after construction or Reset calls the service; later reads
                // reuse the value.
                if (!isEnrolled.HasValue)
                    isEnrolled = passwordSelfServiceOps.IsEnrolled;
                
                return isEnrolled.Value;
            }
        }


        public IAdmPasswordSelfServiceEnrollmentParameters2 EnrollmentPolicyParameters
        {
            get 
            {
                if (!enrollmentPolicyParametersRequested)
                {
                    try
                    {
                        // Asks for the effective policy type, the same request
                        // EffectivePolicyParameters makes, and casts the result. Only COMException
                        // is caught, so a failed cast propagates.
                        enrollmentPolicyParameters =
                           (IAdmPasswordSelfServiceEnrollmentParameters2)passwordSelfServiceOps.GetEnrollmentParameters(
                                                                             ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE);
                    }
                    catch (COMException)
                    {
                        // A COM failure caches null and still sets the flag, so callers get null
                        // without retrying until Reset.
                        enrollmentPolicyParameters = null;
                    }

                    // Set after both success and caught failure, so the service is asked at most
                    // once per cache lifetime.
                    enrollmentPolicyParametersRequested = true;
                }

                return enrollmentPolicyParameters;
            }
        }


        public IAdmPasswordSelfServiceEnrollmentParameters2 EffectivePolicyParameters
        {
            get
            {
                if (!effectivePolicyParametersRequested)
                {
                    try
                    {
                        effectivePolicyParameters =
                           (IAdmPasswordSelfServiceEnrollmentParameters2)passwordSelfServiceOps.GetEnrollmentParameters(
                                                                             ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE);
                    }
                    catch (COMException)
                    {
                        effectivePolicyParameters = null;
                    }

                    // As above, set whether the fetch succeeded or failed with a COM error.
                    effectivePolicyParametersRequested = true;
                }

                return effectivePolicyParameters;
            }
        }

        public OperationResult EnrollUser(IAdmPasswordSelfServiceEnrollmentInfo enrollmentInfo)
        {
            if (enrollmentInfo == null)
            {
                throw new ArgumentNullException("enrollmentInfo");
            }

            OperationResult result;
            // Cast before the try, so an object without last-operation support throws here before
            // enrollment is attempted.
            IAdmLastOperationOps lastOperationInfoRetriever = (IAdmLastOperationOps)passwordSelfServiceOps;

            try
            {
                // Any exception, not only COM errors, is turned into an error result instead of
                // propagating.
                passwordSelfServiceOps.EnrollUser(enrollmentInfo);

                //Request last operation information after success operation execution
                IAdmOperationInfo operationInfo = AdsiHelper.GetLastOperationInfo(lastOperationInfoRetriever);
                
                result = OperationResult.CreateSuccessOperationResult(Strings.EnrollUser, operationInfo);
            }
            catch (Exception ex)
            {
                //Request last operation information after execution if it faieled
                IAdmOperationInfo operationInfo = AdsiHelper.GetLastOperationInfo(lastOperationInfoRetriever);

                // The error result carries the operation title, the exception and the
                // last-operation info read after the failure.
                result = OperationResult.CreateErrorOperationResult(Strings.EnrollUser, ex, operationInfo);
            }
            // Runs after either outcome, so IsEnrolled and the parameters are fetched fresh on the
            // next read.
            Reset();
            
            return result;
        }


        public OperationResult DisenrollUser()
        {
            OperationResult result;
            IAdmLastOperationOps lastOperationInfoRetriever = (IAdmLastOperationOps)passwordSelfServiceOps;

            try
            {
                passwordSelfServiceOps.DisenrollUser();

                //Request last operation information after success operation execution
                IAdmOperationInfo operationInfo = AdsiHelper.GetLastOperationInfo((IAdmLastOperationOps)passwordSelfServiceOps);

                // Unlike EnrollUser, the result is built without an operation title.
                result = OperationResult.CreateSuccessOperationResult(operationInfo);
            }
            catch (Exception ex)
            {
                //Request last operation information after execution if it faieled
                IAdmOperationInfo operationInfo = AdsiHelper.GetLastOperationInfo(lastOperationInfoRetriever);

                result = OperationResult.CreateErrorOperationResult(ex, operationInfo);
            }

            Reset();
            return result;
        }

        /// <summary>
        /// Both flags return to false, so the next parameter reads call the service again rather
        /// than returning cached nulls.
        /// </summary>
        private void Reset()
        {
            isEnrolled = null;
            enrollmentPolicyParameters = null;
            enrollmentPolicyParametersRequested = false;
            effectivePolicyParameters = null;
            effectivePolicyParametersRequested = false;
        }
    }
}
