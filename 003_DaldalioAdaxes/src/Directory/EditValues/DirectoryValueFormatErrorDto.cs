/*
 * Result of formatting one directory value: an error id plus optional data and a message. JSON
 * output omits the data and message when they are null.
 */
namespace Daldalio.Adaxes.Directory.EditValues
{
    using System;
    using System.Text.Json.Serialization;

    [Serializable]
    public class DirectoryValueFormatErrorDto
    {
        public DirectoryValueFormatErrorId Id { get; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public object? Data { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string? Message { get; set; }

        public DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId id)
        {
            Id = id;
        }

        /// <summary>
        /// Shared success instance. Data and Message stay settable, so a change made through any
        /// reference is seen by every user.
        /// </summary>
        public static readonly DirectoryValueFormatErrorDto Ok = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.Ok);
    }
}
