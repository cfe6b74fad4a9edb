/*
 * Mutable model for a UserParameters directory value, with its properties grouped into regions by
 * settings area.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.Directory;

[Serializable]
public sealed class UserParametersDto
{
    #region Remote Control

    /// <summary>
    /// The default of 1 here, on AllowLogon and on the three client connection and printer flags
    /// applies when the JSON omits them, since the serializer sets only the properties present. The
    /// remaining integers default to 0.
    /// </summary>
    public int EnableRemoteControl { get; set; } = 1;

    #endregion

    #region TS Home Directory

    /// <summary>
    /// The four object-typed path and program properties are read and written by
    /// ObjectJsonConverter instead of the default object handling.
    /// </summary>
    [JsonConverter(typeof(ObjectJsonConverter))]
    public object HomeDirectory { get; set; }

    #endregion

    #region TS Home Path

    public string HomeDrive { get; set; }

    #endregion

    #region TS Initial Program

    [JsonConverter(typeof(ObjectJsonConverter))]
    public object InitialProgram { get; set; }

    #endregion

    #region Terminal Server Sessions

    public int AllowLogon { get; set; } = 1;

    #endregion

    #region TS Timeouts

    public int MaxConnectionTime { get; set; }

    public int MaxDisconnectionTime { get; set; }

    public int MaxIdleTime { get; set; }

    #endregion

    #region TS Profile

    [JsonConverter(typeof(ObjectJsonConverter))]
    public object ProfilePath { get; set; }

    #endregion

    #region TS Reconnection

    public int ReconnectionAction { get; set; }

    #endregion

    #region TS Terminal Services Client

    public int ConnectClientDrivesAtLogon { get; set; } = 1;

    public int ConnectClientPrintersAtLogon { get; set; } = 1;

    public int DefaultToMainPrinter { get; set; } = 1;

    #endregion

    #region TS User Environment

    [JsonConverter(typeof(ObjectJsonConverter))]
    public object WorkDirectory { get; set; }

    #endregion

    #region Terminal Services General

    public int BrokenConnectionAction { get; set; }

    #endregion
}
