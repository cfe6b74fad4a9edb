/*
 * Configuration element that describes an object to create: a required type, converted from its
 * type name, plus optional key/value init parameters. The collection builds its elements with
 * CreateNewElement and keys each one by its Type object.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;

namespace Daldalio.Spml2Library.Configuration
{
	public class InitObjectElement : ConfigurationElement
	{
		[DebuggerStepThrough]
		public InitObjectElement()
			: base()
		{ }

		[ConfigurationProperty( "type", IsRequired = true )]
		[TypeConverter( typeof( TypeNameConverter ) )]
		public Type Type
		{
			[DebuggerStepThrough]
			get
			{
				return (Type)this[ "type" ];
			}

			[DebuggerStepThrough]
			set
			{
				this[ "type" ] = value;
			}
		}

		[ConfigurationProperty( "initParameters", IsRequired = false )]
		[ConfigurationCollection( typeof( KeyValueConfigurationCollection ) )]
		public KeyValueConfigurationCollection InitParameters
		{
			[DebuggerStepThrough]
			get
			{
				return (KeyValueConfigurationCollection)this[ "initParameters" ];
			}
		}
	}

	public class InitObjectElementCollection : ConfigurationElementCollection
	{
		[DebuggerStepThrough]
		public InitObjectElementCollection()
			: base()
		{ }

		[DebuggerStepThrough]
		protected override ConfigurationElement CreateNewElement()
		{
			return new InitObjectElement();
		}

		[DebuggerStepThrough]
		protected override object GetElementKey( ConfigurationElement element )
		{
			if (element == null)
			{
				throw new ArgumentNullException( "element" );
			}
			// The cast assumes the element is an InitObjectElement, as CreateNewElement produces.
			return ( (InitObjectElement)element ).Type;
		}

		public void Add( InitObjectElement element )
		{
			BaseAdd( element );
		}

		[DebuggerStepThrough]
		public void Clear()
		{
			BaseClear();
		}

		[DebuggerStepThrough]
		public void Remove( InitObjectElement element )
		{
			// BaseIndexOf confirms that this element instance is in the collection before removing
			// it by its Type key; otherwise nothing happens.
			if (BaseIndexOf( element ) >= 0)
			{
				BaseRemove( GetElementKey( element ) );
			}
		}
	}
}
