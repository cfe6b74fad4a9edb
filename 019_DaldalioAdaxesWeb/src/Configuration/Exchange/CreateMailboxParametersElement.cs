/*
 * Holds the create-mailbox options as a configuration element: an alias, registered in code with a
 * default, and a target mailbox database, declared by attribute. Each option carries a use flag
 * and a hide-from-UI flag. Equals and GetHashCode give value equality over the same fields, and
 * count the database Id only when the select option is Specified. CopyTo writes every field into
 * another instance's existing child elements.
 */
using System;
using System.Configuration;

using Daldalio.Adaxes.Web.Configuration.Home.Base;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class CreateMailboxParametersElement : ConfigurationElement, IEquatable<CreateMailboxParametersElement>
    {
        public static readonly string AliasDefaultValue = "%username%";

        private const string aliasPropName = "alias";
        private const string targetDbElementName = "targetDB";

        /// <summary>
        /// Built per instance in the constructor; Alias reads and writes through this object rather
        /// than by name.
        /// </summary>
        private ConfigurationProperty aliasProp;

        public CreateMailboxParametersElement()
        {
            var aliasDefaultValue = new UseHideElement<string> { Value = AliasDefaultValue, HideFromUI = false, UseValue = false };
            // An alias absent from configuration falls back to this element, which has the default
            // value, UseValue false and HideFromUI false.
            aliasProp = new ConfigurationProperty(aliasPropName, typeof(UseHideElement<string>), aliasDefaultValue, ConfigurationPropertyOptions.None);
            // Must run before the Alias assignments below, because Alias looks the property up in
            // this collection.
            Properties.Add(aliasProp);

            Alias.Value = aliasDefaultValue.Value;
            Alias.UseValue = aliasDefaultValue.UseValue;
            Alias.HideFromUI = aliasDefaultValue.HideFromUI;
        }

        public bool Equals(CreateMailboxParametersElement other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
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
            // The Id counts only for the Specified option; for example, two elements that both
            // hold another option but different Ids are still equal.
            if ((StorageSelectOption.Specified == TargetDB.SelectOption) && TargetDB.Id != other.TargetDB.Id)
            {
                return false;
            }
            return true;
        }

        protected sealed override ConfigurationPropertyCollection Properties
        {
            get { return base.Properties; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Types must match exactly, so an instance of a derived class never equals an instance
            // of this class.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((CreateMailboxParametersElement)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same fields that Equals compares and includes Id only under Specified, so
            // equal elements get equal hash codes.
            int hashCode = Alias.UseValue.GetHashCode() ^ Alias.Value.GetHashCode() ^ Alias.HideFromUI.GetHashCode() ^ TargetDB.HideFromUI.GetHashCode()
                ^ TargetDB.SelectOption.GetHashCode() ^ TargetDB.UseValue.GetHashCode();
            if (StorageSelectOption.Specified == TargetDB.SelectOption)
            {
                hashCode ^= TargetDB.Id.GetHashCode();
            }
            return hashCode;
        }

        public UseHideElement<string> Alias
        {
            get { return (UseHideElement<string>)base[aliasProp]; }

            set { base[aliasProp] = value; }
        }

        [ConfigurationProperty(targetDbElementName, IsRequired = false)]
        public UseMailboxDBElement TargetDB
        {
            get { return base[targetDbElementName] as UseMailboxDBElement; }

            set { base[targetDbElementName] = value; }
        }

        public bool IsAllUIElementsAreHidden
        {
            get
            {
                // True only when both the alias and the target database are hidden.
                return Alias.HideFromUI && TargetDB.HideFromUI;   
            }
        }

        /// <summary>
        /// Writes into dst's existing Alias and TargetDB elements instead of replacing them, so
        /// both must be non-null on dst; the Id is copied whatever the select option.
        /// </summary>
        public void CopyTo(CreateMailboxParametersElement dst)
        {
            if (dst == null)
            {
                throw new ArgumentNullException("dst");
            }

            dst.Alias.UseValue = Alias.UseValue;
            dst.Alias.Value = Alias.Value;
            dst.Alias.HideFromUI = Alias.HideFromUI;

            dst.TargetDB.Id = TargetDB.Id;
            dst.TargetDB.UseValue = TargetDB.UseValue;
            dst.TargetDB.SelectOption = TargetDB.SelectOption;
            dst.TargetDB.HideFromUI = TargetDB.HideFromUI;
        }
    }
}
