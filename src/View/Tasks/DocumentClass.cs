using System.Collections.Generic;

namespace Manager.View.Tasks
{
    /// <summary>
    /// Ящики документов Диадока: названия для списка и их классы
    /// </summary>
    public static class DocumentClass
    {
        /// <summary>
        /// Same order as GetClassesList: list index i names Classes[i]; an index outside 0..3
        /// throws.
        /// </summary>
        private static readonly string[] Classes = { "Inbound", "Outbound", "Internal", "Deleted" };

        public static List<string> GetClassesList()
        {
            return new List<string> { "Входящие", "Исходящие", "Внутренние", "Удалённые" };
        }

        public static string GetClass(int i)
        {
            return Classes[i];
        }
    }
}
