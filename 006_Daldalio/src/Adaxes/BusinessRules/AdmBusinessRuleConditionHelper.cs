/*
 * Converts between a stored business-rule condition object and an in-memory IAdmCondition.
 * GetCondition takes the directory class, picks the matching condition implementation, fills it
 * from the object's attributes with DirectorySerializer, and passes on the holder id. SetCondition
 * writes a condition back through the condition's own IDirectorySerializable implementation. Both
 * AdmBusinessRuleCondition and its pipelined wrapper call these methods.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Utils;
using ADSResources = Daldalio.Adaxes.Resources.Strings;

namespace Daldalio.Adaxes.BusinessRules
{
    internal static class AdmBusinessRuleConditionHelper
    {
        #region GetCondition / SetCondition

        public static IAdmCondition GetCondition(IAdmObject admCondition, string holderId)
        {
            // The object's directory class selects the condition implementation. The client
            // context and the pipelined object are passed to the factory along with it.
            IAdmCondition condition = ConditionFactory.Create(
                    ((IADs)admCondition).Class,
                    admCondition.ObjectInfo.ClientContext,
                    admCondition.Pipelined);

            DirectorySerializer serializer = new DirectorySerializer();
            serializer.Deserialize(condition, admCondition);

            IHolderInfo conditionHolderInfo = condition as IHolderInfo;
            // Conditions that don't implement IHolderInfo simply don't receive the id. This case
            // is not treated as an error.
            if (conditionHolderInfo != null)
            {
                conditionHolderInfo.HolderId = holderId;
            }

            return condition;
        }

        public static void SetCondition(IAdmObject admCondition, IAdmCondition condition)
        {
            // Only conditions that implement IDirectorySerializable can be stored. Any other
            // condition is refused before the directory object is touched.
            IDirectorySerializable serializable = condition as IDirectorySerializable;
            if (serializable == null)
            {
                // ERROR_DS_UNWILLING_TO_PERFORM
                throw new DirectoryComException(
                    ADSResources.ErrorSourceServiceDoesntSupportOperation,
                    ComHresult.FromWin32(8245)
                );
            }

            serializable.Serialize((IAdmTop) admCondition);
        }

        #endregion GetCondition / SetCondition
    }
}
