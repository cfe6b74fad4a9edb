/*
 * Holds the create-mailbox settings: an alias with a default template and a target mailbox
 * database choice, each carrying use and hide-from-UI flags. Equality, hashing and CopyTo all read
 * the same fields, but equality and hashing treat the database Id as meaningful only when its
 * select option is Specified.
 */
using System;
using System.Configuration;

using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home.Base;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
	public class CreateMailboxParametersElement : ConfigurationElement, IEquatable<CreateMailboxParametersElement>
	{
		public static readonly string AliasDefaultValue = "%username%";

		private const string aliasPropName = "alias";
		private const string targetDbElementName = "targetDB";

		private ConfigurationProperty aliasProp;

		/// <summary>
		/// Alias is registered at run time with a default element built here. The default values
		/// are then written into the element the indexer returns, so a fresh instance reads Value
		/// %username% with both flags false.
		/// </summary>
		public CreateMailboxParametersElement()
		{
			var propAlliasDefault = new UseHideElement<string>
			{
				Value = AliasDefaultValue,
				HideFromUI = false,
				UseValue = false
			};

			aliasProp = new ConfigurationProperty(
				aliasPropName,
				typeof( UseHideElement<string> ),
				propAlliasDefault,
				ConfigurationPropertyOptions.None
			);

			Properties.Add( aliasProp );

			Alias.Value = propAlliasDefault.Value;
			Alias.UseValue = propAlliasDefault.UseValue;
			Alias.HideFromUI = propAlliasDefault.HideFromUI;
		}

		public bool Equals( CreateMailboxParametersElement other )
		{
			if (other == null)
			{
				return false;
			}

			// самоотношение
			if (object.ReferenceEquals( this, other ))
			{
				return true;
			}

			if (Alias.UseValue != other.Alias.UseValue)
			{
				return false;
			}

			if (Alias.Value != other.Alias.Value)
			{
				return false;
			}

			if (Alias.HideFromUI != other.Alias.HideFromUI)
			{
				return false;
			}

			if (TargetDB.UseValue != other.TargetDB.UseValue)
			{
				return false;
			}

			if (TargetDB.HideFromUI != other.TargetDB.HideFromUI)
			{
				return false;
			}

			if (TargetDB.SelectOption != other.TargetDB.SelectOption)
			{
				return false;
			}

			// The database Id only counts when the option is Specified; for any other option, two
			// elements with different Ids are still equal.
			if (StorageSelectOption.Specified == this.TargetDB.SelectOption)
			{
				if (TargetDB.Id != other.TargetDB.Id)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Sealed so that no derived class can replace the collection that the constructor adds
		/// aliasProp to.
		/// </summary>
		protected sealed override ConfigurationPropertyCollection Properties
		{
			get { return base.Properties; }
		}

		public override bool Equals( object obj )
		{
			if (obj == null)
			{
				return false;
			}

			// самоотношение
			if (object.ReferenceEquals( this, obj ))
			{
				return true;
			}

			// Разные типы не сравниваем
			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return Equals( (CreateMailboxParametersElement)obj );
		}

		public override int GetHashCode()
		{
			int propsValuesHash =
				Alias.UseValue.GetHashCode() ^
				Alias.Value.GetHashCode() ^
				Alias.HideFromUI.GetHashCode() ^

				TargetDB.HideFromUI.GetHashCode() ^
				TargetDB.SelectOption.GetHashCode() ^
				TargetDB.UseValue.GetHashCode();

			// Mirrors Equals: Id is mixed in only for Specified, so elements that Equals treats as
			// equal despite different Ids still hash alike.
			if (StorageSelectOption.Specified == this.TargetDB.SelectOption)
			{
				propsValuesHash ^= TargetDB.Id.GetHashCode();
			}

			return propsValuesHash;
		}

		public UseHideElement<string> Alias
		{
			get
			{
				return (UseHideElement<string>)this[aliasProp];
			}
			set
			{
				this[aliasProp] = value;
			}
		}

		[ConfigurationProperty( targetDbElementName, IsRequired = false )]
		public UseMailboxDBElement TargetDB
		{
			get
			{
				return this[targetDbElementName] as UseMailboxDBElement;
			}
			set
			{
				this[targetDbElementName] = value;
			}
		}

		/// <summary>
		/// True only when both the alias and the database choice are hidden from the UI.
		/// </summary>
		public bool IsAllUIElementsAreHidden
		{
			get
			{
				return Alias.HideFromUI &&
					TargetDB.HideFromUI;
			}
		}

		/// <summary>
		/// Copies values into dst's existing Alias and TargetDB elements instead of replacing them;
		/// Id is copied whatever the select option is.
		/// </summary>
		public void CopyTo( CreateMailboxParametersElement dst )
		{
			if (dst == null)
			{
				throw new ArgumentNullException( "dst" );
			}

			dst.Alias.UseValue			= Alias.UseValue;
			dst.Alias.Value				= Alias.Value;
			dst.Alias.HideFromUI		= Alias.HideFromUI;

			dst.TargetDB.Id				= TargetDB.Id;
			dst.TargetDB.UseValue		= TargetDB.UseValue;
			dst.TargetDB.SelectOption	= TargetDB.SelectOption;
			dst.TargetDB.HideFromUI		= TargetDB.HideFromUI;
		}
	}
}
