/*
 * Serves reference and registration data from a local SQL Server Compact database through one
 * shared instance obtained with GetInstance. Each method runs a text query from SqlQueries through
 * SqlCeHelper.ExecuteReader with the configured connection string and maps the reader's columns,
 * by ordinal, onto DTOs. The event list, age category list, sortition lists and single age or
 * weight categories are stored in ClientCache under fixed or id-based keys and answered from there
 * on later calls. GetEvent builds a full event: its header, its age categories with their weight
 * categories from the private helpers, and its diplomas. Most failures come back as
 * DataLayerException wrapping the original error; GetDiploma instead returns null, and
 * IsUserRegistered and the private helpers let errors through unchanged.
 */
using VelneTra.Dao;
using VelneTra.Exceptions;
using VelneTra.Infrastructure.Caching;
using EvidenceTranserObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlServerCe;

namespace VelneTra.Server
{
    /// <summary>
    /// Local implementation of IEvidenceBaseDataFacade; callers get the instance only through
    /// GetInstance because the constructor is private. Column ordinals in every mapping below must
    /// match the column order of the matching SqlQueries statement, so reordering a SELECT silently
    /// shifts values into the wrong properties or makes a typed getter throw.
    /// </summary>
    class LocalServer : IEvidenceBaseDataFacade
    {
        #region "Singleton"
        /// <summary>
        /// Volatile so that a thread seeing a non-null reference in the unlocked first check also
        /// sees the fully constructed object.
        /// </summary>
        private static volatile LocalServer instance = null;
        /// <summary>
        /// Lock object used only by GetInstance to serialise the first creation.
        /// </summary>
        private static object syncRoot = new Object();
        #endregion

        /// <summary>
        /// Read from the application's configuration under the name LocalDbConnection when the
        /// single instance is built; a missing entry makes ConfigurationManager return null, so
        /// construction fails and GetInstance throws.
        /// </summary>
        private readonly string CONNECTION_STRING = System.Configuration.ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;

        /// <summary>
        /// Private so that GetInstance is the only way to obtain a LocalServer.
        /// </summary>
        private LocalServer() { }

        /// <summary>
        /// Double-checked locking: the common path reads the volatile field without taking the
        /// lock, and only the first callers contend for syncRoot.
        /// </summary>
        public static LocalServer GetInstance()
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    // Second check inside the lock stops a thread that waited on the lock from
                    // creating a second instance after another thread already did.
                    if (instance == null)
                        instance = new LocalServer();
                }
            }
            return instance;
        }

        /// <summary>
        /// Returns all events, cached under CK_GET_EVENTS after the first load, so later database
        /// changes are not seen until that cache entry goes. Each call returns a new
        /// ObservableCollection, but the EventDto objects inside it are the cached ones, so editing
        /// them changes what later calls return.
        /// </summary>
        public ObservableCollection<EventDto> GetEvents()
        {
            try
            {
                IList<EventDto> names = ClientCache.Get<List<EventDto>>("CK_GET_EVENTS");

                // Only a non-null cached list counts as a hit; anything else falls through to the
                // query.
                if (names != null)
                {
                    return new ObservableCollection<EventDto>(names);
                }

                names = new List<EventDto>(0);
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetCalendarList, null))
                {
                    while (dr.Read())
                    {
                        EventDto calendar = new EventDto();
                        // Column 4 is not read here; the contact mail comes from column 5 and the
                        // dates from columns 2 and 3.
                        calendar.Id = Dao.SqlCeHelper.GetInt32(dr.GetValue(0));
                        calendar.Name = Dao.SqlCeHelper.GetString(dr.GetValue(1));
                        calendar.ContactMail = Dao.SqlCeHelper.GetString(dr.GetValue(5));
                        calendar.DateFrom = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(2));
                        calendar.DateTo = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(3));
                        names.Add(calendar);
                    }
                }

                // The list is cached even when the query returned no rows, so an empty result is
                // served from the cache too.
                ClientCache.AddItem("CK_GET_EVENTS", names);

                return new ObservableCollection<EventDto>(names);
            }
            catch (Exception ex)
            {
                // Every failure, including one from the cache, reaches the caller as
                // DataLayerException with the original as inner exception.
                throw new DataLayerException("Nelze načíst seznam kalendářů", ex);
            }
        }

        /// <summary>
        /// Same caching pattern as GetEvents under the key CK_GET_AGE_AGEGORIES; the key must be
        /// spelled exactly this way for reads and writes to meet.
        /// </summary>
        public ObservableCollection<AgeCategoryDto> GetAgeCategories()
        {
            try
            {
                IList<AgeCategoryDto> names = ClientCache.Get<List<AgeCategoryDto>>("CK_GET_AGE_AGEGORIES");

                if (names != null)
                {
                    return new ObservableCollection<AgeCategoryDto>(names);
                }

                names = new List<AgeCategoryDto>(0);
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetAgeCategoriesList, null))
                {
                    while (dr.Read())
                    {
                        AgeCategoryDto category = new AgeCategoryDto();
                        // Id, Name, AgeFrom, AgeTo and Gender use the reader's typed getters,
                        // which throw on a NULL column; only Description goes through the
                        // NULL-tolerant helper.
                        category.Id = dr.GetInt32(0);
                        category.Name = dr.GetString(1);
                        category.Description = Dao.SqlCeHelper.GetString(dr.GetValue(2));
                        category.AgeFrom = dr.GetInt32(3);
                        category.AgeTo = dr.GetInt32(4);
                        category.Gender = dr.GetString(5);
                        names.Add(category);
                    }
                }

                ClientCache.AddItem("CK_GET_AGE_AGEGORIES", names);

                return new ObservableCollection<AgeCategoryDto>(names);
            }
            catch (Exception ex)
            {
                throw new DataLayerException("Nelze načíst seznam kalendářů", ex);
            }
        }
    

        /// <summary>
        /// Looks up one racer by id. When no row matches, the returned UserDto is the freshly
        /// constructed one with none of its fields set, not even Id.
        /// </summary>
        public UserDto GetUser(int userId)
        {
            try
            {
                SqlCeParameter parameter = new SqlCeParameter("@userId", SqlDbType.Int);
                parameter.Value = userId;
                SqlCeParameter[] parameters = {parameter};
                UserDto user = new UserDto();
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetUserForRegistration, parameters))
                {
                    if (dr.Read())
                    {
                        // Id is taken from the argument rather than from column 0.
                        user.Id = userId;
                        user.ClubId = Dao.SqlCeHelper.GetInt32(dr.GetValue(4));
                        user.FirstName = Dao.SqlCeHelper.GetString(dr.GetValue(2));
                        user.LastName = Dao.SqlCeHelper.GetString(dr.GetValue(1));
                        user.DateOfBirth = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(3));
                        user.Club = Dao.SqlCeHelper.GetString(dr.GetValue(5));
                        // Racers born after the year eleven years back get gender B regardless of
                        // column 6; for example, with today eleven years after year Y, a birth in
                        // Y+1 gives B while a birth in Y uses column 6. A NULL birth date converts
                        // to DateTime.MinValue (year 1), so such a racer always falls to column 6.
                        user.Gender = Convert.ToInt32(Convert.ToDateTime(user.DateOfBirth).ToString("yyyy")) > 
                              Convert.ToInt32(DateTime.Today.AddYears(-11).Year) ? "B" : Dao.SqlCeHelper.GetString(dr.GetValue(6));

                    }
                }
                return user;

            }
            catch (Exception ex)
            {
                throw new DataLayerException($"Nelze načíst závodníka {userId}", ex);
            }


        }

        /// <summary>
        /// Searches by last-name prefix in the database, then narrows the result in memory by
        /// first-name prefix and birth year.
        /// </summary>
        public IList<UserDto> GetUsers(string lastName, string firstName, DateTime? dateOfBirth)
        {
            IList<UserDto> users;

            try
            {

                SqlCeParameter parameterLastName = new SqlCeParameter("@lastName", SqlDbType.NVarChar);
                // The last name is sent with a trailing % wildcard; a null or empty last name
                // becomes just %, so the query's last-name condition does not narrow anything.
                parameterLastName.Value = string.Format("{0}%", lastName);
                SqlCeParameter[] parameters = {parameterLastName};

                IList<UserDto> users2 = new List<UserDto>(0);
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetUsersForRegistration, parameters))
                {
                    while (dr.Read())
                    {
                        users2.Add(new UserDto()
                        {
                            Id = Dao.SqlCeHelper.GetInt32(dr.GetValue(0)),
                            ClubId = Dao.SqlCeHelper.GetInt32(dr.GetValue(4)),
                            FirstName = Dao.SqlCeHelper.GetString(dr.GetValue(2)),
                            LastName = Dao.SqlCeHelper.GetString(dr.GetValue(1)),
                            DateOfBirth = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(3)),
                            Club = Dao.SqlCeHelper.GetString(dr.GetValue(5)),
                            Gender = Dao.SqlCeHelper.GetString(dr.GetValue(6))
                        });
                    }
                }

                // Synchronization keeps only the year of birth, so the date is matched by its year.
                users = new List<UserDto>(0);
                foreach (UserDto user in users2)
                {
                    // A null or empty firstName and a null dateOfBirth each disable their filter.
                    // The first-name test is a case-insensitive prefix match, so "jan" keeps
                    // "Jana"; a racer with a NULL first name or NULL birth date is dropped once
                    // that filter is active.
                    if ((string.IsNullOrEmpty(firstName) || (user.FirstName != null && user.FirstName.StartsWith(firstName, StringComparison.OrdinalIgnoreCase)))
                        && (!dateOfBirth.HasValue || (user.DateOfBirth != null && user.DateOfBirth.Value.Year == dateOfBirth.Value.Year)))
                        users.Add(user);
                }

            }
            catch (Exception ex)
            {
                throw new DataLayerException($"Nelze načíst závodníka {lastName}", ex);
            }

            return users;
        }

        /// <summary>
        /// Both name parts are sent to the database as prefix patterns with a trailing %, and the
        /// rows come back unfiltered in memory, unlike the overload taking a birth date.
        /// </summary>
        public IList<UserDto> GetUsers(string lastName, string firstName)
        {
            IList<UserDto> users;

            try
            {
                SqlCeParameter parameterLastName = new SqlCeParameter("@lastName", SqlDbType.NVarChar);
                parameterLastName.Value = string.Format("{0}%", lastName);
                SqlCeParameter parameterFirstName = new SqlCeParameter("@firstName", SqlDbType.NVarChar);
                parameterFirstName.Value = string.Format("{0}%", firstName);
                SqlCeParameter[] parameters = { parameterLastName, parameterFirstName };

                IList<UserDto> users2 = new List<UserDto>(0);
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetUsersForRegistrationByLastNameFirstName, parameters))
                {
                    while (dr.Read())
                    {
                        users2.Add(new UserDto()
                        {
                            Id = Dao.SqlCeHelper.GetInt32(dr.GetValue(0)),
                            ClubId = Dao.SqlCeHelper.GetInt32(dr.GetValue(4)),
                            FirstName = Dao.SqlCeHelper.GetString(dr.GetValue(2)),
                            LastName = Dao.SqlCeHelper.GetString(dr.GetValue(1)),
                            DateOfBirth = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(3)),
                            Club = Dao.SqlCeHelper.GetString(dr.GetValue(5)),
                            Gender = Dao.SqlCeHelper.GetString(dr.GetValue(6))
                        });
                    }
                }

                users = users2;
            }
            catch (Exception ex)
            {
                throw new DataLayerException($"Nelze načíst závodníka {lastName}", ex);
            }
            
            return users;
        }

        /// <summary>
        /// Same as the two-name overload, with the birth year passed as an integer parameter so the
        /// year match happens in the query.
        /// </summary>
        public IList<UserDto> GetUsers(string lastName, string firstName, int yearOfBirth)
        {
            IList<UserDto> users;

            try
            {
                SqlCeParameter parameterLastName = new SqlCeParameter("@lastName", SqlDbType.NVarChar);
                parameterLastName.Value = string.Format("{0}%", lastName);
                SqlCeParameter parameterFirstName = new SqlCeParameter("@firstName", SqlDbType.NVarChar);
                parameterFirstName.Value = string.Format("{0}%", firstName);
                SqlCeParameter parameterYear = new SqlCeParameter("@year", SqlDbType.Int);
                parameterYear.Value = yearOfBirth;
                SqlCeParameter[] parameters = { parameterLastName, parameterFirstName, parameterYear };

                IList<UserDto> users2 = new List<UserDto>(0);
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetUsersForRegistrationByLastNameFirstNameYear, parameters))
                {
                    while (dr.Read())
                    {
                        users2.Add(new UserDto()
                        {
                            Id = Dao.SqlCeHelper.GetInt32(dr.GetValue(0)),
                            ClubId = Dao.SqlCeHelper.GetInt32(dr.GetValue(4)),
                            FirstName = Dao.SqlCeHelper.GetString(dr.GetValue(2)),
                            LastName = Dao.SqlCeHelper.GetString(dr.GetValue(1)),
                            DateOfBirth = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(3)),
                            Club = Dao.SqlCeHelper.GetString(dr.GetValue(5)),
                            Gender = Dao.SqlCeHelper.GetString(dr.GetValue(6))
                        });
                    }
                }

                users = users2;
            }
            catch (Exception ex)
            {
                throw new DataLayerException($"Nelze načíst závodníka {lastName}", ex);
            }
            return users;
        }

        public EventDto GetEvent(int eventId)
        {
            try
            {
                SqlCeParameter parameter = new SqlCeParameter("@CalendarId", SqlDbType.Int);
                parameter.Value = eventId;
                SqlCeParameter[] parameters = {parameter};
                EventDto eventDto = new EventDto();
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetCalendarForRegistration, parameters))
                {
                    // A loop rather than a single Read, so if the query returns several rows the
                    // last one wins; with no rows the EventDto keeps its default values but the
                    // category and diploma queries still run.
                    while (dr.Read())
                    {
                        eventDto.Id = Dao.SqlCeHelper.GetInt32(dr.GetValue(0));
                        eventDto.Name = Dao.SqlCeHelper.GetString(dr.GetValue(1));
                        eventDto.DateFrom = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(2));
                        eventDto.DateTo = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(3));
                        eventDto.Contact = Dao.SqlCeHelper.GetString(dr.GetValue(5));
                        eventDto.ContactMail = Dao.SqlCeHelper.GetString(dr.GetValue(6));
                        eventDto.DeadLine = Dao.SqlCeHelper.GetDateTimeOrNull(dr.GetValue(7));
                        eventDto.LocationId = Dao.SqlCeHelper.GetInt32(dr.GetValue(8));
                        eventDto.CalendarDays = Dao.SqlCeHelper.GetInt32(dr.GetValue(9));
                        // Columns 10 and 11 are read through the helper's getBoolean, and column 4
                        // is not read.
                        eventDto.EnableQrCodeReader = Dao.SqlCeHelper.getBoolean(dr.GetValue(10));
                        eventDto.MoreAgeCategoriesEnabled = Dao.SqlCeHelper.getBoolean(dr.GetValue(11));
                        eventDto.NumberOfMats = Dao.SqlCeHelper.GetInt32(dr.GetValue(12));

                    }
                }
                // Second pass: the event's age categories, each enriched with its weight
                // categories before being added.
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetCalendarCategoriesForRegistration, parameters))
                {
                    while (dr.Read())
                    {
                        AgeCategoryDto category = new AgeCategoryDto();
                        category.Id = dr.GetInt32(0);
                        category.Name = dr.GetString(1);
                        // Description goes through the helper, so a NULL description is allowed.
                        category.Description = Dao.SqlCeHelper.GetString(dr.GetValue(2));
                        category.AgeFrom = dr.GetInt32(3);
                        category.AgeTo = dr.GetInt32(4);
                        category.Gender = dr.GetString(5);
                        // A NULL in column 7 is read as false rather than throwing.
                        category.Persist = !dr.IsDBNull(7) && dr.GetBoolean(7);

                        // One extra query per age category, run while this reader is still open,
                        // so an event with many categories costs that many additional round trips.
                        IList<WeightCategoryDto> weightCategories = this.FindByCategoryId(category.Id);
                        this.AppendWeightCategoriesToAgeCategory(category, weightCategories);

                        eventDto.AgeCategories.Add(category);
                    }
                }
                // Third pass: the diplomas of the event, each tagged with the requested eventId
                // rather than a column value.
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetCalendarDiplomaByEvent, parameters))
                {
                    while (dr.Read())
                    {
                        CalendarDiplomaDto diplomaDto = new CalendarDiplomaDto();
                        diplomaDto.CalendarId = eventId;
                        // DiplomaId uses the typed getter and throws on NULL, while the order
                        // range and text tolerate NULL.
                        diplomaDto.DiplomaId = dr.GetInt32(0);
                        diplomaDto.OrderFrom = Dao.SqlCeHelper.GetInt32(dr.GetValue(1));
                        diplomaDto.OrderTo = Dao.SqlCeHelper.GetInt32(dr.GetValue(2));
                        diplomaDto.Text = Dao.SqlCeHelper.GetString(dr.GetValue(3));
                        eventDto.Diplomas.Add(diplomaDto);

                    }
                }

                return eventDto;

            }
            catch (Exception ex)
            {
                throw new DataLayerException($"Nelze načíst data závodu {eventId}", ex);
            }


        }

        /// <summary>
        /// Returns one age category, cached per id under a key built from the id, for example
        /// CK_GET_AGE_CATEGORY_ID_7 for id 7.
        /// </summary>
        public AgeCategoryDto GetAgeCategory(int ageCategoryId)
        {
            try
            {
                string key = string.Format("CK_GET_AGE_CATEGORY_ID_{0}", ageCategoryId);
                AgeCategoryDto categoryDto = ClientCache.Get<AgeCategoryDto>(key);
                if (categoryDto != null)
                    return categoryDto;
                SqlCeParameter parameter = new SqlCeParameter("@ageCategoryId", SqlDbType.Int);
                parameter.Value = ageCategoryId;
                SqlCeParameter[] parameters = { parameter };
                AgeCategoryDto ageCategory = new AgeCategoryDto();
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetAgeCategory, parameters))
                {
                    // Gender is not filled here, unlike in GetAgeCategories, and Persist comes
                    // from column 5.
                    if (dr.Read())
                    {
                        ageCategory.Id = ageCategoryId;
                        ageCategory.Name = Dao.SqlCeHelper.GetString(dr.GetValue(1));
                        ageCategory.Description = Dao.SqlCeHelper.GetString(dr.GetValue(2));
                        ageCategory.AgeFrom = Dao.SqlCeHelper.GetInt32(dr.GetValue(3));
                        ageCategory.AgeTo = Dao.SqlCeHelper.GetInt32(dr.GetValue(4));
                        ageCategory.Persist = !dr.IsDBNull(5) && dr.GetBoolean(5);
                    }
                }

                // Reached whether or not a row was found, so an unknown id caches and returns an
                // empty AgeCategoryDto; later calls for that id keep getting it from the cache.
                ClientCache.AddItem(key, ageCategory);

                return ageCategory;

            }
            catch (Exception ex)
            {
                throw new DataLayerException($"Nelze načíst váhovou kategorii {ageCategoryId}", ex);
            }
        }
        
        /// <summary>
        /// Same per-id caching as GetAgeCategory, keyed as CK_GET_WEIGHT_CATEGORY_ID_ followed by
        /// the id; an unknown id also caches an empty DTO.
        /// </summary>
        public WeightCategoryDto GetWeightCategory(int weightCategoryId)
        {
            try
            {
                string key = string.Format("CK_GET_WEIGHT_CATEGORY_ID_{0}", weightCategoryId);
                WeightCategoryDto categoryDto = ClientCache.Get<WeightCategoryDto>(key);
                if (categoryDto != null)
                    return categoryDto;

                SqlCeParameter parameter = new SqlCeParameter("@weightCategoryId", SqlDbType.Int);
                parameter.Value = weightCategoryId;
                SqlCeParameter[] parameters = { parameter };
                WeightCategoryDto weightCategory = new WeightCategoryDto();
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetWeightCategory, parameters))
                {
                    if (dr.Read())
                    {
                        weightCategory.Id = weightCategoryId;
                        weightCategory.Name = Dao.SqlCeHelper.GetString(dr.GetValue(1));
                        weightCategory.Description = Dao.SqlCeHelper.GetString(dr.GetValue(2));
                        weightCategory.WeightFrom = Dao.SqlCeHelper.GetInt32(dr.GetValue(3));
                        weightCategory.WeightTo = Dao.SqlCeHelper.GetInt32(dr.GetValue(4));
                    }
                }

                ClientCache.AddItem(key, weightCategory);

                return weightCategory;

            }
            catch (Exception ex)
            {
                throw new DataLayerException($"Nelze načíst věkovou kategorii {weightCategoryId}", ex);
            }
        }

        /// <summary>
        /// Returns the stored Content bytes of a diploma, or null when no row exists, the column is
        /// NULL, or any step fails; errors are swallowed here instead of becoming
        /// DataLayerException.
        /// </summary>
        public byte[] GetDiploma(int diplomaId)
        {
            byte[] pdfContent = null;
            try
            {
                SqlCeParameter parameter = new SqlCeParameter("@DiplomaId", SqlDbType.Int);
                parameter.Value = diplomaId;
                SqlCeParameter[] parameters = { parameter };
                EventDto eventDto = new EventDto();
                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetDiplomaById, parameters))
                using (DataTable data = new DataTable())
                {
                    // Loading the reader into a DataTable lets the column be found by the name
                    // Content instead of by ordinal.
                    data.Load(dr);
                    if (data.Rows.Count > 0)
                    {
                        DataRow row = data.Rows[0];
                        // The DBNull check keeps a NULL column from reaching the cast; the inner
                        // catch leaves pdfContent null if the value is not a byte array.
                        if (row["Content"] != DBNull.Value)
                        {
                            try
                            {
                                pdfContent = (byte[]) row["Content"];
                            }
                            catch
                            {
                                
                            }
                        }
                    }
                }
            }
            catch
            {
                
            }

            return pdfContent;
        }

        /// <summary>
        /// Loads the combined sortition systems and caches them under
        /// CK_GET_COMBINED_SORTITION_SYSTEM.
        /// </summary>
        public IList<ZaldaRel.Sortition.Implementation.Combined.CombinedSortitionSystem> GetCombinedSortitionSystems()
        {
            try
            {
                IList<ZaldaRel.Sortition.Implementation.Combined.CombinedSortitionSystem> names = 
                    ClientCache.Get<List<ZaldaRel.Sortition.Implementation.Combined.CombinedSortitionSystem>>("CK_GET_COMBINED_SORTITION_SYSTEM");

                if (names != null)
                {
                    // A cache hit returns a new ObservableCollection, while the first load at the
                    // end returns the cached list object itself, so changing the list returned by
                    // that first call changes what the cache holds.
                    return new ObservableCollection<ZaldaRel.Sortition.Implementation.Combined.CombinedSortitionSystem>(names);
                }

                names = new List<ZaldaRel.Sortition.Implementation.Combined.CombinedSortitionSystem>(0);
                SqlCeParameter[] parameters = new SqlCeParameter[0];

                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(
                    CONNECTION_STRING, CommandType.Text, SqlQueries.GetCombinedSortitionSystems, parameters))
                {
                    while (dr.Read())
                    {
                        ZaldaRel.Sortition.Implementation.Combined.CombinedSortitionSystem entity = 
                            new ZaldaRel.Sortition.Implementation.Combined.CombinedSortitionSystem();

                        // All columns except Description use typed getters, so a NULL in any of
                        // them makes the load fail with DataLayerException.
                        entity.Id = dr.GetInt32(0);
                        entity.Racers = dr.GetInt32(1);
                        entity.Description = Dao.SqlCeHelper.GetString(dr.GetValue(2));
                        entity.UseCorrectionSortition = dr.GetBoolean(3);
                        entity.PlayingSystemEncoded = dr.GetString(4);
                        entity.SortitionSystemEncoded = dr.GetString(5);

                        names.Add(entity);
                    }
                }

                ClientCache.AddItem("CK_GET_COMBINED_SORTITION_SYSTEM", names);

                return names;
            }
            catch (Exception ex)
            {
                throw new DataLayerException("Nelze načíst hrací varianty pro kombinované losování.", ex);
            }
        }

        /// <summary>
        /// Same caching pattern as GetCombinedSortitionSystems, under the key
        /// CK_GET_SORTITION_CONFIGURATION, with the same difference between the collection returned
        /// on a hit and on the first load.
        /// </summary>
        public IList<ZaldaRel.Sortition.Implementation.SortitionConfiguration> GetSortitionConfigurations()
        {
            try
            {
                IList<ZaldaRel.Sortition.Implementation.SortitionConfiguration> names =
                    ClientCache.Get<List<ZaldaRel.Sortition.Implementation.SortitionConfiguration>>("CK_GET_SORTITION_CONFIGURATION");

                if (names != null)
                {
                    return new ObservableCollection<ZaldaRel.Sortition.Implementation.SortitionConfiguration>(names);
                }

                names = new List<ZaldaRel.Sortition.Implementation.SortitionConfiguration>(0);
                SqlCeParameter[] parameters = new SqlCeParameter[0];

                using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(
                    CONNECTION_STRING, CommandType.Text, SqlQueries.GetSortitionConfiguration, parameters))
                {
                    while (dr.Read())
                    {
                        ZaldaRel.Sortition.Implementation.SortitionConfiguration entity =
                            new ZaldaRel.Sortition.Implementation.SortitionConfiguration();

                        entity.Id = dr.GetInt32(0);
                        entity.Name = dr.GetString(1);
                        entity.MinRacers = dr.GetInt32(2);
                        entity.MaxRacers = dr.GetInt32(3);
                        entity.Description = Dao.SqlCeHelper.GetString(dr.GetValue(4));
                        // Column 5 is read as a string, possibly null, and turned into the
                        // sortition type by SortitionConfiguration.FromString.
                        entity.SortitionType = ZaldaRel.Sortition.Implementation.SortitionConfiguration.FromString(Dao.SqlCeHelper.GetString(dr.GetValue(5)));

                        names.Add(entity);
                    }
                }

                ClientCache.AddItem("CK_GET_SORTITION_CONFIGURATION", names);

                return names;
            }
            catch (Exception ex)
            {
                throw new DataLayerException("Nelze konfiguraci losování.", ex);
            }
        }

        /// <summary>
        /// Answers whether the check query returns at least one row for this event and racer. It
        /// has no try/catch, so database errors reach the caller unwrapped, and a null user throws
        /// before any query runs.
        /// </summary>
        public bool IsUserRegistered(int evntId, UserDto user)
        {

            SqlCeParameter parameterEventId = new SqlCeParameter("@EventId", SqlDbType.Int);
            parameterEventId.Value = evntId;
            SqlCeParameter parameterUserId = new SqlCeParameter("@UserId", SqlDbType.Int);
            parameterUserId.Value = user.Id;
            SqlCeParameter parameterFirstName = new SqlCeParameter("@FirstName", SqlDbType.NVarChar);
            parameterFirstName.Value = user.FirstName;
            SqlCeParameter parameterLastName = new SqlCeParameter("@LastName", SqlDbType.NVarChar);
            parameterLastName.Value = user.LastName;
            SqlCeParameter parameterDateOfBirth = new SqlCeParameter("@DateOfBirth", SqlDbType.DateTime);
            // The nullable DTO values are assigned directly to the parameter values.
            parameterDateOfBirth.Value = user.DateOfBirth;
            SqlCeParameter parameterClubId = new SqlCeParameter("@ClubId", SqlDbType.Int);
            parameterClubId.Value = user.ClubId;
            SqlCeParameter parameterEventAgeCategoryId = new SqlCeParameter("@EventAgeCategoryId", SqlDbType.Int);
            parameterEventAgeCategoryId.Value = user.EventAgeCategoryId;
            SqlCeParameter parameterEventWeightCategoryId = new SqlCeParameter("@EventWeightCategoryId", SqlDbType.Int);
            parameterEventWeightCategoryId.Value = user.EventWeightCategoryId;


            // Every field the check query may refer to is bound, listed here with the user id
            // last.
            SqlCeParameter[] parameters = { parameterEventId, parameterFirstName, parameterLastName, 
                                              parameterDateOfBirth, parameterClubId, parameterEventAgeCategoryId, parameterEventWeightCategoryId, parameterUserId };

            bool result = false;
            using (SqlCeDataReader dr = Dao.SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.CheckRegisteredUser, parameters))
            {

                // Only the presence of a first row matters; the row's content is never read.
                result = dr.Read();
                dr.Close();
                
            }

            return result;
        }

        /// <summary>
        /// Returns the weight categories linked to one age category, as a new list that is empty
        /// when nothing matches; used by GetEvent for every age category it reads.
        /// </summary>
        private IList<WeightCategoryDto> FindByCategoryId(int categoryId)
        {
            IList<WeightCategoryDto> weightCategoryDtoCollection = new List<WeightCategoryDto>();

            SqlCeParameter parameter = new SqlCeParameter("@CategoryId", SqlDbType.Int);
            parameter.Value = categoryId;
            SqlCeParameter[] parameters = { parameter };

            using (SqlCeDataReader sqlDataReader = Dao.SqlCeHelper.ExecuteReader(this.CONNECTION_STRING, CommandType.Text, SqlQueries.GetWeightCategoryByCategoryId, parameters))
            {
                while (sqlDataReader.Read())
                {
                    WeightCategoryDto weightCategory = new WeightCategoryDto();
                    // Name uses a typed getter and throws on NULL; a NULL Description is allowed.
                    // Nothing is caught here; GetEvent wraps the error.
                    weightCategory.Id = sqlDataReader.GetInt32(0);
                    weightCategory.Name = sqlDataReader.GetString(1);
                    weightCategory.Description = Dao.SqlCeHelper.GetString(sqlDataReader.GetValue(2));
                    weightCategory.WeightFrom = Dao.SqlCeHelper.GetInt32(sqlDataReader.GetValue(3));
                    weightCategory.WeightTo = Dao.SqlCeHelper.GetInt32(sqlDataReader.GetValue(4));
                    weightCategory.CalendarId = Dao.SqlCeHelper.GetInt32(sqlDataReader.GetValue(5));
                    weightCategoryDtoCollection.Add(weightCategory);
                }
                sqlDataReader.Close();
            }

            return weightCategoryDtoCollection;

        }

        /// <summary>
        /// Adds a copy of each weight category to the age category, so the age category holds its
        /// own DTO objects rather than sharing those of the source list. A null list adds nothing;
        /// FindByCategoryId always returns a list, so that case arises only for other callers.
        /// </summary>
        private void AppendWeightCategoriesToAgeCategory(AgeCategoryDto ageCategoryDto, IList<WeightCategoryDto> weightCategories)
        {
            if (weightCategories == null)
                return;

            foreach (WeightCategoryDto source in weightCategories)
            {
                WeightCategoryDto weightCategory = new WeightCategoryDto();
                weightCategory.Id = source.Id;
                weightCategory.Name = source.Name;
                weightCategory.Description = source.Description;
                weightCategory.WeightFrom = source.WeightFrom;
                weightCategory.WeightTo = source.WeightTo;
                weightCategory.CalendarId = source.CalendarId;

                // Appends to whatever the age category already holds; nothing is cleared, so
                // calling this twice for the same category duplicates its entries.
                ageCategoryDto.WeightCategories.Add(weightCategory);
            }
        

        }
    }
}
