namespace QuaneniaSoftware.Properties
{
    /// <summary>
    /// Holds the library's localizable strings.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Gets the message for a gesture that is not of the expected type, formatted with that type.
        /// </summary>
        internal static string SpecificGestureTypeExpected
        {
            get { return "The gesture must be of type {0}."; }
        }
    }
}
