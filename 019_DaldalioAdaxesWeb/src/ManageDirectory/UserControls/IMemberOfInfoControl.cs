using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Search;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Interface of the control implementing the User Groups and Group Members view.
	/// </summary>
	public interface IMemberOfInfoControl : IMembershipInfoControl
	{
		/// <summary>
		/// Gets the scope of searched groups.
		/// </summary>
		SearchGroupScopes GroupScope
		{
			// Both filters are exposed read-only, so the control decides which scope is searched.
			get;
		}

		/// <summary>
		/// Gets the type of searched groups.
		/// </summary>
		SearchGroupTypes GroupType
		{
			// Combined with the scope to narrow the listed groups.
			get;
		}
	}
}
