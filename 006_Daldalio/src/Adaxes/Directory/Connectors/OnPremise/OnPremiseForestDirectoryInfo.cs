/*
 * Carries a forest name, passed to the ForestDirectoryInfo base, together with on-premise
 * infrastructure details that are set once at construction and only read afterwards.
 */
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
    internal class OnPremiseForestDirectoryInfo : ForestDirectoryInfo
    {
        private readonly OnPremiseForestInfrastructureInfo infrastructureInfo;


        public OnPremiseForestDirectoryInfo(string forestName,
                                            OnPremiseForestInfrastructureInfo infrastructureInfo)
            : base(forestName)
        {
            // Stored without a null check, so the property returns exactly what the caller passed.
            this.infrastructureInfo = infrastructureInfo;
        }


        public OnPremiseForestInfrastructureInfo InfrastructureInfo
        {
            get
            {
                return infrastructureInfo;
            }
        }
    }
}
