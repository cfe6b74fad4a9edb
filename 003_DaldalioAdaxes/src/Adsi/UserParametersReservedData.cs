/*
 * Abstract base for a reserved data block that writes itself through a UserParamsWriter.
 */
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
    abstract class UserParametersReservedData
    {
        public abstract void WriteData(UserParamsWriter writer);
    }
}
