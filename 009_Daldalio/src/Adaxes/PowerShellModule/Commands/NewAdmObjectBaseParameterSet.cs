/*
 * Collects property values for the new-object cmdlets' dynamic parameters. It skips null values
 * and empty strings before handing entries to the base dictionary. Name and OtherAttributes are
 * kept in plain fields outside that dictionary.
 */
using System;
using System.Collections;

using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
	public class NewAdmObjectBaseParameterSet : PropertyParameterSet
	{
		string name;
		Hashtable otherAttributes;

		/// <summary>
		/// Arguments are checked first, so an empty property name or a null dictionary throws even
		/// when the value would be skipped. For example, null or "" adds nothing, while 0 or $false
		/// are kept.
		/// </summary>
		protected override void AddItemToProperties(
			string propertyName, 
			object value, 
			IDictionary<string, object> dictionary)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (dictionary == null)
			{
				throw new ArgumentNullException("dictionary");
			}

			if (value == null)
			{
				return;
			}

			string valueString = value as string;
			
			if (valueString != null && String.IsNullOrEmpty(valueString))
			{
				return;
			}

			base.AddItemToProperties(propertyName, value, dictionary);
		}

		public virtual string Name
		{
			get 
			{ 
				return name;
			}
			set 
			{
				name = value;
			}
		}

		[ValidateNotNullOrEmpty()]		
		[Parameter]
		public Hashtable OtherAttributes
		{
			get 
			{
				return otherAttributes; 
			}
			set 
			{
				BaseCommand.ValidateParameter(value, "OtherAttributes");
				otherAttributes = value;
			}
		}
	}
}
