/*
 * Extends the simple directory object header, which already supplies name, description, icon and
 * DisplayObject, with domain and forest functional levels, raise permissions and a managed-by
 * path.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public interface IDomainHeaderControl : ISimpleDirectoryObjectHeader
    {
        /// <summary>
        /// Set apart from the level strings, so a level can be shown without its raise option.
        /// </summary>
        bool CanRaiseDomainFunctionalLevel { get; set; }
        bool CanRaiseForestFunctionalLevel { get; set; }
        string DomainFunctionalLevel { get; set; }
        string Forest { get; set; }
        string ForestFunctionalLevel { get; set; }
        AdsPath ManagedByPath { get; set; }

        void DataBindRaiseDomainLevelInfo( RaiseDomainFunctionalLevelInfo dataSource );
        void DataBindRaiseForestLevelInfo( RaiseForestFunctionalLevelInfo dataSource );
        void Reload();
    }
}
