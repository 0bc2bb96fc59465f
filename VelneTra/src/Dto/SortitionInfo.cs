/*
 * Describes one weight category within an age category of the current event. The constructor
 * stores both categories and uses the weight category's Id, or -1 when there is none, as its own
 * Id. It then loads that category's registered racers and its sortition through AppContext's
 * EvidenceFacade. Caption and LongDescription build display text from the category names, and
 * Caption adds the racer count when any racers are registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using Sortition;

namespace VelneTra.Dto
{
    public class SortitionInfo : BaseDto
    {
        private IList<UserDto> loggedInUsers;
        public readonly WeightCategoryDto weightCategory;
        public readonly AgeCategoryDto parentAgeCategory;

        public WeightCategoryDto WeightCategory
        {
            get{return weightCategory;}
        }

        public AgeCategoryDto ParentAgeCategory
        {
            get{return parentAgeCategory;}
        }

        public ISortition Sortition { get; set; }

        public IList<UserDto> LoggedInUsers
        {
            get{ return loggedInUsers;}
            set{ loggedInUsers = value;}
        }

        public SortitionInfo(AgeCategoryDto ac, WeightCategoryDto wc)
        {
            loggedInUsers = new List<UserDto>(0);

            weightCategory = wc;

            parentAgeCategory = ac;

            // Id must be set before the loads below, because both filter by this.Id.
            this.Id = WeightCategory == null ? -1 : WeightCategory.Id;

            // Both loads read ParentAgeCategory.Id and AppContext's CurrentEvent, so neither may
            // be null when the constructor runs.
            LoadLoggedIUsers();

            LoadSortition();
        }

        public override string Caption
        {
            get
            {
                string result = WeightCategory == null ? ParentAgeCategory.Caption : WeightCategory.Caption;
                
                // Example: caption "Kata" with 3 racers gives "Kata (Počet závodníků: 3)"; with no
                // racers the caption is left as it is.
                if (loggedInUsers.Count > 0)
                {
                    StringBuilder sb = new StringBuilder(" (");
                    sb.Append("Počet závodníků: ");
                    sb.Append(loggedInUsers.Count.ToString());
                    sb.Append(")");
                    result += sb.ToString();
                }
                
                return result;
            }
        }

        public string LongDescription
        {
            get
            {
                return BuildLongDescription();
            }
        }

        private string BuildLongDescription()
        {
            // A null weight category name becomes empty. Without a weight category, the age
            // category name is used instead and gets no prefix.
            string result = WeightCategory != null ? WeightCategory.Name ??  string.Empty : ParentAgeCategory.Name;

            if (WeightCategory != null && ParentAgeCategory != null && !string.IsNullOrWhiteSpace(ParentAgeCategory.Name))
            {
                // Example: age "Juniors" and weight "-60" give "Juniors: -60".
                result = ParentAgeCategory.Name + ": " + result;
            }

            return result;
        }

        private void LoadLoggedIUsers()
        {
            AppContext appContext = AppContext.GetInstance();
            var allUsers = appContext.EvidenceFacade.GetAllRegistered(appContext.CurrentEvent.Id);

            // Keeps users who match both the age category and this Id, sorted by last name. With
            // Id -1, only users whose weight category id is -1 match.
            var filteredUsers = from user in allUsers where user.EventAgeCategoryId == ParentAgeCategory.Id && user.EventWeightCategoryId == this.Id orderby user.LastName select user;

            LoggedInUsers = filteredUsers.ToList<UserDto>();
        }

        private void LoadSortition()
        {
            AppContext appContext = AppContext.GetInstance();
            Sortition = appContext.EvidenceFacade.GetSortition(appContext.CurrentEvent.Id,this.ParentAgeCategory.Id,this.Id);
        }

    }
}
