/*
 * Rebuilds a local SQL Server Compact copy of reference data and logs each run in a
 * synchronization history table. PrepareSynchronization empties the local tables, inserts a
 * history row with result R and returns that row's id. The batch insert methods then turn lists of
 * transfer objects into rows of column-name/value pairs and pass them, with a table name, to
 * SqlCeHelper.ExecuteNonQueryBatch. FinishSynchronization closes the same history row with an end
 * time, a result and an optional error message. The batch methods delete nothing themselves, so
 * calling them without PrepareSynchronization first adds to whatever rows the tables already hold.
 */
using VelneTra.Server;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;


namespace VelneTra.Dao
{
    public class SynchronizationDao
    {

        /// <summary>
        /// Read once in the constructor and shared by every query and batch this instance runs.
        /// </summary>
        private readonly string CONNECTION_STRING;

        public SynchronizationDao()
        {
            // Requires a LocalDbConnection entry in the application configuration. If the entry is
            // missing, the indexer returns null, reading ConnectionString throws, and the object
            // cannot be constructed.
            this.CONNECTION_STRING = ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;
        }


        /// <summary>
        /// Připraví synchronizaci - smaže stará data k synchronizaci
        /// </summary>
        /// <returns>bude vráceno SynchronizationId</returns>
        public int PrepareSynchronization()
        {
            //first, clear local database           
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableCalendar, null);
            // Each of the nine deletes is a separate SqlCeHelper call. If one throws, the method
            // stops there: tables cleared before it stay empty, later tables keep their rows, and
            // no history row is written.
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableCalendarCategory, null);
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableCategoryWeightCategory, null);
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableEventSystem, null);
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableLocation, null);
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableUser, null);
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableWeightCategory, null);
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableAgeCategory, null);
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteTableClub, null);

            //insert synchronization history
            SqlCeParameter startDate = new SqlCeParameter("@StartDate", SqlDbType.DateTime)
            {
                Value = System.DateTime.Now
            };
            // EndDate gets no Value here; FinishSynchronization later sets it on this row.
            SqlCeParameter endDate = new SqlCeParameter("@EndDate", SqlDbType.DateTime);

            // The history row starts with result R; FinishSynchronization later overwrites Result
            // with the value its caller passes.
            SqlCeParameter result = new SqlCeParameter("@Result", SqlDbType.NText)
            {
                Value = "R"
            };
            SqlCeParameter errorMessage = new SqlCeParameter("@ErrorMessage", SqlDbType.NText);

            SqlCeParameter[] parms = new SqlCeParameter[] { startDate, endDate, result, errorMessage };
            SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertSynchronizationHistory ,parms );
            //get id
            object synchronizationId = SqlCeHelper.ExecuteScalar(CONNECTION_STRING, CommandType.Text, SqlQueries.GetSynchronizationHistoryMaxId, null);
            // The new row's id is taken as the highest id in the history table, read by a separate
            // scalar query after the insert. ToString followed by int.Parse accepts whatever
            // numeric type the query returns. A null result throws NullReferenceException, and a
            // DBNull result, whose string is empty, throws FormatException.
            return int.Parse(synchronizationId.ToString());
        }

        /// <summary>
        /// Dokončení synchronizace (update synchronization history)
        /// </summary>
        /// <param name="synchronizationId"></param>
        public void FinishSynchronization(int synchronizationId, string result, string errorMessage = null)
        {
            // Updates the history row created by PrepareSynchronization, so synchronizationId
            // should be the value that method returned.
            SqlCeParameter id = new SqlCeParameter("@Id", SqlDbType.Int)
            {
                Value = synchronizationId
            };
            SqlCeParameter endDate = new SqlCeParameter("@EndDate", SqlDbType.DateTime)
            {
                Value = DateTime.Now
            };
            SqlCeParameter pResult = new SqlCeParameter("@Result", SqlDbType.NText)
            {
                Value = result
            };
            // errorMessage defaults to null, so a caller reporting success can omit it; the null
            // is assigned to the parameter Value as it stands.
            SqlCeParameter pErrorMessage = new SqlCeParameter("@ErrorMessage", SqlDbType.NText)
            {
                Value = errorMessage
            };
            SqlCeParameter[] parms = new SqlCeParameter[] { id, endDate, pResult, pErrorMessage };
            // The return value of ExecuteScalar is discarded; the method returns nothing and does
            // not check whether a row matched the id.
            SqlCeHelper.ExecuteScalar(CONNECTION_STRING, CommandType.Text, SqlQueries.UpdateSynchronizationHistory, parms );
        }

        /// <summary>
        /// Hromadné vložení kategorií
        /// </summary>
        /// <param name="categories"></param>
        internal void InsertAgeCategoryBatch(IList<EvidenceTranserObjects.AgeCategoryDto> categories)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            // Each DTO becomes one row, a list of pairs whose first item names a column of table
            // Category and whose second is the value. An empty list still leads to one
            // ExecuteNonQueryBatch call with no rows.
            foreach (EvidenceTranserObjects.AgeCategoryDto category in categories)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                // The DTO's Id is written to CategoryId, the same column name the CalendarCategory
                // and CategoryWeightCategory rows below use for the category key.
                row.Add(new Tuple<string, object>("CategoryId", category.Id));
                row.Add(new Tuple<string, object>("Name", category.Name));
                row.Add(new Tuple<string, object>("AgeFrom", category.AgeFrom));
                row.Add(new Tuple<string, object>("AgeTo", category.AgeTo));
                row.Add(new Tuple<string, object>("Description", category.Description));
                row.Add(new Tuple<string, object>("Gender", category.Gender));
                // DateTime.Now is read separately for each row, so rows of one batch can carry
                // slightly different Inserted times.
                row.Add(new Tuple<string, object>("Inserted", DateTime.Now));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "Category", target);
        }

        /// <summary>
        /// Hromadné vložení kal. kategorií
        /// </summary>
        /// <param name="categories"></param>
        internal void InsertCalendarCategoryBatch(IList<EvidenceTranserObjects.CalendarCategoryDto> categories)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            // Builds link rows between calendar events and categories; unlike every other batch
            // here, no Inserted time is written.
            foreach (EvidenceTranserObjects.CalendarCategoryDto category in categories)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                // The link's own Id goes into column Id, while CalendarId and CategoryId carry the
                // keys of the linked event and category.
                row.Add(new Tuple<string, object>("Id", category.Id));
                row.Add(new Tuple<string, object>("CalendarId", category.CalendarId));
                row.Add(new Tuple<string, object>("CategoryId", category.CategoryId));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "CalendarCategory", target);

        }

        /// <summary>
        /// Hromadné vložení kategorií vah
        /// </summary>
        /// <param name="categories"></param>
        internal void InsertCategoryWeightCategoryBatch(IList<EvidenceTranserObjects.AgeCategoryWeightCategoryDto> categories)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            foreach (EvidenceTranserObjects.AgeCategoryWeightCategoryDto category in categories)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                // Id, WeightCategoryId and AgeCategoryId fill the columns
                // CateboryWeightCategoryId, WeightCategoryId and CategoryId, so the age category
                // key lands under the column name the Category rows use.
                row.Add(new Tuple<string, object>("CateboryWeightCategoryId", category.Id));
                row.Add(new Tuple<string, object>("WeightCategoryId", category.WeightCategoryId));
                row.Add(new Tuple<string, object>("CategoryId", category.AgeCategoryId));
                row.Add(new Tuple<string, object>("Inserted", DateTime.Now));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "CategoryWeightCategory", target);

        }

        /// <summary>
        /// Hromadné vložení událostí
        /// </summary>
        /// <param name="events"></param>

        internal void InsertEventBatch(IList<EvidenceTranserObjects.EventDto> events)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            // Events are written to table Calendar, and each event's Id becomes CalendarId, the
            // column name CalendarCategory rows use for their event key.
            foreach (EvidenceTranserObjects.EventDto customEvent in events)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                row.Add(new Tuple<string, object>("CalendarId", customEvent.Id));
                row.Add(new Tuple<string, object>("Name", customEvent.Name));
                row.Add(new Tuple<string, object>("Contact", customEvent.Contact));
                row.Add(new Tuple<string, object>("ContactMail", customEvent.ContactMail));
                row.Add(new Tuple<string, object>("CalendarDays", customEvent.CalendarDays));
                // DateFrom, DateTo and DeadLine are copied as the DTO holds them, with no
                // conversion.
                row.Add(new Tuple<string, object>("DateFrom", customEvent.DateFrom));
                row.Add(new Tuple<string, object>("DateTo", customEvent.DateTo));
                row.Add(new Tuple<string, object>("DeadLine", customEvent.DeadLine));
                row.Add(new Tuple<string, object>("Inserted", DateTime.Now));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "Calendar", target);
        }

        /// <summary>
        /// Hromadné vložení oddílů
        /// </summary>
        /// <param name="clubs"></param>
        internal void InsertClubBatch(IList<EvidenceTranserObjects.ClubDto> clubs)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            // Each club field goes to a column of the same name in table Club, except Id, which
            // goes to ClubId, the column name the User rows fill from user.ClubId.
            foreach (EvidenceTranserObjects.ClubDto club in clubs)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                row.Add(new Tuple<string, object>("ClubId", club.Id));
                row.Add(new Tuple<string, object>("Name", club.Name));
                row.Add(new Tuple<string, object>("LocationId", club.LocationId));
                row.Add(new Tuple<string, object>("ContactPersonId", club.ContactPersonId));
                row.Add(new Tuple<string, object>("ParentOrganisationId", club.ParentOrganisationId));
                row.Add(new Tuple<string, object>("Street", club.Street));
                row.Add(new Tuple<string, object>("Number", club.Number));
                row.Add(new Tuple<string, object>("City", club.City));
                row.Add(new Tuple<string, object>("ZipCode", club.ZipCode));
                row.Add(new Tuple<string, object>("CityArea", club.CityArea));
                row.Add(new Tuple<string, object>("Description", club.Description));
                row.Add(new Tuple<string, object>("Www", club.Www));
                row.Add(new Tuple<string, object>("UnionId", club.UnionId));
                row.Add(new Tuple<string, object>("Phone", club.Phone));
                row.Add(new Tuple<string, object>("PhoneMobil", club.PhoneMobil));
                row.Add(new Tuple<string, object>("Mail", club.Mail));
                row.Add(new Tuple<string, object>("Ico", club.Ico));
                row.Add(new Tuple<string, object>("Dic", club.Dic));
                row.Add(new Tuple<string, object>("AccountNumber", club.AccountNumber));
                row.Add(new Tuple<string, object>("Status", club.Status));
                // Logo is passed as whatever object the DTO holds; no conversion happens here.
                row.Add(new Tuple<string, object>("Logo", club.Logo));
                row.Add(new Tuple<string, object>("Inserted", DateTime.Now));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "Club", target);
        }

        /// <summary>
        /// Hromadné vložení lokalit
        /// </summary>
        /// <param name="locations"></param>
        internal void InsertLocationBatch(IList<EvidenceTranserObjects.LocationDto> locations)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            // ParentId is copied unchanged, so links between locations keep the same ids as the
            // DTOs.
            foreach (EvidenceTranserObjects.LocationDto location in locations)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                row.Add(new Tuple<string, object>("LocationId", location.Id));
                row.Add(new Tuple<string, object>("Name", location.Name));
                row.Add(new Tuple<string, object>("Status", location.Status));
                row.Add(new Tuple<string, object>("ParentId", location.ParentId));
                row.Add(new Tuple<string, object>("Inserted", DateTime.Now));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "Location", target);

        }

        /// <summary>
        /// Hromadné vložení kategorií vah
        /// </summary>
        /// <param name="weightCategories"></param>
        internal void InsertWeightCategoryBatch(IList<EvidenceTranserObjects.WeightCategoryDto> weightCategories)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            // Id goes to WeightCategoryId, the column name the CategoryWeightCategory rows use for
            // their weight category key.
            foreach (EvidenceTranserObjects.WeightCategoryDto weightCategory in weightCategories)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                row.Add(new Tuple<string, object>("WeightCategoryId", weightCategory.Id));
                row.Add(new Tuple<string, object>("Name", weightCategory.Name));
                row.Add(new Tuple<string, object>("Description", weightCategory.Description));
                // WeightFrom and WeightTo are copied as the DTO holds them; the range is not
                // checked here.
                row.Add(new Tuple<string, object>("WeightFrom", weightCategory.WeightFrom));
                row.Add(new Tuple<string, object>("WeightTo", weightCategory.WeightTo));
                row.Add(new Tuple<string, object>("Inserted", DateTime.Now));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "WeightCategory", target);

        }

        /// <summary>
        /// Hromadné vložení uživatelů
        /// </summary>
        /// <param name="users"></param>
        internal void InsertUserBatch(IList<EvidenceTranserObjects.UserDto> users)
        {
            //prepare data
            IList<IList<Tuple<string, object>>> target = new List<IList<Tuple<string, object>>>();
            // Only the id, names, birth date, gender and club come from the DTO; the remaining
            // columns get fixed values.
            foreach (EvidenceTranserObjects.UserDto user in users)
            {
                IList<Tuple<string, object>> row = new List<Tuple<string, object>>();
                row.Add(new Tuple<string, object>("UserId", user.Id));
                row.Add(new Tuple<string, object>("FirstName", user.FirstName));
                row.Add(new Tuple<string, object>("LastName", user.LastName));
                // Only the birth year is kept, as 1 January of that year. For example, 2005-08-17
                // is stored as 2005-01-01. A missing DateOfBirth is stored as a database null.
                row.Add(new Tuple<string, object>("BornDate", user.DateOfBirth == null ? DBNull.Value : new DateTime(((DateTime) user.DateOfBirth).Year, 1,1    )));
                row.Add(new Tuple<string, object>("Gender", user.Gender));
                row.Add(new Tuple<string, object>("ClubId", user.ClubId));
                // Every synchronized user is stored as active, with value 1.
                row.Add(new Tuple<string, object>("Active", 1));
                // Identification number, city and street are stored as empty strings rather than
                // database nulls.
                row.Add(new Tuple<string, object>("BornIdentificationNumber", string.Empty));
                row.Add(new Tuple<string, object>("City", string.Empty));
                row.Add(new Tuple<string, object>("Street", string.Empty));
                row.Add(new Tuple<string, object>("Inserted", DateTime.Now));
                target.Add(row);
            }
            //write to table
            SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "User", target);
        }
    }
}
