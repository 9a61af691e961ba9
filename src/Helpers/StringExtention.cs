/*
 * Adds a check treating null or whitespace-only strings as empty.
 */
namespace Manager.Model
{
    public static class StringExtention
    {
        public static bool IsNullOrEmpty(this string str)
        {
            return (str == null || str.Trim() == string.Empty);
        }
    }
}
