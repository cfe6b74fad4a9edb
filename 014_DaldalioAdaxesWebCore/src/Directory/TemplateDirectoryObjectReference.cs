/*
 * Directory object reference held as a non-empty template string rather than a resolved object. It
 * carries no referenced-object info, and both ToString and Template return the template text.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	public class TemplateDirectoryObjectReference : DirectoryObjectReference
	{
		private readonly string template;

		public TemplateDirectoryObjectReference(string template)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(template, "template");

			this.template = template;
		}

		public override DirectoryObjectReferenceReferencedObjectInfo RefObjectInfo
		{
			get { return null; }
		}

		public override DirectoryObjectReferenceType ReferenceType
		{
			get { return DirectoryObjectReferenceType.Template; }
		}

		public override string ToString()
		{
			return template;
		}

		public string Template
		{
			get { return template; }
		}
	}
}
