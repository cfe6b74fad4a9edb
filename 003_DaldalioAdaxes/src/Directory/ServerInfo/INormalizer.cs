namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Brings a value of an attribute syntax to its normal form, the form values are compared in.
	/// </summary>
	public interface INormalizer<T>
	{
		T NormalizeObject(T value);
	}
}
