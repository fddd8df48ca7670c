namespace SkyGlass.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Drops the last count characters, e.g. "a,b," with 1 gives "a,b". A count larger than
        /// the string throws.
        /// </summary>
        public static string RemoveLast(this string s, int count)
        {
            return s.Remove(s.Length - count);
        }
    }
}
