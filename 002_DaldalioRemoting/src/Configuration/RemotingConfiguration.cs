/*
 * Reads a channel definition from an XML file by walking configuration, system.runtime.remoting,
 * application, channels and channel, then copying that channel element's attributes into a
 * ChannelElement. A missing level returns the configuration with Channel left null instead of
 * failing. DTDs, comments, processing instructions and whitespace are skipped by the reader.
 */
using System.Xml;

namespace Daldalio.Remoting.Configuration;

public class RemotingConfiguration
{
    public ChannelElement? Channel { get; set; }

    public static RemotingConfiguration ReadFrom(string filePath)
    {
        var settings = new XmlReaderSettings()
        {
            DtdProcessing = DtdProcessing.Ignore,
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            IgnoreWhitespace = true
        };

        var result = new RemotingConfiguration();

        using var reader = XmlReader.Create(filePath, settings);

        if (!reader.ReadToFollowing("configuration"))
        {
            return result;
        }

        if (!reader.ReadToDescendant("system.runtime.remoting"))
        {
            return result;
        }

        // Each ReadToDescendant moves into the element just found, so only the first channel under
        // the first channels element is read.
        if (reader.ReadToDescendant("application") && reader.ReadToDescendant("channels") &&
            reader.ReadToDescendant("channel"))
        {
            result.Channel = ReadChannel(reader);
        }

        return result;
    }

    private static ChannelElement ReadChannel(XmlReader reader)
    {
        var channelElement = new ChannelElement();

        if (reader.HasAttributes)
        {
            while (reader.MoveToNextAttribute())
            {
                var attrName = reader.Name;
                var attrValue = reader.Value;

                // The match is case-sensitive, so an attribute spelled Ref lands in Settings.
                if (StringComparer.Ordinal.Equals("ref", attrName))
                {
                    channelElement.Ref = attrValue;
                }
                else
                {
                    channelElement.Settings[attrName] = attrValue;
                }
            }
        }

        // Moves the reader from the last attribute back onto the channel element.
        reader.MoveToElement();

        return channelElement;
    }
}
