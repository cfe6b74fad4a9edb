/*
 * How a property value is applied: Replace 0, Append 1, Delete 2.
 */
namespace Daldalio.Adaxes.Models.Directory
{
	public enum DirectoryPropertyOperationType // ADM_PROPERTYOPERATION_ENUM
	{
		Replace = 0,
		Append,
		Delete,
	}
}
