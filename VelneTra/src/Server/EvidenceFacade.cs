/*
 * Forwards the program's data calls to one of two back ends through a single, lazily created
 * instance. Reads of base data such as users, events, categories, diplomas and sortition systems
 * go to a remote or local server, chosen once when the instance is built. Registrations,
 * sortitions, settings, results and age category codes go to the update server. GetEvent uses
 * both: it loads the event from the base source, then overlays category codes held by the update
 * source. Because the instance is built only once, the remote-or-local choice holds until the
 * process ends.
 */
using EvidenceTranserObjects;
using System;
using System.Collections.Generic;
using System.Configuration;
using VelneTra.Sortition.Model;
using ZaldaRel.Sortition.Implementation;
using ZaldaRel.Sortition.Implementation.Combined;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Dto;
using System.Collections.ObjectModel;
using Sortition.Dto;
using Sortition;
using Sortition.Model;

namespace VelneTra.Server
{
    /// <summary>
    /// Implements the same two data interfaces it delegates to, so callers can use it wherever
    /// either interface is expected, without knowing which server answers.
    /// </summary>
    public class EvidenceFacade : IEvidenceFacade, IEvidenceBaseDataFacade, IEvidenceUpdateDataFacade
    {
        /// <summary>
        /// Marked volatile so the unlocked first check in GetInstance cannot see a reference to an
        /// object whose constructor has not finished.
        /// </summary>
        private static volatile EvidenceFacade instance = null;
        /// <summary>
        /// Lock object used only by GetInstance to serialize the first construction.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Set once in the constructor to either the remote or the local server singleton, and
        /// never reassigned afterwards.
        /// </summary>
        private IEvidenceBaseDataFacade baseDataFacade = null;
        /// <summary>
        /// Always the update server singleton, whichever base source was chosen.
        /// </summary>
        private IEvidenceUpdateDataFacade updateDataFacade = null;

        private EvidenceFacade()
        {
            // bool.Parse throws if the key is missing or is not "true" or "false". The exception
            // leaves GetInstance with instance still null, so a later call tries construction
            // again.
            bool promptUser = bool.Parse(ConfigurationManager.AppSettings["AutoCheckRemoteServer"]);

            bool accessRemote;
            if (promptUser)
            {
                // With auto-check on, a live connection test alone decides the source, and the
                // useRemoteAccess setting is not read at all.
                accessRemote = RemoteServer.GetInstance().TestConnection();
            }
            else
            {
                // With auto-check off, the configured flag decides the source without contacting
                // the remote server.
                accessRemote = bool.Parse(ConfigurationManager.AppSettings["useRemoteAccess"]);
            }


            if (accessRemote)
            {
                baseDataFacade = RemoteServer.GetInstance();
            }
            else
            {
                baseDataFacade = LocalServer.GetInstance();
            }

            // Writes and registration data never follow the remote/local choice.
            updateDataFacade = UpdateServer.GetInstance();
        }

        public static EvidenceFacade GetInstance()
        {
            // The first check skips the lock once the instance exists. The second check, inside
            // the lock, stops two threads that both saw null from each building an instance.
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new EvidenceFacade();
                    }
                }
            }

            return instance;
        }

        public void SaveUser(int eventId, UserDto userDto)
        {
            updateDataFacade.SaveUser(eventId, userDto);
        }

        public void UpdateUser(UserDto userDto)
        {
            updateDataFacade.UpdateUser(userDto);
        }

        public void UpdateUserOrder(UserDto userDto)
        {
            updateDataFacade.UpdateUserOrder(userDto);
        }

        public void UpdateFightRacer(int sortitionId, int fightId, FightRacerPosition racersPosition, int racerId)
        {
            updateDataFacade.UpdateFightRacer(sortitionId, fightId, racersPosition, racerId);
        }

        public void DeleteUser(int userRegistrationId)
        {
            updateDataFacade.DeleteUser(userRegistrationId);
        }

        public void DeleteUserByUserId(int userId)
        {
            updateDataFacade.DeleteUserByUserId(userId);
        }

        public void SaveAgeCategoryCodes(AgeCategoryDto ageCategoryDto)
        {
            // Takes the event id from the application context, so a current event must already be
            // set. The overload below takes the id explicitly.
            updateDataFacade.SaveAgeCategoryCodes(AppContext.GetInstance().CurrentEvent.Id, ageCategoryDto);
        }

        public UserDto GetUser(int userId)
        {
            return baseDataFacade.GetUser(userId);
        }

        public IList<UserDto> GetUsers(string lastName, string firstName, DateTime? dateOfBirth)
        {
            return baseDataFacade.GetUsers(lastName, firstName, dateOfBirth);
        }

        public IList<UserDto> GetUsers(string lastName, string firstName)
        {
            return baseDataFacade.GetUsers(lastName, firstName);
        }

        public IList<UserDto> GetUsers(string lastName, string firstName, int yearOfBirth)
        {
            return baseDataFacade.GetUsers(lastName, firstName, yearOfBirth);
        }

        public ObservableCollection<EventDto> GetEvents()
        {
            return baseDataFacade.GetEvents();
        }

        public ObservableCollection<AgeCategoryDto> GetAgeCategories()
        {
            return baseDataFacade.GetAgeCategories();
        }

        public EventDto GetEvent(int eventId)
        {
            EventDto eventDto = baseDataFacade.GetEvent(eventId);
            // Codes come from the update source and are keyed by age category id.
            var ageCodes = updateDataFacade.GetAgeCategoryCodes(eventId);

            // The DTO returned by the base source is changed in place before being returned. For
            // example, with codes {3: "A"} and event categories 3 and 5, category 3 gets "A" and
            // category 5 keeps the code it already had.
            foreach (AgeCategoryDto ageCategory in eventDto.AgeCategories)
            {
                if (ageCodes.Keys.Contains(ageCategory.Id))
                {
                    ageCategory.CategoryCode = ageCodes[ageCategory.Id];
                }
            }

            return eventDto;
        }

        /// <summary>
        /// Registration lists come from the update source, not from the base source that supplies
        /// users.
        /// </summary>
        public ObservableCollection<UserDto> GetAllRegistered(int eventId)
        {
            return updateDataFacade.GetAllRegistered(eventId);
        }

        public ObservableCollection<UserDto> GetRegistered(int eventId, int ageCategoryId)
        {
            return updateDataFacade.GetRegistered(eventId, ageCategoryId);
        }

        public ObservableCollection<UserDto> GetRegistered(int eventId, int ageCategoryId, int weightCategoryId)
        {
            return updateDataFacade.GetRegistered(eventId, ageCategoryId, weightCategoryId);
        }

        public void SaveAgeCategoryCodes(int eventId, AgeCategoryDto ageCategoryDto)
        {
            updateDataFacade.SaveAgeCategoryCodes(eventId, ageCategoryDto);
        }

        public void DeleteAgeCategoryCodes(int eventId)
        {
            updateDataFacade.DeleteAgeCategoryCodes(eventId);
        }

        public IDictionary<int, string> GetAgeCategoryCodes(int eventId)
        {
            return updateDataFacade.GetAgeCategoryCodes(eventId);
        }

        public ObservableCollection<SynchronizationInfoDto> GetSynchronizationInfos()
        {
            return updateDataFacade.GetSynchronizationInfos();
        }

        public int SaveSortition(SortitionInfo weightCategorySortiton)
        {
            return updateDataFacade.SaveSortition(weightCategorySortiton);
        }

        public void SaveSortitionFight(int sortitionId, FightResultDto fightResult)
        {
            updateDataFacade.SaveSortitionFight(sortitionId, fightResult);
        }

        /// <summary>
        /// The global:: prefix is needed because inside namespace VelneTra, a bare Sortition would
        /// resolve to VelneTra.Sortition rather than the top-level Sortition namespace.
        /// </summary>
        public global::Sortition.ISortition GetSortition(int eventId, int ageCategoryId, int weightCategoryId)
        {
            return updateDataFacade.GetSortition(eventId, ageCategoryId, weightCategoryId);
        }

        public void DeleteSortition(int eventId, int ageCategoryId, int weightCategoryId)
        {
            updateDataFacade.DeleteSortition(eventId, ageCategoryId, weightCategoryId);
        }

        public void DeleteSortition(ISortition sortition)
        {
            updateDataFacade.DeleteSortition(sortition);
        }

        public AgeCategoryDto GetAgeCategory(int ageCategoryId)
        {
            return baseDataFacade.GetAgeCategory(ageCategoryId);
        }

        public WeightCategoryDto GetWeightCategory(int weightCategoryId)
        {
            return baseDataFacade.GetWeightCategory(weightCategoryId);
        }

        /// <summary>
        /// Qualified the same way as GetSortition, so the top-level Sortition.Model.Fight type is
        /// used.
        /// </summary>
        public void InsertFightResult(global::Sortition.Model.Fight fight)
        {
            updateDataFacade.InsertFightResult(fight);
        }

        public byte[] GetDiploma(int diplomaId)
        {
            return baseDataFacade.GetDiploma(diplomaId);
        }

        public IList<CombinedSortitionSystem> GetCombinedSortitionSystems()
        {
            return baseDataFacade.GetCombinedSortitionSystems();
        }

        public IList<SortitionConfiguration> GetSortitionConfigurations()
        {
            return baseDataFacade.GetSortitionConfigurations();
        }

        public bool IsUserRegistered(int eventId, UserDto user)
        {
            // Bypasses baseDataFacade and always asks the local server, even when remote access
            // was chosen for other reads.
            return LocalServer.GetInstance().IsUserRegistered(eventId, user);
        }

        public void UpdateSettings(SettingDto setting)
        {
            updateDataFacade.UpdateSettings(setting);
        }

        public ObservableCollection<SettingDto> GetSettings(int eventId)
        {
            return updateDataFacade.GetSettings(eventId);
        }

        public string GetDbVersion()
        {
            return updateDataFacade.GetDbVersion();
        }

        public void UpdateSortition(ISortition sortition)
        {
            updateDataFacade.UpdateSortition(sortition);
        }

        public void SaveSortitionResults(ISortition sortition)
        {
            updateDataFacade.SaveSortitionResults(sortition);
        }

        public ObservableCollection<WinnerOrderDto> GetSortitionResults(int eventId, int sortitionId)
        {
            return updateDataFacade.GetSortitionResults(eventId, sortitionId);
        }

        public void SaveSortitionClosed(int sortitionId)
        {
            updateDataFacade.SaveSortitionClosed(sortitionId);
        }

        /// <summary>
        /// Passes the sortition type along with the round, so the update server can handle the
        /// final round according to that type.
        /// </summary>
        public void UpdateFinalRound(int sortId, Round round, SortitionType sortitionType)
        {
            updateDataFacade.UpdateFinalRound(sortId, round, sortitionType);
        }

        public int SaveAgeCategory(string name)
        {
            return updateDataFacade.SaveAgeCategory(name);
        }

        /// <summary>
        /// The weight category is stored against both its age category and the given event. The
        /// returned int is whatever the update server yields.
        /// </summary>
        public int SaveWeightCategory(string name, int ageCategoryId, int currentEventId)
        {
            return updateDataFacade.SaveWeightCategory(name, ageCategoryId, currentEventId);
        }

        public void SaveAgeCategoryForEvent(int eventId, int categoryId)
        {
            updateDataFacade.SaveAgeCategoryForEvent(eventId, categoryId);
        }

        /// <summary>
        /// Renaming is scoped to one event through eventId, so the same category id can be named
        /// separately in different events.
        /// </summary>
        public void UpdateWeightCategoryName(int categoryId, int eventId, string newName)
        {
            updateDataFacade.UpdateWeightCategoryName(categoryId, eventId, newName);
        }
    }
}
