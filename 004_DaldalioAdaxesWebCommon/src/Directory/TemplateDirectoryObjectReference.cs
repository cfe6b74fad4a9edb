using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// A reference given by a template string rather than by a concrete directory object.
	/// </summary>
	public class TemplateDirectoryObjectReference : DirectoryObjectReference
	{
		public TemplateDirectoryObjectReference(string template)
		{
			// Null or empty templates are rejected, so ToString and Template never return an empty
			// value.
			ExceptionHelper.ThrowIfNullOrEmpty(template, "template");
			this.template = template;
		}

		public override DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo
		{
			// A template does not point at an existing object, so no referenced object info is
			// available.
			get { return null; }
		}

		public override DirectoryObjectReferenceType ReferenceType
		{
			get { return DirectoryObjectReferenceType.Template; }
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return this.template;
		}

		public string Template { get { return template; } }
		private string template;
	}
}
