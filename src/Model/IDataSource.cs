/*
 * Defines the data-access contract the application reads and writes through. List queries return
 * rows as TableModel, while lookups by id, plate or name return the SqlTables entity classes. Most
 * members return Tasks. The main-window lists, the active request count, the per-object user
 * lookups and the three accreditation Update overloads are synchronous. ObjectTypes supplies fixed
 * lowercase strings naming the three object kinds: driver, truck and trailer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Manager.Model.SqlTables;
using User = Manager.Model.SqlTables.User;

namespace Manager.Model {
  public interface IDataSource {
    #region MainWindow

    List<TableModel> GetTasks ();
    List<TableModel> GetEvents ();
    List<TableModel> GetTrucks ();

    #endregion

    #region Requests

    Task<List<TableModel>> GetActualRequests ();

    /// <summary>
    /// Synchronous and returns a plain int, while GetActivCheckCount returns Task&lt;int&gt;.
    /// </summary>
    int GetActivRequestCount ();

    #endregion

    #region ATPs

    /// <summary>
    /// Paged by a step and size pair, the same shape as GetUsers; GetAllAtpCount returns the total
    /// count separately.
    /// </summary>
    Task<List<TableModel>> GetAtps (int step, int size);

    Task<List<TableModel>> GetCheck ();

    #endregion

    #region Accreditations

    /// <summary>
    /// A driver is found by integer id, while trucks and trailers are found by a plate string.
    /// </summary>
    Task<AccreditationDriver> GetDriver (int driverId);
    Task<AccreditationTruck> GetTruck (string plate);
    Task<AccreditationTrailer> GetTrailer (string plate);

    /// <summary>
    /// Each takes a list of object ids and returns User rows; unlike the other accreditation
    /// lookups, these block the caller.
    /// </summary>
    List<User> GetUsersForTrucks (List<int> trucksId);
    List<User> GetUsersForDrivers (List<int> driversId);
    List<User> GetUsersForTrailers (List<int> trailersId);

    /// <summary>
    /// The three accreditation Update overloads are chosen at compile time by argument type; a
    /// fourth Update, taking a list of Places, returns a Task instead.
    /// </summary>
    void Update (AccreditationDriver driver);

    void Update (AccreditationTruck truck);

    void Update (AccreditationTrailer trailer);

    Task<List<TableModel>> AccSearch (SearchConditions search);
    Task<int> GetActivCheckCount ();

    #endregion

    #region Places

    Task<List<Places>> GetPlacesByIdsAsync (List<int> pos);
    Task<RequestShipping> GetRequest (int num);
    Task<List<RequestShippingDay>> GetRequestShippingDay (int requestId);

    #endregion

    #region Users

    Task<List<TableModel>> GetUsers (int step, int size);
    Task<int> GetAllUsersCount ();
    Task<int> DeleteUsers (List<int> toDelete);
    /// <summary>
    /// These three take the same kind of user id list that DeleteUsers takes, and return lists of
    /// int ids.
    /// </summary>
    Task<List<int>> GetDriverForUser (List<int> toDelete);
    Task<List<int>> GetTrailerForUser (List<int> toDelete);
    Task<List<int>> GetTruckForUser (List<int> toDelete);
    /// <summary>
    /// Each takes an id list and returns an int.
    /// </summary>
    Task<int> DeleteUsersDrivers (List<int> list);
    Task<int> DeleteUsersTrucks (List<int> list);
    Task<int> DeleteUsersTrailers (List<int> list);
    Task<User> GetUserById (int id);
    Task<User> GetUserByName (string userName);

    #endregion
    Task<CompanyClient> GetCompanyClient (int id);
    Task<List<string>> GetAllCompanies ();

    Task<CompanyClient> GetCompany (string selectCompanyName);
    /// <summary>
    /// Accepts any type that implements ISqlTable, not only CompanyClient, so implementations can
    /// rely on nothing beyond the Id property.
    /// </summary>
    Task Save<T> (T company) where T : ISqlTable;
    Task<List<TableModel>> UserSearch (SearchConditions search);
    Task<List<TableModel>> LoadTrips (int status);
    Task<int> GetAllAtpCount ();
    Task<List<TableModel>> AtpSearch (SearchConditions search);

    Task<ClientQuaratraRequisites> GetQuaratraClientRequisites (int clientId);
    Task<ClientQuaratra> GetQuaratraClient (int clientId);
    Task<List<ClientQuaratraComment>> GetQuaratraComment (int clientId);
    Task<ClientQuaratraSteps> GetClientsSteps (int clientId);
    /// <summary>
    /// Returns a System.Drawing Bitmap, so callers of this member depend on System.Drawing.
    /// </summary>
    Task<Bitmap> GetScan (int clientId, int documentId);

    Task<InvoiceOkep> GetInvoiceOkep (int clientId);
    Task<ClientQuaratraContract> GetClientQuaratraContract (int clientId);
    Task<ImagesRepository> GetUserPhoto (int driverId, string model);
    Task Update (List<Places> places);
  }

  /// <summary>
  /// Because these are const, their string values are compiled into every assembly that uses them.
  /// </summary>
  public static class ObjectTypes {
    public const string Driver = "driver";
    public const string Truck = "truck";
    public const string Trailer = "trailer";
  }
}
