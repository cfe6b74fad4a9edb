namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Tells whether a value is valid for an attribute syntax.
	/// </summary>
	public interface IValidator<T>
	{
		bool ValidateObject(T value);
	}
}
