/*
 * Abstract base shared by the parameter descriptions. It holds an id, name, display name, default
 * value, hint and help text, each fixed at construction, and a settable Warnings array. Subclasses
 * override Type with a constant ParameterType member and add their own settings.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public abstract class ParameterInfo
	{

		#region Properties

		public string ID
		{
			get
			{
				return id;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string DisplayName
		{
			get
			{
				return displayName;
			}
		}

		public object DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}

		public string Hint
		{
			get
			{
				return hint;
			}
		}

		public string HelpText
		{
			get
			{
				return helpText;
			}
		}

		/// <remarks>
		/// Can be null.
		/// </remarks>
		public string[] Warnings { get => warnings; set => warnings = value; }

		public abstract ParameterType Type { get; }

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Protected, so only subclasses create instances. No argument is validated, so any of
		/// these fields may be null.
		/// </summary>
		protected ParameterInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText)
		{
			this.id = id;

			this.name = name;
			this.displayName = displayName;
			this.defaultValue = defaultValue;
			this.hint = hint;
			this.helpText = helpText;
		}

		#endregion

		private readonly string id;

		private readonly string name;
		private readonly string displayName;
		private readonly object defaultValue;

		private readonly string hint;
		private readonly string helpText;

		/// <summary>
		/// The only field that can change after construction.
		/// </summary>
		private string[] warnings;
	}
}
