using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	public class PropertyPatternItem
	{
		///<summary>Constructs a new instance of the <see cref="PropertyPatternItem"/> class.</summary>
		///<param name="propertyPatternDisplayName">The display name of the property pattern.</param>
		///<exception cref="System.ArgumentException">The <paramref name="propertyPatternDisplayName"/> is null or empty.</exception>
		public PropertyPatternItem(string propertyPatternDisplayName)
		{
			// Starts with the one pattern that created this item; merging adds further names.
			ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

			propertyPatternDisplayNames = new List<string>();
			propertyPatternDisplayNames.Add(propertyPatternDisplayName);
			// NONE is the starting mode; the merger replaces it with the first other mode it
			// meets.
			propertyInfoMode = ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE;
		}

		public PropertyPatternItem(IEnumerable<string> propertyPatternDisplayNames, bool isPropertyRequired, object defaultValue,
			IEnumerable<PropertyPatternConstraintInfo> constraints, string hint, ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode, string customHelpText)
		{
			if (propertyPatternDisplayNames == null)
			{
				throw new ArgumentNullException("propertyPatternDisplayNames");
			}

			// The names are copied, so later changes to the caller's sequence do not affect this
			// item.
			this.propertyPatternDisplayNames = new List<string>(propertyPatternDisplayNames);
			
			this.isPropertyRequired = isPropertyRequired;
			this.defaultValue = defaultValue;
			if (constraints != null)
			{
				// A null sequence leaves the list empty; the Constraints getter creates it on
				// first access.
				this.constraints = new List<PropertyPatternConstraintInfo>(constraints);
			}
			this.hint = hint;
			this.propertyInfoMode = propertyInfoMode;
			this.customHelpText = customHelpText;
		}


		/// <summary>
		/// Gets or sets a value indicating whether this instance is property required.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is property required; otherwise, <c>false</c>.
		/// </value>
		public bool IsPropertyRequired
		{
			get { return isPropertyRequired; }
			set { isPropertyRequired = value; }
		}
		private bool isPropertyRequired;

		///<summary>Gets or sets the default value.</summary>
		///<value>An object that represents the default property value.</value>
		public object DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}
		private object defaultValue;

		///<summary>Gets the property pattern constraints.</summary>
		///<value>A list of <see cref="PropertyPatternConstraintInfo" /> objects.</value>
		public IList<PropertyPatternConstraintInfo> Constraints
		{
			get
			{
				// Created on demand, so Constraints is never null, even after the second
				// constructor gets null constraints.
				if (constraints == null)
				{
					constraints = new List<PropertyPatternConstraintInfo>();
				}
				return constraints;
			}
		}
		private List<PropertyPatternConstraintInfo> constraints;

		///<summary>Gets the list of display names of the property patterns related to this property.</summary>
		///<value>A list of display names of the property patterns related to this property.</value>
		public IList<string> PropertyPatternDisplayNames
		{
			get
			{
				return propertyPatternDisplayNames;
			}
		}
		private List<string> propertyPatternDisplayNames;

		///<summary>Gets or sets hint.</summary>
		///<value>The hint value.</value>
		public string Hint
		{
			get { return hint; }
			set { hint = value; }
		}
		private string hint;

		///<summary>Gets or sets the property info mode.</summary>
		///<value>The property info mode. Indicates how the help text must be shown for the property.</value>
		public ADM_PROPERTYPATTERNINFOMODE_ENUM PropertyInfoMode
		{
			get { return propertyInfoMode; }
			set { propertyInfoMode = value; }
		}
		private ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode;

		///<summary>Gets or sets the text of the property help.</summary>
		///<value>The help text.</value>
		public string CustomHelpText
		{
			get { return customHelpText; }
			set { customHelpText = value; }
		}
		private string customHelpText;
	}
}
