/*
 * Specializes the list box for directory objects. For a DirectoryObjectListBoxItem, the name
 * column gets a link to the item's NavigateUrl and the mail column gets a mailto link; other
 * columns and plain items fall back to the base rendering. Each such cell holds both a link and a
 * plain label with the same text, and one of the two is hidden depending on whether the link has a
 * target and the item is enabled. Client state is read back as the derived item type, and the root
 * element gains the directoryObjectListBox class after the base classes.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	[ClientScriptComponentType("Daldalio.Adaxes.DirectoryObjectListBox")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/DirectoryObjectListBox.js")]
	public class DirectoryObjectListBox : ListBox
	{
		private const string defaultCssClass = "directoryObjectListBox";
		private const string nameContainerCssClass = "directoryObjectListBox-nameContainer";
		private const string nameValueCssClass = "directoryObjectListBox-nameValue";
		private const string navigationLinkCssClass = "directoryObjectListBox-navigationLink";
		private const string nameExtensionCssClass = "directoryObjectListBox-nameExtension";
		private const string mailContainerCssClass = "directoryObjectListBox-mailContainer";
		private const string mailLinkCssClass = "directoryObjectListBox-mailLink";
		private const string mailValueCssClass = "directoryObjectListBox-mailValue";

		/// <summary>
		/// All arguments must be non-null. Dispatch is by exact column name, and only
		/// DirectoryObjectListBoxItem instances get the link rendering.
		/// </summary>
		protected override void PopulatePropertyValue(ListBoxTableCell cell, ListBoxItem item, string columnName)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (columnName == null)
			{
				throw new ArgumentNullException("columnName");
			}

			DirectoryObjectListBoxItem doListBoxItem = item as DirectoryObjectListBoxItem;

			if (doListBoxItem == null)
			{
				base.PopulatePropertyValue(cell, item, columnName);
				return;
			}

			if (StringComparer.Ordinal.Equals(columnName, NameColumnName))
			{
                PopulateNameCell(cell.Container, doListBoxItem);
            }
			else if (StringComparer.Ordinal.Equals(columnName, "mail"))
			{
                PopulateMailCell(cell.Container, doListBoxItem);
            }
			else
			{
				base.PopulatePropertyValue(cell, item, columnName);
			}
		}

		#region serialization helper methods

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		protected override void LoadClientState(string source)
		{
			// Deserializes the derived item type instead of ListBoxItem, so fields such as
			// NavigateUrl and the name extension are read back.
			DirectoryObjectListBoxItem[] itemArray = JavaScriptUtils.Deserialize<DirectoryObjectListBoxItem[]>(source);
			foreach (DirectoryObjectListBoxItem item in itemArray)
			{
				Items.Add(item);
			}
		}

		#endregion

		#region helper methods

		/// <summary>
		/// Builds a link and a plain label with the same HTML-encoded name text. They are followed
		/// by a name extension label that is always added but filled only when the item has an
		/// extension.
		/// </summary>
		private static void PopulateNameCell(
			Panel container,
			DirectoryObjectListBoxItem listBoxItem)
		{
			string nameValue = string.Empty;
			object propertyValue;
			if (listBoxItem.Properties.TryGetValue(NameColumnName, out propertyValue))
			{
				nameValue = ConvertValueToString(propertyValue);
			}

			HyperLink linkControl = new HyperLink();
			linkControl.NavigateUrl = listBoxItem.NavigateUrl;
			linkControl.CssClass = navigationLinkCssClass;
			container.Controls.Add(linkControl);

			PopulateValueContainer(linkControl, nameValue, nameValueCssClass);

			Label nameContainer = new Label();
			nameContainer.CssClass = nameContainerCssClass;
			container.Controls.Add(nameContainer);

			PopulateValueContainer(nameContainer, nameValue, nameValueCssClass);

			Label nameExtensionLabel = new Label();
			nameExtensionLabel.CssClass = nameExtensionCssClass;
			container.Controls.Add(nameExtensionLabel);
			if (!string.IsNullOrEmpty(listBoxItem.NameExtension))
			{
				nameExtensionLabel.Text = HttpUtility.HtmlEncode(listBoxItem.NameExtension);
			}
			if (!string.IsNullOrEmpty(listBoxItem.NameExtensionToolTip))
			{
				nameExtensionLabel.ToolTip = listBoxItem.NameExtensionToolTip;
			}

			// With no URL or a disabled item, the link is marked not client-visible and the plain
			// label stays. Otherwise the label is hidden with display:none.
			if (string.IsNullOrEmpty(listBoxItem.NavigateUrl) || !listBoxItem.Enabled)
			{
				linkControl.ClientVisible = false;
			}
			else
			{
				nameContainer.Style[HtmlTextWriterStyle.Display] = "none";
			}
		}

		private static void PopulateMailCell(
			Panel container,
			DirectoryObjectListBoxItem listBoxItem)
		{
			string mailValue = string.Empty;
			object propertyValue;
			if (listBoxItem.Properties.TryGetValue("mail", out propertyValue))
			{
				mailValue = ConvertValueToString(propertyValue);
			}

			HyperLink linkControl = new HyperLink();
			linkControl.CssClass = mailLinkCssClass;
			// The href is set only when there is a mail value. A bare link for an empty value is
			// still added and then hidden below.
			if (!string.IsNullOrEmpty(mailValue))
			{
				linkControl.NavigateUrl = "mailto:" + mailValue;
			}
			container.Controls.Add(linkControl);

			PopulateValueContainer(linkControl, mailValue, mailValueCssClass);

			Label mailContainer = new Label();
			mailContainer.CssClass = mailContainerCssClass;
			container.Controls.Add(mailContainer);

			PopulateValueContainer(mailContainer, mailValue, mailValueCssClass);

			if (string.IsNullOrEmpty(mailValue) || !listBoxItem.Enabled)
			{
				linkControl.ClientVisible = false;
			}
			else
			{
				mailContainer.Style[HtmlTextWriterStyle.Display] = "none";
			}
		}

		/// <summary>
		/// Appends an HTML-encoded label with the given class to any control. It is used for both
		/// the link variant and the label variant of a cell.
		/// </summary>
		private static void PopulateValueContainer(
			Control container,
			string valueString,
			string valueLabelCssClass)
		{
			Label valueLabel = new Label();
			container.Controls.Add(valueLabel);
			valueLabel.Text = HttpUtility.HtmlEncode(valueString);
			valueLabel.CssClass = valueLabelCssClass;
		}

		#endregion
	}
}
