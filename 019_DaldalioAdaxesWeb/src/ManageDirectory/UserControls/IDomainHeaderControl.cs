/*
 * Header for a domain object: text properties for the domain and forest functional levels and the
 * forest name, the managed-by path, and flags saying whether each level can be raised. Its bind
 * calls hand over the data used to raise the domain or forest level.
 */
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	public interface IDomainHeaderControl : ISimpleDirectoryObjectHeader
	{
	    bool CanRaiseDomainFunctionalLevel
	    {
	        get;
	        set;
	    }

	    bool CanRaiseForestFunctionalLevel
	    {
	        get;
	        set;
	    }

        string DomainFunctionalLevel
        {
            get;
            set;
        }

	    string Forest
	    {
	        get;
	        set;
	    }
        string ForestFunctionalLevel
	    {
	        get;
	        set;
	    }
	    
        Daldalio.Adaxes.Adsi.AdsPath ManagedByPath
        {
            get;
            set;
        }

        void DataBindRaiseDomainLevelInfo(RaiseDomainFunctionalLevelInfo dataSource);
        void DataBindRaiseForestLevelInfo(RaiseForestFunctionalLevelInfo dataSource);
	}
}
