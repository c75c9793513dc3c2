namespace QuaneniaSoftware.Windows.Input
{
    /// <summary>
    /// Specifies constants that define actions performed by the mouse wheel.
    /// </summary>
    public enum MouseWheelAction
    {
        /// <summary>
        /// No action.
        /// </summary>
        None = 0,

        /// <summary>
        /// The mouse wheel is turned with a positive delta.
        /// </summary>
        PositiveDelta = 1,

        /// <summary>
        /// The mouse wheel is turned with a negative delta.
        /// </summary>
        NegativeDelta = 2,

        /// <summary>
        /// The mouse wheel is turned either way.
        /// </summary>
        AnyDelta = 3,
    }
}
