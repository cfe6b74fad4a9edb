/*
 * Declares two asynchronous overloads, one for property modifications and one for plain values,
 * each returning an array of the DTO type it receives.
 */
namespace Daldalio.Adaxes.Web.App.Directory
{
	using System.Threading.Tasks;
	using Models.Directory;

	public interface IDirectoryPropertyModificationPreparer
	{
		Task<DirectoryPropertyModificationDto[]> PrepareAsync(DirectoryPropertyModificationDto[] modifications);
		Task<DirectoryValueDto[]> PrepareAsync(DirectoryValueDto[] values);
	}
}
