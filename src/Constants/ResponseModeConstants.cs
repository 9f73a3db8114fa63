/*
 * Names of response modes, each equal to its identifier through nameof: "Simulated" and "Manual".
 */
namespace SharedFrontend.Constants;

public static class ResponseModeConstants
{
    public const string Simulated = nameof(Simulated);
    public const string Manual = nameof(Manual);
}
