namespace Model
{
    /// <summary>
    /// Что меняется при присваивании времени: всё значение, только часы или только минуты
    /// </summary>
    public enum TimeSet
    {
        All,
        Hour,
        Minute
    }

    /// <summary>
    /// Время суток (начало и конец погрузки)
    /// </summary>
    public class Time
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public TimeSet Set { get; set; }
    }
}
