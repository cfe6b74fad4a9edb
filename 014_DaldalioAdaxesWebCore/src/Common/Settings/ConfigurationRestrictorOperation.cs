// ReSharper disable once CheckNamespace
namespace Daldalio.Adaxes.Web.Core.Common.Settings;

/// <summary>
/// Restrictor operation that determines whether specified operation is allowed.
/// </summary>
public class ConfigurationRestrictorOperation : IConfigurationRestrictorOperation
{
	/// <summary>
	/// Only ever moves from false to true after construction, so a granted operation cannot be
	/// withdrawn on the same instance.
	/// </summary>
	private bool isAllowed;

	/// <summary>
	/// Initializes a new instance of the <see cref="ConfigurationRestrictorOperation"/> class.
	/// </summary>
	public ConfigurationRestrictorOperation()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ConfigurationRestrictorOperation"/> class.
	/// </summary>
	/// <param name="isAllowed">Specifies whether operation is allowed.</param>
	public ConfigurationRestrictorOperation(bool isAllowed)
	{
		this.isAllowed = isAllowed;
	}

	/// <summary>
	/// Gets a value indicating whether operation is allowed.
	/// </summary>
	public bool IsAllowed => isAllowed;
	
	/// <summary>
	/// Set <see cref="IsAllowed"/> as <c>true</c>.
	/// </summary>
	public void SetIsAllowed()
	{
		// One-way switch: there is no matching reset, so callers build a new instance to start
		// from denied.
		isAllowed = true;
	}
}
