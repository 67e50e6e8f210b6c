/*
 * Names four SDK lifecycle stages, valued 0 to 3, from not initialized to ready.
 */
namespace Flight
{
    public enum SDKState
    {
        NotInitialized = 0,
        Initializing = 1,
        Initialized = 2,
        Ready = 3
    }
}
