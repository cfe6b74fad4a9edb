using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Contains information used to get requirements of a certain directory object.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	[Guid("42B2EE7E-9A24-4CB7-A3F0-8481DD19E1EC")]
	public class AdmDirectoryObjectRequirementsArgs : IAdmDirectoryObjectRequirementsArgs
	{
		/// <summary>
		/// Defines the name of the parameter in which property name is stored.
		/// </summary>
		public const string ParameterPropertyName = "propertyName";

		/// <summary>
		/// Defines the name of the parameter in which object type name is stored.
		/// </summary>
		public const string ParameterGroupType = "groupType";

		private DirectoryObjectRequirementsTarget target;
		private IReadOnlyList<AdsPath> objectPaths;
		private string objectType;
		/// <summary>
		/// Keys are matched case-insensitively, so "PropertyName" and "propertyName" address the
		/// same parameter.
		/// </summary>
		private Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Specifies the scope of the requirements query.
		/// </summary>
		public DirectoryObjectRequirementsTarget Target
		{
			get { return target; }
			set { target = value; }
		}

		/// <summary>
		/// COM callers see the paths as plain strings; each string is parsed into an AdsPath on set
		/// and formatted back on get. A null array stays null rather than becoming empty.
		/// </summary>
		string[] IAdmDirectoryObjectRequirementsArgs.ObjectPaths
		{
			get
			{
				var paths = this.objectPaths;
				return paths == null ? null : paths.Select(p => p.ToString()).ToArray();
			}
			set
			{
				if (value == null)
					this.objectPaths = null;
				else
					this.objectPaths = value.Select(v => new AdsPath(v)).ToArray();
			}
		}

		public string ObjectType
		{
			get { return objectType; }
			set { objectType = value; }
		}

		/// <summary>
		/// Setting a name that already exists replaces its value instead of throwing.
		/// </summary>
		public void SetParameter(string name, object value)
		{
			parameters[name] = value;
		}

		/// <summary>
		/// A missing name and a name stored with a null value both give null, so callers cannot
		/// tell them apart.
		/// </summary>
		public object GetParameter(string name)
		{
			object value;
			if (parameters.TryGetValue(name, out value))
				return value;

			return null;
		}

		/// <summary>
		/// Gets or sets the universal paths to objects in the domain. This only needs to be
		/// specified if requirements are queried for specific objects.
		/// </summary>
		/// <remarks>
		/// This is obsolete, use <see cref="Target"/> instead. This is used for legacy
		/// scenarios when a bunch of not null paths were specified for the DirectorySelector
		/// container targets.
		/// </remarks>
		public IReadOnlyList<AdsPath> ObjectPaths
		{
			get { return objectPaths; }
			set { objectPaths = value; }
		}
	}
}
