using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;

namespace Daldalio.Adaxes.Web.Common.Configuration.Conditions
{
	/// <summary>
	/// Represents selection criteria that specify who is permitted to sign in the Web UI.
	/// </summary>
	public abstract class WebUISignInCondition
	{
		/// <summary>
		/// Creates an instance of the <see cref="WebUISignInCondition"/> class.
		/// </summary>
		/// <param name="id">The ID of the condition.</param>
		protected WebUISignInCondition(string id)
		{
			// The ID is only stored; nothing in this class checks it for null, emptiness or
			// uniqueness.
			this.id = id;
		}

		/// <summary>
		/// When overridden in a derived class, returns the type of the condition.
		/// </summary>
		public abstract ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType { get; }

		/// <summary>
		/// Returns the ID of the condition.
		/// </summary>
		public string Id
		{
			get { return id; }
		}

		private string id;
	}
}
