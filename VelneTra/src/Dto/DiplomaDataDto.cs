/*
 * Builds the data for one diploma: the event id and caption, a text filled in with the placement
 * number, and the name and club of the winner holding that placement.
 */
using System.Linq;
using EvidenceTranserObjects;
using Sortition;

namespace VelneTra.Dto
{
    public class DiplomaDataDto
    {
        private const string DEFAULT_TEXT = "Za {0}. místo";

        public int EventId { get; set; }
        public string EventCaption { get; set; }
        public string RacerName { get; set; }
        public string RacerClub { get; set; }
        public string DiplomaText { get; set; }

        public DiplomaDataDto(ISortition sortition, int order, string text)
        {
            EventId = sortition.Event.Id;
            EventCaption = sortition.Event.Caption;
            // A null or empty text falls back to DEFAULT_TEXT, and its {0} placeholder receives
            // the order, so order 2 puts 2 there.
            DiplomaText = string.Format(string.IsNullOrEmpty(text) ? DEFAULT_TEXT : text, order);

            // Takes the first winner whose Order matches; when none matches, RacerName and
            // RacerClub stay null.
            UserDto winner = (from w in sortition.Winners where w.Order == order select w.Racer).FirstOrDefault();
            if (winner != null)
            {
                RacerName = string.Format("{0} {1}", winner.FirstName, winner.LastName);
                RacerClub = winner.Club;
            }
        }
    }
}
