namespace WPM
{
    /// <summary>
    /// A string-like object with no premature allocation overhead.
    /// </summary>
    public struct StringSpan
    {
        /// <summary>
        /// Marks a slice of a separate string by offset and character count, so no substring is
        /// allocated until one is needed.
        /// </summary>
        public int start;
        public int length;
    }
}
