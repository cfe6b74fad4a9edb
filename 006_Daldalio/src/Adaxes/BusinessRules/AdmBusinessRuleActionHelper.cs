/*
 * Converts between a stored business-rule action object and an in-memory IAdmAction. GetAction
 * takes the directory class, picks the matching action implementation, fills it from the object's
 * attributes with DirectorySerializer, and passes on the holder id. SetAction writes an action
 * back through the action's own IDirectorySerializable implementation. Both AdmBusinessRuleAction
 * and its pipelined wrapper call these methods.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using ADSResources = Daldalio.Adaxes.Resources.Strings;

namespace Daldalio.Adaxes.BusinessRules
{
    internal static class AdmBusinessRuleActionHelper
    {
        #region GetAction / SetAction

        public static IAdmAction GetAction(IAdmObject admBusinessRuleAction, string holderId)
        {
            // The object's directory class selects the action implementation. The client context
            // and the pipelined object are handed to the factory along with it.
            IAdmAction action = ActionFactory.Create(
                    ((IADs)admBusinessRuleAction).Class,
                    admBusinessRuleAction.ObjectInfo.ClientContext,
                    admBusinessRuleAction.Pipelined);

            DirectorySerializer serializer = new DirectorySerializer();
            serializer.Deserialize(action, admBusinessRuleAction);

            IHolderInfo actionHolderInfo = action as IHolderInfo;
            // Actions that don't implement IHolderInfo simply don't receive the id. This case is
            // not treated as an error.
            if (actionHolderInfo != null)
            {
                actionHolderInfo.HolderId = holderId;
            }

            return action;
        }

        public static void SetAction(IAdmObject admAction, IAdmAction admBusinessRuleAction)
        {
            // Only actions that implement IDirectorySerializable can be stored. Any other action
            // is refused before the directory object is touched.
            IDirectorySerializable serializable = admBusinessRuleAction as IDirectorySerializable;
            if (serializable == null)
            {
                // ERROR_DS_UNWILLING_TO_PERFORM
                throw new DirectoryComException(
                    ADSResources.ErrorSourceServiceDoesntSupportOperation,
                    ComHresult.FromWin32(8245)
                );
            }

            serializable.Serialize((IAdmTop) admAction);
        }

        #endregion GetAction / SetAction
    }
}
