namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System;
	using System.Runtime.InteropServices;

	using Daldalio.Adaxes.Interop.Adsi.Utils;

	/// <summary>
	/// Provides access to various configuration queries.
	/// </summary>
	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("59D56402-6145-4476-803E-0590388C1D47")]
	public interface IAdmConfigurationQueries
	{
		/// <summary>
		/// Получить информацию о настроенных пользовательских командах (actions) по указанному критерию.
		/// </summary>
		///
		/// <value>
		/// Массив объектов, реализующих IAdmCustomActionSummary<a>[]</a>.
		/// </value>
		///
		/// <remarks>
		/// Не возвращает информацию by property command'ах. Для получения информации о настроенных
		/// by property command'ах используется <a>IAdmByPropertyCommandInfo</a>.
		/// </remarks>
		[return: MarshalAs(UnmanagedType.Struct)] object GetCustomCommandsInfo(bool onlyEnabledCommands);

		/// <summary>
		/// Retrieves effective property patterns (the unified property configuration) for the specified target object.
		/// </summary>
		/// <param name="targetObjectArg">The target object.</param>
		/// <returns>
		/// Array of objects of <see cref="IAdmEffectivePropertyPatterns"/> type.
		/// </returns>
		[return: MarshalAs(UnmanagedType.Struct)] object GetEffectivePropertyPatterns(IAdmTop targetObjectArg);

		/// <summary>
		/// Looks up the Property Assignment rules to determine all instances where property pattern should
		/// be applied for the given target objects.
		///
		/// Effective property patterns are returned for each target object.
		/// </summary>
		/// <param name="targetObjectPathsArg">
		/// The target object paths. [Out]
		/// </param>
		///
		/// <returns>
		/// Array of objects of <see cref="IAdmEffectivePropertyPatterns"/> type.
		/// </returns>
		[return: MarshalAs(UnmanagedType.Struct)] object GetEffectivePropertyPatternsEx(string[] targetObjectPathsArg);
	}

	/// <summary>
	/// Extends the base query interface rather than changing it, because a published dual interface
	/// keeps its layout and GUID; new members go into a further derived interface.
	/// </summary>
	public interface IAdmConfigurationQueries2 : IAdmConfigurationQueries
	{
		/// <summary>
		/// Tracker for changes to custom commands, so callers can react to edits without
		/// re-querying every command.
		/// </summary>
		IAdmDirectoryChangesTracker CustomCommandsChangesTracker { get; }

		/// <summary>
		/// Reports whether a web interface is configured; it takes no arguments, so the answer
		/// applies to the whole configuration.
		/// </summary>
		bool WebInterfaceSpecified();
	}

	/// <summary>
	/// Adds only the security roles tracker; existing clients bound to the earlier interfaces keep
	/// working unchanged.
	/// </summary>
	public interface IAdmConfigurationQueries3 : IAdmConfigurationQueries2
	{
		/// <summary>
		/// Tracker for changes to security roles, matching the custom commands tracker in the base
		/// interface.
		/// </summary>
		IAdmDirectoryChangesTracker SecurityRolesChangesTracker { get; }
	}
}
