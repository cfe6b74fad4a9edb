/*
 * Reference that holds a DN template string instead of a concrete key. Its reference type is
 * Template, and its ToString returns the raw template.
 */
using System;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory.DirectoryObjectReference
{
	[Serializable]
	public class TemplateDirectoryObjectReferenceDto : DirectoryObjectReferenceDto
	{
		private readonly string template;

		public TemplateDirectoryObjectReferenceDto(string template)
		{
			// A null or empty template is rejected, so every instance holds a usable string.
			ExceptionHelper.ThrowIfNullOrEmpty(template, nameof(template));

			this.template = template;
		}

		public override DirectoryObjectReferenceType ReferenceType => DirectoryObjectReferenceType.Template;

		public override DirectoryObjectReferenceDto Clone()
			=> new TemplateDirectoryObjectReferenceDto(template)
			{
				DisplayName = DisplayName,
			};

		public string Template => template;

		public override string ToString()
		{
			return this.template;
		}
	}
}
