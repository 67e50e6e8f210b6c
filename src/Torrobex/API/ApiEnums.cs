/*
 * Lists API call outcomes, mystery box response flags and verification results.
 */
namespace Torrobex.API
{
    public enum ApiResponse
    {
        Success = 0,
        Failed = 1,
        SessionInvalid = 2,
        AccessTokenInvalid = 3,
        GatewayTimeout = 4,
        ServerMaintenance = 5,
        IncompatibleVersion = 6
    }

    /// <summary>
    /// Flags enum: Real (1) and Subbed (2) are separate bits, so a value of 3 sets both.
    /// </summary>
    [System.FlagsAttribute]
    public enum MysteryBoxResponse
    {
        None = 0,
        Real = 1,
        Subbed = 2
    }

    public enum VerifyResponse
    {
        Valid = 0,
        Invalid = 1,
        None = 2
    }
}
