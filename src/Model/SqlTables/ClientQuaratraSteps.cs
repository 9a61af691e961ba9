using ServiceStack.DataAnnotations;

namespace Manager.Model.SqlTables
{
    [Alias("client_steps")]
    public class ClientQuaratraSteps : ISqlTable
    {
        [Alias("id")]
        public int Id { get; set; }
        [Alias("client_id")]
        public int ClientId { get; set; }
        /// <summary>
        /// Пройденные шаги работы с клиентом: бит i означает, что шаг i пройден
        /// </summary>
        [Alias("steps")]
        public int Steps { get; set; }

        /// <summary>
        /// Tests bit i of Steps. It holds for i from 0 to 31, because larger shifts wrap around.
        /// Example: Steps = 6 means steps 1 and 2 are passed.
        /// </summary>
        public bool GetStep(int i)
        {
            return (Steps & (1 << i)) != 0;
        }
    }
}
