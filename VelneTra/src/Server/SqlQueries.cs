/*
 * Holds the SQL Server command texts the server runs, kept as static strings grouped by area:
 * synchronization history, a full reload of the master tables, event registrations, age and weight
 * categories, sortitions with their rounds, fights, drop labels and results, and per-event
 * settings and global configuration. The class runs nothing itself; callers bind the @-named
 * parameters and execute the text. Several groups need a set order of calls, such as inserting a
 * sortition before its rounds and fights, or clearing an event's rows before saving fresh ones.
 * Most reads skip soft-deleted rows by testing Deleted IS NULL.
 */
namespace VelneTra.Server
{
    /// <summary>
    /// Fields up to GetWeightCategory are static readonly; GetWeightCategory and the fields after
    /// it up to SaveSortitionFight are plain static, so code elsewhere could reassign them at run
    /// time.
    /// </summary>
    public static class SqlQueries
    {
        /// <summary>
        /// Takes no id column, so the database assigns SynchronizationHistoryId; nothing here
        /// returns that new key to the caller.
        /// </summary>
        public static readonly string InsertSynchronizationHistory = @"INSERT INTO SynchronizationHistory
            (StartDate, EndDate, Result, ErrorMessage)
            VALUES
            (@StartDate, @EndDate, @Result, @ErrorMessage);";

        public static readonly string GetSynchronizationHistoryMaxId = @"SELECT Max(SynchronizationHistoryId) 
            FROM SynchronizationHistory;";

        public static readonly string UpdateSynchronizationHistory = @"UPDATE SynchronizationHistory
            SET  EndDate=@EndDate, Result=@Result, ErrorMessage=@ErrorMessage
            WHERE SynchronizationHistoryId=@Id";

        /// <summary>
        /// Newest runs come first because rows are sorted by StartDate descending.
        /// </summary>
        public static readonly string GetSynchronizationHistory = @"SELECT 
            SynchronizationHistoryId, StartDate, EndDate, Result, ErrorMessage
            FROM SynchronizationHistory Order By StartDate DESC";

        /// <summary>
        /// A composite format template, not a parameterized query: the column and table names are
        /// put in with string.Format before execution, so string.Format(GetMaxId, "SortitionId",
        /// "Sortition") gives "SELECT MAX(SortitionId) FROM Sortition;".
        /// </summary>
        public static readonly string GetMaxId = @"SELECT MAX({0}) FROM {1};";

        /// <summary>
        /// The DeleteTable statements have no WHERE clause, so each empties its whole table,
        /// including rows marked Persist = 1; the GetPersist queries further down can read such
        /// rows first.
        /// </summary>
        public static readonly string DeleteTableCalendar = @"Delete from  Calendar;";
        public static readonly string DeleteTableCalendarCategory = @"Delete from  CalendarCategory;";
        public static readonly string DeleteTableCategoryWeightCategory = @"Delete from  CategoryWeightCategory;";
        public static readonly string DeleteTableEventSystem = @"Delete from  EventSystem;";
        public static readonly string DeleteTableLocation = @"Delete from Location;";
        /// <summary>
        /// User is a reserved word in SQL Server, which is why the table name is bracketed here and
        /// in the other User queries.
        /// </summary>
        public static readonly string DeleteTableUser = @"Delete from [User];";
        public static readonly string DeleteTableWeightCategory = @"Delete from WeightCategory;";
        public static readonly string DeleteTableAgeCategory = @"Delete from Category;";
        public static readonly string DeleteTableClub = @"Delete from Club;";

        /// <summary>
        /// The synchronization inserts write the key columns explicitly, so every incoming row
        /// keeps the id it carries; inserting the same id twice into a table keyed on it fails.
        /// </summary>
        public static readonly string InsertAgeCategoriesForSynchronization = @"
            INSERT  INTO [Category] 
	        (CategoryId, [Name], AgeFrom, AgeTo, [Description], Gender)
	        VALUES
	        (@CategoryId, @Name, @AgeFrom, @AgeTo, @Description, @Gender)";

        public static readonly string InsertCalendarCategoryForSynchronization = @"
            INSERT INTO [CalendarCategory]
	        (Id, CalendarId, CategoryId)
	        VALUES
	        (@Id, @CalendarId, @CategoryId)";

        /// <summary>
        /// The column and parameter name CateboryWeightCategoryId is used as it stands and must
        /// match both the table and the bound parameter.
        /// </summary>
        public static readonly string InsertCatWeightCatForSynchronization = @"
            INSERT INTO [CategoryWeightCategory]
	        (CateboryWeightCategoryId, WeightCategoryId, CategoryId)
	        VALUES
	        (@CateboryWeightCategoryId, @WeightCategoryId, @CategoryId)";


        public static readonly string InsertClubsForSynchronization = @"
            INSERT INTO [Club]
	        (
		        ClubId, [Name], [LocationId], ContactPersonId, ParentOrganisationId,
		        Street, [Number], [City], ZipCode, CityArea,
		        [Description], [Www], [UnionId], Phone, PhoneMobil,
		        [Mail], [Ico], [Dic], AccountNumber, Status,
		        Logo	
	        )
	        VALUES
	        (
		        @ClubId, @Name, @LocationId, @ContactPersonId, @ParentOrganisationId,
		        @Street, @Number, @City, @ZipCode, @CityArea,
		        @Description, @Www, @UnionId, @Phone, @PhoneMobil,
		        @Mail, @Ico, @Dic, @AccountNumber, @Status,
		        @Logo	
	        )";

        public static readonly string InsertEventsForSynchronization = @"
            INSERT INTO [Calendar]
	        (CalendarId, [Name],Contact, ContactMail,CalendarDays,DateFrom, DateTo,DeadLine)
	        VALUES
	        (@CalendarId, @Name,@Contact, @ContactMail,@CalendarDays,@DateFrom, @DateTo,@DeadLine)";


        public static readonly string InsertLocationsForSynchronization = @"
            INSERT INTO [Location]
	        (LocationId, [Name], [Status], ParentId)
	        VALUES
	        (@LocationId, @Name, @Status, @ParentId)";

        /// <summary>
        /// Inserted is filled from the database server clock through GetDate(), not from a
        /// parameter.
        /// </summary>
        public static readonly string InsertUsersForSynchronization = @"
            INSERT INTO [User]
	        (UserId,FirstName,[LastName],BornDate,Gender,ClubId, Active, 
	        BornIdentificationNumber, City, Street, Inserted)
	        VALUES
	        (@UserId,@FirstName,@LastName,@BornDate,@Gender,@ClubId, @Active,
	        @BornIdentificationNumber, @City, @Street, GetDate())";

        public static readonly string InsertWeightCategoryForSynchronization = @"
            INSERT INTO [WeightCategory]
	        (WeightCategoryId, [Name], [Description], WeightFrom, WeightTo)
	        VALUES
	        (@WeightCategoryId, @Name, @Description, @WeightFrom, @WeightTo)";

        /// <summary>
        /// Removes every code of one event, so together with SaveAgeCategoryCodes an event's codes
        /// can be replaced as a whole: delete once, then insert one row per age category.
        /// </summary>
        public static readonly string DeleteAgeCategoryCodes = "DELETE FROM CategoryCodes WHERE CalendarId = @eventId;";

        public static readonly string SaveAgeCategoryCodes = @"
            INSERT INTO CategoryCodes
	        ( CalendarId, CategoryId,CategoryCode)
	        Values
	        (@eventId, @ageCategoryId, @categoryCode);";

        /// <summary>
        /// Returns pairs of CategoryId and CategoryCode for one event; an event with no saved codes
        /// yields no rows.
        /// </summary>
        public static readonly string GetAgeCategoryCodes = @"SELECT CategoryId,CategoryCode
	        FROM [CategoryCodes]  
	        WHERE 
	        CalendarId = @eventId";

        /// <summary>
        /// Lists only age categories with no Deleted mark.
        /// </summary>
        public static readonly string GetAgeCategoriesList = @"SELECT 
		    cat.CategoryId,
		    cat.[Name],
		    cat.Description,
		    cat.AgeFrom,
		    cat.AgeTo,
		    cat.Gender,
		    cat.Changed
	        FROM [Category] cat 
	        WHERE
	        cat.Deleted IS NULL;";

        /// <summary>
        /// The name is written to both Name and Description; Gender, AgeFrom and AgeTo get fixed
        /// values, and Persist is set to 1 so GetPersistAgeCategories finds the row later.
        /// </summary>
        public static readonly string SaveAgeCategory = @"
            INSERT INTO Category
	        ( CategoryId, Name, [Description], Gender,AgeFrom, AgeTo,Persist, Inserted)
	        Values
	        (@id, @name, @name, 'B', 0, 10, 1, GETDATE());";

        /// <summary>
        /// Links an age category to an event; the id of the link row is supplied by the caller.
        /// </summary>
        public static readonly string SaveAgeCategoryForEvent = @"
            INSERT INTO CalendarCategory
	        ( Id, CategoryId, CalendarId)
	        Values
	        (@id, @categoryId, @calendarId);";

        /// <summary>
        /// Like SaveAgeCategory, the name fills both Name and Description and Persist is 1;
        /// CalendarId ties the weight category to one event, which UpdateWeightCategoryName relies
        /// on.
        /// </summary>
        public static readonly string SaveWeightCategory = @"
            INSERT INTO WeightCategory
	        ( WeightCategoryId, Name, Description, Persist, Inserted, CalendarId)
	        Values
	        (@id, @name, @name, 1, GETDATE(), @calendarId);";

        public static readonly string SaveCategoryWeightCategory = @"
            INSERT INTO CategoryWeightCategory
	        ( CateboryWeightCategoryId, CategoryId, WeightCategoryId, Inserted)
	        Values
	        (@id, @ageid, @weightid, GETDATE());";

        /// <summary>
        /// DeleteUser removes a single registration by its own key, while DeleteUserByUserId
        /// removes every registration of that person, across all events.
        /// </summary>
        public static readonly string DeleteUser = @"DELETE FROM [RegisteredUsers] 
			WHERE RegisteredUsersId = @RegisteredUsersId;";

        public static readonly string DeleteUserByUserId = @"DELETE FROM [RegisteredUsers] 
			WHERE UserId = @UserId;";

        public static readonly string InsertUser = @"
            INSERT INTO [RegisteredUsers] 
			(
				EventId,
				UserId,
				FirstName,
				LastName,
				DateOfBirth,
				ClubId,
				Club,
				EventAgeCategoryId,
				EventAgeCategory,
				EventWeightCategoryId,
				EventWeightCategory,
				Gender,
                Weight
			)
		    VALUES (
			    @EventId,
			    @Id,
			    @FirstName,
			    @LastName,
			    @DateOfBirth,
			    @ClubId,
			    @Club,
			    @EventAgeCategoryId,
			    @EventAgeCategory,
			    @EventWeightCategoryId,
			    @EventWeightCategory,
			    @Gender,
                @Weight
		    );";

        /// <summary>
        /// Updates a registration by RegisteredUsersId; EventId, UserId and Gender keep their
        /// inserted values, while SortitionNumber is set here.
        /// </summary>
        public static readonly string UpdateUser = @"
                UPDATE [RegisteredUsers] 
		        SET 
			        FirstName=@FirstName,
			        LastName=@LastName,
			        DateOfBirth=@DateOfBirth,
			        ClubId=@ClubId,
			        Club=@Club,
			        EventAgeCategoryId=@EventAgeCategoryId,
			        EventAgeCategory=@EventAgeCategory,
			        EventWeightCategoryId=@EventWeightCategoryId,
                    EventWeightCategory=@EventWeightCategory,
			        SortitionNumber=@SortitionNumber,
                    Weight=@Weight
		        WHERE 
			        RegisteredUsersId = @RegisteredUsersId
            ";

        /// <summary>
        /// Order is a reserved word in SQL Server and so is bracketed; only that one column
        /// changes.
        /// </summary>
        public static readonly string UpdateUserOrder = @"
                UPDATE [RegisteredUsers] 
		        SET 
			        [Order]=@Order
		        WHERE 
			        RegisteredUsersId = @RegisteredUsersId
            ";

        /// <summary>
        /// Returns every registration of one event sorted by last name, then first name.
        /// </summary>
        public static readonly string GetRegisteredUsers = @"
          SELECT 
		        u.UserId,
		        u.FirstName,
		        u.LastName,
		        u.DateOfBirth,
		        u.ClubId,
		        u.Club,
		        u.EventAgeCategoryId,
		        u.EventAgeCategory,
		        u.EventWeightCategoryId,
		        u.EventWeightCategory,
		        u.Gender,
	            u.RegisteredUsersId,	
                u.SortitionNumber,
                u.CalcSortitionNumber,
                u.[Order],
                u.Weight
	        FROM RegisteredUsers u 
	        WHERE EventId = @EventId
	        Order By u.LastName, u.FirstName";

        /// <summary>
        /// Filters by UserId only, so a person registered for several events returns one row per
        /// event.
        /// </summary>
        public static readonly string GetRegisteredUser = @"
          SELECT 
		        u.UserId,
		        u.FirstName,
		        u.LastName,
		        u.DateOfBirth,
		        u.ClubId,
		        u.Club,
		        u.EventAgeCategoryId,
		        u.EventAgeCategory,
		        u.EventWeightCategoryId,
		        u.EventWeightCategory,
		        u.Gender,
	            u.RegisteredUsersId,	
                u.SortitionNumber,
                u.CalcSortitionNumber,
                u.[Order],
                u.Weight
	        FROM RegisteredUsers u 
	        WHERE UserId = @UserId
	       ";

        /// <summary>
        /// Both SortitionId and SortitionFightId must match, so a fight id that belongs to another
        /// sortition updates nothing; UpdateFightRacer2 works the same way for the second slot.
        /// </summary>
        public static readonly string UpdateFightRacer1 = @"
	        UPDATE SortitionFight  
	        SET Racer1Id = @RacerId
	        WHERE SortitionId = @SortitionId  AND
            SortitionFightId = @SortitionFightId ";

        public static readonly string UpdateFightRacer2 = @"
	        UPDATE SortitionFight  
	        SET Racer2Id = @RacerId
	        WHERE SortitionId = @SortitionId AND
            SortitionFightId = @SortitionFightId ";

        /// <summary>
        /// Writes the computed number into CalcSortitionNumber, a column apart from the
        /// SortitionNumber that UpdateUser sets.
        /// </summary>
        public static readonly string UpdateCalSortitionNumber = @"
	        UPDATE RegisteredUsers  
	        SET CalcSortitionNumber = @calcSortitionNumber
	        WHERE RegisteredUsersId = @registeredUserId";

        public static readonly string GetSortitionNumbersUnique = @"
            select SortitionNumber from RegisteredUsers Where 
            EventAgeCategoryId = @eventAgeCategoryId and EventWeightCategoryId=@eventWeightCategoryId 
            and EventId in (Select EventId from RegisteredUsers Where RegisteredUsersId = @registeredUsersId)
            And SortitionNumber = @sortitionNumber";

        /// <summary>
        /// Unlike GetRegisteredUsers, this query returns no CalcSortitionNumber column.
        /// </summary>
        public static readonly string GetRegisteredUsersByAgeCatWeightCat = @"
          SELECT 
		        u.UserId,
		        u.FirstName,
		        u.LastName,
		        u.DateOfBirth,
		        u.ClubId,
		        u.Club,
		        u.EventAgeCategoryId,
		        u.EventAgeCategory,
		        u.EventWeightCategoryId,
		        u.EventWeightCategory,
		        u.Gender,
	            u.RegisteredUsersId,
                u.SortitionNumber,
                u.[Order],
                u.Weight
	        FROM RegisteredUsers u 
	        WHERE EventId = @EventId
                    AND EventAgeCategoryId = @AgeCategoryId 
                    AND EventWeightCategoryId = @WeightCategoryId 
	        Order By u.LastName, u.FirstName";

        /// <summary>
        /// Returns neither Weight nor CalcSortitionNumber, so code that maps these rows must not
        /// expect them.
        /// </summary>
        public static readonly string GetRegisteredUsersByAgeCate = @"
          SELECT 
		        u.UserId,
		        u.FirstName,
		        u.LastName,
		        u.DateOfBirth,
		        u.ClubId,
		        u.Club,
		        u.EventAgeCategoryId,
		        u.EventAgeCategory,
		        u.EventWeightCategoryId,
		        u.EventWeightCategory,
		        u.Gender,
	            u.RegisteredUsersId,
                u.SortitionNumber,
                u.[Order]	
	        FROM RegisteredUsers u 
	        WHERE EventId = @EventId
                  AND EventAgeCategoryId = @AgeCategoryId 
	        Order By u.LastName, u.FirstName";

        /// <summary>
        /// The LEFT OUTER JOIN keeps users with no matching club; for them ClubId and the club Name
        /// come back NULL.
        /// </summary>
        public static readonly string GetUserForRegistration = @"
          SELECT 
            UserId,
            [LastName], 
            FirstName,
            BornDate, 
            u.ClubId, 
            c.Name,
            u.Gender
            FROM [User] u 
            LEFT OUTER JOIN CLUB c ON u.clubId = c.clubId 
            WHERE  u.userId = @userId";

        public static readonly string GetUsersForRegistration = @"
           SELECT 
            UserId,
            [LastName],
            FirstName,
            BornDate,
            u.ClubId,
            c.Name,
            u.Gender
            FROM [User] u 
            LEFT OUTER JOIN CLUB c ON u.clubId = c.clubId
            WHERE  u.LastName LIKE @lastName";

        public static readonly string GetUsersForRegistrationByLastNameFirstName = @"
           SELECT 
            UserId,
            [LastName],
            FirstName,
            BornDate,
            u.ClubId,
            c.Name,
            u.Gender
            FROM [User] u 
            LEFT OUTER JOIN CLUB c ON u.clubId = c.clubId
            WHERE  u.LastName LIKE @lastName
            AND u.FirstName LIKE @firstName
            ORDER BY LastName, FirstName";

        public static readonly string GetUsersForRegistrationByLastNameFirstNameYear = @"
           SELECT 
            UserId,
            [LastName],
            FirstName,
            BornDate,
            u.ClubId,
            c.Name,
            u.Gender
            FROM [User] u 
            LEFT OUTER JOIN CLUB c ON u.clubId = c.clubId
            WHERE  u.LastName LIKE @lastName
            AND u.FirstName LIKE @firstName
            AND DATEPART(year,u.BornDate) = @year
            ORDER BY LastName, FirstName";

        /// <summary>
        /// The category filter sits in the INNER JOIN condition, which for an inner join acts like
        /// a WHERE test; weight categories whose row or link is marked Deleted are left out.
        /// </summary>
        public static readonly string GetWeightCategoryByCategoryId = @"SELECT 
            wc.WeightCategoryId as WeightCategoryId,[Name],Description,WeightFrom, WeightTo, CalendarId 
            FROM 
	            [WeightCategory] wc INNER JOIN CategoryWeightCategory cwc ON
	            wc.WeightCategoryId = cwc.WeightCategoryId AND
	            cwc.CategoryId = @CategoryId
	        WHERE
	            wc.Deleted IS NULL AND
	            cwc.Deleted IS NULL
	            ORDER BY wc.[Name]";

        /// <summary>
        /// UNION returns distinct UserIds of rows in the event that match either by UserId or by
        /// the same name, birth date, club and both categories; an empty result means no such
        /// registration exists yet.
        /// </summary>
        public static readonly string CheckRegisteredUser = @"SELECT UserId 
                    from RegisteredUsers where eventId=@EventId and UserId = @UserId
	                Union select UserId from RegisteredUsers where  
	                eventId=@EventId and firstName=@FirstName and lastName=@LastName and dateOfBirth=@DateOfBirth
	                and clubId=@ClubId and eventAgeCategoryId=@EventAgeCategoryId 
                    and eventWeightCategoryId=@EventWeightCategoryId";

        /// <summary>
        /// Both Name and Description take the new name, and CalendarId must match, so a weight
        /// category of another event is untouched.
        /// </summary>
        public static readonly string UpdateWeightCategoryName = @"UPDATE [WeightCategory]
               SET [Name] = @Name, [Description] = @Name
               WHERE WeightCategoryId = @CategoryId and CalendarId = @EventId";

        /// <summary>
        /// Registrations keep a copy of the weight category name, so after UpdateWeightCategoryName
        /// this statement brings the copies of the same event in line.
        /// </summary>
        public static readonly string UpdateWRegisteredUsersWeightCategoryName = @"UPDATE [RegisteredUsers]
               SET [EventWeightCategory] = @Name
               WHERE EventWeightCategoryId = @CategoryId and EventId = @EventId";

        /// <summary>
        /// Both c.[Name] and l.[Name] come back as columns called Name, so readers must use column
        /// positions. With the LEFT OUTER JOIN, a calendar with no location has NULL for l.Deleted
        /// and stays in the list, while one whose location is marked Deleted is dropped.
        /// </summary>
        public static readonly string GetCalenders = @"SELECT 
            c.CalendarId,c.[Name],c.DateFrom, c.DateTo, c.[Text],c.ContactMail,c.DeadLine, l.[Name]
            FROM [Calendar] c LEFT OUTER JOIN Location l ON c.[LocationId]=l.[LocationId]
            WHERE c.Deleted IS NULL AND l.Deleted IS NULL 
            ORDER BY c.[DateFrom] DESC, c.[Name]  ";

        /// <summary>
        /// Returns at most one row, since CalendarId selects one calendar; a calendar marked
        /// Deleted returns no row.
        /// </summary>
        public static readonly string GetCalendarForRegistration = @" 
            SELECT 
		    c.CalendarId,
		    c.[Name],
		    c.DateFrom,
		    c.DateTo,
		    c.[Text],
		    c.Contact,
		    c.ContactMail,
		    c.DeadLine,	
		    c.LocationId,
		    c.CalendarDays,
		    c.EnableQrCodeReader,
		    c.MoreAgeCategoriesEnabled,
		    c.NumberOfMats,
		    c.Changed
	    FROM [Calendar] c 
	    WHERE
	    c.Deleted IS NULL AND 
	    c.CalendarId=@CalendarId;";

        /// <summary>
        /// Lists the event's age categories through CalendarCategory, including Persist so callers
        /// can tell categories saved by SaveAgeCategory.
        /// </summary>
        public static readonly string GetCalendarCategoriesForRegistration = @"
	    SELECT 
		    cat.CategoryId,
		    cat.[Name],
		    cat.Description,
		    cat.AgeFrom,
		    cat.AgeTo,
		    cat.Gender,
		    cat.Changed,
            cat.Persist
	    FROM [Category] cat INNER JOIN [CalendarCategory] cc
	    ON 
		    cat.CategoryId = cc.CategoryId 
	    WHERE
	    cat.Deleted IS NULL AND 
	    cc.CalendarId=@CalendarId;  ";

        /// <summary>
        /// Same columns, joins and filters as GetCalenders, with the same two Name columns to read
        /// by position.
        /// </summary>
        public static readonly string GetCalendarList = @"SELECT c.CalendarId,c.[Name],c.DateFrom, c.DateTo,c.[Text],
            c.ContactMail,c.DeadLine,l.[Name]
	        FROM [Calendar] c LEFT OUTER JOIN Location l 
	        ON c.[LocationId]=l.[LocationId]  
	        WHERE 
	        c.Deleted IS NULL AND 
	        l.Deleted IS NULL 
	        ORDER BY c.[DateFrom] DESC, c.[Name]  ";

        /// <summary>
        /// New sortitions start with Changed and Deleted NULL, so the Deleted IS NULL reads below
        /// find them at once.
        /// </summary>
        public static readonly string InsertSortition = @"
            INSERT INTO [Sortition] 
			(
				EventId,
                AgeCategoryId,
				WeightCategoryId,
				[Type],
				[Name],
                CorrectionSortitionId,
				Inserted,
				Changed,
				Deleted
			)
		    VALUES (
			    @EventId,
                @AgeCategoryId,
			    @WeightCategoryId,
			    @Type,
			    @Name,
                @CorrectionSortitionId,
			    GetDate(),
			    null,
			    null
		    );";

        /// <summary>
        /// Differs from InsertSortition only by also storing PlayingSystemId.
        /// </summary>
        public static readonly string InsertCombinedSortition = @"
            INSERT INTO [Sortition] 
			(
				EventId,
                AgeCategoryId,
				WeightCategoryId,
				[Type],
				[Name],
                CorrectionSortitionId,
                PlayingSystemId,
				Inserted,
				Changed,
				Deleted
			)
		    VALUES (
			    @EventId,
                @AgeCategoryId,
			    @WeightCategoryId,
			    @Type,
			    @Name,
                @CorrectionSortitionId,
                @PlayingSystemId,
			    GetDate(),
			    null,
			    null
		    );";

        /// <summary>
        /// Stores the draw for this sortition in Content; UpdateSingleEliminationSortition later
        /// rewrites it.
        /// </summary>
        public static readonly string InsertSingleEliminationSortition = @"
            INSERT INTO [Sortition] 
			(
				EventId,
                AgeCategoryId,
				WeightCategoryId,
				[Type],
				[Name],
                Content,
				Inserted,
				Changed,
				Deleted
			)
		    VALUES (
			    @EventId,
                @AgeCategoryId,
			    @WeightCategoryId,
			    @Type,
			    @Name,
                @Content,
			    GetDate(),
			    null,
			    null
		    ); 
            ";

        /// <summary>
        /// Rewrites Content and stamps Changed with the server time.
        /// </summary>
        public static readonly string UpdateSingleEliminationSortition = @"
            UPDATE [Sortition] SET 
			Content=@Content, Changed=GetDate()
				WHERE SortitionId=@SortitionId; 
            ";

        /// <summary>
        /// Closed and Changed get the same server time; LoadSortition and LoadSortitionById return
        /// Closed, so callers can tell a closed sortition.
        /// </summary>
        public static readonly string SaveSortitionClosed = @"
            UPDATE [Sortition] SET 
			Closed=GetDate(), Changed=GetDate()
				WHERE SortitionId=@SortitionId; 
            ";

        /// <summary>
        /// ParentId and ParentSequence link this child to a parent sortition;
        /// GetCombinedSortitonChildren reads the children back in ParentSequence order within each
        /// Type.
        /// </summary>
        public static readonly string InsertCombRounRobinSortition = @"
            INSERT INTO [Sortition] 
			(
				EventId,
                AgeCategoryId,
				WeightCategoryId,
				[Type],
				[Name],
                ParentId,
                ParentSequence,
				Inserted,
				Changed,
				Deleted
			)
		    VALUES (
			    @EventId,
                @AgeCategoryId,
			    @WeightCategoryId,
			    @Type,
			    @Name,
                @ParentId,
                @ParentSequence,
			    GetDate(),
			    null,
			    null
		    );";

        /// <summary>
        /// A child with Content instead of ParentSequence; its ParentSequence column is not set by
        /// this insert.
        /// </summary>
        public static readonly string InsertCombSingleEliminationSortition = @"
            INSERT INTO [Sortition] 
			(
				EventId,
                AgeCategoryId,
				WeightCategoryId,
				[Type],
				[Name],
                ParentId,
                Content,
               	Inserted,
				Changed,
				Deleted
			)
		    VALUES (
			    @EventId,
                @AgeCategoryId,
			    @WeightCategoryId,
			    @Type,
			    @Name,
                @ParentId,
                @Content,
			    GetDate(),
			    null,
			    null
		    );";

        public static readonly string InsertSortitionFight = @"
            INSERT INTO [SortitionFight] 
			(
                SortitionRoundId,
                SortitionId,
                Racer1Id,
                Racer2Id,
                Sequence,
               	Inserted,
				Changed,
				Deleted
			)
		    VALUES (
                @SortitionRoundId,
                @SortitionId,
                @Racer1Id,
                @Racer2Id,
			    @Sequence,
			    GetDate(),
			    null,
			    null
		    );";

        public static readonly string InsertSortitionSEFight = @"
            INSERT INTO [SortitionFight] 
			(
				SortitionId,
                SortitionRoundId,
                Racer1Id,
                Racer2Id,
                Sequence,
               	Inserted,
				Changed,
				Deleted
			)
		    VALUES (
				@SortitionId,
                @SortitionRoundId,
                @Racer1Id,
                @Racer2Id,
			    @Sequence,
			    GetDate(),
			    null,
			    null
		    );";

        /// <summary>
        /// Sequence sets the round's place in the order GetSortitionFights uses.
        /// </summary>
        public static readonly string InsertSortitionRound = @"
            INSERT INTO [SortitionRound] 
			(
				SortitionId,
				Sequence,
				Inserted,
				Changed,
				Deleted
			)
		    VALUES (
			    @SortitionId,
			    @Sequence,
			    GetDate(),
			    null,
			    null
		    );";

        /// <summary>
        /// Links a fight to the fights feeding it and to the one it feeds; since those fights need
        /// their ids first, all fights of a sortition are inserted before links are written.
        /// </summary>
        public static readonly string UpdateSeFightHierarchy = @"
            UPDATE [SortitionFight] SET 
				PreviousFight1Id=@PreviousFight1Id,
				PreviousFight2Id=@PreviousFight2Id,
				NextFightId=@NextFightId
		   WHERE SortitionFightId=@fightId;";

        public static readonly string LoadSortition = @"
            SELECT SortitionId, EventId, AgeCategoryId, WeightCategoryId, [Type], [Name], CorrectionSortitionId,
            PlayingSystemId, Content, Closed
            FROM [Sortition] 
            WHERE Deleted IS NULL AND EventId=@EventId AND  AgeCategoryId=@AgeCategoryId AND @WeightCategoryId=WeightCategoryId
			;";

        /// <summary>
        /// Despite the Deleted IS NULL test, this is a hard DELETE of the matching sortitions; rows
        /// already marked Deleted stay.
        /// </summary>
        public static readonly string DeleteSortitionByEventAndCategories = @"
            DELETE
            FROM [Sortition] 
            WHERE Deleted IS NULL AND EventId=@EventId AND  AgeCategoryId=@AgeCategoryId AND @WeightCategoryId=WeightCategoryId
			;";

        public static readonly string DeleteSortition = @"
            DELETE
            FROM [Sortition] 
            WHERE  SortitionId=@SortitionId 
			;";

        /// <summary>
        /// Returns one sortition by key unless it is marked Deleted.
        /// </summary>
        public static readonly string LoadSortitionById = @"
            SELECT SortitionId, EventId, AgeCategoryId, WeightCategoryId, [Type], [Name], CorrectionSortitionId, PlayingSystemId, Content, Closed
            FROM [Sortition] 
            WHERE Deleted IS NULL AND  SortitionId=@SortitionId
			;";

        /// <summary>
        /// Rows sort by Type first, then ParentSequence, so children of the same type come back in
        /// their parent order.
        /// </summary>
        public static readonly string GetCombinedSortitonChildren = @"
            SELECT SortitionId, EventId, AgeCategoryId, WeightCategoryId, [Type], [Name], CorrectionSortitionId, ParentSequence, Content, Closed
            FROM [Sortition] 
            WHERE Deleted IS NULL AND  ParentId=@SortitionId
            ORDER BY [Type], ParentSequence
			;";

        /// <summary>
        /// Removes every fight of a sortition; DeleteSortionRounds below removes its rounds by the
        /// same key.
        /// </summary>
        public static readonly string DeleteSortitionFights = @"
            DELETE FROM 
            [SortitionFight] 
            WHERE SortitionId= @SortitionId
			;";

        public static readonly string DeleteSortionRounds = @"
            DELETE FROM 
            [SortitionRound] 
            WHERE SortitionId= @SortitionId
			;";

        /// <summary>
        /// Returns no row for an unknown or deleted weight category.
        /// </summary>
        public static string GetWeightCategory = @"
            SELECT WeightCategoryId, Name, Description, WeightFrom, WeightTo FROM 
            [WeightCategory] WHERE WeightCategoryId= @weightCategoryId and Deleted IS NULL;";

        public static string GetAgeCategory = @"
            SELECT CategoryId, Name, Description, AgeFrom, AgeTo, Persist FROM 
            [Category] WHERE CategoryId= @ageCategoryId and Deleted IS NULL;";

        /// <summary>
        /// Reads the categories saved with Persist = 1, which the unconditional DeleteTable
        /// statements would remove.
        /// </summary>
        public static string GetPersistAgeCategories = @"
            SELECT CategoryId, Name, Description, Gender, AgeFrom, AgeTo, Persist FROM 
            [Category] WHERE Persist = 1 and Deleted IS NULL;";

        public static string GetPersistWeightCategories = @"
            SELECT WeightCategoryId, Name, Description, WeightFrom, WeightTo, CalendarId FROM 
            [WeightCategory] WHERE Persist = 1 and Deleted IS NULL;";

        public static string GetCalendarAgeCategories = @"
            SELECT cc.Id, cc.CalendarId, cc.CategoryId FROM [CalendarCategory] cc inner join Category c on c.CategoryId = cc.CategoryId 
            WHERE Persist = 1 and Deleted IS NULL;";

        public static string GetCategoryWeightCategories = @"
            SELECT cc.CateboryWeightCategoryId, cc.CategoryId, cc.WeightCategoryId FROM [CategoryWeightCategory] cc inner join WeightCategory c on c.WeightCategoryId = cc.WeightCategoryId 
            WHERE Persist = 1 and c.Deleted IS NULL;";

        /// <summary>
        /// Both r.Sequence and f.Sequence are returned under the name Sequence, so readers must use
        /// positions. Ordering by round then fight sequence lists round one's fights first, each
        /// round in fight order.
        /// </summary>
        public static string GetSortitionFights = @"
            Select r.SortitionId, r.SortitionRoundId, r.Sequence, f.SortitionFightId, f.Sequence,
              f.Racer1Id, f.Racer2Id, f.WinnerId, f.LoserId, f.WinnerPoints, f.LoserPoints,
              f.NextFightId, f.PreviousFight1Id, PreviousFight2Id
            FROM SortitionRound r INNER JOIN SortitionFight f 
            ON r.sortitionId=f.SortitionId AND
               r.SortitionRoundId = f.SortitionRoundId
            WHERE r.SortitionId = @sortitionId 
            Order by r.Sequence, f.Sequence                
            ";

        public static string InsertFightResults = @"
            UPDATE SortitionFight SET               
            WinnerId=@WinnerId, LoserId=@LoserId, WinnerPoints=@WinnerPoints, LoserPoints=@LoserPoints,
            ResultType = @ResultType WHERE SortitionFightId=@SortitionFightId";

        /// <summary>
        /// Systems come back ordered by their Racers count.
        /// </summary>
        public static string GetCombinedSortitionSystems = @"
            Select [CombinedSortitionSystemId]
                   ,[Racers]
                  ,[Description]
                  ,[UseCorrectionSortition]
                  ,[QualificationSystem]
                  ,[SortitionSystem]
            FROM CombinedSortitionSystem 
            
            Order by [Racers]                
            ";

        public static string GetSortitionConfiguration = @"
            Select [SortitionConfigurationId]
                  ,[Name]
                  ,[MinRacers]
                  ,[MaxRacers]
                  ,[Description]
                  ,[SortitionType]
                 
            FROM SortitionConfiguration 
            
            Order by [Name]                
            ";

        /// <summary>
        /// Returns the one combined system with the given id, or no row.
        /// </summary>
        public static string LoadSortitionSystemById = @"
            Select [CombinedSortitionSystemId]
                  ,[Racers]
                  ,[Description]
                  ,[UseCorrectionSortition]
                  ,[QualificationSystem]
                  ,[SortitionSystem]
            FROM CombinedSortitionSystem 
            WHERE CombinedSortitionSystemId=@CombinedSortitionSystemId
                          
            ";

        /// <summary>
        /// Overwrites all listed columns, so callers must pass current values for ones they keep; a
        /// sortition marked Deleted is not changed.
        /// </summary>
        public static string UpdateSortition = @"
            Update [Sortition] Set
                  [Name] = @Name, 
                  [Type] = @Type, 
                  [CorrectionSortitionId] = @CorrectionSortitionId, 
                  [ParentId] = @ParentId,  
                  [ParentSequence] = @ParentSequence,   
                  [PlayingSystemId] = @PlayingSystemId,       
                  [Changed] = GetDate()
             Where SortitionId=@SortitionId AND Deleted IS NULL       
            ";

        public static string SaveSortitionFight = @"
            UPDATE SortitionFight SET               
            WinnerId=@WinnerId, LoserId=@LoserId, WinnerPoints=@WinnerPoints, LoserPoints=@LoserPoints,
            ResultType = @ResultType WHERE SortitionFightId=@SortitionFightId AND SortitionId = @SortititonId ";

        /// <summary>
        /// Drop labels of a sortition can be cleared as a whole here before fresh ones are
        /// inserted.
        /// </summary>
        public static readonly string DeleteDropLabels = @"Delete From  SortitionDropLabel
            WHERE SortitionId = @SortitionId ";
        public static readonly string GetDropLabels = @"Select SortitionDropLabelId, SortitionId,  DropLabelId, UserId
            FROM  SortitionDropLabel
            WHERE SortitionId = @SortitionId ";
        public static readonly string InsertDropLabel = @"INSERT INTO SortitionDropLabel
            (SortitionId,  DropLabelId, UserId)
            VALUES (@SortitionId,  @DropLabelId, @UserId) ";
        /// <summary>
        /// Targets the label by SortitionId and DropLabelId together; if no such row exists nothing
        /// is updated, so it must first exist through InsertDropLabel.
        /// </summary>
        public static readonly string UpdateDropLabel = @"UPDATE SortitionDropLabel 
            SET UserId = @UserID WHERE 
            SortitionId = @SortitionId AND DropLabelId = @DropLabelId
            ";

        public static readonly string GetDiplomaById = @"SELECT content
	        FROM [Diploma] d
	        WHERE DiplomaId = @DiplomaId ";

        /// <summary>
        /// Returns the diplomas set for an event, each with an OrderFrom to OrderTo range;
        /// GetDiplomaById then gives the content of one diploma.
        /// </summary>
        public static readonly string GetCalendarDiplomaByEvent = @"SELECT cd.DiplomaId, cd.OrderFrom, cd.OrderTo, cd.text 
	        FROM [CalendarDiploma] cd 
            INNER JOIN [Calendar] c On cd.CalendarId = c.CalendarId 
            WHERE c.CalendarId = @CalendarId ";

        public static readonly string InsertSettings = @"
            INSERT INTO [Setting] 
			(
				EventId,
                [Code],
				[Value]
			)
		    VALUES (
			    @EventId,
                @Code,
			    @Value
		    );";

        /// <summary>
        /// Id and EventId must both match, so a setting id from another event updates nothing.
        /// </summary>
        public static readonly string UpdateSettings = @"
                UPDATE [Setting] 
		        SET 
			        [Code]=@Code, [Value]=@Value
		        WHERE 
			        Id = @SettingId and EventId = @EventId
            ";

        public static readonly string GetSettings = @"
          SELECT 
		        s.Id,
		        s.Code,
		        s.Value
	        FROM Setting s 
	        WHERE EventId = @EventId";

        public static readonly string InsertConfiguration = @"
            INSERT INTO [Configuration] 
			(
				[key],
                [value]
			)
		    VALUES (
			    @Key,
                @Value
                );";

        /// <summary>
        /// Updates only an existing key; for a key not yet stored no row changes, so
        /// InsertConfiguration must create it first.
        /// </summary>
        public static readonly string UpdateConfiguration = @"
                UPDATE [Configuration] 
		        SET 
			        [value]=@Value
		        WHERE 
			        [key]= @Key
            ";

        public static readonly string GetConfiguration = @"
          SELECT 
		        c.[key],
		        c.[value]
	        FROM Configuration c 
	        WHERE [key] = @Key";

        /// <summary>
        /// Inserted comes from the server clock; results for a sortition are cleared with
        /// DeleteSortitionResult before a fresh set is written.
        /// </summary>
        public static readonly string InsertSortitionResult = @"
            INSERT INTO [SortitionResult]
                ([EventId]
                ,[SortitionId]
                ,[RacerId]
                ,[ResOrder]
                ,[Wins]
                ,[Loses]
                ,[Points]
                ,[Matches]
                ,[ManualWeight]
                ,[NeedsManualCorrection]
                ,[Inserted])
            VALUES
                (@EventId,
                @SortitionId,
                @RacerId,
                @ResOrder, 
                @Wins, 
                @Loses,
                @Points,
                @Matches,
                @ManualWeight,
                @NeedsManualCorrection,
                GetDate()
                )
        ";

        public static readonly string DeleteSortitionResult = @"
            DELETE FROM [SortitionResult] WHERE
                [EventId] = @EventId AND 
                [SortitionId] = @SortitionId
        ";

        /// <summary>
        /// Returns the results of one sortition in ResOrder order, first place first.
        /// </summary>
        public static readonly string GettSortitionResult = @"
            SELECT 
                 [SortitionResultId]
                ,[RacerId]
                ,[ResOrder]
                ,[Wins]
                ,[Loses]
                ,[Points]
                ,[Matches]
                ,[ManualWeight]
                ,[NeedsManualCorrection]
                
            FROM [SortitionResult]
            WHERE
                [EventId] = @EventId AND 
                [SortitionId] = @SortitionId
            ORDER BY [ResOrder] 
           
        ";
    }
}
