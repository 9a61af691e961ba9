/*
 * Turns an int status into a Russian label; 0 and 1 are distinct, all other values share the
 * default.
 */
namespace Manager.Model
{
    public static class StringStatusExtention
    {
        public static string ToStringStatus(this int i)
        {
            switch (i)
            {
                case 0: return "Новая заявка";
                case 1: return "В работе";
                default: return "В архиве";
            }
        }
    }
}
