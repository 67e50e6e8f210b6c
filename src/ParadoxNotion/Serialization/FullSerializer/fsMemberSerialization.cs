/*
 * Names three member serialization policies: opt-in, opt-out and default.
 */
namespace ParadoxNotion.Serialization.FullSerializer
{
    public enum fsMemberSerialization
    {
        OptIn = 0,
        OptOut = 1,
        Default = 2
    }
}
