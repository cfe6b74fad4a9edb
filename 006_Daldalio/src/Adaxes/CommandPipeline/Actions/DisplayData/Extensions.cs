/*
 * Flattens an operation's display data, a primary item plus titled groups of detail items, into
 * either plain text or an XML message string. Both methods return only the primary item when there
 * are no details, and fall back to "not available" when that item is empty. Detail items with
 * empty Xml are skipped, and separators are placed only between items that are actually written.
 */
#nullable enable
using System.Text;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

internal static class Extensions
{
    /// <summary>
    /// The first detail item follows the primary item directly with no separator, and later ones
    /// are separated by the formatter's separator across group boundaries.
    /// </summary>
    public static string ToOperationName(this OperationDisplayDataDto displayData, OperationNameFormatter formatter)
    {
        if (displayData.DetailItems == null || displayData.DetailItems.Length == 0)
        {
            return string.IsNullOrEmpty(displayData.PrimaryItem.Xml) ? Strings.NotAvailable : displayData.PrimaryItem.Xml;
        }

        var sb = new StringBuilder();
        sb.Append(displayData.PrimaryItem.Xml);
        bool isDetailItemAdded = false;
        foreach (var itemGroup in displayData.DetailItems)
        {
            if (itemGroup.Items == null)
            {
                continue;
            }

            foreach (var item in itemGroup.Items)
            {
                if (!string.IsNullOrEmpty(item.Xml))
                {
                    if (isDetailItemAdded)
                    {
                        sb.Append(formatter.GetSeparator());
                    }
                    sb.Append(item.Xml);
                    isDetailItemAdded = true;
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// With detailsInAdditionalData, each group's items are joined by the formatter separator
    /// inside an additionalData element, and titled groups are wrapped by
    /// EncloseAdditionalDataGroup. Otherwise every item from every group is flattened after the
    /// primary item with ", " between them.
    /// </summary>
    public static string ToOperationNameXml(this OperationDisplayDataDto displayData, OperationNameFormatter formatter, bool detailsInAdditionalData)
    {
        if (displayData.DetailItems == null || displayData.DetailItems.Length == 0)
        {
            // The no-details result is only the enclosed operation name, not wrapped in a message
            // element.
            return string.IsNullOrEmpty(displayData.PrimaryItem.Xml) ?
                formatter.EncloseOperationName(Strings.NotAvailable) : formatter.EncloseOperationName(displayData.PrimaryItem.Xml);
        }

        var sb = new StringBuilder();

        sb.Append("<message xmlns=\"http://daldalio.com/adaxes\">");
        if (detailsInAdditionalData)
        {
            sb.Append(displayData.PrimaryItem.Xml);
            sb.Append("<additionalData>");

            foreach (var itemGroup in displayData.DetailItems)
            {
                if (itemGroup.Items == null || itemGroup.Items.Length == 0)
                {
                    continue;
                }

                var textSb = new StringBuilder();
                foreach (var item in itemGroup.Items)
                {
                    if (!string.IsNullOrEmpty(item.Xml))
                    {
                        if (textSb.Length != 0)
                        {
                            textSb.Append(formatter.GetSeparator());
                        }
                        textSb.Append(item.Xml);
                    }
                }
                // Untitled groups are appended raw, with no separator between them and adjacent
                // groups.
                if (string.IsNullOrEmpty(itemGroup.Title))
                {
                    sb.Append(textSb);
                }
                else
                {
                    sb.Append(formatter.EncloseAdditionalDataGroup(itemGroup.Title, textSb.ToString()));
                }
            }

            sb.Append("</additionalData>");
        }
        else
        {
            sb.Append(displayData.PrimaryItem.Xml);
            bool isDetailItemAdded = false;

            foreach (var itemGroup in displayData.DetailItems)
            {
                if (itemGroup.Items == null || itemGroup.Items.Length == 0)
                {
                    continue;
                }

                foreach (var item in itemGroup.Items)
                {
                    if (!string.IsNullOrEmpty(item.Xml))
                    {
                        if (isDetailItemAdded)
                        {
                            sb.Append(", ");
                        }
                        sb.Append(item.Xml);
                        isDetailItemAdded = true;
                    }
                }
            }
        }
        sb.Append("</message>");
        return sb.ToString();
    }
}
