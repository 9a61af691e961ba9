/*
 * Reads and writes the application's data in two MySQL databases through OrmLite and shapes most
 * results into TableModel rows for list views. One connection factory serves requests, places,
 * users, companies, accreditation records, trips and photos; the other serves client records,
 * requisites, comments, steps, scans, invoices and contracts. Most public methods wrap their work
 * in Task.Run and open a short-lived connection per query. Bulk lookups build one query by
 * chaining an Or condition per id, then match the results back in memory with FirstOrDefault. The
 * culture list is loaded once, in the background, when the object is built, and GetActualRequests
 * waits for that load before using it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Manager.Model.SqlTables;
using Manager.VewModel;
using ServiceStack.OrmLite;
using ServiceStack.OrmLite.MySql;

namespace Manager.Model
{
    /// <summary>
    /// Implements IDataSource. Each method opens its own connection from one of the two factories,
    /// so no connection is shared between calls.
    /// </summary>
    public class DataRepository : IDataSource
    {
        /// <summary>
        /// Factory for the database named by the "QuaratraServer" connection string; it serves
        /// every query here except the client and scan lookups.
        /// </summary>
        private readonly OrmLiteConnectionFactory _quaratraServer;
        /// <summary>
        /// Factory for the database named by the "QuaratraCrm" connection string; it serves the
        /// client, requisites, comment, step, scan, invoice and contract queries.
        /// </summary>
        private OrmLiteConnectionFactory _quaratraCrm;
        /// <summary>
        /// Every Cultures row, filled once by the background task started in the constructor. Read
        /// it only after _culturesLoading has finished.
        /// </summary>
        private List<Cultures> _cultures;
        /// <summary>
        /// Background load of _cultures. Waiting on it guarantees the list has been assigned; if
        /// the load threw, Wait rethrows that error as an AggregateException.
        /// </summary>
        private readonly Task _culturesLoading;

        /// <summary>
        /// Builds both factories, then starts the cultures load without waiting for it, so the
        /// constructor returns before that query finishes.
        /// </summary>
        public DataRepository()
        {
            // ConnectionStrings returns null for a missing name, so a missing entry ends
            // construction with a NullReferenceException here.
            var connectionString = ConfigurationManager.ConnectionStrings["QuaratraServer"].ConnectionString;

            _quaratraServer = new OrmLiteConnectionFactory(connectionString, new MySqlDialectProvider());

            connectionString = ConfigurationManager.ConnectionStrings["QuaratraCrm"].ConnectionString;
            _quaratraCrm = new OrmLiteConnectionFactory(connectionString, new MySqlDialectProvider());

            // Runs on a thread-pool thread. Any other member that reads _cultures must first wait
            // on this task.
            _culturesLoading = Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    _cultures = db.Select<Cultures>();
                }
            });
        }
        
        public List<TableModel> GetTasks()
        {
            return new List<TableModel>();
        }

        public List<TableModel> GetEvents()
        {
            return new List<TableModel>();
        }

        public List<TableModel> GetTrucks()
        {
            return new List<TableModel>()
            {
                 new TableModel()
                {
                     Column1 = "12.01 00:15 \nПогружен \nЗаявка №1",
                     Column2 = "Разная иформация о том, что могло бы быть",
                     Index = 0
                },
                 new TableModel()
                {
                     Column1 = "13.01 13:15 \nПогружен \nЗаявка №2",
                     Column2 = "В России заявили об полном уничтожении запасов вещества, которым отравили Скрипаля",
                     Index = 1
                 },
                 new TableModel()
                 {
                     Column1 = "14.01 18:15 \nПогружен \nЗаявка №3",
                     Column2 = "В конгрессе США не нашли связи между избирательной кампанией Трампа и Россией",
                     Index = 2
                 },
            };
        }

        /// <summary>
        /// Lists requests whose Status is 0 or 1. All status 0 rows come first, then all status 1
        /// rows. Places, dispatchers and their companies are fetched in one batch per table and
        /// joined in memory. Each row's Index is the request id. Column1 holds the creation time
        /// and the status text, Column2 the load place, unload place and culture, and Column3 the
        /// dispatcher's full name and company, each part on its own line.
        /// </summary>
        public Task<List<TableModel>> GetActualRequests()
        {
            return Task.Run(() =>
            {
                var result = new List<TableModel>();
                List<RequestShipping> list;

                // Two Or calls on an otherwise empty expression give WHERE Status = 0 OR Status =
                // 1.
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<RequestShipping>();
                    query.Or(x => x.Status == 0);
                    query.Or(x => x.Status == 1);
                    list = db.Select(query);
                }

                // With no requests there is nothing to join, so the method returns before the
                // culture wait and before the three lookup queries.
                if (list.Count == 0)
                {
                    return result;
                }

                // Blocks this worker thread until the constructor's culture load ends, because the
                // Column2 text reads _cultures.
                _culturesLoading.Wait();
                // Load and unload place ids go into one list so that all places come back in a
                // single query. For example, requests (load 3, unload 7) and (load 3, unload 9)
                // give [3, 3, 7, 9], which GetPlacesByIds reduces to 3, 7 and 9.
                var ids = list.Select(x => x.PlaceLoad).ToList();
                ids.AddRange(list.Select(x => x.PlaceUnload).ToList());
                var places = GetPlacesByIds(ids);

                // Dispatcher ids lead to users, and the users' CompanyId values lead to companies,
                // so these two lookups must run in this order.
                var dispIds = list.Select(x => x.DispatcherId).ToList();
                var users = GetUsersByIds(dispIds);
                // Companies are found only through dispatchers that exist. A request whose
                // dispatcher has no user row adds no company id.
                var companyIds = users.Select(x => x.CompanyId).ToList();
                var companies = GetCompanyByIds(companyIds);

                // Status 0 requests are emitted before status 1 requests. That order comes from
                // these two loops, not from the database order of the rows.
                foreach (var request in list.Where(x => x.Status == 0))
                {
                    var model = new TableModel()
                    {
                        Index = request.Id
                    };

                    var sb = new StringBuilder();
                    // The pattern gives a two-digit day, a two-digit month, a four-digit year and
                    // 24-hour time. Column1 is that time, a new line, then the status text.
                    sb.Append(request.DateCreate.ToString("dd.MM.yyyy HH:mm"));
                    sb.Append("\n");
                    sb.Append(request.Status.ToStringStatus());

                    model.Column1 = sb.ToString();

                    sb = new StringBuilder();
                    // When no place matches, ?.Name is null and Append adds nothing, so that line
                    // of Column2 stays empty but keeps its new line.
                    sb.Append(places.FirstOrDefault(x => x.Id == request.PlaceLoad)?.Name);
                    sb.Append("\n");
                    sb.Append(places.FirstOrDefault(x => x.Id == request.PlaceUnload)?.Name);
                    sb.Append("\n");
                    // Safe to read only because of the Wait above. A culture id with no match
                    // leaves the third line empty.
                    sb.Append(_cultures.FirstOrDefault(x => x.Id == request.CultureId)?.Name);
                    model.Column2 = sb.ToString();

                    sb = new StringBuilder();
                    // When no user matches the dispatcher id, Column3 is an empty string, not
                    // null.
                    var user = users.FirstOrDefault(x => x.Id == request.DispatcherId);
                    if (user != null)
                    {
                        sb.Append(user.FullName);
                        sb.Append("\n");
                        sb.Append(companies.FirstOrDefault(x => x.Id == user.CompanyId)?.Name);
                    }

                    model.Column3 = sb.ToString();
                    result.Add(model);
                }

                // Builds status 1 rows exactly like the loop above, so they share the same
                // three-column layout.
                foreach (var request in list.Where(x => x.Status == 1))
                {
                    var model = new TableModel()
                    {
                        Index = request.Id
                    };

                    var sb = new StringBuilder();
                    sb.Append(request.DateCreate.ToString("dd.MM.yyyy HH:mm"));
                    sb.Append("\n");
                    sb.Append(request.Status.ToStringStatus());
                    model.Column1 = sb.ToString();

                    sb = new StringBuilder();
                    sb.Append(places.FirstOrDefault(x => x.Id == request.PlaceLoad)?.Name);
                    sb.Append("\n");
                    sb.Append(places.FirstOrDefault(x => x.Id == request.PlaceUnload)?.Name);
                    sb.Append("\n");
                    sb.Append(_cultures.FirstOrDefault(x => x.Id == request.CultureId)?.Name);
                    model.Column2 = sb.ToString();

                    sb = new StringBuilder();
                    var user = users.FirstOrDefault(x => x.Id == request.DispatcherId);
                    if (user != null)
                    {
                        sb.Append(user.FullName);
                        sb.Append("\n");
                        sb.Append(companies.FirstOrDefault(x => x.Id == user.CompanyId)?.Name);
                    }

                    model.Column3 = sb.ToString();
                    result.Add(model);
                }

                return result;
            });

        }

        /// <summary>
        /// Returns the Places rows whose Id is in pIds, using one query joined with Or.
        /// </summary>
        private List<Places> GetPlacesByIds(List<int> pIds)
        {
            // Duplicate ids are dropped first so that each id adds only one Or condition to the
            // query.
            pIds = pIds.Distinct().ToList();
            using (var db = _quaratraServer.OpenDbConnection())
            {
                var query = db.From<Places>();

                foreach (var pId in pIds)
                {
                    query.Or(x => x.Id == pId);
                }

                return db.Select(query);
            }
        }

        /// <summary>
        /// Returns the User rows whose Id is in pIds. GetUsersFor* and GetActualRequests use it to
        /// batch user lookups.
        /// </summary>
        private List<User> GetUsersByIds(List<int> pIds)
        {
            // An empty id list returns at once. Without this check the query would have no
            // condition at all.
            if (pIds.Count == 0) return new List<User>();
            pIds = pIds.Distinct().ToList();
            using (var db = _quaratraServer.OpenDbConnection())
            {
                var query = db.From<User>();

                foreach (var id in pIds)
                {
                    query.Or(x => x.Id == id);
                }

                return db.Select(query);
            }
        }

        /// <summary>
        /// Returns the CompanyClient rows whose Id is in pIds, one Or condition per distinct id.
        /// </summary>
        private List<CompanyClient> GetCompanyByIds(List<int> pIds)
        {
            pIds = pIds.Distinct().ToList();
            using (var db = _quaratraServer.OpenDbConnection())
            {
                var query = db.From<CompanyClient>();

                foreach (var id in pIds)
                {
                    query.Or(x => x.Id == id);
                }

                return db.Select(query);
            }
        }

        /// <summary>
        /// Counts the same requests that GetActualRequests lists: Status 0 or 1. This method runs
        /// synchronously on the caller's thread.
        /// </summary>
        public int GetActivRequestCount()
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                // Count returns a long, and the cast truncates it to int.
                return (int)db.Count<RequestShipping>(x => x.Status == 0 || x.Status == 1);
            }
        }

        /// <summary>
        /// Returns one page of clients from the CRM database, newest id first. Page step of size
        /// rows skips step * size rows. For example, step 2 and size 20 skip 40 rows and return
        /// rows 41 to 60.
        /// </summary>
        public Task<List<TableModel>> GetAtps(int step, int size)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    var sq = db.From<ClientQuaratra>();
                    sq.OrderByDescending(x => x.Id);
                    // step is zero-based, so step 0 is the first page.
                    sq.Skip(step * size);
                    sq.Take(size);
                    var cList = db.Select(sq);

                    return cList.Count == 0
                            ? new List<TableModel>()
                            : CreateTableRows(cList);
                }
            });
        }

        /// <summary>
        /// Turns clients into rows. Their requisites come from one Or-joined query, and each row's
        /// Column2 is the requisites' full name, a new line, a phone label with a leading 8, then
        /// the client's phone.
        /// </summary>
        private List<TableModel> CreateTableRows(IReadOnlyCollection<ClientQuaratra> cList)
        {
            List<ClientQuaratraRequisitesShort> clients;
            using (var db = _quaratraCrm.OpenDbConnection())
            {
                // One Or condition per client id. The lookup runs on its own CRM connection,
                // separate from the one the caller holds.
                var query = db.From<ClientQuaratraRequisitesShort>();
                foreach (var clientQuaratra in cList)
                {
                    query.Or(x => x.ClientId == clientQuaratra.Id);
                }

                clients = db.Select(query);
            }

            // When a client has no requisites row, the full name is null, which concatenates as
            // empty, so Column2 starts with the new line.
            var result = cList
                .Select(clientQuaratra => new TableModel()
                {
                    Index = clientQuaratra.Id,
                    Column2 = clients.FirstOrDefault(c => c.ClientId == clientQuaratra.Id)?.FullName + "\nтелефон: 8" + clientQuaratra.Phone
                })
                .ToList();

            return result;
        }

        /// <summary>
        /// Lists unconfirmed, undeleted accreditation records: drivers first, then trucks, then
        /// trailers. The three queries use separate connections one after another.
        /// </summary>
        public Task<List<TableModel>> GetCheck()
        {
            return Task.Run(() =>
            {
                var resultList = new List<TableModel>();

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    // The lambda turns into WHERE Confirm = false AND IsDeleted = false. The same
                    // filter is used for trucks, for trailers and in GetActivCheckCount, so these
                    // lists match that count.
                    var listDriver = db.Select<AccreditationDriver>(x => x.Confirm == false && x.IsDeleted == false);

                    resultList.AddRange(SelectDrivers(listDriver));
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var list = db.Select<AccreditationTruck>(x => x.Confirm == false && x.IsDeleted == false);

                    resultList.AddRange(SelectTrucks(list));
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var list = db.Select<AccreditationTrailer>(x => x.Confirm == false && x.IsDeleted == false);

                    resultList.AddRange(SelectTrailers(list));
                }

                return resultList;
            });
        }

        /// <summary>
        /// Builds one row per driver. Column2 holds a fixed kind label, Column3 the surname, name
        /// and middle name, and Column4 the user names bound to the driver. Index and IsWait are
        /// copied from the driver.
        /// </summary>
        private IEnumerable<TableModel> SelectDrivers(IReadOnlyCollection<AccreditationDriver> list)
        {
            var result = new List<TableModel>();

            // The early return also keeps GetUsersForDrivers from being called with no ids.
            if (list.Count == 0)
            {
                return result;
            }

            var driversId = list.Select(x => x.Id).ToList();

            // Each returned user's Binding holds the driver ids that user is linked to. Column4
            // below depends on that.
            var users = GetUsersForDrivers(driversId);

            foreach (var driver in list)
            {
                // Column4 joins the matching user names, each followed by a new line. For example,
                // users "a" and "b" bound to this driver give "a\nb\n". With no bound user it is
                // an empty string.
                result.Add(new TableModel()
                {
                    Column1 = driver.CreateDate.ToString(),
                    Column2 = "Водитель",
                    Column3 = driver.Surname + " " + driver.Name + " " + driver.MiddleName,
                    Column4 = users.Where(x => x.Binding.Contains(driver.Id)).Aggregate("", (current, user) => current + (user.UserName + "\n")),
                    Index = driver.Id,
                    IsWait = driver.IsWait
                });
            }

            return result;
        }

        /// <summary>
        /// Same shape as SelectDrivers for trucks. Column3 is the plate and brand separated by a
        /// space, and Binding comes from GetUsersForTrucks.
        /// </summary>
        private IEnumerable<TableModel> SelectTrucks(IReadOnlyCollection<AccreditationTruck> list)
        {
            var result = new List<TableModel>();

            if (list.Count == 0)
            {
                return result;
            }

            var trucksId = list.Select(x => x.Id).ToList();

            // Only reached with a non-empty list, so the link query always has at least one
            // condition.
            var users = GetUsersForTrucks(trucksId);

            foreach (var truck in list)
            {
                result.Add(new TableModel()
                {
                    Column1 = truck.CreateDate.ToString(),
                    Column2 = "Автомобиль",
                    Column3 = truck.Plate + " " + truck.Brand,
                    Column4 = users.Where(x => x.Binding.Contains(truck.Id)).Aggregate("", (current, user) => current + (user.UserName + "\n")),
                    Index = truck.Id,
                    IsWait = truck.IsWait
                });
            }

            return result;
        }

        /// <summary>
        /// Same shape as SelectDrivers for trailers. Column3 is the plate alone, and Binding comes
        /// from GetUsersForTrailers.
        /// </summary>
        private IEnumerable<TableModel> SelectTrailers(IReadOnlyCollection<AccreditationTrailer> list)
        {
            var result = new List<TableModel>();

            if (list.Count == 0)
            {
                return result;
            }

            var trailersId = list.Select(x => x.Id).ToList();

            // Each user's Binding here holds trailer ids, which the Column4 filter below matches
            // against trailer.Id.
            var users = GetUsersForTrailers(trailersId);

            foreach (var trailer in list)
            {
                result.Add(new TableModel()
                {
                    Column1 = trailer.CreateDate.ToString(),
                    Column2 = "Прицеп",
                    Column3 = trailer.Plate,
                    Column4 = users.Where(x => x.Binding.Contains(trailer.Id)).Aggregate("", (current, user) => current + (user.UserName + "\n")),
                    Index = trailer.Id,
                    IsWait = trailer.IsWait
                });
            }

            return result;
        }

        /// <summary>
        /// Returns the driver with this id, or null when there is none.
        /// </summary>
        public Task<AccreditationDriver> GetDriver(int driverId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return  db.Select<AccreditationDriver>(x => x.Id == driverId).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Returns the first truck whose Plate equals the text exactly, or null when none matches.
        /// </summary>
        public Task<AccreditationTruck> GetTruck(string plate)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<AccreditationTruck>(x => x.Plate == plate).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Returns the first trailer whose Plate equals the text exactly, or null when none
        /// matches.
        /// </summary>
        public Task<AccreditationTrailer> GetTrailer(string plate)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<AccreditationTrailer>(x => x.Plate == plate).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Finds the UserTruck link rows for the given trucks, loads the linked users, and sets
        /// each user's Binding to the truck ids that user links to. A user linked to several of the
        /// trucks appears once with several ids.
        /// </summary>
        public List<User> GetUsersForTrucks(List<int> trucksId)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                var query = db.From<UserTruck>();
                foreach (var id in trucksId)
                {
                    query.Or(x => x.TruckId == id);
                }

                // Callers here pass a non-empty list. With no id the expression would have no
                // condition.
                var usertrucks = db.Select(query);

                // Opens a second connection while this one is still open. Duplicate user ids are
                // removed inside GetUsersByIds.
                var users = GetUsersByIds(usertrucks.Select(x => x.UserId).ToList());

                foreach (var user in users)
                {
                    // Binding is assigned on the returned objects, so the caller receives users
                    // with the link data already attached.
                    user.Binding = usertrucks.Where(x => x.UserId == user.Id).Select(x => x.TruckId).ToList();
                }

                return users;
            }
        }

        /// <summary>
        /// Driver version of GetUsersForTrucks: it reads UserDriver links and puts driver ids in
        /// each user's Binding.
        /// </summary>
        public List<User> GetUsersForDrivers(List<int> driversId)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                var query = db.From<UserDriver>();
                foreach (var id in driversId)
                {
                    query.Or(x => x.DriverId == id);
                }

                var userdrivers = db.Select(query);

                var users = GetUsersByIds(userdrivers.Select(x => x.UserId).ToList());

                foreach (var user in users)
                {
                    user.Binding = userdrivers.Where(x => x.UserId == user.Id).Select(x => x.DriverId).ToList();
                }

                return users;
            }
        }

        /// <summary>
        /// Trailer version of GetUsersForTrucks: it reads UserTrailer links and puts trailer ids in
        /// each user's Binding.
        /// </summary>
        public List<User> GetUsersForTrailers(List<int> trailersId)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                var query = db.From<UserTrailer>();
                foreach (var id in trailersId)
                {
                    query.Or(x => x.TrailerId == id);
                }

                var usertrailers = db.Select(query);

                var users = GetUsersByIds(usertrailers.Select(x => x.UserId).ToList());

                foreach (var user in users)
                {
                    user.Binding = usertrailers.Where(x => x.UserId == user.Id).Select(x => x.TrailerId).ToList();
                }

                return users;
            }
        }

        /// <summary>
        /// Writes every field of the driver back to its row. OrmLite matches the row by primary
        /// key. This overload and the two below run synchronously.
        /// </summary>
        public void Update(AccreditationDriver driver)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                db.Update(driver);
            }
        }

        public void Update(AccreditationTruck truck)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                db.Update(truck);
            }
        }

        public void Update(AccreditationTrailer trailer)
        {
            using (var db = _quaratraServer.OpenDbConnection())
            {
                db.Update(trailer);
            }
        }

        /// <summary>
        /// Searches drivers, trucks and trailers for exact matches on search.Text. Every part is
        /// also filtered by search.IsDeleted. Rows come out in the same layout as GetCheck:
        /// drivers, then trucks, then trailers.
        /// </summary>
        public Task<List<TableModel>> AccSearch(SearchConditions search)
        {
            return Task.Run(() =>
            {
                var result = new List<TableModel>();
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<AccreditationDriver>();
                    // All five fields are compared for equality, not by substring, so partial
                    // names or phone numbers find nothing.
                    query.Or(x => x.Name == search.Text || x.Surname == search.Text || x.MiddleName == search.Text ||
                                  x.Phone1 == search.Text || x.Phone2 == search.Text);
                    // The And wraps the Or condition above, giving (name or phone fields match)
                    // AND IsDeleted = search.IsDeleted.
                    query.And(x => x.IsDeleted == search.IsDeleted);

                    var list = db.Select(query);

                    result.AddRange(SelectDrivers(list));
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<AccreditationTruck>();
                    query.Or(x => x.Plate == search.Text);
                    query.And(x => x.IsDeleted == search.IsDeleted);

                    var list = db.Select(query);

                    result.AddRange(SelectTrucks(list));
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<AccreditationTrailer>();
                    query.Or(x => x.Plate == search.Text);
                    query.And(x => x.IsDeleted == search.IsDeleted);

                    var list = db.Select(query);

                    result.AddRange(SelectTrailers(list));
                }

                // The message box opens from this worker thread when all three searches come back
                // empty. The empty list is still returned.
                if (result.Count == 0)
                {
                    MessageBox.Show("По этому запросу ничего не найдено.");
                }

                return result;
            });
        }

        /// <summary>
        /// Adds up the unconfirmed, undeleted drivers, trucks and trailers with the same filters as
        /// GetCheck, so it matches the number of rows that GetCheck returns.
        /// </summary>
        public Task<int> GetActivCheckCount()
        {
            return Task.Run(() =>
            {
                long result = 0;
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    result = result + db.Count<AccreditationDriver>(x => x.Confirm == false && x.IsDeleted == false);
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    result = result + db.Count<AccreditationTruck>(x => x.Confirm == false && x.IsDeleted == false);
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    result = result + db.Count<AccreditationTrailer>(x => x.Confirm == false && x.IsDeleted == false);
                }

                // The total is kept as a long while summing and is cast to int only at the end.
                return (int)result;
            });
        }

        /// <summary>
        /// Runs GetPlacesByIds on a worker thread. Duplicate ids in pos are dropped before the
        /// query.
        /// </summary>
        public Task<List<Places>> GetPlacesByIdsAsync(List<int> pos)
        {
            return Task.Run(() =>
            {
                return GetPlacesByIds(pos);
            });
        }

        /// <summary>
        /// Returns the request with this id, or null when there is none.
        /// </summary>
        public Task<RequestShipping> GetRequest(int num)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<RequestShipping>(x => x.Id == num).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Returns every RequestShippingDay row whose ShippingId is requestId, or an empty list
        /// when there are none.
        /// </summary>
        public Task<List<RequestShippingDay>> GetRequestShippingDay(int requestId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<RequestShippingDay>(x => x.ShippingId == requestId);
                }
            });
        }

        /// <summary>
        /// Returns one page of users, newest id first, with the same step * size paging as GetAtps.
        /// </summary>
        public Task<List<TableModel>> GetUsers(int step, int size)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var sq = db.From<User>();
                    sq.OrderByDescending(x => x.Id);
                    sq.Skip(step * size);
                    sq.Take(size);
                    var uList = db.Select(sq);

                    return uList.Count == 0
                        ? new List<TableModel>()
                        : CreateTableRows(uList);
                }
            });
        }

        /// <summary>
        /// Turns users into rows. Column2 is the full name, Column3 is the company name or an empty
        /// string, and IsChecked starts false. Companies come from one Or-joined query.
        /// </summary>
        private List<TableModel> CreateTableRows(List<User> uList)
        {
            List<CompanyClient> compList;
            using (var db = _quaratraServer.OpenDbConnection())
            {
                var query = db.From<CompanyClient>();
                foreach (var user in uList)
                {
                    // Users with the same CompanyId add repeated conditions. They do not change
                    // the result set.
                    query.Or(x => x.Id == user.CompanyId);
                }

                compList = db.Select(query);
            }

            // Row order follows uList, so GetUsers keeps its descending id order.
            var result = uList
                .Select(user => new TableModel()
                {
                    Index = user.Id,
                    Column2 = user.FullName,
                    Column3 = compList.FirstOrDefault(x => x.Id == user.CompanyId)?.Name ?? "",
                    IsChecked = false
                })
                .ToList();

            return result;
        }

        /// <summary>
        /// Counts all users, with no filter, and truncates the result to int.
        /// </summary>
        public Task<int> GetAllUsersCount()
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return (int)db.Count<User>();
                }
            });
        }

        /// <summary>
        /// Deletes the users whose ids are listed and returns the number of rows the database
        /// reports as deleted.
        /// </summary>
        public Task<int> DeleteUsers(List<int> toDelete)
        {
            return Task.Run(() =>
            {
                // This check is required: with no Or condition the delete expression would have no
                // WHERE filter at all.
                if (toDelete.Count == 0)
                {
                    return 0;
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<User>();
                    foreach (var user in toDelete)
                    {
                        query.Or(x => x.Id == user);
                    }

                    return db.Delete(query);
                }
            });
        }

        /// <summary>
        /// Returns the Id values of the UserDriver link rows for the given users, not the driver
        /// ids. Those ids are what DeleteUsersDrivers matches on. The trailer and truck versions
        /// below work the same way.
        /// </summary>
        public Task<List<int>> GetDriverForUser(List<int> users)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<UserDriver>();
                    foreach (var user in users)
                    {
                        query.Or(x => x.UserId == user);
                    }

                    // Select(u => u.Id) projects the link row key.
                    return db.Select(query).Select(u => u.Id).ToList();
                }
            });
        }

        public Task<List<int>> GetTrailerForUser(List<int> users)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<UserTrailer>();
                    foreach (var user in users)
                    {
                        query.Or(x => x.UserId == user);
                    }

                    return db.Select(query).Select(u => u.Id).ToList();
                }
            });
        }

        public Task<List<int>> GetTruckForUser(List<int> users)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<UserTruck>();
                    foreach (var user in users)
                    {
                        query.Or(x => x.UserId == user);
                    }

                    return db.Select(query).Select(u => u.Id).ToList();
                }
            });
        }

        /// <summary>
        /// Deletes UserDriver link rows by their own Id, as returned by GetDriverForUser. An empty
        /// list returns 0 without touching the database.
        /// </summary>
        public Task<int> DeleteUsersDrivers(List<int> list)
        {
            return Task.Run(() =>
            {
                if (list.Count == 0)
                {
                    return 0;
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<UserDriver>();
                    foreach (var i in list)
                    {
                        query.Or(x => x.Id == i);
                    }

                    return db.Delete(query);
                }
            });
        }

        /// <summary>
        /// Deletes UserTruck link rows by their own Id. As in DeleteUsers, the empty check keeps
        /// the query from running without a filter.
        /// </summary>
        public Task<int> DeleteUsersTrucks(List<int> list)
        {
            return Task.Run(() =>
            {
                if (list.Count == 0)
                {
                    return 0;
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<UserTruck>();
                    foreach (var i in list)
                    {
                        query.Or(x => x.Id == i);
                    }

                    return db.Delete(query);
                }
            });
        }

        /// <summary>
        /// Deletes UserTrailer link rows by their own Id. An empty list returns 0.
        /// </summary>
        public Task<int> DeleteUsersTrailers(List<int> list)
        {
            return Task.Run(() =>
            {
                if (list.Count == 0)
                {
                    return 0;
                }

                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var query = db.From<UserTrailer>();
                    foreach (var i in list)
                    {
                        query.Or(x => x.Id == i);
                    }

                    return db.Delete(query);
                }
            });
        }

        /// <summary>
        /// Returns the user with this id, or null when there is none.
        /// </summary>
        public Task<User> GetUserById(int id)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<User>(x => x.Id == id).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Returns the first user whose UserName equals userName exactly, or null when none
        /// matches.
        /// </summary>
        public Task<User> GetUserByName(string userName)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<User>(x => x.UserName == userName).FirstOrDefault();
                }
            });
        }

        public Task<CompanyClient> GetCompanyClient(int id)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<CompanyClient>(x => x.Id == id).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Reads every CompanyClientName row and returns only the names, in the order the query
        /// returns them.
        /// </summary>
        public Task<List<string>> GetAllCompanies()
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var companies = db.Select<CompanyClientName>();

                    return companies.Select(x => x.Name).ToList();
                }
            });
        }

        public Task<CompanyClient> GetCompany(string selectCompanyName)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<CompanyClient>(x => x.Name == selectCompanyName).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// OrmLite's Save inserts the row when its primary key is not yet in the table and updates
        /// it otherwise. The argument can be any ISqlTable, not only a company.
        /// </summary>
        public Task Save<T>(T company) where T : ISqlTable
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    db.Save(company);
                }
            });
        }

        /// <summary>
        /// Finds users whose user name, full name or email equals search.Text exactly. It also
        /// finds users of any company that matches the text by name or legal address (substring) or
        /// by INN or OGRN (exact). Both result sets are merged and turned into rows by
        /// CreateTableRows.
        /// </summary>
        public Task<List<TableModel>> UserSearch(SearchConditions search)
        {
            return Task.Run(() =>
            {
                var list = new List<User>();
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    // Runs on the same connection as the company search below. The company query
                    // starts only after this select returns.
                    var users = db.Select<User>(q => q.UserName == search.Text || q.FullName == search.Text || q.Email == search.Text);
                    list.AddRange(users);

                    // Contains becomes a LIKE substring match, while the Inn and Ogrn conditions
                    // need an exact value.
                    var query = db.From<CompanyClient>();
                    query.Or(x => x.Name.Contains(search.Text));
                    query.Or(x => x.LegalAddress.Contains(search.Text));
                    query.Or(x => x.Inn == search.Text);
                    query.Or(x => x.Ogrn == search.Text);

                    // ids is a lazy sequence over the selected companies. Any() and the loop below
                    // both read the materialized list, so they run no further query.
                    var ids = db.Select(query).Select(x => x.Id);
                    if (ids.Any())
                    {
                        var userQuery = db.From<User>();
                        foreach (var comp in ids)
                        {
                            userQuery.Or(x => x.CompanyId == comp);
                        }

                        users = db.Select(userQuery);
                        list.AddRange(users);
                    }
                }

                if (list.Count == 0)
                {
                    MessageBox.Show("По этому запросу ничего не найдено", @"Не получилось", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                // Distinct uses User's equality. When nothing matched, an empty list is passed on
                // after the message box.
                return CreateTableRows(list.Distinct().ToList());
            });

        }

        /// <summary>
        /// Lists the UserCurrentWork rows with the given status as table rows. TripsToTable runs
        /// its lookups on this same connection.
        /// </summary>
        public Task<List<TableModel>> LoadTrips(int status)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    var trips = db.Select<UserCurrentWork>(q => q.Status == status);
                    return TripsToTable(trips, db);
                }
            });
        }

        /// <summary>
        /// Needs an open connection from the caller. Users and trucks each come from one Or-joined
        /// query. Each row's Index is the trip's user id, Column2 the user's full name, Column3 the
        /// truck plate, and Column4 the step id as text.
        /// </summary>
        private static List<TableModel> TripsToTable(IReadOnlyCollection<UserCurrentWork> trips, IDbConnection db)
        {
            var list = new List<TableModel>();
            if (trips.Count == 0)
            {
                return list;
            }

            // Trips that share a user add repeated conditions, which do not change the result.
            var queryUser = db.From<User>();
            foreach (var trip in trips)
            {
                queryUser.Or(x => x.Id == trip.UserId);
            }

            var users = db.Select(queryUser);

            var queryTruck = db.From<AccreditationTruck>();
            foreach (var trip in trips)
            {
                queryTruck.Or(x => x.Id == trip.TruckId);
            }

            var trucks = db.Select(queryTruck);

            // One row per trip in input order. A missing user or truck leaves that column null.
            foreach (var trip in trips)
            {
                list.Add(new TableModel()
                {
                    Index = trip.UserId,
                    Column2 = users.FirstOrDefault(x => x.Id == trip.UserId)?.FullName,
                    Column3 = trucks.FirstOrDefault(x => x.Id == trip.TruckId)?.Plate,
                    Column4 = trip.StepId.ToString()
                });
            }

            return list;
        }

        /// <summary>
        /// Counts all client rows in the CRM database, truncated to int. GetAtps pages through the
        /// same table.
        /// </summary>
        public Task<int> GetAllAtpCount()
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    return (int)db.Count<ClientQuaratra>();
                }
            });
        }

        /// <summary>
        /// Collects clients whose phone matches the text after ToCRMPhone. It adds clients whose
        /// requisites match by INN, plate or head's phone exactly, or by full, short or head's name
        /// as a substring. A client found both ways appears twice.
        /// </summary>
        public Task<List<TableModel>> AtpSearch(SearchConditions search)
        {
            return Task.Run(() =>
            {
                var list = new List<ClientQuaratra>();
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    // The search text is passed through ToCRMPhone before it is compared with the
                    // stored phone. The HeadsPhone condition below gets the same treatment.
                    list.AddRange(db.Select<ClientQuaratra>(x => x.Phone == search.Text.ToCRMPhone()));
                    var query = db.From<ClientQuaratraRequisites>();
                    query.Or(x => x.Inn == search.Text);
                    query.Or(x => x.FullName.Contains(search.Text));
                    query.Or(x => x.ShortName.Contains(search.Text));
                    query.Or(x => x.HeadsName.Contains(search.Text));
                    query.Or(x => x.HeadsPhone == search.Text.ToCRMPhone());
                    query.Or(x => x.Plate == search.Text);

                    // The requisites rows are mapped to their ClientId so that the matching
                    // ClientQuaratra rows can be loaded in the block below.
                    var ids = db.Select(query).Select(x => x.ClientId);
                    if (ids.Any())
                    {
                        var clientQuery = db.From<ClientQuaratra>();
                        foreach (var cl in ids)
                        {
                            clientQuery.Or(x => x.Id == cl);
                        }

                        list.AddRange(db.Select(clientQuery));
                    }

                }

                // Each client becomes a row with Index set to its id and Column2 from
                // CreateTableRows. Unlike the other searches, this one shows no message when
                // nothing is found.
                return CreateTableRows(list);
            });
        }

        /// <summary>
        /// Returns the first requisites row for this client, or null when there is none. The
        /// single-row getters below work the same way with their own tables.
        /// </summary>
        public Task<ClientQuaratraRequisites> GetQuaratraClientRequisites(int clientId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    return db.Select<ClientQuaratraRequisites>(q => q.ClientId == clientId).FirstOrDefault();
                }
            });
        }

        public Task<ClientQuaratra> GetQuaratraClient(int clientId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    return db.Select<ClientQuaratra>(q => q.Id == clientId).FirstOrDefault();
                }
            });
        }

        public Task<List<ClientQuaratraComment>> GetQuaratraComment(int clientId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    return db.Select<ClientQuaratraComment>(q => q.ClientId == clientId);
                }
            });
        }

        public Task<ClientQuaratraSteps> GetClientsSteps(int clientId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    return db.Select<ClientQuaratraSteps>(q => q.ClientId == clientId).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Loads the first stored image for this client and document type and decodes it. It
        /// returns null when there is no such row. Content that cannot be decoded throws from the
        /// Bitmap constructor.
        /// </summary>
        public Task<Bitmap> GetScan(int clientId, int documentId)
        {
            return Task.Run(() =>
            {
                Bitmap result = null;
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    var img = db.Select<ImageStorage>(q => q.ClientId == clientId && q.Type == documentId).FirstOrDefault();

                    if (img != null)
                    {
                        // The MemoryStream is left open because a Bitmap made from a stream needs
                        // that stream for as long as the Bitmap exists.
                        result = new Bitmap(new MemoryStream(img.Content));
                    }
                }

                return result;
            });

        }

        public Task<InvoiceOkep> GetInvoiceOkep(int clientId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    return db.Select<InvoiceOkep>(q => q.ClientId == clientId).FirstOrDefault();
                }
            });
        }

        public Task<ClientQuaratraContract> GetClientQuaratraContract(int clientId)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraCrm.OpenDbConnection())
                {
                    return db.Select<ClientQuaratraContract>(q => q.ClientId == clientId).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Returns the first ImagesRepository row whose Model equals model and whose ModelId equals
        /// driverId, or null when none matches.
        /// </summary>
        public Task<ImagesRepository> GetUserPhoto(int driverId, string model)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    return db.Select<ImagesRepository>(q => q.Model == model && q.ModelId == driverId).FirstOrDefault();
                }
            });
        }

        /// <summary>
        /// Updates each place by primary key, one statement at a time on one connection. An
        /// exception stops the loop, and places already updated keep their changes.
        /// </summary>
        public Task Update(List<Places> places)
        {
            return Task.Run(() =>
            {
                using (var db = _quaratraServer.OpenDbConnection())
                {
                    foreach (var place in places)
                    {
                        db.Update(place);
                    }
                }
            });
        }
    }
}
