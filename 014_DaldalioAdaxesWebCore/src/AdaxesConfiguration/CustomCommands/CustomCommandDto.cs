/*
 * Immutable description of a custom command: its id, name, description, icon index, disabled flag,
 * confirmation text, the object types it applies to, and its parameter definitions. The
 * constructor sets every value once, and read-only properties expose them. The two arrays are
 * wrapped in ReadOnlyCollection, so callers cannot add or remove items through the properties.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters;
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands
{
	public class CustomCommandDto
	{
		public CustomCommandDto(
			Guid id,
			string name,
			string description,
			int iconIndex,
			bool disabled,
			string confirmation,
			string[] objectTypes,
			ParameterInfo[] parameters)
		{
			this.id = id;
			this.name = name;
			this.description = description;
			this.iconIndex = iconIndex;
			this.disabled = disabled;
			this.confirmation = confirmation;
			// A null array becomes an empty collection, so ObjectTypes and Parameters are never
			// null. The wrapper is a view over the array that was passed in, so later changes the
			// caller makes to that array still show through.
			this.objectTypes = new ReadOnlyCollection<string>(objectTypes ?? Array.Empty<string>());
			this.parameters = new ReadOnlyCollection<ParameterInfo>(parameters ?? Array.Empty<ParameterInfo>());
		}

		#region Properties

		public Guid Id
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

		public string Description
		{
			get
			{
				return description;
			}
		}

		public int IconIndex
		{
			get
			{
				return iconIndex;
			}
		}


		public bool Disabled
		{
			get
			{
				return disabled;
			}
		}

		public string Confirmation
		{
			get
			{
				return confirmation;
			}
		}

		public ReadOnlyCollection<string> ObjectTypes
		{
			get
			{
				return objectTypes;
			}
		}


		public ReadOnlyCollection<ParameterInfo> Parameters
		{
			get
			{
				return parameters;
			}
		}
		#endregion

		#region Fields

		private readonly Guid id;
		private readonly string name;
		private readonly string description;
		private readonly int iconIndex;

		private readonly bool disabled;
		private readonly string confirmation;
		private readonly ReadOnlyCollection<string> objectTypes;

		private readonly ReadOnlyCollection<ParameterInfo> parameters;

		#endregion
	}
}
