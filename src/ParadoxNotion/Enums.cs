/*
 * Groups small option enums for mouse buttons, collision, trigger and mouse event kinds,
 * comparisons, arithmetic operations, play directions and press types.
 */
namespace ParadoxNotion
{
    public enum ButtonKeys
    {
        Left = 0,
        Right = 1,
        Middle = 2
    }

    public enum CollisionTypes
    {
        CollisionEnter = 0,
        CollisionExit = 1,
        CollisionStay = 2
    }

    /// <summary>
    /// Keeps only Failure and Success, with the same values 0 and 1 as the six-member Status.
    /// </summary>
    public enum CompactStatus
    {
        Failure = 0,
        Success = 1
    }

    /// <summary>
    /// Five comparison choices, from strict equality to inclusive greater-or-less checks.
    /// </summary>
    public enum CompareMethod
    {
        EqualTo = 0,
        GreaterThan = 1,
        LessThan = 2,
        GreaterOrEqualTo = 3,
        LessOrEqualTo = 4
    }

    public enum MouseClickEvent
    {
        MouseDown = 0,
        MouseUp = 1
    }

    public enum MouseInteractionTypes
    {
        MouseEnter = 0,
        MouseExit = 1,
        MouseOver = 2
    }

    public enum OperationMethod
    {
        Set = 0,
        Add = 1,
        Subtract = 2,
        Multiply = 3,
        Divide = 4
    }

    public enum PlayDirections
    {
        Forward = 0,
        Backward = 1,
        Toggle = 2
    }

    public enum PressTypes
    {
        Down = 0,
        Up = 1,
        Pressed = 2
    }

    public enum TriggerTypes
    {
        TriggerEnter = 0,
        TriggerExit = 1,
        TriggerStay = 2
    }
}
