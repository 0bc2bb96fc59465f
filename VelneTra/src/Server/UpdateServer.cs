/*
 * Reads and writes a competition's data in a local SQL Server Compact database: racer
 * registrations, age and weight categories, per-event codes and settings, and draws with their
 * rounds, fights and results. Each method builds SqlCeParameter arrays and hands a query from
 * SqlQueries to SqlCeHelper, together with the connection string this instance read from
 * configuration. Round-robin style draws are stored as round and fight rows and rebuilt through
 * LoadSortitionRounds and CreateSortitionRounds. Single-elimination brackets are stored as JSON
 * produced by SingleEliminationJsonDto. A combined draw is a parent row whose qualification groups
 * and final are separate rows linked by ParentSortitionId, so saving writes the parent before its
 * children and loading reads the parent before LoadCombinedSortition fetches the children. SQL
 * errors are mostly wrapped in a plain Exception that carries a fixed message and keeps the
 * original as InnerException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using EvidenceTranserObjects;
using VelneTra.Dao;
using VelneTra.Exceptions;
using VelneTra.Sortition.Model;
using Round=VelneTra.Sortition.Model.Round;
using Sortition;
using VelneTra.Dto;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using Sortition.Implementation;
using Sortition.Implementation.RoundRobin;
using Sortition.Implementation.SingleElimination;
using Sortition.Model;
using Sortition.Dto;
using ServiceStack.Text;
using Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Model;
using ZaldaRel.Sortition.Interfaces;
using ZaldaRel.Sortition.Implementation.Combined;
using ZaldaRel.Sortition.Implementation.RoundRobin;
using ZaldaRel.Sortition.Implementation.SingleElimination.Dto;
using ZaldaRel.Sortition.Dto;
using ZaldaRel.Sortition.Implementation;
using VelneTra.Helpers;

namespace VelneTra.Server
{
	/// <summary>
	/// The class is reached only through GetInstance, because the constructor is private. Apart
	/// from the singleton fields it holds only the connection string, so every method works
	/// straight against the database and keeps no cache between calls.
	/// </summary>
	internal class UpdateServer : IEvidenceUpdateDataFacade
	{
		/// <summary>
		/// Marked volatile so that a thread reading instance outside the lock in GetInstance sees a
		/// fully built object once another thread has published it.
		/// </summary>
		private static volatile UpdateServer instance = null;
		/// <summary>
		/// This lock object is used only for the one-time creation in GetInstance.
		/// </summary>
		private static object syncRoot = new object();
		/// <summary>
		/// Read when the instance is built. If the configuration has no LocalDbConnection entry,
		/// the indexer yields null and reading ConnectionString throws, so the first GetInstance
		/// call fails.
		/// </summary>
		private readonly string CONNECTION_STRING = ConfigurationManager.ConnectionStrings["LocalDbConnection"].ConnectionString;

		private UpdateServer()
		{
			// A bracket's JSON names the runtime type of its fights, which ServiceStack reads back
			// only in the types listed here.
			JsConfig.AllowRuntimeTypeInTypes.Add( typeof( SingleEliminationJsonDto ).FullName );
		}

		/// <summary>
		/// Double-checked locking. The outer test skips the lock once the instance exists. The
		/// inner test stops a thread that waited on the lock from building a second instance after
		/// another thread already built one.
		/// </summary>
		public static UpdateServer GetInstance()
		{
			if( instance == null )
			{
				lock( syncRoot )
				{
					if( instance == null )
						instance = new UpdateServer();
				}
			}
			return instance;
		}

		/// <summary>
		/// Returns the first value that the helper reads from the Ver table, as text. A null result
		/// would make ToString throw.
		/// </summary>
		public String GetDbVersion()
		{
			Object result = SqlCeHelper.ExecuteScalar(CONNECTION_STRING, CommandType.Text,
				"Select * from Ver");
			return result.ToString();
		}

		/// <summary>
		/// Inserts one registration for the event from the DTO's fields. Both the ids and the names
		/// of the club, age category and weight category are passed, so the stored row keeps the
		/// names as text next to the ids. UpdateWeightCategoryName later renames that text copy in
		/// the registrations as well.
		/// </summary>
		public void SaveUser( int eventId, UserDto userDto )
		{
			try
			{
				SqlCeParameter eventIdParameter = new SqlCeParameter( "@EventId", SqlDbType.Int )
				                                  	{ Value = eventId };
				SqlCeParameter userRegisitrationIdParameter = new SqlCeParameter( "@Id", SqlDbType.Int )
				                                              	{ Value = userDto.Id };
				SqlCeParameter firstNameParameter = new SqlCeParameter( "@FirstName", SqlDbType.NText )
				                                    	{ Value = userDto.FirstName };
				SqlCeParameter lastNameParameter = new SqlCeParameter( "@LastName", SqlDbType.NText )
				                                   	{ Value = userDto.LastName };
				SqlCeParameter dateOfBirthParameter = new SqlCeParameter( "@DateOfBirth", SqlDbType.DateTime )
				                                      	{ Value = userDto.DateOfBirth };
				SqlCeParameter clubIdParameter = new SqlCeParameter( "@ClubId", SqlDbType.Int )
				                                 	{ Value = userDto.ClubId };
				SqlCeParameter clubParameter = new SqlCeParameter( "@Club", SqlDbType.NText )
				                               	{ Value = userDto.Club };
				SqlCeParameter eventAgeCategoryIdParameter = new SqlCeParameter( "@EventAgeCategoryId", SqlDbType.Int )
				                                             	{ Value = userDto.EventAgeCategoryId };
				SqlCeParameter eventAgeCategoryParameter = new SqlCeParameter( "@EventAgeCategory", SqlDbType.NText )
				                                           	{ Value = userDto.EventAgeCategory };
				SqlCeParameter eventWeightCategoryIdParameter = new SqlCeParameter( "@EventWeightCategoryId", SqlDbType.Int )
				                                                	{ Value = userDto.EventWeightCategoryId };
				SqlCeParameter eventWeightCategoryParameter = new SqlCeParameter( "@EventWeightCategory", SqlDbType.NText )
				                                              	{ Value = userDto.EventWeightCategory };
				SqlCeParameter genderParameter = new SqlCeParameter( "@Gender", SqlDbType.NChar )
				                                 	{ Value = userDto.Gender };
				SqlCeParameter weightParameter = new SqlCeParameter( "@Weight", SqlDbType.Float )
				                                 	{ Value = userDto.Weight };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { eventIdParameter, userRegisitrationIdParameter, firstNameParameter,
				                                                     lastNameParameter, dateOfBirthParameter, clubIdParameter, clubParameter,
				                                                     eventAgeCategoryIdParameter, eventAgeCategoryParameter,
				                                                     eventWeightCategoryIdParameter, eventWeightCategoryParameter,
				                                                     genderParameter, weightParameter };

				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertUser, paramArray);
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze uložit záznam.";
				// One specific server error number selects the second, more specific message. Any
				// other SQL error gets the generic one, and the original exception stays as
				// InnerException.
				if( ex.Number == 2627 )
				{
					errorMessage = "Již je přihlášen stejný závodník pro danou věkovou a hmotnostní kategorii.";
				}
				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Rewrites one registration, found by UsersRegistrationId, with the DTO's values including
		/// SortitionNumber. A nonzero number is first checked against the registration's
		/// categories. Zero counts as no number chosen, so the check is skipped.
		/// </summary>
		public void UpdateUser( UserDto userDto )
		{
			try
			{
				if( userDto.SortitionNumber != 0 )
				{
					// Throws SortitionNumberNotCorrectException when the number is taken. That
					// type is not a SqlException, so it leaves through the catch below unwrapped,
					// and nothing is written.
					CheckSortitionNumberUnique( userDto );
				}

				SqlCeParameter userRegisitrationIdParameter = new SqlCeParameter( "@RegisteredUsersId", SqlDbType.Int )
				                                              	{ Value = userDto.UsersRegistrationId };
				SqlCeParameter firstNameParameter = new SqlCeParameter( "@FirstName", SqlDbType.NText )
				                                    	{ Value = userDto.FirstName };
				SqlCeParameter lastNameParameter = new SqlCeParameter( "@LastName", SqlDbType.NText )
				                                   	{ Value = userDto.LastName };
				SqlCeParameter dateOfBirthParameter = new SqlCeParameter( "@DateOfBirth", SqlDbType.DateTime )
				                                      	{ Value = userDto.DateOfBirth };
				SqlCeParameter clubIdParameter = new SqlCeParameter( "@ClubId", SqlDbType.Int )
				                                 	{ Value = userDto.ClubId };
				SqlCeParameter clubParameter = new SqlCeParameter( "@Club", SqlDbType.NText )
				                               	{ Value = userDto.Club };
				SqlCeParameter eventAgeCategoryIdParameter = new SqlCeParameter( "@EventAgeCategoryId", SqlDbType.Int )
				                                             	{ Value = userDto.EventAgeCategoryId };
				SqlCeParameter eventAgeCategoryParameter = new SqlCeParameter( "@EventAgeCategory", SqlDbType.NText )
				                                           	{ Value = userDto.EventAgeCategory };
				SqlCeParameter eventWeightCategoryIdParameter = new SqlCeParameter( "@EventWeightCategoryId", SqlDbType.Int )
				                                                	{ Value = userDto.EventWeightCategoryId };
				SqlCeParameter eventWeightCategoryParameter = new SqlCeParameter( "@EventWeightCategory", SqlDbType.NText )
				                                              	{ Value = userDto.EventWeightCategory };
				SqlCeParameter sortitionNumberParameter = new SqlCeParameter( "@SortitionNumber", SqlDbType.Int )
				                                          	{ Value = userDto.SortitionNumber };
				SqlCeParameter weightParameter = new SqlCeParameter( "@Weight", SqlDbType.Float )
				                                 	{ Value = userDto.Weight };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { userRegisitrationIdParameter, firstNameParameter, lastNameParameter,
				                                                     dateOfBirthParameter, clubIdParameter, clubParameter,
				                                                     eventAgeCategoryIdParameter, eventAgeCategoryParameter,
				                                                     eventWeightCategoryIdParameter, eventWeightCategoryParameter, sortitionNumberParameter, weightParameter};

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.UpdateUser, paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze uložit záznam.";
				if( ex.Number == 2627 )
				{
					errorMessage = "Již je přihlšen stejný zvodník pro danou věkovou kategorii.";
				}
				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Stores only the manual Order of one registration. Order is nullable and its Value is
		/// read without a check, so a DTO with no order throws InvalidOperationException before any
		/// query runs. That exception is not a SqlException, so the catch does not wrap it.
		/// </summary>
		public void UpdateUserOrder( UserDto userDto )
		{
			try
			{
				SqlCeParameter userRegisitrationIdParameter = new SqlCeParameter( "@RegisteredUsersId", SqlDbType.Int )
				                                              	{ Value = userDto.UsersRegistrationId };
				SqlCeParameter orderParameter = new SqlCeParameter( "@Order", SqlDbType.Int )
				                                            	{ Value = userDto.Order.Value };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { userRegisitrationIdParameter, orderParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.UpdateUserOrder, paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze uložit záznam.";

				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Deletes one registration by its registration id, the value GetAllRegistered reads from
		/// ordinal 11.
		/// </summary>
		public void DeleteUser( int userRegisitrationId )
		{
			try
			{
				SqlCeParameter userRegisitrationIdParameter = new SqlCeParameter( "@RegisteredUsersId", SqlDbType.Int )
				                                              	{ Value = userRegisitrationId };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { userRegisitrationIdParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteUser, paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw new Exception( "Nelze smazat uživatele.", ex );
			}
		}

		/// <summary>
		/// Deletes by the user id, the DTO's Id from ordinal 0, rather than by a registration id.
		/// Errors are wrapped the same way as in DeleteUser.
		/// </summary>
		public void DeleteUserByUserId( int userId )
		{
			try
			{
				SqlCeParameter userParameter = new SqlCeParameter( "@UserId", SqlDbType.Int )
				{ Value = userId };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { userParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteUserByUserId, paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw new Exception( "Nelze smazat uživatele.", ex );
			}
		}

		/// <summary>
		/// Creates an age category with an id computed here rather than by the database. The
		/// current maximum CategoryId is read, raised to 10000 when lower, and one is added. For
		/// example, a maximum of 42 gives 10001, and a maximum of 10005 gives 10006. The new id is
		/// returned so the caller can link the category to an event.
		/// </summary>
		public int SaveAgeCategory( String name )
		{
			try
			{
				SqlCeParameter nameParameter = new SqlCeParameter( "@name", SqlDbType.NText )
				                               	{ Value = name };

				// SqlQueries.GetMaxId is a format string. String.Format fills in the column and
				// table names, so the same text reads the maximum of a different table in each
				// method.
				Int32 maxId = (Int32)SqlCeHelper.ExecuteScalar( CONNECTION_STRING, CommandType.Text, String.Format( SqlQueries.GetMaxId,
				                                                                                                    "CategoryId", "Category" ) );

				SqlCeParameter idParameter = new SqlCeParameter( "@id", SqlDbType.Int );

				// The floor keeps every id created here at 10001 or above, whatever smaller ids
				// the table already holds.
				if( maxId < 10000)
					maxId = 10000;

				idParameter.Value = maxId + 1;

				SqlCeParameter[] paramArray = new SqlCeParameter[] { nameParameter, idParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.SaveAgeCategory, paramArray );

				// Returns the same value bound to @id, so the caller gets the id just stored.
				return maxId + 1;
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw new Exception( "Nelze uložit záznam.", ex );
			}
		}

		/// <summary>
		/// Creates a weight category and its link to an age category with two inserts. Each insert
		/// gets its own id from the max-plus-one rule with the 10000 floor used in SaveAgeCategory.
		/// The link row stores ageCategoryId and the new weight id, and that weight id is returned.
		/// With both maxima below 10000, the weight category and its link row both get id 10001.
		/// </summary>
		public int SaveWeightCategory( String name, Int32 ageCategoryId, Int32 currentEventId )
		{
			try
			{
				SqlCeParameter nameParameter = new SqlCeParameter( "@name", SqlDbType.NText )
				                               	{ Value = name };
				SqlCeParameter eventParameter = new SqlCeParameter( "@calendarId", SqlDbType.Int )
				                                	{ Value = currentEventId };
				Int32 maxId = (Int32)SqlCeHelper.ExecuteScalar( CONNECTION_STRING, CommandType.Text, String.Format( SqlQueries.GetMaxId,
				                                                                                                    "WeightCategoryId", "WeightCategory" ) );

				SqlCeParameter idParameter = new SqlCeParameter( "@id", SqlDbType.Int );

				if( maxId < 10000 )
					maxId = 10000;

				idParameter.Value = maxId + 1;

				SqlCeParameter[] paramArray = new SqlCeParameter[] { nameParameter, idParameter, eventParameter };
				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.SaveWeightCategory, paramArray );

				// Saved before maxId is reused, because the second lookup overwrites maxId with
				// the link table's maximum.
				Int32 weightId = maxId + 1;

				maxId = (Int32)SqlCeHelper.ExecuteScalar( CONNECTION_STRING, CommandType.Text, String.Format( SqlQueries.GetMaxId,
				                                                                                                    "CateboryWeightCategoryId", "CategoryWeightCategory" ) );

				SqlCeParameter id2Parameter = new SqlCeParameter( "@id", SqlDbType.Int );

				if( maxId < 10000 )
					maxId = 10000;

				id2Parameter.Value = maxId + 1;

				SqlCeParameter ageCategoryIdParameter = new SqlCeParameter( "@ageid", SqlDbType.Int )
				                                        	{ Value = ageCategoryId };
				SqlCeParameter weightCategoryIdParameter = new SqlCeParameter( "@weightid", SqlDbType.Int )
				                                           	{ Value = weightId };
				SqlCeParameter[] paramArray2 = new SqlCeParameter[] { id2Parameter, ageCategoryIdParameter, weightCategoryIdParameter };
				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.SaveCategoryWeightCategory, paramArray2 );

				return weightId;
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw new Exception( "Nelze uložit záznam.", ex );
			}
		}

		/// <summary>
		/// Links an age category to an event. The link id is the current maximum plus one with no
		/// 10000 floor, so a maximum of 7 gives 8.
		/// </summary>
		public void SaveAgeCategoryForEvent( Int32 eventId, Int32 categoryId )
		{
			try
			{
				SqlCeParameter categoryParameter = new SqlCeParameter( "@categoryId", SqlDbType.Int )
				                                   	{ Value = categoryId };
				SqlCeParameter eventParameter = new SqlCeParameter( "@calendarId", SqlDbType.Int )
				                                	{ Value = eventId };

				Int32 maxId = (Int32)SqlCeHelper.ExecuteScalar( CONNECTION_STRING, CommandType.Text, String.Format( SqlQueries.GetMaxId, "Id",
				                                                                                                    "CalendarCategory" ) );

				SqlCeParameter idParameter = new SqlCeParameter( "@id", SqlDbType.Int )
				                             	{ Value = maxId + 1 };
				SqlCeParameter[] paramArray = new SqlCeParameter[] { categoryParameter, eventParameter, idParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.SaveAgeCategoryForEvent,
				                             paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw new Exception( "Nelze uložit záznam.", ex );
			}
		}

		/// <summary>
		/// Stores the code of one age category for the event. DeleteAgeCategoryCodes takes only the
		/// event id, and GetAgeCategoryCodes reads the codes back as a dictionary.
		/// </summary>
		public void SaveAgeCategoryCodes( Int32 eventId, AgeCategoryDto ageCategoryDto )
		{
			try
			{
				SqlCeParameter eventParameter = new SqlCeParameter( "@eventId", SqlDbType.Int )
				                                	{ Value = eventId };
				SqlCeParameter ageCategoryParameter = new SqlCeParameter( "@ageCategoryId", SqlDbType.Int )
				                                      	{ Value = ageCategoryDto.Id };
				SqlCeParameter categoryCodeParameter = new SqlCeParameter( "@categoryCode", SqlDbType.NText )
				                                       	{ Value = ageCategoryDto.CategoryCode };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { eventParameter, ageCategoryParameter, categoryCodeParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.SaveAgeCategoryCodes,
				                             paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw new Exception( "Nelze uložit záznam.", ex );
			}
		}

		public void DeleteAgeCategoryCodes( Int32 eventId )
		{
			try
			{
				SqlCeParameter eventParameter = new SqlCeParameter( "@eventId", SqlDbType.Int )
				                                	{ Value = eventId };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { eventParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteAgeCategoryCodes,
				                             paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw new Exception( "Nelze smazat záznam.", ex );
			}
		}

		/// <summary>
		/// Maps the first column, an int, to the second, a string, for each row returned for the
		/// event. Dictionary.Add throws ArgumentException if the query returns the same key twice,
		/// and a NULL in either column makes the typed getter throw.
		/// </summary>
		public IDictionary<int, string> GetAgeCategoryCodes( int eventId )
		{
			IDictionary<int, string> result = new Dictionary<int, string>();

			SqlCeParameter eventParameter = new SqlCeParameter( "@eventId", SqlDbType.Int )
				{ Value = eventId };

			SqlCeParameter[] paramArray = new SqlCeParameter[] { eventParameter };

			using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text, SqlQueries.GetAgeCategoryCodes,
				paramArray ) )
			{
				while( reader.Read() )
				{
					result.Add(reader.GetInt32(0), reader.GetString(1));
				}
				reader.Close();
			}

			return result;
		}

		/// <summary>
		/// Builds one UserDto per registration of the event, reading columns by position, so the
		/// query's column order must match these ordinals exactly. Club, gender, the sortition
		/// numbers and order go through SqlCeHelper's converters on the raw value. The other fields
		/// use typed getters, which throw on NULL. Unlike the GetRegistered overloads, it also
		/// reads CalculatedSortitionNumber and Weight, and Order sits at ordinal 14 here.
		/// </summary>
		public ObservableCollection<UserDto> GetAllRegistered( Int32 eventId )
		{
			IList<UserDto> userList = new List<UserDto>();

			SqlCeParameter evenIdParameter = new SqlCeParameter( "@EventId", SqlDbType.Int )
				{ Value = eventId };

			SqlCeParameter[] paramArray = new SqlCeParameter[] { evenIdParameter };

			using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text, SqlQueries.GetRegisteredUsers,
				paramArray ) )
			{
				while( reader.Read() )
				{
					UserDto userDto = new UserDto();
					userDto.Id = reader.GetInt32( 0 );
					// Ordinal 11 is the registration id, distinct from the racer id at ordinal 0.
					// UpdateUser, UpdateUserOrder and DeleteUser identify a registration by this
					// value.
					userDto.UsersRegistrationId = reader.GetInt32( 11 );
					userDto.LastName = reader.GetString( 2 );
					userDto.FirstName = reader.GetString( 1 );
					userDto.DateOfBirth = reader.GetDateTime( 3 );
					userDto.ClubId = SqlCeHelper.GetInt32(reader.GetValue(4));
					userDto.Club = SqlCeHelper.GetString( reader.GetValue( 5 ) );
					userDto.EventAgeCategoryId = reader.GetInt32( 6 );
					userDto.EventAgeCategory = reader.GetString( 7 );
					userDto.EventWeightCategoryId = reader.GetInt32( 8 );
					userDto.EventWeightCategory = reader.GetString( 9 );
					userDto.Gender = SqlCeHelper.GetString( reader.GetValue( 10 ) );
					userDto.SortitionNumber = SqlCeHelper.GetInt32(reader.GetValue(12));
					userDto.CalculatedSortitionNumber = SqlCeHelper.GetInt32(reader.GetValue(13));
					userDto.Order = SqlCeHelper.GetInt32(reader.GetValue(14));
					userDto.Weight = reader.GetDouble( 15 );
					userList.Add( userDto );
				}
				reader.Close();
			}

			// The list is copied into an ObservableCollection, which raises change notifications
			// for later adds and removes.
			return new ObservableCollection<UserDto>( userList );
		}

		/// <summary>
		/// Uses the same mapping as GetAllRegistered but limited to one age category. This query's
		/// ordinal 13 is read as Order, and CalculatedSortitionNumber and Weight keep their default
		/// values.
		/// </summary>
		public ObservableCollection<UserDto> GetRegistered( Int32 eventId, Int32 ageCategoryId )
		{
			IList<UserDto> userList = new List<UserDto>();

			SqlCeParameter evenIdParameter = new SqlCeParameter( "@EventId", SqlDbType.Int )
				{ Value = eventId };
			SqlCeParameter categoryIdParameter = new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int )
				{ Value = ageCategoryId };

			SqlCeParameter[] paramArray = new SqlCeParameter[] { evenIdParameter, categoryIdParameter };

			using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text,
				SqlQueries.GetRegisteredUsersByAgeCate, paramArray ) )
			{
				while( reader.Read() )
				{
					UserDto userDto = new UserDto();
					userDto.Id = reader.GetInt32( 0 );
					userDto.UsersRegistrationId = reader.GetInt32( 11 );
					userDto.LastName = reader.GetString( 2 );
					userDto.FirstName = reader.GetString( 1 );
					userDto.DateOfBirth = reader.GetDateTime( 3 );
					userDto.ClubId = SqlCeHelper.GetInt32( reader.GetValue( 4 ) );
					userDto.Club = SqlCeHelper.GetString( reader.GetValue( 5 ) );
					userDto.EventAgeCategoryId = reader.GetInt32( 6 );
					userDto.EventAgeCategory = reader.GetString( 7 );
					userDto.EventWeightCategoryId = reader.GetInt32( 8 );
					userDto.EventWeightCategory = reader.GetString( 9 );
					userDto.Gender = SqlCeHelper.GetString( reader.GetValue( 10 ) );
					userDto.SortitionNumber = SqlCeHelper.GetInt32(reader.GetValue(12));
					userDto.Order = SqlCeHelper.GetInt32(reader.GetValue(13));
					userList.Add( userDto );
				}
				reader.Close();
			}

			return new ObservableCollection<UserDto>( userList );
		}

		/// <summary>
		/// Narrows GetRegistered further to one weight category. It uses the same ordinals and
		/// leaves the same fields unread.
		/// </summary>
		public ObservableCollection<UserDto> GetRegistered( Int32 eventId, Int32 ageCategoryId, Int32 weightCategoryId )
		{
			IList<UserDto> userList = new List<UserDto>();

			SqlCeParameter evenIdParameter = new SqlCeParameter( "@EventId", SqlDbType.Int )
				{ Value = eventId };
			SqlCeParameter ageCategoryIdParameter = new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int )
				{ Value = ageCategoryId };
			SqlCeParameter weightCategoryIdParameter = new SqlCeParameter("@WeightCategoryId", SqlDbType.Int)
				{ Value = weightCategoryId};

			SqlCeParameter[] paramArray = new SqlCeParameter[] { evenIdParameter, ageCategoryIdParameter, weightCategoryIdParameter };

			using ( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text,
				SqlQueries.GetRegisteredUsersByAgeCatWeightCat, paramArray ) )
			{
				while( reader.Read() )
				{
					UserDto userDto = new UserDto();
					userDto.Id = reader.GetInt32( 0 );
					userDto.UsersRegistrationId = reader.GetInt32( 11 );
					userDto.LastName = reader.GetString( 2 );
					userDto.FirstName = reader.GetString( 1 );
					userDto.DateOfBirth = reader.GetDateTime( 3 );
					userDto.ClubId = SqlCeHelper.GetInt32( reader.GetValue( 4 ) );
					userDto.Club = SqlCeHelper.GetString( reader.GetValue( 5 ) );
					userDto.EventAgeCategoryId = reader.GetInt32( 6 );
					userDto.EventAgeCategory = reader.GetString( 7 );
					userDto.EventWeightCategoryId = reader.GetInt32( 8 );
					userDto.EventWeightCategory = reader.GetString( 9 );
					userDto.Gender = SqlCeHelper.GetString( reader.GetValue( 10 ) );
					userDto.SortitionNumber = SqlCeHelper.GetInt32(reader.GetValue(12));
					userDto.Order = SqlCeHelper.GetInt32(reader.GetValue(13));
					userList.Add( userDto );
				}
				reader.Close();
			}

			return new ObservableCollection<UserDto>( userList );
		}

		/// <summary>
		/// Reads the synchronization history. EndDate goes through GetDateTimeOrNull, so that
		/// column may be empty. Any failure, including a mapping error on a NULL in another column,
		/// is wrapped in DataLayerException.
		/// </summary>
		public ObservableCollection<SynchronizationInfoDto> GetSynchronizationInfos()
		{
			try
			{
				IList<SynchronizationInfoDto> infoList = new List<SynchronizationInfoDto>();

				using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text, SqlQueries.GetSynchronizationHistory, null ) )
				{
					while( reader.Read() )
					{
						SynchronizationInfoDto info = new SynchronizationInfoDto();
						info.Id = reader.GetInt32( 0 );
						info.StartDate = reader.GetDateTime( 1 );
						info.EndDate = SqlCeHelper.GetDateTimeOrNull( reader.GetValue( 2 ) );
						info.Result = reader.GetString( 3 );
						info.ErrorMessage = SqlCeHelper.GetString( reader.GetValue( 4 ) );

						infoList.Add( info );
					}
				}

				return new ObservableCollection<SynchronizationInfoDto>( infoList );
			}
			catch( Exception ex )
			{
				throw new DataLayerException( "Nelze načíst historii synchronizací DB", ex );
			}
		}

		/// <summary>
		/// Entry point for storing a draw. The logged-in users' calculated sortition numbers are
		/// written first. An Id of 0 means the draw has never been stored, so it is inserted; any
		/// other Id updates the stored draw. The returned id is either the new identity, which the
		/// insert methods also set on the draw, or the existing Id.
		/// </summary>
		public Int32 SaveSortition( SortitionInfo weightCategorySortition )
		{
			UpdateSortitionNumbers(weightCategorySortition.LoggedInUsers);
			if( weightCategorySortition.Sortition.Id == 0 )
			{
				return InsertSortition( weightCategorySortition );
			}
			else
			{
				UpdateSortiton( weightCategorySortition );
				return weightCategorySortition.Sortition.Id;
			}
		}

		/// <summary>
		/// Stores one fight result for a fight of the given draw. Winner and Loser must both be
		/// set, because their Ids are read while the parameters are built. A null there throws
		/// NullReferenceException, which this catch-all wraps like any database error.
		/// </summary>
		public void SaveSortitionFight( Int32 sortitionId, FightResultDto fightResult )
		{
			try
			{
				SqlCeParameter sortitionIdParameter =
					new SqlCeParameter( "@SortititonId", SqlDbType.Int )
						{ Value = sortitionId };
				SqlCeParameter rSortitionFightIdParameter =
					new SqlCeParameter( "@SortitionFightId", SqlDbType.Int )
						{ Value = fightResult.FightId };
				SqlCeParameter winnerIdParameter =
					new SqlCeParameter( "@WinnerId", SqlDbType.Int )
						{ Value = fightResult.Winner.Id };
				SqlCeParameter loserIdParameter =
					new SqlCeParameter( "@LoserId", SqlDbType.Int )
						{ Value = fightResult.Loser.Id };
				SqlCeParameter winnerPointsParameter =
					new SqlCeParameter( "@WinnerPoints", SqlDbType.Float )
						{ Value = fightResult.WinnerPoints };
				SqlCeParameter loserPointsParameter =
					new SqlCeParameter( "@LoserPoints", SqlDbType.Float )
						{ Value = fightResult.LoserPoints };
				SqlCeParameter resultTypeParameter =
					new SqlCeParameter( "@ResultType", SqlDbType.Int )
						{ Value = fightResult.ResultType };
				SqlCeParameter[] paramArray = new SqlCeParameter[] { sortitionIdParameter, rSortitionFightIdParameter,
				                                                     winnerIdParameter, loserIdParameter, winnerPointsParameter,
				                                                     loserPointsParameter, resultTypeParameter };
				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.SaveSortitionFight, paramArray );
			}
			catch( System.Exception ex )
			{
				throw new Exception( "Nelze uložit záznam.", ex );
			}
		}

		/// <summary>
		/// Loads the draw stored for the event and the age and weight categories. Each row the
		/// query returns builds a new draw, so with several rows the last one is returned, and with
		/// none the result is null. The type code from column 4 and the JSON from column 8, when
		/// present, go to SortitionFactory. Draws that are not combined load their rounds inside
		/// the loop.
		/// </summary>
		public ISortition GetSortition( int eventId, int ageCategoryId, int weightCategoryId )
		{
			try
			{
				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						new SqlCeParameter( "@EventId", SqlDbType.Int ) { Value = eventId},
						new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int ) { Value = ageCategoryId },
						new SqlCeParameter( "@WeightCategoryId", SqlDbType.Int ) { Value = weightCategoryId }
					};

				// These values are kept outside the reader loop because the correction bracket and
				// the parts of a combined draw are loaded only after the reader is disposed.
				Int32? playingSystemId = null;
				Int32? combSortitionId = null;
				String combinedSortitionSystemEncoded = null;
				SingleEliminationJsonDto singleEliminationJsonDto = null;
				ISortition sortition = null;

				using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text,
					SqlQueries.LoadSortition, paramArray ) )
				{
					while( reader.Read() )
					{
						String typeCode = reader.GetString( 4 );

						// Column 6 holds the id of a correction bracket. It is used below only
						// when the loaded draw is single elimination.
						playingSystemId = reader.GetValue( 6 ) == DBNull.Value ? null : reader.GetInt32( 6 );
						combinedSortitionSystemEncoded = reader.GetValue( 8 ) == DBNull.Value ? null : reader.GetString( 8 );

						if( !String.IsNullOrEmpty( combinedSortitionSystemEncoded ) )
						{
							singleEliminationJsonDto = JsonSerializer.DeserializeFromString
								<SingleEliminationJsonDto>( combinedSortitionSystemEncoded );
						}
						// Column 7 is the combined sortition system id. For a combined draw it is
						// read with Value below, so such a row must have one.
						combSortitionId = reader.GetValue( 7 ) == DBNull.Value ? null : reader.GetInt32( 7 );
						sortition = SortitionFactory.GetSortition( typeCode, singleEliminationJsonDto );
						sortition.Id = reader.GetInt32( 0 );
						sortition.Event = AppContext.GetInstance().CurrentEvent;
						// A category id of 0 leaves the category null instead of looking one up
						// through EvidenceFacade. With a null WeightCategory, LoadSortitionRounds
						// gives every registration the same sort key.
						sortition.AgeCategory = ageCategoryId == 0 ? null : AppContext.GetInstance().EvidenceFacade.GetAgeCategory( ageCategoryId );
						sortition.WeightCategory = weightCategoryId == 0 ? null : AppContext.GetInstance().EvidenceFacade.GetWeightCategory( weightCategoryId );
						// Column 9 is the close time. DBNull leaves Closed null.
						sortition.Closed = reader.GetValue( 9 ) == DBNull.Value ? null : reader.GetDateTime( 9 );
						if (sortition.SortitionType != SortitionType.Combined)
						{
							LoadSortitionRounds(sortition);
						}
					}
				}

				// For a single-elimination draw with an id in column 6, the bracket with that id
				// is loaded through the private GetSortition and attached as CorrectionSortition.
				// The cast requires that bracket to be single elimination too.
				SingleEliminationSortition corrSortition = sortition as SingleEliminationSortition;
				if (corrSortition != null)
				{
					if (playingSystemId != null)
					{
						SingleEliminationSortition correctionSortition = (SingleEliminationSortition)GetSortition(playingSystemId.Value);
						corrSortition.CorrectionSortition = correctionSortition;
					}
				}

				// A combined draw first gets its system, loaded by the id from column 7, and then
				// its qualification groups and final from the child rows.
				if( sortition != null && sortition.SortitionType == SortitionType.Combined )
				{
					CombinedSortition combinedSortition = sortition as CombinedSortition;
					combinedSortition.CombinedSortitionSystem = LoadCombinedSortitionSystem(combSortitionId.Value);

					LoadCombinedSortition(combinedSortition);
				}

				return sortition;
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze najít záznam.";

				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Removes draws matched by event and category ids with one statement. It does not run the
		/// separate fight, round or child-draw deletes that the other overloads issue.
		/// </summary>
		public void DeleteSortition( Int32 eventId, Int32 ageCategoryId, Int32 weightCategoryId )
		{
			try
			{
				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						new SqlCeParameter( "@EventId", SqlDbType.Int ) { Value = eventId},
						new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int ) { Value = ageCategoryId },
						new SqlCeParameter( "@WeightCategoryId", SqlDbType.Int ) { Value = weightCategoryId }
					};

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortitionByEventAndCategories,
				                             paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze smazat záznam.";

				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Deletes a draw together with the rows this code links to it. Each qualification group of
		/// a combined draw and the correction bracket of a single-elimination draw are removed by
		/// id before the draw itself.
		/// </summary>
		public void DeleteSortition( ISortition sortition )
		{
			CombinedSortition combSortition = sortition as CombinedSortition;
			if( combSortition != null )
			{
				foreach( CombinedRoundRobinSortition rrSortition in combSortition.QualificationSortitions.Values)
				{
					DeleteSortition( rrSortition.Id );
				}
			}

			SingleEliminationSortition seSortition = sortition as SingleEliminationSortition;
			if (seSortition != null && seSortition.CorrectionSortition != null )
			{
				DeleteSortition( seSortition.CorrectionSortition.Id );
			}

			DeleteSortition( sortition.Id );
		}

		/// <summary>
		/// Runs the three delete queries for one draw id in child-to-parent order: fights, then
		/// rounds, then the draw row.
		/// </summary>
		private void DeleteSortition(Int32 sortitionId)
		{
			try
			{
				SqlCeParameter sortitionParameter = new SqlCeParameter( "@SortitionId", SqlDbType.Int )
				                                    	{ Value = sortitionId };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { sortitionParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortitionFights,
				                             paramArray );

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortionRounds,
				                             paramArray );

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortition,
				                             paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze smazat záznam.";

				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Reads one combined sortition system by id. With no row the object comes back with
		/// default values, even its Id unset; with several rows the last one wins.
		/// </summary>
		private ICombinedSortitionSystem LoadCombinedSortitionSystem(Int32 playingSystemId)
		{
			SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						new SqlCeParameter( "@CombinedSortitionSystemId", SqlDbType.Int ) { Value = playingSystemId},
					};
			CombinedSortitionSystem combinedSortitionSystem = new CombinedSortitionSystem();

			using (SqlCeDataReader reader = SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text,
				SqlQueries.LoadSortitionSystemById, paramArray))
			{
				while (reader.Read())
				{
					// The id is taken from the argument, not from a column.
					combinedSortitionSystem.Id = playingSystemId;
					combinedSortitionSystem.Racers = reader.GetInt32(1);
					combinedSortitionSystem.Description = SqlCeHelper.GetString(reader.GetValue(2));
					combinedSortitionSystem.UseCorrectionSortition = reader.GetBoolean(3);
					combinedSortitionSystem.PlayingSystemEncoded = reader.GetString(4);
					combinedSortitionSystem.SortitionSystemEncoded = reader.GetString(5);
				}
			}
			return combinedSortitionSystem;
		}

		/// <summary>
		/// Loads a draw by its own id and is used for correction brackets. The categories are set
		/// to DTOs with Id 0 instead of being looked up. As in the public overload, draws that are
		/// not combined load their rounds inside the read loop, and a combined draw's children are
		/// loaded after the reader is disposed.
		/// </summary>
		private ISortition GetSortition(int sortitionId)
		{
			SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = sortitionId}
					};

			ISortition sortition = null;
			String combinedSortitionSystemEncoded = null;
			SingleEliminationJsonDto singleEliminationJsonDto = null;
			using (SqlCeDataReader reader = SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text,
				SqlQueries.LoadSortitionById, paramArray))
			{
				while (reader.Read())
				{
					String typeCode = reader.GetString(4);

					combinedSortitionSystemEncoded = reader.GetValue(8) == DBNull.Value ? null : reader.GetString(8);

					if (!String.IsNullOrEmpty(combinedSortitionSystemEncoded))
					{
						singleEliminationJsonDto = JsonSerializer.DeserializeFromString
							<SingleEliminationJsonDto>(combinedSortitionSystemEncoded);
					}

					sortition = SortitionFactory.GetSortition(typeCode, singleEliminationJsonDto);
					sortition.Id = sortitionId;
					sortition.Event = AppContext.GetInstance().CurrentEvent;
					// With these Id 0 categories, LoadSortitionRounds sorts a registration first
					// only if both of its category ids are 0.
					sortition.AgeCategory = new AgeCategoryDto() { Id = 0 };
					sortition.WeightCategory = new WeightCategoryDto() { Id = 0 };
					sortition.Closed = reader.GetValue(9) == DBNull.Value ? null : reader.GetDateTime(9);
					if (sortition.SortitionType != SortitionType.Combined)
					{
						LoadSortitionRounds(sortition);
					}
				}
			}

			if (sortition.SortitionType == SortitionType.Combined)
			{
				LoadCombinedSortition(sortition as CombinedSortition);
			}

			return sortition;
		}

		/// <summary>
		/// Writes the result of one stored fight, keyed by fight id. A null fight, or a fight
		/// without a result, returns without touching the database. The points are sent as Decimal.
		/// </summary>
		public void InsertFightResult(Fight fight)
		{
			try
			{
				if( fight == null || fight.FightResult == null )
				{
					return;
				}
				SqlCeParameter sortitionFightIdParameter =
						new SqlCeParameter("@SortitionFightId", SqlDbType.Int)
							{ Value = fight.Id };
				SqlCeParameter winnerIdParameter =
					new SqlCeParameter( "@WinnerId", SqlDbType.Int )
					{ Value = fight.FightResult.Winner.Id };
				SqlCeParameter loserIdParameter =
					new SqlCeParameter( "@LoserId", SqlDbType.Int )
					{ Value = fight.FightResult.Loser.Id };
				SqlCeParameter winnerPointsParameter =
					new SqlCeParameter( "@WinnerPoints", SqlDbType.Decimal )
					{ Value = fight.FightResult.WinnerPoints };
				SqlCeParameter loserPointsParameter =
					new SqlCeParameter( "@LoserPoints", SqlDbType.Decimal )
					{ Value = fight.FightResult.LoserPoints };
				SqlCeParameter resultTypeParameter =
					new SqlCeParameter( "@ResultType", SqlDbType.Int )
					{ Value = fight.FightResult.ResultType };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { sortitionFightIdParameter, winnerIdParameter, loserIdParameter, winnerPointsParameter, loserPointsParameter,resultTypeParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.InsertFightResults, paramArray);
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze uložit záznam.";

				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Reads the child draws of a combined draw. Types CombinedRoundRobin1 and RoundRobin
		/// become qualification draws. Any other type is taken as the final, and if there are
		/// several such rows, the last one is kept. Each child gets ParentSortitionId, which
		/// UpdateCombinedSortition relies on when it stores the final again.
		/// </summary>
		private void LoadCombinedSortition(CombinedSortition combinedSortition)
		{
			try
			{
				SqlCeParameter[] paramArray = new SqlCeParameter[] { new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = combinedSortition.Id } };

				String combinedSortitionSystemEncoded = null;
				SingleEliminationJsonDto singleEliminationJsonDto = null;
				using(SqlCeDataReader reader = SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetCombinedSortitonChildren,
					paramArray))
				{
					while (reader.Read())
					{
						String typeCode = reader.GetString(4);

						combinedSortitionSystemEncoded = reader.GetValue(8) == DBNull.Value ? null : reader.GetString(8);

						if (!String.IsNullOrEmpty(combinedSortitionSystemEncoded))
						{
							singleEliminationJsonDto = JsonSerializer.DeserializeFromString
								<SingleEliminationJsonDto>(combinedSortitionSystemEncoded);
						}

						ISortition sortition = SortitionFactory.GetSortition(typeCode, singleEliminationJsonDto);
						sortition.Id = reader.GetInt32( 0 );
						sortition.ParentSortitionId = combinedSortition.Id;
						sortition.Event = AppContext.GetInstance().CurrentEvent;
						sortition.Name = SqlCeHelper.GetString( reader.GetString( 5 ) );
						sortition.Closed = reader.GetValue( 9 ) == DBNull.Value ? null : reader.GetDateTime( 9 );
						// The groups are in the combined draw's categories, as the screen shows them.
						sortition.AgeCategory = combinedSortition.AgeCategory;
						sortition.WeightCategory = combinedSortition.WeightCategory;
						// Rounds are requested for every child whatever its type;
						// LoadSortitionRounds returns at once for single-elimination ones.
						LoadSortitionRounds( sortition );

						if(sortition.SortitionType == SortitionType.CombinedRoundRobin || sortition.SortitionType == 
							SortitionType.RoundRobin )
						{
							combinedSortition.AddQualificationSortition( sortition as CombinedRoundRobinSortition );
						}
						else
						{
							combinedSortition.FinalSortition = sortition as SingleEliminationSortition;
						}
					}
				}

			}
			catch ( Exception ex )
			{
				// Every failure, including a DataLayerException thrown from LoadSortitionRounds,
				// is wrapped in a new DataLayerException.
				throw new DataLayerException( "Nelze načíst rozlosování", ex );
			}
		}

		/// <summary>
		/// Rebuilds the rounds, fights and racers of a draw from its fight rows, and for a round
		/// robin also the winner order. Single-elimination draws are skipped, because nothing here
		/// reads their fights; their data reaches SortitionFactory as JSON. Fights are collected as
		/// (round id, round sequence, fight) in query order and passed to CreateSortitionRounds,
		/// which depends on that order.
		/// </summary>
		private void LoadSortitionRounds( ISortition sortition  )
		{
			if( sortition is SingleEliminationSortition )
			{
				return;
			}

			try
			{
				// All registrations of the event are read once, so every racer id in the fights is
				// resolved in memory rather than by one query per fight. A racer registered in two
				// categories has two registrations: the one in the draw's categories comes first.
				IList<UserDto> registeredUsers = GetAllRegistered( sortition.Event.Id ).OrderBy( u => sortition.WeightCategory != null &&
					u.EventAgeCategoryId == sortition.AgeCategory.Id && u.EventWeightCategoryId == sortition.WeightCategory.Id ? 0 : 1 ).ToList();
				// registeredUsers above is sorted stably, so each of its two groups keeps the
				// query's order. When WeightCategory is null, every user gets key 1 and the list
				// stays as queried.
				IList<Tuple<Int32, Int32, Fight>> orderedFights = new List<Tuple<Int32, Int32, Fight>>();

				SqlCeParameter sortitongIdParameter = new SqlCeParameter( "@SortitionId", SqlDbType.Int )
				                                      	{ Value = sortition.Id };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { sortitongIdParameter };
				try
				{
					using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text,
						SqlQueries.GetSortitionFights, paramArray ) )
					{
						while( reader.Read() )
						{
							Int32 roundId = reader.GetInt32( 1 );
							Int32 roundSequence = reader.GetInt32( 2 );
							Fight fight = SortitionFactory.GetSortitionFight( sortition.SortitionType );
							fight.Id = reader.GetInt32( 3 );
							fight.Sequence = reader.GetInt32( 4 );
							// GetFightUser returns the first match in registeredUsers. For a racer
							// with two registrations, that is the one in this draw's categories,
							// because it was sorted first.
							fight.Racer1 = GetFightUser( SqlCeHelper.GetInt32( reader.GetValue( 5 ) ), registeredUsers );
							fight.Racer2 = GetFightUser( SqlCeHelper.GetInt32( reader.GetValue( 6 ) ), registeredUsers );

							// Only a positive winner id counts as a result; 0 and the negative
							// placeholder ids leave FightResult unset. Every loaded result is
							// marked Standard, whatever type was stored.
							Int32 fightWinnerId = SqlCeHelper.GetInt32( reader.GetValue( 7 ) );
							if( fightWinnerId > 0 ) //has result
							{
								var fightResult =
									new FightResultDto
									{
										Winner = GetFightUser( fightWinnerId, registeredUsers ),
										Loser =
											GetFightUser( SqlCeHelper.GetInt32( reader.GetValue( 8 ) ), registeredUsers ),
										WinnerPoints = SqlCeHelper.GetDecimal( reader.GetValue( 9 ) ),
										LoserPoints = SqlCeHelper.GetDecimal( reader.GetValue( 10 ) ),
										ResultType = FightResultType.Standard
									};

								fight.FightResult = fightResult;
							}

							orderedFights.Add( new Tuple<Int32, Int32, Fight>( roundId, roundSequence, fight ) );
						}
						
						// Called inside the reader's using block, after the last row has been
						// read.
						CreateSortitionRounds( sortition, orderedFights );
					}
				}
				//special case for test case when there are no rounds
				catch( System.Exception )
				{

					// Any exception while reading or building the rounds ends up here, for example
					// a racer id that matches no registered user (First throws). The stored draw
					// row and its fights are then deleted and nothing is rethrown, so the caller
					// sees no error.
					SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortition,
					                             paramArray );

					SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortitionFights,
					                             paramArray );
				}

				// A stored round robin with results gets its Winners as AddResult computes them. A
				// tied racer keeps the order stored for him when a manual correction set one.
				RoundRobinSortition roundRobin = sortition as RoundRobinSortition;
				// The calculation runs only when at least one fight has a result; otherwise
				// Winners is left untouched.
				if( roundRobin != null && orderedFights.Any( f => f.Item3.FightResult != null ) )
				{
					// RoundRobinResultCalculator gets the draw just filled, with the rounds and
					// racers built above.
					IList<WinnerOrderDto> winners = new RoundRobinResultCalculator( roundRobin ).GetResults().Results;
					foreach( WinnerOrderDto winner in winners )
					{
						if( winner.NeedsManualOrdering && winner.Racer.Order.HasValue )
							winner.Order = winner.Racer.Order.Value;
					}
					// Sorted ascending by Order after the stored manual orders have replaced the
					// computed ones. For example, A computed 1, B computed 2 with stored 3, and C
					// computed 2 with stored 2 give the order A, C, B.
					roundRobin.Winners = winners.OrderBy( w => w.Order ).ToList();
				}
			}
			catch( Exception ex )
			{
				throw new DataLayerException( "Nelze načíst rozlosování", ex );
			}
		}

		/// <summary>
		/// Turns the flat (round id, round sequence, fight) list into Round objects. A new Round
		/// starts whenever the round id differs from the previous tuple's, so the fights of one
		/// round must be adjacent. Round ids 5, 5, 6 give two rounds with two and one fights, while
		/// 5, 6, 5 would give three rounds. Each round takes its sequence from its first tuple.
		/// </summary>
		private void CreateSortitionRounds( ISortition sortition, IList<Tuple<Int32, Int32, Fight>> rounds )
		{
			Int32 prevRoundId = -1;
			Round round = null;

			foreach( Tuple<Int32, Int32, Fight> tuple in rounds )
			{
				if( prevRoundId != tuple.Item1 )
				{
					if( round != null )
						sortition.Rounds.Add( round );
					round = new Round( tuple.Item2 );
					round.ID = tuple.Item1;
					prevRoundId = tuple.Item1;
				}

				round.Fights.Add( tuple.Item3 );
				// GetFightUser returns the same registered instance for a given id, so Contains
				// finds a racer already added from an earlier fight. Placeholder racers are new
				// objects on every call.
				if( tuple.Item3.Racer1 != null && !sortition.Racers.Contains( tuple.Item3.Racer1 ) )
				{
					sortition.Racers.Add( tuple.Item3.Racer1 );
				}
				if( tuple.Item3.Racer2 != null && !sortition.Racers.Contains( tuple.Item3.Racer2 ) )
				{
					sortition.Racers.Add( tuple.Item3.Racer2 );
				}
			}
			// Adds the last round, which the loop has not added yet. With an empty list, round is
			// still null, and null is what gets added.
			sortition.Rounds.Add( round );

			if( sortition is SingleEliminationSortition )
			{
				UpdateFightHierarchie( sortition );
			}
		}

		private void UpdateFightHierarchie(ISortition sortition)
		{
		}

		/// <summary>
		/// Stored racer ids: -1 builds a new ReplacementRacer, -100 a new NullRacer, and 0 is an
		/// empty slot (null). Any other id takes the first registration of the event with that id;
		/// First throws when it matches none.
		/// </summary>
		private UserDto GetFightUser(Int32 userId, IList<UserDto> registeredUsers)
		{
			if (userId == -1)
			{
				return new ReplacementRacer();
			}
			else if (userId == -100)
			{
				return new NullRacer();
			}
			else if( userId == 0 )
			{
				return null;
			}
			else
			{
				UserDto user = registeredUsers.Where( u => u.Id == userId ).First();
				return user;
			}
		}

		/// <summary>
		/// Stores a draw that has no id yet. Combined and single-elimination draws go to their own
		/// insert methods. Other types get a draw row here, whose identity is written back to the
		/// draw, followed by one InsertRound per round in list order. A missing weight category is
		/// stored as -1.
		/// </summary>
		private Int32 InsertSortition( SortitionInfo sortitionInfo )
		{
			if (sortitionInfo.Sortition is CombinedSortition)
			{
				return InsertCombinedSortition(sortitionInfo);
			}
			else if (sortitionInfo.Sortition is SingleEliminationSortition)
			{
				return InsertSingleEliminationSortition(sortitionInfo);
			}

			try
			{
				Nullable<Int32> correctionSortitionId = null;
				SingleEliminationSortition seSortition = sortitionInfo.Sortition as SingleEliminationSortition;
				if( seSortition != null && seSortition.CorrectionSortition != null )
				{
					SortitionInfo corSortitionInfo = new SortitionInfo( sortitionInfo.ParentAgeCategory,
					                                                    sortitionInfo.WeightCategory );
					corSortitionInfo.Id = 0;
					corSortitionInfo.Sortition = seSortition.CorrectionSortition; 
					InsertSortition( corSortitionInfo );
					correctionSortitionId = corSortitionInfo.Sortition.Id;
				}
				SqlCeParameter eventParameter =
					new SqlCeParameter( "@EventId", SqlDbType.Int ) { Value = AppContext.GetInstance().CurrentEvent.Id };
				SqlCeParameter ageIdParameter =
					new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int )
						{ Value = sortitionInfo.ParentAgeCategory.Id };
				SqlCeParameter weightIdParameter =
					new SqlCeParameter( "@WeightCategoryId", SqlDbType.Int )
						{ Value = sortitionInfo.WeightCategory == null ? -1 : sortitionInfo.WeightCategory.Id };
				SqlCeParameter typeParameter =
					new SqlCeParameter( "@Type", SqlDbType.NChar ) { Value = sortitionInfo.Sortition.SortitionTypeCode };
				// The draw row takes the parent age category's name.
				SqlCeParameter nameParameter =
					new SqlCeParameter( "@Name", SqlDbType.NVarChar ) { Value = sortitionInfo.ParentAgeCategory.Name };
				SqlCeParameter correctionSortitionIdParameter =
					new SqlCeParameter( "@CorrectionSortitionId", SqlDbType.Int ) { Value = correctionSortitionId };
				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						eventParameter, ageIdParameter, weightIdParameter, typeParameter, nameParameter, correctionSortitionIdParameter
					};

				Int32 sortitionId =
					SqlCeHelper.ExecuteInsertWithIdentity( CONNECTION_STRING, CommandType.Text, SqlQueries.InsertSortition,
					                                           paramArray );

				// The id is set on the draw before its rounds are written. InsertRound then gives
				// each round and fight its new id, so the objects in memory match the stored rows.
				sortitionInfo.Sortition.Id = sortitionId;
				foreach( Round round in sortitionInfo.Sortition.Rounds )
				{
					InsertRound( sortitionId, round, sortitionInfo.Sortition.SortitionType );
				}

				if( sortitionInfo.Sortition.SortitionType == SortitionType.SingleElimination )
				{
					UpdateFightIds( sortitionInfo.Sortition.Fights );
				}

				if( seSortition != null )
				{
					UpdateDropLabels( seSortition );
				}

				return sortitionId;
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Stores a single-elimination bracket as one row whose Content is the whole bracket
		/// serialized through SingleEliminationJsonDto; no round or fight rows are written.
		/// WeightCategory must be set, and database errors are not wrapped here.
		/// </summary>
		private Int32 InsertSingleEliminationSortition(SortitionInfo sortitionInfo)
		{
			SqlCeParameter eventParameter =
				new SqlCeParameter( "@EventId", SqlDbType.Int ) { Value = AppContext.GetInstance().CurrentEvent.Id };
			SqlCeParameter ageIdParameter =
				new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int )
					{ Value = sortitionInfo.ParentAgeCategory.Id };
			SqlCeParameter weightIdParameter =
				new SqlCeParameter( "@WeightCategoryId", SqlDbType.Int )
					{ Value = sortitionInfo.WeightCategory.Id };
			SqlCeParameter typeParameter =
				new SqlCeParameter( "@Type", SqlDbType.NChar ) { Value = sortitionInfo.Sortition.SortitionTypeCode };
			SqlCeParameter nameParameter =
				new SqlCeParameter( "@Name", SqlDbType.NVarChar ) { Value = sortitionInfo.ParentAgeCategory.Name };
			SqlCeParameter contentParameter = new SqlCeParameter("@Content", SqlDbType.NText);

			SingleEliminationJsonDto jsonDto = new SingleEliminationJsonDto(
				sortitionInfo.Sortition as SingleEliminationSortition);

			contentParameter.Value = JsonSerializer.SerializeToString( jsonDto );

			SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						eventParameter, ageIdParameter, weightIdParameter, typeParameter, nameParameter, contentParameter
					};

			Int32 sortitionId =
				SqlCeHelper.ExecuteInsertWithIdentity( CONNECTION_STRING, CommandType.Text, SqlQueries.InsertSingleEliminationSortition,
													   paramArray );
			sortitionInfo.Sortition.Id = sortitionId;

			return sortitionId;
		}

		/// <summary>
		/// Rewrites the JSON Content of a stored single-elimination bracket. Only the id and the
		/// content are passed, so event, categories and name are not sent.
		/// </summary>
		private void UpdateSingleEliminationSortition( SortitionInfo sortitionInfo )
		{
			SqlCeParameter sortIdParameter =
				new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = sortitionInfo.Sortition.Id };
			SqlCeParameter contentParameter = new SqlCeParameter("@Content", SqlDbType.NText);
			SingleEliminationJsonDto jsonDto = new SingleEliminationJsonDto(
				sortitionInfo.Sortition as SingleEliminationSortition);

			contentParameter.Value = JsonSerializer.SerializeToString(jsonDto);

			SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						sortIdParameter, contentParameter
					};

			SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
				SqlQueries.UpdateSingleEliminationSortition, paramArray);
		}

		/// <summary>
		/// Replaces the stored drop labels of a bracket. All labels are deleted first, then one row
		/// is inserted per label that has an AssignedUser, so a label without a user is not stored.
		/// With no labels the call only deletes.
		/// </summary>
		private void UpdateDropLabels(SingleEliminationSortition seSortition)
		{
			DeleteDropLabels( seSortition );
			foreach( DropLabelInfo dropLabel in seSortition.DropLabels )
			{
				if( dropLabel.AssignedUser != null )
				{
					SqlCeParameter sortIdParameter =
						new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = seSortition.Id };
					SqlCeParameter dropLabelIdParameter =
						new SqlCeParameter( "@DropLabelId", SqlDbType.Int ) { Value = dropLabel.Id };
					SqlCeParameter userIdParameter =
						new SqlCeParameter( "@UserId", SqlDbType.Int ) { Value = dropLabel.AssignedUser.Id };

					SqlCeParameter[] paramArray = new SqlCeParameter[]
						{
							sortIdParameter, dropLabelIdParameter, userIdParameter
						};

					SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text,
												 SqlQueries.InsertDropLabel, paramArray );
				}
			}
		}

		private void DeleteDropLabels(SingleEliminationSortition seSortition)
		{
			SqlCeParameter sortIdParameter =
				new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = seSortition.Id };

			SqlCeParameter[] paramArray = new SqlCeParameter[]
						{
							sortIdParameter
						};

			SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text,
										 SqlQueries.DeleteDropLabels, paramArray );
		}

		private void LoadDropLabels(SingleEliminationSortition singleEliminationSortition)
		{
			SqlCeParameter sortIdParameter =
				new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = singleEliminationSortition.Id };

			SqlCeParameter[] paramArray = new SqlCeParameter[]
						{
							sortIdParameter
						};

			using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text,
				SqlQueries.GetDropLabels, paramArray ) )
			{
				while( reader.Read() )
				{
					DropLabelInfo dropLabelInfo = new DropLabelInfo( reader.GetInt32( 2 ) );
					dropLabelInfo.AssignedUser = AppContext.GetInstance().EvidenceFacade.GetUser( reader.GetInt32( 3 ) );

					singleEliminationSortition.DropLabels.Add( dropLabelInfo );
				}
			}
		}

		private Int32 InsertCombinedSortition(SortitionInfo weightCategorySortition)
		{
			CombinedSortition combinedSortition = weightCategorySortition.Sortition as CombinedSortition;
			if (combinedSortition == null)
			{
				throw new InvalidOperationException("Combined sortition expected.");
			}

			try
			{
				SqlCeParameter eventParameter =
					new SqlCeParameter("@EventId", SqlDbType.Int)
					{ Value = AppContext.GetInstance().CurrentEvent.Id };
				SqlCeParameter ageIdParameter =
					new SqlCeParameter("@AgeCategoryId", SqlDbType.Int)
						{ Value = weightCategorySortition.ParentAgeCategory.Id };
				SqlCeParameter weightIdParameter =
					new SqlCeParameter("@WeightCategoryId", SqlDbType.Int)
					{ Value = weightCategorySortition.Id };
				SqlCeParameter typeParameter =
					new SqlCeParameter("@Type", SqlDbType.NChar) { Value = weightCategorySortition.Sortition.SortitionTypeCode };
				SqlCeParameter nameParameter =
					new SqlCeParameter("@Name", SqlDbType.NVarChar) { Value = weightCategorySortition.ParentAgeCategory.Name };
				SqlCeParameter correctionSortitionIdParameter =
					new SqlCeParameter("@CorrectionSortitionId", SqlDbType.NVarChar) { Value = null };
				SqlCeParameter playingSystemIdParameter =
					new SqlCeParameter("@PlayingSystemId", SqlDbType.Int) { Value = combinedSortition .CombinedSortitionSystem.Id};
				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						eventParameter, ageIdParameter, weightIdParameter, typeParameter, nameParameter, correctionSortitionIdParameter, playingSystemIdParameter
					};

				Int32 sortitionId =
					SqlCeHelper.ExecuteInsertWithIdentity(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertCombinedSortition, 
					paramArray);

				// The parent id is set before each insert, because
				// InsertCombinedRoundRobinSortition writes ParentSortitionId into the child row.
				foreach( CombinedRoundRobinSortition qualSortition in combinedSortition.QualificationSortitions.Values)
				{
					qualSortition.ParentSortitionId = sortitionId;
					InsertCombinedRoundRobinSortition( qualSortition );
				}

				weightCategorySortition.Sortition.Id = sortitionId;
				combinedSortition.FinalSortition.ParentSortitionId = sortitionId;
				InsertCombinedSESortition( combinedSortition.FinalSortition );

				return sortitionId;
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}

		/// <summary>
		/// Keeps the existing draw id. The parent's fights and rounds are removed, the parent row
		/// is updated, qualification draws not yet stored are inserted (stored ones keep their
		/// rows, results and close), and the final's old row is replaced by a new one. The
		/// children must already carry ParentSortitionId, as set by LoadCombinedSortition or
		/// InsertCombinedSortition, because it is not assigned here.
		/// </summary>
		private void UpdateCombinedSortition(SortitionInfo weightCategorySortition)
		{
			CombinedSortition combinedSortition = weightCategorySortition.Sortition as CombinedSortition;
			if (combinedSortition == null)
			{
				throw new InvalidOperationException("Combined sortition expected.");
			}

			try
			{
				// remove rounds
				SqlCeParameter sortIdParameter =
					new SqlCeParameter("@SortitionId", SqlDbType.Int)
					{ Value = weightCategorySortition.Sortition.Id };
				SqlCeParameter[] paramArray = new SqlCeParameter[]
				                            	{ sortIdParameter};
				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
					SqlQueries.DeleteSortitionFights, paramArray);
				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
					SqlQueries.DeleteSortionRounds, paramArray);
				
				// The same @SortitionId parameter object used for the deletes goes into the new
				// array built below.
				SqlCeParameter eventParameter =
					new SqlCeParameter("@EventId", SqlDbType.Int)
					{ Value = AppContext.GetInstance().CurrentEvent.Id };
				SqlCeParameter ageIdParameter =
					new SqlCeParameter("@AgeCategoryId", SqlDbType.Int)
						{ Value = weightCategorySortition.ParentAgeCategory.Id };
				SqlCeParameter weightIdParameter =
					new SqlCeParameter("@WeightCategoryId", SqlDbType.Int)
					{ Value = weightCategorySortition.Id };
				SqlCeParameter typeParameter =
					new SqlCeParameter("@Type", SqlDbType.NChar) { Value = weightCategorySortition.Sortition.SortitionTypeCode };
				SqlCeParameter nameParameter =
					new SqlCeParameter("@Name", SqlDbType.NVarChar) { Value = weightCategorySortition.ParentAgeCategory.Name };
				SqlCeParameter correctionSortitionIdParameter =
					new SqlCeParameter("@CorrectionSortitionId", SqlDbType.Int) { Value = null  };
				SqlCeParameter sortitionSystemIdParameter =
					new SqlCeParameter("@SortitionSystemId", SqlDbType.Int) { Value = combinedSortition.CombinedSortitionSystem.Id };
				SqlCeParameter parentIdIdParamater =
					new SqlCeParameter("@ParentId", SqlDbType.Int) { Value = null };
				SqlCeParameter parentSequenceIdParamater =
					new SqlCeParameter("@ParentSequence", SqlDbType.Int) { Value = null };
				SqlCeParameter playingSystemIdParameter =
					new SqlCeParameter("@PlayingSystemId", SqlDbType.Int) { Value = combinedSortition.CombinedSortitionSystem.Id };
				// The array carries the same system id twice, as @SortitionSystemId and
				// @PlayingSystemId. It also carries null for the correction id, parent id and
				// parent sequence.
				paramArray = new SqlCeParameter[]
						{
							sortIdParameter, typeParameter, nameParameter, correctionSortitionIdParameter, sortitionSystemIdParameter, 
							parentSequenceIdParamater, parentIdIdParamater, playingSystemIdParameter
						};

				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
					SqlQueries.UpdateSortition, paramArray);


				// Only groups with Id 0 are inserted; groups already stored are not rewritten
				// here.
				foreach( CombinedRoundRobinSortition sortition in combinedSortition.QualificationSortitions.Values )
				{
					if( sortition.Id == 0 )
						InsertCombinedRoundRobinSortition( sortition );
				}

				// The final is replaced every time. When it already has an id, its fights, rounds
				// and row are deleted, and InsertCombinedSESortition then gives it a new identity.
				if( combinedSortition.FinalSortition.Id != 0 )
					DeleteSortition( combinedSortition.FinalSortition.Id );
				InsertCombinedSESortition( combinedSortition.FinalSortition );
			}

			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}

		/// <summary>
		/// Inserts a combined draw's final bracket as a child row with no categories, an empty
		/// name, the parent id and the bracket as JSON. The new identity replaces seSortition.Id,
		/// which the next UpdateCombinedSortition uses to delete this row.
		/// </summary>
		private void InsertCombinedSESortition(SingleEliminationSortition seSortition)
		{
			try
			{
				SqlCeParameter eventParameter =
					new SqlCeParameter( "@EventId", SqlDbType.Int ) { Value = AppContext.GetInstance().CurrentEvent.Id };
				SqlCeParameter ageIdParameter =
					new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int ) { Value = null };
				SqlCeParameter weightIdParameter =
					new SqlCeParameter( "@WeightCategoryId", SqlDbType.Int ) { Value = null };
				SqlCeParameter typeParameter =
					new SqlCeParameter( "@Type", SqlDbType.NChar ) { Value = seSortition.SortitionTypeCode };
				SqlCeParameter nameParameter =
					new SqlCeParameter( "@Name", SqlDbType.NVarChar ) { Value = String.Empty };
				SqlCeParameter parrentIdParameter =
					new SqlCeParameter( "@ParentId", SqlDbType.Int ) { Value = seSortition.ParentSortitionId };
				SqlCeParameter contentParameter = new SqlCeParameter("@Content", SqlDbType.NText);

				SingleEliminationJsonDto jsonDto = new SingleEliminationJsonDto(
						seSortition);
				contentParameter.Value = JsonSerializer.SerializeToString(jsonDto);

				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						eventParameter, ageIdParameter, weightIdParameter, typeParameter, nameParameter,
						parrentIdParameter, contentParameter
					};

				Int32 id =
				SqlCeHelper.ExecuteInsertWithIdentity(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertCombSingleEliminationSortition,
													   paramArray);
				seSortition.Id = id;
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}

		/// <summary>
		/// Inserts one qualification group as a child row with its parent id and
		/// ParentSortitionSequence, then stores its rounds under the new id. The row's categories
		/// are null; LoadCombinedSortition copies the parent's categories back when reading.
		/// </summary>
		private void InsertCombinedRoundRobinSortition(CombinedRoundRobinSortition sortition )
		{
			try
			{
				SqlCeParameter eventParameter =
					new SqlCeParameter( "@EventId", SqlDbType.Int ) { Value = AppContext.GetInstance().CurrentEvent.Id };
				SqlCeParameter ageIdParameter =
					new SqlCeParameter( "@AgeCategoryId", SqlDbType.Int ) { Value = null };
				SqlCeParameter weightIdParameter =
					new SqlCeParameter( "@WeightCategoryId", SqlDbType.Int ) { Value = null };
				SqlCeParameter typeParameter =
					new SqlCeParameter( "@Type", SqlDbType.NChar ) { Value = sortition.SortitionTypeCode };
				SqlCeParameter nameParameter =
					new SqlCeParameter( "@Name", SqlDbType.NVarChar ) { Value = sortition.Name };
				SqlCeParameter parrentIdParameter =
					new SqlCeParameter( "@ParentId", SqlDbType.Int ) { Value = sortition.ParentSortitionId };
				SqlCeParameter parentSequenceParameter =
					new SqlCeParameter( "@ParentSequence", SqlDbType.Int ) { Value = sortition.ParentSortitionSequence };
				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						eventParameter, ageIdParameter, weightIdParameter, typeParameter, nameParameter,
						parrentIdParameter, parentSequenceParameter
					};

				Int32 id =
				SqlCeHelper.ExecuteInsertWithIdentity(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertCombRounRobinSortition,
													   paramArray);
				sortition.Id = id;
				foreach( Round round in sortition.Rounds )
				{
					InsertRound( sortition.Id, round, sortition.SortitionType );
				}
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}

		/// <summary>
		/// Writes the fights of an existing round as new SortitionFight rows in one batch. No round
		/// row is created, so round.ID must already be the stored id. Each fight gets
		/// DataAccessHelper's next free id plus its position: with a next id of 50, three fights
		/// get 50, 51 and 52. Every fight must be a SingleEliminationFight, because the cast result
		/// is dereferenced, and no result columns are written.
		/// </summary>
		public void UpdateFinalRound(Int32 sortId, Round round, SortitionType sortitionType)
		{
			try
			{
				int sortitionRoundId = round.ID;
				int fightIdCounter = DataAccessHelper.GetNextId("SortitionFight", "SortitionFightId");

				IList<IList<Tuple<String, Object>>> batchParams = new List<IList<Tuple<String, Object>>>();
				foreach( var fight in round.Fights )
				{
					IList<Tuple<String, Object>> fightParameterset = new List<Tuple<String, Object>>();
					fight.Id = fightIdCounter++;
					fightParameterset.Add( new Tuple<string, object>( "SortitionFightId", fight.Id ) );
					fightParameterset.Add( new Tuple<string, object>( "SortitionId", sortId ) );
					fightParameterset.Add( new Tuple<string, object>( "SortitionRoundId", sortitionRoundId ) );
					fightParameterset.Add( new Tuple<string, object>( "Sequence", fight.Sequence ) );
					fightParameterset.Add( new Tuple<string, object>( "Racer1Id", fight.Racer1 == null ? null : fight.Racer1.Id) );
					fightParameterset.Add( new Tuple<string, object>( "Racer2Id", fight.Racer2 == null ? null : fight.Racer2.Id) );

					SingleEliminationFight seFight = fight as SingleEliminationFight;
					fightParameterset.Add( new Tuple<string, object>( "NextFightId", seFight.DescendantFight == null ? null : seFight.DescendantFight.Id) );
					fightParameterset.Add( new Tuple<string, object>( "PreviousFight1Id", seFight.AncestorFight == null ? null : seFight.AncestorFight.Item1.Id) );
					fightParameterset.Add( new Tuple<string, object>( "PreviousFight2Id", seFight.AncestorFight == null ? null : ( seFight.AncestorFight.Item2 == null ? null : seFight.AncestorFight.Item2.Id) ) );
					batchParams.Add( fightParameterset );
				}
				SqlCeHelper.ExecuteNonQueryBatch( CONNECTION_STRING, "SortitionFight", batchParams );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw ex;
			}
		}

		/// <summary>
		/// Inserts a round row and takes its identity as round.ID. Then all of the round's fights
		/// are written in one batch, with ids numbered on the client and also set on the Fight
		/// objects. Bracket links are added only for the four single-elimination types, and result
		/// columns only for fights that have a result.
		/// </summary>
		private void InsertRound( int sortId, Round round, SortitionType sortitionType )
		{
			try
			{
				SqlCeParameter sortParameter = new SqlCeParameter( "@SortitionId", SqlDbType.Int )
				                               	{ Value = sortId };
				SqlCeParameter sequenceParameter = new SqlCeParameter( "@Sequence", SqlDbType.Int )
				                                   	{ Value = round.Sequence };
				SqlCeParameter[] paramArray = new SqlCeParameter[] { sortParameter, sequenceParameter };
				Int32 sortitionRoundId = SqlCeHelper.ExecuteInsertWithIdentity( CONNECTION_STRING, CommandType.Text,
				                                                                    SqlQueries.InsertSortitionRound, paramArray );
				round.ID = sortitionRoundId;

				Boolean insertSeHierarchy = sortitionType == SortitionType.SingleElimination ||
				                            sortitionType == SortitionType.SingleEliminationCorrection ||
				                            sortitionType == SortitionType.SingleEliminationCorrectionRepassage ||
				                            sortitionType == SortitionType.CombinedSingleElimination;

				// The counter is read once per round, after the round insert, and ids within one
				// batch are consecutive. With a next id of 200, four fights get 200 through 203.
				int fightIdCounter = DataAccessHelper.GetNextId( "SortitionFight", "SortitionFightId" );

				IList<IList<Tuple<String, Object>>> batchParams = new List<IList<Tuple<String, Object>>>();
				foreach( var fight in round.Fights )
				{
					IList<Tuple<String, Object>> fightParameterset = new List<Tuple<String, Object>>();
					fight.Id = fightIdCounter++;
					
					fightParameterset.Add( new Tuple<string, object>( "SortitionFightId", fight.Id ) );
					fightParameterset.Add( new Tuple<string, object>( "SortitionId", sortId ) );
					fightParameterset.Add( new Tuple<string, object>( "SortitionRoundId", sortitionRoundId ) );
					fightParameterset.Add( new Tuple<string, object>( "Sequence", fight.Sequence ) );
					fightParameterset.Add( new Tuple<string, object>( "Racer1Id", fight.Racer1 == null ? null : fight.Racer1.Id) );
					fightParameterset.Add( new Tuple<string, object>( "Racer2Id", fight.Racer2 == null ? null : fight.Racer2.Id) );

					if( insertSeHierarchy )
					{
						SingleEliminationFight seFight = fight as SingleEliminationFight;
						// Link ids are taken from the linked fights as they are at this moment.
						// UpdateFightIds rewrites these same three columns after all rounds are
						// stored.
						fightParameterset.Add( new Tuple<string, object>( "NextFightId", seFight.DescendantFight == null ? null : seFight.DescendantFight.Id) );
						fightParameterset.Add( new Tuple<string, object>( "PreviousFight1Id", seFight.AncestorFight == null ? null : seFight.AncestorFight.Item1.Id) );
						fightParameterset.Add( new Tuple<string, object>( "PreviousFight2Id", seFight.AncestorFight == null ? null : ( seFight.AncestorFight.Item2 == null ? null : seFight.AncestorFight.Item2.Id) ) );
					}

					if( fight.FightResult != null )
					{
						fightParameterset.Add( new Tuple<string, object>( "WinnerId", fight.FightResult.Winner.Id ) );
						fightParameterset.Add( new Tuple<string, object>( "LoserId", fight.FightResult.Loser.Id ) );
						fightParameterset.Add( new Tuple<string, object>( "WinnerPoints", fight.FightResult.WinnerPoints ) );
						fightParameterset.Add( new Tuple<string, object>( "LoserPoints", fight.FightResult.LoserPoints ) );
						// The ResultType column receives FightResult.ResultLoserType here.
						fightParameterset.Add( new Tuple<string, object>( "ResultType", fight.FightResult.ResultLoserType ) );
					}
					batchParams.Add( fightParameterset );
				}
				SqlCeHelper.ExecuteNonQueryBatch(CONNECTION_STRING, "SortitionFight", batchParams);
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Updates the next and previous fight ids of each fight by its id, so it belongs after
		/// every fight has its stored id. Each fight is cast to SingleEliminationFight and
		/// dereferenced, so all must be of that type. A missing second ancestor is stored as null.
		/// </summary>
		private void UpdateFightIds( IList<Fight> fights )
		{
			try
			{
				foreach (Fight fight in fights)
				{
					SingleEliminationFight seFight = fight as SingleEliminationFight;
					SqlCeParameter fightIdParameter =
							new SqlCeParameter( "@FightId", SqlDbType.Int ) { Value = fight.Id };
					SqlCeParameter nextFightIdParameter =
							new SqlCeParameter( "@NextFightId", SqlDbType.Int ) { Value = seFight.DescendantFight == null ? null : seFight.DescendantFight.Id };
					SqlCeParameter prevFight1IdParameter =
							new SqlCeParameter( "@PreviousFight1Id", SqlDbType.Int ) { Value = seFight.AncestorFight == null ? null : seFight.AncestorFight.Item1.Id };
					SqlCeParameter prevFight2IdParameter =
							new SqlCeParameter( "@PreviousFight2Id", SqlDbType.Int ) { Value = seFight.AncestorFight == null ? null : ( seFight.AncestorFight.Item2 == null ? null : seFight.AncestorFight.Item2.Id) };
					SqlCeParameter[] paramArray = new SqlCeParameter[] { fightIdParameter, nextFightIdParameter, prevFight1IdParameter, prevFight2IdParameter };

					SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.UpdateSeFightHierarchy, paramArray );
				}
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}

		private void InsertSigleEliminationFight( int sortId, int roundId, SingleEliminationFight fight  )
		{
			try
			{
				SqlCeParameter sortIdParameter =
					new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = sortId };
				SqlCeParameter sortRoundIdParameter =
					new SqlCeParameter( "@SortitionRoundId", SqlDbType.Int ) { Value = roundId };
				SqlCeParameter sequenceParameter =
					new SqlCeParameter( "@Sequence", SqlDbType.Int ) { Value = fight.Sequence };
				SqlCeParameter racer1Parameter =
					new SqlCeParameter( "@Racer1Id", SqlDbType.Int ) { Value = fight.Racer1 == null ? null : fight.Racer1.Id };
				SqlCeParameter racer2Parameter =
					new SqlCeParameter( "@Racer2Id", SqlDbType.Int ) { Value = fight.Racer2 == null ? null : fight.Racer2.Id };
				SqlCeParameter nextFightIdParameter =
					new SqlCeParameter( "@NextFightId", SqlDbType.Int ) { Value = fight.DescendantFight == null ? null : fight.DescendantFight.Id };
				SqlCeParameter prevFight1IdParameter =
					new SqlCeParameter( "@PreviousFight1Id", SqlDbType.Int ) { Value = fight.AncestorFight == null ? null : fight.AncestorFight.Item1.Id };
				SqlCeParameter prevFight2IdParameter =
					new SqlCeParameter( "@PreviousFight2Id", SqlDbType.Int ) { Value = fight.AncestorFight == null ? null : ( fight.AncestorFight.Item2 == null ? null : fight.AncestorFight.Item2.Id) };
				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						sortIdParameter, sortRoundIdParameter, sequenceParameter, racer1Parameter, 
						racer2Parameter, prevFight1IdParameter, prevFight2IdParameter, nextFightIdParameter
					};

				Int32 fightId =
				SqlCeHelper.ExecuteInsertWithIdentity(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertSortitionSEFight,
													   paramArray);
				fight.Id = fightId;
				if(fight.FightResult != null )
					InsertFightResult( fight );
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				throw ex;
			}
		}

		private void InsertFight( int sortId, int roundId, Fight fight )
				{
					try
					{
						SqlCeParameter sortIdParameter =
							new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = sortId };
						SqlCeParameter sortRoundIdParameter =
							new SqlCeParameter( "@SortitionRoundId", SqlDbType.Int ) { Value = roundId };
						SqlCeParameter sequenceParameter =
							new SqlCeParameter( "@Sequence", SqlDbType.Int ) { Value = fight.Sequence };
						SqlCeParameter racer1Parameter =
							new SqlCeParameter( "@Racer1Id", SqlDbType.Int ) { Value = fight.Racer1.Id };
						SqlCeParameter racer2Parameter =
							new SqlCeParameter( "@Racer2Id", SqlDbType.Int ) { Value = fight.Racer2.Id };
						SqlCeParameter[] paramArray = new SqlCeParameter[]
							{
								sortIdParameter, sortRoundIdParameter, sequenceParameter, racer1Parameter, racer2Parameter
							};

						Int32 fightId =
						SqlCeHelper.ExecuteInsertWithIdentity(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertSortitionFight,
															   paramArray);
						if( fight.Id == 0 )
						{
							fight.Id = fightId;
						}
						if(fight.FightResult != null )
							InsertFightResult( fight );
					}
					catch (System.Data.SqlClient.SqlException ex)
					{
						throw ex;
					}
				}

		/// <summary>
		/// Saves a draw that is already stored. Combined and single-elimination draws go to their
		/// own update methods. For other types, the draw's fights and rounds are deleted and every
		/// round is inserted again, so all fights get new ids and their results are written again
		/// from memory. The draw row itself is not changed on this path.
		/// </summary>
		private void UpdateSortiton( SortitionInfo weightCategorySortition )
		{
			if (weightCategorySortition.Sortition is CombinedSortition)
			{
				UpdateCombinedSortition(weightCategorySortition);
				return;
			}
			else if (weightCategorySortition.Sortition is SingleEliminationSortition)
			{
				UpdateSingleEliminationSortition(weightCategorySortition);
				return;
			}

			SingleEliminationSortition seSortition = weightCategorySortition.Sortition as SingleEliminationSortition;
			if( seSortition != null && seSortition.CorrectionSortition != null )
			{
				SortitionInfo corSortitionInfo = new SortitionInfo( weightCategorySortition.ParentAgeCategory,
				                                                    weightCategorySortition.WeightCategory );
				corSortitionInfo.Id = 0;
				corSortitionInfo.ParentAgeCategory.Id = 0;
				corSortitionInfo.Sortition = seSortition.CorrectionSortition; 
				UpdateSortiton( corSortitionInfo );
			}


			//delete fights
			do
			{
				// The do/while(false) only scopes these locals, and its body runs once.
				SqlCeParameter sortIdParameter =
				new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = weightCategorySortition.Sortition.Id };
				SqlCeParameter[] paramArray = new SqlCeParameter[] { sortIdParameter };

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortitionFights,
				                             paramArray );

				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortionRounds,
				                             paramArray );
			} while( false );

			foreach( Round round in weightCategorySortition.Sortition.Rounds )
			{
				InsertRound( weightCategorySortition.Sortition.Id, round, weightCategorySortition.Sortition.SortitionType );
			}

			if( weightCategorySortition.Sortition.SortitionType == SortitionType.SingleElimination )
			{
				UpdateFightIds( weightCategorySortition.Sortition.Fights );
			}
		}

		private SortitionType GetSortitionType( Char sortitionTypeCode )
		{
			if( sortitionTypeCode == 'C' )
			{
				return SortitionType.Combined;
			}
			else if( sortitionTypeCode == 'S' )
			{
				return SortitionType.SingleElimination;
			}
			else if( sortitionTypeCode == 'R' )
			{
				return SortitionType.RoundRobin;
			}
			else if( sortitionTypeCode == 'M' )
			{
				return SortitionType.Match;
			}
			else
			{
				throw new InvalidOperationException("Invalid sortition code!");
			}
		}

		/// <summary>
		/// Writes CalculatedSortitionNumber for every user when at least one has a nonzero value;
		/// if all are 0, nothing is written. For example, numbers 0, 3, 0 cause all three rows to
		/// be written, zeros included.
		/// </summary>
		private void UpdateSortitionNumbers( IList<UserDto> users )
		{
			Boolean check = users.Any( u => u.CalculatedSortitionNumber != 0 );
			if( check )
			{
				try
				{
					foreach( UserDto user in users )
					{
						SqlCeParameter calculatedSortitionNumberParameter =
							new SqlCeParameter( "@calcSortitionNumber", SqlDbType.Int ) { Value = user.CalculatedSortitionNumber };
						SqlCeParameter registratedUserIdParameter =
							new SqlCeParameter( "@registeredUserId", SqlDbType.Int ) { Value = user.UsersRegistrationId };
						SqlCeParameter[] paramArray = new SqlCeParameter[] { calculatedSortitionNumberParameter, registratedUserIdParameter };
						SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text,
													 SqlQueries.UpdateCalSortitionNumber, paramArray );
					}
				}
				catch (System.Data.SqlClient.SqlException ex)
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// Puts a racer into one slot of a stored fight, identified by draw id and fight id.
		/// </summary>
		public void UpdateFightRacer( int sortitionId, int fightId, FightRacerPosition racersPosition, int racerId )
		{
			try
			{
				SqlCeParameter sortitionFightIdParameter =
						new SqlCeParameter( "@SortitionFightId", SqlDbType.Int ) { Value = fightId };
				SqlCeParameter sortitionIdParameter =
						new SqlCeParameter( "@SortitionId", SqlDbType.Int ) { Value = sortitionId };
				SqlCeParameter racerIdParameter =
						new SqlCeParameter( "@RacerId", SqlDbType.Int ) { Value = racerId };

				SqlCeParameter[] paramArray = new SqlCeParameter[] { sortitionIdParameter, sortitionFightIdParameter, racerIdParameter };

				// Any position other than Racer1 updates the second racer.
				String query = racersPosition == FightRacerPosition.Racer1 ? SqlQueries.UpdateFightRacer1 :
					SqlQueries.UpdateFightRacer2;
				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text,
											 query, paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				throw ex;
			}
		}

		/// <summary>
		/// Asks the database for a conflicting sortition number, passing the registration id, both
		/// category ids and the number. Reading any row means the number is taken, and
		/// SortitionNumberNotCorrectException is thrown after the reader is disposed.
		/// </summary>
		private void CheckSortitionNumberUnique( UserDto userDto )
		{
			Boolean ok = true;
			SqlCeParameter[] paramArray = new SqlCeParameter[]
				{ 
					new SqlCeParameter("@registeredUsersId", SqlDbType.Int) { Value = userDto.UsersRegistrationId},
					new SqlCeParameter("@eventAgeCategoryId", SqlDbType.Int) { Value = userDto.EventAgeCategoryId},
					new SqlCeParameter("@eventWeightCategoryId", SqlDbType.Int) { Value = userDto.EventWeightCategoryId},
					new SqlCeParameter("@sortitionNumber", SqlDbType.Int) { Value = userDto.SortitionNumber},

				};
			using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text, SqlQueries.GetSortitionNumbersUnique,
				paramArray ) )
			{
				if( reader.Read() )
				{
					ok = false;
				}
			}
			if (ok == false)
			{
				throw new SortitionNumberNotCorrectException();
			}
		}

		/// <summary>
		/// Works as an upsert by Id: 0 inserts a new setting, and any other value updates the
		/// existing one. Both queries get the same four parameters, the Id included.
		/// </summary>
		public void UpdateSettings( SettingDto setting )
		{
			try
			{
				SqlCeParameter settingId =
					new SqlCeParameter( "@SettingId", SqlDbType.Int ) { Value = setting.Id };
				SqlCeParameter eventId =
					new SqlCeParameter( "@EventId", SqlDbType.Int ) { Value = setting.EventId };
				SqlCeParameter code =
					new SqlCeParameter( "@Code", SqlDbType.NVarChar ) { Value = setting.Code };
				SqlCeParameter value =
					new SqlCeParameter( "@Value", SqlDbType.NVarChar ) { Value = setting.Value };

				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						settingId, eventId, code, value
					};

				if( setting.Id == 0 )
					SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.InsertSettings, paramArray );
				else
				SqlCeHelper.ExecuteNonQuery( CONNECTION_STRING, CommandType.Text, SqlQueries.UpdateSettings, paramArray );
			}
			catch( System.Data.SqlClient.SqlException ex )
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception( errorMessage, ex );
			}
		}

		/// <summary>
		/// Reads the event's settings. Only Id, Code and Value are filled, so EventId keeps its
		/// default in each returned DTO, and a NULL code or value makes GetString throw.
		/// </summary>
		public ObservableCollection<SettingDto> GetSettings( Int32 eventId )
		{
			IList<SettingDto> settings = new List<SettingDto>();

			SqlCeParameter evenIdParameter = new SqlCeParameter( "@EventId", SqlDbType.Int )
				{ Value = eventId };

			SqlCeParameter[] paramArray = new SqlCeParameter[] { evenIdParameter };

			using( SqlCeDataReader reader = SqlCeHelper.ExecuteReader( CONNECTION_STRING, CommandType.Text, SqlQueries.GetSettings,
				paramArray ) )
			{
				while( reader.Read() )
				{
					SettingDto structureDto = new SettingDto();

					structureDto.Id = reader.GetInt32( 0 );
					structureDto.Code = reader.GetString(1);
					structureDto.Value = reader.GetString(2);

					settings.Add( structureDto );
				}
				reader.Close();
			}

			return new ObservableCollection<SettingDto>( settings );
		}

		/// <summary>
		/// Public counterpart of UpdateSingleEliminationSortition that takes the draw itself. A
		/// draw that is not single elimination is rejected with InvalidOperationException before
		/// the database is touched. Otherwise the whole bracket is written again as JSON.
		/// </summary>
		public void UpdateSortition( ISortition sortition )
		{
			SingleEliminationSortition seSortition = sortition as SingleEliminationSortition;
			if (seSortition == null)
			{
				throw new InvalidOperationException("Must be a single elimination exception.");
			}

			try
			{
				SqlCeParameter sortitionIdParameter = new SqlCeParameter("@SortitionId", SqlDbType.Int)
					{ Value = sortition.Id };
				SqlCeParameter contentParameter = new SqlCeParameter("@Content", SqlDbType.NText);

				SingleEliminationJsonDto jsonDto = new SingleEliminationJsonDto(
						sortition as SingleEliminationSortition);

				contentParameter.Value = JsonSerializer.SerializeToString(jsonDto);

				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{ sortitionIdParameter,
					contentParameter};

				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
					SqlQueries.UpdateSingleEliminationSortition, paramArray);
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}

		/// <summary>
		/// Replaces the stored results of a draw. A null draw throws, and a null or empty Winners
		/// list returns before the delete, so older stored results stay. Otherwise the results for
		/// the event and draw are deleted, and one row per winner is inserted in list order.
		/// </summary>
		public void SaveSortitionResults(ISortition sortition)
		{
			if (sortition == null)
			{
				throw new InvalidOperationException("Must not be a null.");
			}

			if(sortition.Winners == null || sortition.Winners.Count == 0)
			{
				return;
			}

			try
			{
				// The parameter objects are created once and get new values on each pass; only the
				// array that holds them is rebuilt.
				SqlCeParameter eventIdParameter = new SqlCeParameter("@EventId", SqlDbType.Int);
				SqlCeParameter sortitionIdParameter = new SqlCeParameter("@SortitionId", SqlDbType.Int);
				SqlCeParameter racerIdParameter = new SqlCeParameter("@RacerId", SqlDbType.Int);
				SqlCeParameter orderParameter= new SqlCeParameter("@ResOrder", SqlDbType.Int);
				SqlCeParameter winsParameter = new SqlCeParameter("@Wins", SqlDbType.Int);
				SqlCeParameter losesParameter = new SqlCeParameter("@Loses", SqlDbType.Int);
				SqlCeParameter pointsParameter = new SqlCeParameter("@Points", SqlDbType.Int);
				SqlCeParameter matchesParameter = new SqlCeParameter("@Matches", SqlDbType.Int);
				SqlCeParameter manualEvaluationParameter = new SqlCeParameter("@ManualWeight", SqlDbType.Float);
				SqlCeParameter needsExtraOrderingParameter = new SqlCeParameter("@NeedsManualCorrection", SqlDbType.Bit);

				eventIdParameter.Value = sortition.Event.Id;
				sortitionIdParameter.Value = sortition.Id;
				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{ 
						eventIdParameter, sortitionIdParameter
					};
				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.DeleteSortitionResult,
						paramArray);
				foreach (WinnerOrderDto result in sortition.Winners)
				{
					eventIdParameter.Value = sortition.Event.Id;
					sortitionIdParameter.Value = sortition.Id;
					racerIdParameter.Value = result.Racer.Id;
					orderParameter.Value = result.Order;
					winsParameter.Value = result.Wins;
					losesParameter.Value = result.Looses;
					pointsParameter.Value = result.Points;
					matchesParameter.Value = result.Matches;
					manualEvaluationParameter.Value = result.ManualWeight;
					needsExtraOrderingParameter.Value = result.NeedsManualOrdering;

					paramArray = new SqlCeParameter[]
						{ 
							eventIdParameter, sortitionIdParameter, racerIdParameter, orderParameter, winsParameter,
							losesParameter, pointsParameter, matchesParameter, manualEvaluationParameter,
							needsExtraOrderingParameter
						};
					SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text, SqlQueries.InsertSortitionResult,
						paramArray);
				}
			}
			catch (System.Data.SqlServerCe.SqlCeException ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Runs SaveSortitionClosed for one draw id. Nothing else is passed, so any value it stores
		/// comes from the query itself.
		/// </summary>
		public void SaveSortitionClosed(Int32 sortitionId)
		{
			try
			{
				SqlCeParameter sortitionIdParameter = new SqlCeParameter("@SortitionId", SqlDbType.Int)
					{ Value = sortitionId };

				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{ sortitionIdParameter};

				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
					SqlQueries.SaveSortitionClosed, paramArray);
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}

		/// <summary>
		/// Reads the stored results of a draw. Each row triggers a separate LoadRacer query to fill
		/// Racer, so n results mean n + 1 queries, each run while this reader is still open.
		/// </summary>
		public ObservableCollection<WinnerOrderDto> GetSortitionResults(Int32 eventId, Int32 sortitionId)
		{
			IList<WinnerOrderDto> results = new List<WinnerOrderDto>();

			SqlCeParameter evenIdParameter = new SqlCeParameter("@EventId", SqlDbType.Int)
				{ Value = eventId };
			SqlCeParameter sortitionParameter = new SqlCeParameter("@SortitionId", SqlDbType.Int)
				{ Value = sortitionId };

			SqlCeParameter[] paramArray = new SqlCeParameter[] { evenIdParameter, sortitionParameter};

			using (SqlCeDataReader reader = SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GettSortitionResult,
				paramArray))
			{
				while (reader.Read())
				{
					WinnerOrderDto dto = new EvidenceTranserObjects.WinnerOrderDto();
					dto.Id = reader.GetInt32(0);
					dto.Racer= LoadRacer(reader.GetInt32(1));
					dto.Order = reader.GetInt32(2);
					dto.Wins = reader.GetInt32(3);
					dto.Looses = reader.GetInt32(4);
					dto.Points = reader.GetInt32(5);
					dto.Matches = reader.GetInt32(6);
					dto.ManualWeight = reader.GetFloat(7);
					dto.NeedsManualOrdering = reader.GetBoolean(8);

					results.Add(dto);
				}
				reader.Close();
			}

			return new ObservableCollection<WinnerOrderDto>(results);
		}

		/// <summary>
		/// Loads one registration through GetRegisteredUser by the racer id. It uses the same
		/// ordinals as GetAllRegistered and reads only the first row.
		/// </summary>
		private UserDto LoadRacer(Int32 racerId)
		{
			UserDto userDto = new UserDto();

			SqlCeParameter userParameter = new SqlCeParameter("@RacerId", SqlDbType.Int)
				{ Value = racerId };
			SqlCeParameter[] paramArray = new SqlCeParameter[] {userParameter};

			using (SqlCeDataReader reader = SqlCeHelper.ExecuteReader(CONNECTION_STRING, CommandType.Text, SqlQueries.GetRegisteredUser,
				paramArray))
			{
				reader.Read();
				userDto.Id = reader.GetInt32(0);
				userDto.UsersRegistrationId = reader.GetInt32(11);
				userDto.LastName = reader.GetString(2);
				userDto.FirstName = reader.GetString(1);
				userDto.DateOfBirth = reader.GetDateTime(3);
				userDto.ClubId = SqlCeHelper.GetInt32(reader.GetValue(4));
				userDto.Club = SqlCeHelper.GetString(reader.GetValue(5));
				userDto.EventAgeCategoryId = reader.GetInt32(6);
				userDto.EventAgeCategory = reader.GetString(7);
				userDto.EventWeightCategoryId = reader.GetInt32(8);
				userDto.EventWeightCategory = reader.GetString(9);
				userDto.Gender = SqlCeHelper.GetString(reader.GetValue(10));
				userDto.SortitionNumber = SqlCeHelper.GetInt32(reader.GetValue(12));
				userDto.CalculatedSortitionNumber = SqlCeHelper.GetInt32(reader.GetValue(13));
				userDto.Order = SqlCeHelper.GetInt32(reader.GetValue(14));
				userDto.Weight = reader.GetDouble(15);
			}

			return userDto;
		}

		/// <summary>
		/// Renames a weight category for an event, both in the category data and in the
		/// registrations that keep its name as text. Both statements get the same three parameters.
		/// </summary>
		public void UpdateWeightCategoryName(int categoryId, Int32 eventId, String newName)
		{
			try
			{
				SqlCeParameter categoryIdParameter = new SqlCeParameter( "@CategoryId", SqlDbType.Int )
				                                     	{ Value = categoryId };
				SqlCeParameter eventIdParameter = new SqlCeParameter( "@EventId", SqlDbType.Int )
				                                  	{ Value = eventId };
				SqlCeParameter nameParameter = new SqlCeParameter( "@Name", SqlDbType.NVarChar )
				                               	{ Value = newName };

				SqlCeParameter[] paramArray = new SqlCeParameter[]
					{
						categoryIdParameter, eventIdParameter, nameParameter
					};

				// update weight category setting
				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
					SqlQueries.UpdateWeightCategoryName, paramArray);

				//update weight category in registered users
				SqlCeHelper.ExecuteNonQuery(CONNECTION_STRING, CommandType.Text,
					SqlQueries.UpdateWRegisteredUsersWeightCategoryName, paramArray);
			}
			catch (System.Data.SqlClient.SqlException ex)
			{
				String errorMessage = "Nelze uložit záznam.";
				throw new Exception(errorMessage, ex);
			}
		}
	}
}
