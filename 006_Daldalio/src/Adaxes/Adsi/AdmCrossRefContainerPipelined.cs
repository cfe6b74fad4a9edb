#nullable enable

using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Pipelined counterpart of <see cref="AdmCrossRefContainer"/>.
    /// </summary>
    [ComVisible(true)]
    public class AdmCrossRefContainerPipelined : AdmContainerPipelined,
        IAdmCrossRefContainer, IAdmTop, IADs
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AdmCrossRefContainerPipelined class.
        /// </summary>
        /// <param name="nonPipelinedObject">Non-pipelined object corresponding to the current
        /// pipelined object.</param>
        public AdmCrossRefContainerPipelined(AdmCrossRefContainer nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        #endregion Constructors


        #region IAdmCrossRefContainer Members

        #region IAdmCrossRefContainer Properties

        /// <summary>
        /// Property ForestFunctionalLevel (read/write).
        /// See IAdmCrossRefContainer interface documentation for details.
        /// </summary>
        public ADM_FOREST_FUNCTIONAL_LEVEL_ENUM ForestFunctionalLevel
        {
            get
            {
                // Reads and writes go through the same helper as the non-pipelined object, so the
                // pipelined getter and setter behave the same way.
                return AdmCrossRefContainerHelper.GetForestFunctionalLevel(obj: this);
            }
            set
            {
                AdmCrossRefContainerHelper.SetForestFunctionalLevel(obj: this, level: value);
            }
        }

        #endregion IAdmCrossRefContainer Properties

        #region IAdmCrossRefContainer Methods

        /// <summary>
        /// CanRaiseForestFunctionalLevel method.
        /// See IAdmCrossRefContainer interface documentation for details.
        /// </summary>
        public bool CanRaiseForestFunctionalLevel(out ADM_FOREST_FUNCTIONAL_LEVEL_ENUM maxLevelArg,
            out object notAppropriateDCs, out object ntMixedModeDomains,
            out object win2003InterimDomains)
        {
            // The check runs on the non-pipelined object and is not sent through the command
            // pipeline.
            return ((IAdmCrossRefContainer)NonPipelinedObject).CanRaiseForestFunctionalLevel(
                out maxLevelArg, out notAppropriateDCs, out ntMixedModeDomains,
                out win2003InterimDomains);
        }

        #endregion IAdmCrossRefContainer Methods

        #endregion IAdmCrossRefContainer Members
    }
}
