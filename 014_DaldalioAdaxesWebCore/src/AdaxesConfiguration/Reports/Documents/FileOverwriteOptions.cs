/*
 * Three choices for saving a file whose name is already taken: do not save, overwrite it, or
 * increment the filename.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Documents
{
	public enum FileOverwriteOptions
	{
		DontSave,
		Overwrite,
		IncrementFilename
	}
}
