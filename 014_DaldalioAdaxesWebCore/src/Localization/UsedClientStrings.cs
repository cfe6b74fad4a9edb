/*
 * Reads the list of client string groups once per process from the "UsedClientStrings.xml"
 * manifest resource of the resources assembly, and hands out the groups for a project. The XML has
 * a root element holding group elements with project, name and startIndex attributes, each holding
 * string elements with a key attribute. Any failure to load or parse gives an empty document,
 * which is cached like a real one, so every later call returns no groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Localization;

/// <summary>
/// One project group: its name, its start index and its non-empty keys in document order.
/// </summary>
public sealed class UsedClientStringGroup
{
    private readonly string name;
    private readonly int startIndex;
    private readonly string[] keys;

    public UsedClientStringGroup(string name, int startIndex, string[] keys)
    {
        ExceptionHelper.ThrowIfNull(keys, nameof(keys));

        this.name = name;
        this.startIndex = startIndex;
        this.keys = keys;
    }

    public string Name => name;

    public int StartIndex => startIndex;

    public string[] Keys => keys;
}

public static class UsedClientStrings
{
    private const string fileRelativePath = "UsedClientStrings.xml";
    private const string resourcesAssemblyName = "Daldalio.Adaxes.Web.Resources";

    /// <summary>
    /// Lazy defers reading until the first GetGroups call and runs ReadDocument at most once under
    /// its default thread-safe mode.
    /// </summary>
    private static readonly Lazy<UsedClientStringsDocument> document = new Lazy<UsedClientStringsDocument>(ReadDocument);

    public static IReadOnlyList<UsedClientStringGroup> GetGroups(string projectName)
    {
        return ReadGroups(document.Value, projectName);
    }

    private static UsedClientStringsDocument ReadDocument()
    {
        try
        {
            using (Stream stream = Assembly.Load(resourcesAssemblyName).GetManifestResourceStream(fileRelativePath)!)
            {
                return XmlSerializationHelper.DeserializeObjectByXmlSerializer<UsedClientStringsDocument>(stream);
            }
        }
        catch (Exception)
        {
            return new UsedClientStringsDocument();
        }
    }

    private static UsedClientStringGroup[] ReadGroups(UsedClientStringsDocument document, string projectName)
    {
        if (document.Groups == null || document.Groups.Length == 0)
        {
            return Array.Empty<UsedClientStringGroup>();
        }

        var result = new List<UsedClientStringGroup>(document.Groups.Length);
        foreach (var group in document.Groups)
        {
            // A null or empty project name selects the groups of every project; otherwise the
            // project names must match exactly, case included.
            if (string.IsNullOrEmpty(projectName) || StringComparer.Ordinal.Equals(group.ProjectName, projectName))
            {
                if (group.Strings != null && group.Strings.Length > 0)
                {
                    // Empty keys are dropped, and a group left without keys is skipped entirely.
                    string[] keys = group.Strings.Where(x => !string.IsNullOrEmpty(x.Key)).Select(x => x.Key).ToArray();
                    if (keys.Length > 0)
                    {
                        result.Add(new UsedClientStringGroup(group.Name, group.StartIndex, keys));
                    }
                }
            }
        }

        return result.ToArray();
    }

    [XmlRoot("root")]
    public class UsedClientStringsDocument
    {
        [XmlElement("group")]
        public UsedClientStringGroupElement[]? Groups { get; set; }
    }

    public class UsedClientStringGroupElement
    {
        [XmlAttribute("project")]
        public string? ProjectName { get; set; }

        [XmlAttribute("name")]
        public string? Name { get; set; }

        [XmlAttribute("startIndex")]
        public int StartIndex { get; set; }

        [XmlElement("string")]
        public UsedClientStringElement[]? Strings { get; set; }
    }

    public class UsedClientStringElement
    {
        [XmlAttribute("key")]
        public string? Key { get; set; }
    }
}
