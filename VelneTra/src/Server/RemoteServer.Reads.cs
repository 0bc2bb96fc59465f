/*
 * The part of RemoteServer that holds further read calls. Each method builds a REST command path,
 * formatting any arguments into it with string.Format. It fetches the typed result through
 * restHandler.GetData, and returns what getData makes of that result.
 */
namespace VelneTra.Server
{
    using System;
    using System.Collections.Generic;
    using EvidenceTranserObjects;
    using ZaldaRel.Sortition.Implementation;
    using ZaldaRel.Sortition.Implementation.Combined;

    /// <summary>
    /// The remaining reads of the remote evidence server, one REST command each.
    /// </summary>
    partial class RemoteServer
    {
        public AgeCategoryDto GetAgeCategory(int ageCategoryId)
        {
            return this.getData<AgeCategoryDto>(restHandler.GetData<AgeCategoryDto>(string.Format("AgeCategory/AgeCategoryId={0}", ageCategoryId)));
        }

        public WeightCategoryDto GetWeightCategory(int weightCategoryId)
        {
            return this.getData<WeightCategoryDto>(restHandler.GetData<WeightCategoryDto>(string.Format("WeightCategory/WeightCategoryId={0}", weightCategoryId)));
        }

        public IList<CombinedSortitionSystem> GetCombinedSortitionSystems()
        {
            return this.getData<List<CombinedSortitionSystem>>(restHandler.GetData<List<CombinedSortitionSystem>>("CombinedSortitionSystems"));
        }

        public IList<SortitionConfiguration> GetSortitionConfigurations()
        {
            return this.getData<List<SortitionConfiguration>>(restHandler.GetData<List<SortitionConfiguration>>("SortitionConfigurations"));
        }

        public byte[] GetDiploma(int diplomaId)
        {
            return this.getData<byte[]>(restHandler.GetData<byte[]>(string.Format("Diploma/DiplomaId={0}", diplomaId)));
        }

        public IList<UserDto> GetUsers(string lastName, string firstName)
        {
            // Empty names still appear in the path, giving LastName=&FirstName= with nothing after
            // the equals signs.
            return this.getData<List<UserDto>>(restHandler.GetData<List<UserDto>>(string.Format("Users/LastName={0}&FirstName={1}", lastName, firstName)));
        }

        public IList<UserDto> GetUsers(string lastName, string firstName, DateTime? dateOfBirth)
        {
            // The yyyy-MM-dd format writes the year, month and day separated by dashes. A null
            // dateOfBirth formats as an empty string, leaving DateOfBirth= blank.
            return this.getData<List<UserDto>>(restHandler.GetData<List<UserDto>>(string.Format("Users/LastName={0}&FirstName={1}&DateOfBirth={2:yyyy-MM-dd}", lastName, firstName, dateOfBirth)));
        }

        public IList<UserDto> GetUsers(string lastName, string firstName, int yearOfBirth)
        {
            // yearOfBirth is written as a plain integer, so a year of 0 is sent as 0.
            return this.getData<List<UserDto>>(restHandler.GetData<List<UserDto>>(string.Format("Users/LastName={0}&FirstName={1}&YearOfBirth={2}", lastName, firstName, yearOfBirth)));
        }

        public bool IsUserRegistered(int eventId, UserDto user)
        {
            // Only user.Id goes into the path, so user must not be null.
            return this.getData<bool>(restHandler.GetData<bool>(string.Format("UserRegistered/EventId={0}&UserId={1}", eventId, user.Id)));
        }
    }
}
