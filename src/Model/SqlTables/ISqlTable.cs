/*
 * Common contract giving table classes a settable integer Id.
 */
namespace Manager.Model.SqlTables
{
    public interface ISqlTable
    {
        int Id { get; set; }
    }
}
