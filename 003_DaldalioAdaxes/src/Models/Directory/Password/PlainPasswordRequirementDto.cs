/*
 * Password requirement that carries only a type, fixed at construction; the factory uses it for
 * PasswordRequired.
 */
using System;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory.Password
{
	[Serializable]
	public class PlainPasswordRequirementDto : PasswordRequirementDto
	{
		private readonly PasswordRequirementType type;

		public PlainPasswordRequirementDto(PasswordRequirementType type)
		{
			this.type = type;
		}

		public override PasswordRequirementType Type
		{
			get { return this.type; }
		}
	}
}
