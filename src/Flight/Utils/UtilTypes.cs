/*
 * Declares a parameterless change-notification delegate and a three-stage request progress enum.
 */
namespace Flight.Utils
{
    public delegate void ContentsChangedDelegate();

    public enum RequestState
    {
        Waiting = 0,
        Reading = 1,
        Done = 2
    }
}
