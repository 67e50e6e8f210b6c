/*
 * Lists six execution result codes: failure, success, running, resting, error and optional.
 */
namespace NodeCanvas
{
    public enum Status
    {
        Failure = 0,
        Success = 1,
        Running = 2,
        Resting = 3,
        Error = 4,
        Optional = 5
    }
}
