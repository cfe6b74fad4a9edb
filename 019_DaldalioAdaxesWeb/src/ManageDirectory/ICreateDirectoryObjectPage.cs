/*
 * Object page contract for creation, exposing the new object's type as a read-only string.
 */
using System;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public interface ICreateDirectoryObjectPage : IDirectoryObjectPage
	{
		String NewObjectType
		{
			get;
		}

	}
}
