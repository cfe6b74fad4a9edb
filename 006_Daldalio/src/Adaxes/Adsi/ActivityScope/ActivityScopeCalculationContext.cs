namespace Daldalio.Adaxes.Adsi.ActivityScope
{
	/// <summary>
	/// Context that is provided when activity scopes are calculated.
	/// Holds state objects required for an operation.
	/// </summary>
	internal class ActivityScopeCalculationContext
	{
		public ActivityScopeCalculationContext(ScopeCache cache, IActivityScopeItemBaseObjectCache baseObjectCache)
		{
			this.cache = cache;
			this.baseObjectCache = baseObjectCache;
		}

		public ScopeCache Cache => this.cache;

		public IActivityScopeItemBaseObjectCache BaseObjectCache => this.baseObjectCache;

		/// <summary>
		/// Shared default with no caches; members reading Cache or BaseObjectCache must handle
		/// null.
		/// </summary>
		internal static readonly ActivityScopeCalculationContext Default =
			new(cache: null, baseObjectCache: null);

		private readonly ScopeCache cache;
		private readonly IActivityScopeItemBaseObjectCache baseObjectCache;
	}
}
