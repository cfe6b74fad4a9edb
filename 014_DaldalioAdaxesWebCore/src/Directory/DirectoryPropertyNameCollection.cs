/*
 * String collection of property names, built from comma-separated text by the attached type
 * converter.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	[TypeConverter(typeof(DirectoryPropertyNameCollectionTypeConverter))]
	public class DirectoryPropertyNameCollection : Collection<string>
	{
		public DirectoryPropertyNameCollection() :
				base()
		{
		}
	}
}
