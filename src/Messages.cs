/*
 * Groups string constants for pause reasons and release reasons, all lowercase and hyphenated
 * where they are multi-word.
 */
using System.Text.Json.Serialization;

namespace Vallaria.LlmProxy.Contracts;

public static class PauseReasons
{
    public const string User = "user";
    public const string ForeignGpuProcess = "foreign-gpu-process";
    public const string ForeignGpuLoad = "foreign-gpu-load";
    public const string OnBattery = "on-battery";
    public const string BackendDown = "backend-down";
}

public static class ReleaseReasons
{
    /// <summary>
    /// Uses the same text as the drain state strings elsewhere in these contracts.
    /// </summary>
    public const string Drain = "drain";
    public const string Pause = "pause";
    public const string Shutdown = "shutdown";
}
