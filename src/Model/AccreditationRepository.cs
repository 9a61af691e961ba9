/*
 * Looks up accreditation rows for trucks and drivers in the MySQL database named by the
 * QuaratraServer connection string. The constructor builds one connection factory. Each lookup
 * opens its own connection, runs one filtered select and closes the connection when the using
 * block ends, returning every matching row as a list.
 */
using System.Collections.Generic;
using System.Configuration;
using Manager.Model.SqlTables;
using ServiceStack.OrmLite;
using ServiceStack.OrmLite.MySql;

namespace Manager.Model
{
    /// <summary>
    /// Поиск по записям прошедших аккредитацию водителей и машин
    /// </summary>
    public class AccreditationRepository
    {
        private readonly OrmLiteConnectionFactory _quaratraServer;

        public AccreditationRepository()
        {
            // If the QuaratraServer entry is missing, the indexer returns null, so creating the
            // repository throws here.
            var connectionString = ConfigurationManager.ConnectionStrings["QuaratraServer"].ConnectionString;
            _quaratraServer = new OrmLiteConnectionFactory(connectionString, new MySqlDialectProvider());
        }

        public List<TruckAccreditation> FindTruckByPlate(string plate)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                // Matches the plate exactly as given, with no trimming or case change here.
                return db.Select<TruckAccreditation>(x => x.TrackPlate == plate);
            }
        }

        public List<DriverAccreditation> FindDriversByPhone(string phone)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                // A driver matches if either stored phone equals the given one, and such a row is
                // returned once even when both phones match.
                return db.Select<DriverAccreditation>(x => x.Phone1 == phone || x.Phone2 == phone);
            }
        }

        public List<DriverAccreditation> FindDriversBySurname(string surname)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                return db.Select<DriverAccreditation>(x => x.SurName == surname);
            }
        }
    }
}
