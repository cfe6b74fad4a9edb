/*
 * Holds the forest-level logic shared by AdmCrossRefContainer and its pipelined counterpart.
 * Reading converts the RootDSE forest functionality of the object's server, and writing puts the
 * converted value into msDS-Behavior-Version.
 */
#nullable disable

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
    internal static class AdmCrossRefContainerHelper
    {
        public static ADM_FOREST_FUNCTIONAL_LEVEL_ENUM GetForestFunctionalLevel(IAdmTop obj)
        {
            return Utils.MsDsBehaviorVersionConverter.ConvertToForestFunctionalLevel(
                (Utils.MsDsBehaviorVersion)Directory.ServerInfoFactory
                    .GetOnPremiseServerInfo(((IAdmObject)obj).ObjectInfo.Path.Server).RootDse.ForestFunctionality);
        }

        public static void SetForestFunctionalLevel(IAdmTop obj, ADM_FOREST_FUNCTIONAL_LEVEL_ENUM level)
        {
            // The 2003 interim forest level is rejected before anything is written.
            if (level == ADM_FOREST_FUNCTIONAL_LEVEL_ENUM.ADM_FOREST_FUNCTIONAL_LEVEL_2003INTERIM)
            {
                // E_ADS_BAD_PARAMETER
                throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
            }

            ((IADs)obj).Put("msDS-Behavior-Version",
                (int)Utils.MsDsBehaviorVersionConverter.ConvertFromForestFunctionalLevel(level));
        }
    }
}
