/*
 * Start page contract: it binds managed forests, business unit containers and business units, and
 * carries a settable NoBusinessUnitMessage text.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public interface IDefaultPage : ISkeletonView
	{
		string NoBusinessUnitMessage { get; set; }

		void BindForests(ICollection<ManagedForest> forests);
		void BindBusinessUnitContainers(ICollection<DirectoryObjectInfo> containers);
		void BindBusinessUnits(ICollection<DirectoryObjectInfo> businessUnits);
	}
}
