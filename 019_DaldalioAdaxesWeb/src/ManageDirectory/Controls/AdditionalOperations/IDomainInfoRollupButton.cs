using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.AdditionalOperations
{
	/// <summary>
	/// Represents a rollup control that is capable of displaying forest and domain
	/// information.
	/// </summary>
	public interface IDomainInfoRollupButton : IRollupButton
	{
		/// <summary>
		/// Gets a label that is designed to display forest name.
		/// </summary>
		ILabel ForestLabel { get; }

		/// <summary>
		/// Gets a label that is designed to display current domain functional level.
		/// </summary>
		ILabel DomainFunctionalLevelLabel { get; }

		/// <summary>
		/// Gets a label that is designed to display forest functional level.
		/// </summary>
		ILabel ForestFunctionalLevelLabel { get; }

		/// <summary>
		/// Gets a link that is designed to display a "Managed by" information.
		/// </summary>
		IHyperLink ManagedByLink { get; }
	}
}
