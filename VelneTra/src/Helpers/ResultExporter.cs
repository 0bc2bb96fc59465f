/*
 * Turns one sortition's results into an XML string and sends it to the export web service,
 * reporting the outcome as a bool plus an error message. Export rejects null input, builds the XML
 * with CreateXml and calls the service client. Whatever happens, it then closes or aborts the
 * client, depending on whether the channel faulted. CreateXml writes its sections in a fixed order
 * under a results root: age category, weight category, distinct clubs, event, registered users
 * with their placings, sortition, and fights.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using VelneTra.Context;
using VelneTra.Dto;
using VelneTra.ExportServiceReference;

namespace VelneTra.Helpers
{
    public class ResultExporter
    {
        /// <summary>
        /// On success it returns the service's own bool and errorMessage stays empty. Any
        /// exception, including one thrown while building the XML, becomes false plus a message, so
        /// callers only need the return value and the message.
        /// </summary>
        public static bool Export(SortitionInfo sortitionInfo, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Null input is reported without creating a service client.
            if (sortitionInfo == null)
            {
                errorMessage = "Není vybráno utkání pro export.";
                return false;
            }
            // Declared outside the try so the finally block can release the client, even when
            // construction or the call throws.
            ExportResultsServiceClient exportResultsService = null;
            try
            {
                // The XML is built before the client exists, so if CreateXml throws, the client is
                // still null and the finally block skips cleanup.
                string serviceXml = CreateXml(sortitionInfo);
                exportResultsService = new ExportResultsServiceClient();
                return exportResultsService.ExportResults(serviceXml);
            }
            catch(TimeoutException te)
            {
                // The timeout handler comes before the general Exception handler; otherwise the
                // general one would catch timeouts and lose the specific message.
                errorMessage = string.Format("Webová služba pro export výsledků neodpovědela v časovém limitu. Důvod: {0}", te.Message);
                return false;
            }
            catch (Exception ex)
            {
                errorMessage = string.Format("Vyskytla se obecná chyba při exporte výsledků. Důvod: {0}", ex.Message); 
                return false;
            }
            finally
            {
                if (exportResultsService != null)
                {
                    // Calling Close on a faulted WCF channel throws, so a faulted client must be
                    // aborted; in any other state Close ends the channel gracefully.
                    if (exportResultsService.State == CommunicationState.Faulted)
                        exportResultsService.Abort();
                    else
                        exportResultsService.Close();
                }
                exportResultsService = null;
            }
        }

        /// <summary>
        /// Builds the XML only from sortitionInfo, with each section appended directly under the
        /// results root. Dates use the sortable pattern, and point values swap a comma for a dot,
        /// so they do not depend on a decimal-comma culture.
        /// </summary>
        private static string CreateXml(SortitionInfo sortitionInfo)
        {
            var xmlDoc = new XmlDocument();
            var root = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement("results"));

            // age categories
            var resultAgecategries = (XmlElement)root.AppendChild(xmlDoc.CreateElement("agecategories"));
            // Only the parent age category of this one sortition is written, so the agecategories
            // container holds a single entry.
            var result = (XmlElement)resultAgecategries.AppendChild(xmlDoc.CreateElement("agecategory"));
            result.AppendChild(xmlDoc.CreateElement("id")).InnerText = sortitionInfo.ParentAgeCategory.Id.ToString();
            result.AppendChild(xmlDoc.CreateElement("name")).InnerText = sortitionInfo.ParentAgeCategory.Name;
            result.AppendChild(xmlDoc.CreateElement("gender")).InnerText = sortitionInfo.ParentAgeCategory.Gender;
            result.AppendChild(xmlDoc.CreateElement("agefrom")).InnerText = sortitionInfo.ParentAgeCategory.AgeFrom.ToString();
            result.AppendChild(xmlDoc.CreateElement("ageto")).InnerText = sortitionInfo.ParentAgeCategory.AgeTo.ToString();
            result.AppendChild(xmlDoc.CreateElement("description")).InnerText = sortitionInfo.ParentAgeCategory.Description;

            // weight categories
            var resultWeightCategories = (XmlElement)root.AppendChild(xmlDoc.CreateElement("weightcategories"));
            // The result variable is reused for the weight-category element; the age-category
            // element is already attached, so reassigning the variable loses nothing.
            result = (XmlElement)resultWeightCategories.AppendChild(xmlDoc.CreateElement("weightcategory"));
            result.AppendChild(xmlDoc.CreateElement("id")).InnerText = sortitionInfo.WeightCategory.Id.ToString();
            result.AppendChild(xmlDoc.CreateElement("name")).InnerText = sortitionInfo.WeightCategory.Name;
            result.AppendChild(xmlDoc.CreateElement("weightfrom")).InnerText = sortitionInfo.WeightCategory.WeightFrom.ToString();
            result.AppendChild(xmlDoc.CreateElement("weightto")).InnerText = sortitionInfo.WeightCategory.WeightTo.ToString();
            result.AppendChild(xmlDoc.CreateElement("description")).InnerText = sortitionInfo.WeightCategory.Description;

            // clubs
            var resultClubs = (XmlElement)root.AppendChild(xmlDoc.CreateElement("clubs"));
            // Distinct compares anonymous-type values, so users sharing both club id and name
            // collapse into one club element. For example, users from clubs (4, A), (4, A) and (7,
            // B) give two elements.
            var distinctClubs = sortitionInfo.LoggedInUsers.Select(l => new { id = l.ClubId , name = l.Club }).Distinct().ToList();
            foreach (var club in distinctClubs)
            {
                result = (XmlElement)resultClubs.AppendChild(xmlDoc.CreateElement("club"));
                result.AppendChild(xmlDoc.CreateElement("id")).InnerText = club.id.ToString();
                result.AppendChild(xmlDoc.CreateElement("name")).InnerText = club.name;
            }

            // event
            var resultEvents = (XmlElement)root.AppendChild(xmlDoc.CreateElement("events"));
            var resultEvent = (XmlElement)resultEvents.AppendChild(xmlDoc.CreateElement("event"));
            resultEvent.AppendChild(xmlDoc.CreateElement("id")).InnerText = sortitionInfo.Sortition.Event.Id.ToString();
            resultEvent.AppendChild(xmlDoc.CreateElement("name")).InnerText = sortitionInfo.Sortition.Event.Name;
            // The "s" pattern produces date, T, then time; replacing T with a space gives a date,
            // a space and the time.
            resultEvent.AppendChild(xmlDoc.CreateElement("datefrom")).InnerText = string.Format("{0:s}", sortitionInfo.Sortition.Event.DateFrom).Replace("T", " ");
            resultEvent.AppendChild(xmlDoc.CreateElement("dateto")).InnerText = string.Format("{0:s}", sortitionInfo.Sortition.Event.DateTo).Replace("T", " ");
            resultEvent.AppendChild(xmlDoc.CreateElement("text")).InnerText = sortitionInfo.Sortition.Event.Caption;
            resultEvent.AppendChild(xmlDoc.CreateElement("contact")).InnerText = sortitionInfo.Sortition.Event.Contact;
            resultEvent.AppendChild(xmlDoc.CreateElement("contactmail")).InnerText = sortitionInfo.Sortition.Event.ContactMail;
            // DeadLine uses plain ToString rather than the "s" pattern, so its text follows its
            // type's default formatting under the current culture.
            resultEvent.AppendChild(xmlDoc.CreateElement("deadline")).InnerText = sortitionInfo.Sortition.Event.DeadLine.ToString();

            // registered users
            var registeredUsers = (XmlElement)root.AppendChild(xmlDoc.CreateElement("registeredusers"));
            // Every logged-in user becomes a registereduser element, and each one repeats the
            // event id.
            foreach (var user in sortitionInfo.LoggedInUsers)
            {
                var resultUser = (XmlElement)registeredUsers.AppendChild(xmlDoc.CreateElement("registereduser"));
                resultUser.AppendChild(xmlDoc.CreateElement("eventid")).InnerText = sortitionInfo.Sortition.Event.Id.ToString();
                resultUser.AppendChild(xmlDoc.CreateElement("userid")).InnerText = user.Id.ToString();
                resultUser.AppendChild(xmlDoc.CreateElement("firstname")).InnerText = user.FirstName;
                resultUser.AppendChild(xmlDoc.CreateElement("lastname")).InnerText = user.LastName;
                resultUser.AppendChild(xmlDoc.CreateElement("clubid")).InnerText = user.ClubId.ToString();
                resultUser.AppendChild(xmlDoc.CreateElement("club")).InnerText = user.Club;
                resultUser.AppendChild(xmlDoc.CreateElement("agecategoryid")).InnerText = user.EventAgeCategoryId.ToString();
                resultUser.AppendChild(xmlDoc.CreateElement("agecategory")).InnerText = user.EventAgeCategory;
                resultUser.AppendChild(xmlDoc.CreateElement("weightcategoryid")).InnerText = user.EventWeightCategoryId.ToString();
                resultUser.AppendChild(xmlDoc.CreateElement("weightcategory")).InnerText = user.EventWeightCategory;
                resultUser.AppendChild(xmlDoc.CreateElement("gender")).InnerText = user.Gender;
                resultUser.AppendChild(xmlDoc.CreateElement("dateofbirth")).InnerText = string.Format("{0:s}", user.DateOfBirth).Replace("T", " ");
                // Matches the user to a winner entry by racer id; users without a placing get no
                // points or order elements.
                var winner = sortitionInfo.Sortition.Winners.Where(w => w.Racer.Id == user.Id).FirstOrDefault();
                if (winner != null)
                {
                    // If Points formats with a decimal comma, such as 2,5, the replacement writes
                    // 2.5.
                    resultUser.AppendChild(xmlDoc.CreateElement("points")).InnerText = winner.Points.ToString().Replace(",", ".");
                    resultUser.AppendChild(xmlDoc.CreateElement("order")).InnerText = winner.Order.ToString();
                }
            }

            // sortition
            var resultSortition = (XmlElement)root.AppendChild(xmlDoc.CreateElement("sortition"));
            resultSortition.AppendChild(xmlDoc.CreateElement("id")).InnerText = sortitionInfo.Sortition.Id.ToString();
            resultSortition.AppendChild(xmlDoc.CreateElement("eventid")).InnerText = sortitionInfo.Sortition.Event.Id.ToString();
            resultSortition.AppendChild(xmlDoc.CreateElement("weightcategoryid")).InnerText = sortitionInfo.Sortition.WeightCategory.Id.ToString();
            // The sortition's age category id is written under the tag categoryid.
            resultSortition.AppendChild(xmlDoc.CreateElement("categoryid")).InnerText = sortitionInfo.Sortition.AgeCategory.Id.ToString();
            // The type element carries SortitionTypeCode and the name element carries
            // SortitionType, both through ToString.
            resultSortition.AppendChild(xmlDoc.CreateElement("type")).InnerText = sortitionInfo.Sortition.SortitionTypeCode.ToString();
            resultSortition.AppendChild(xmlDoc.CreateElement("name")).InnerText = sortitionInfo.Sortition.SortitionType.ToString();

            // fights
            var resultFights = (XmlElement)root.AppendChild(xmlDoc.CreateElement("fights"));
            foreach (var fight in sortitionInfo.Sortition.Fights)
            {
                var resultFight = (XmlElement)resultFights.AppendChild(xmlDoc.CreateElement("fight"));
                resultFight.AppendChild(xmlDoc.CreateElement("id")).InnerText = fight.Id.ToString();
                resultFight.AppendChild(xmlDoc.CreateElement("sequence")).InnerText = fight.Sequence.ToString();
                // A racer element is left out when that slot is empty, so readers must treat
                // racer1 and racer2 as optional.
                if (fight.Racer1 != null)
                {
                    resultFight.AppendChild(xmlDoc.CreateElement("racer1")).InnerText = fight.Racer1.Id.ToString();
                }
                if (fight.Racer2 != null)
                {
                    resultFight.AppendChild(xmlDoc.CreateElement("racer2")).InnerText = fight.Racer2.Id.ToString();
                }
                // Result elements appear only once the fight has a result; Winner and Loser are
                // read directly, so a result is expected to carry both.
                if (fight.FightResult != null)
                {
                    resultFight.AppendChild(xmlDoc.CreateElement("winner")).InnerText = fight.FightResult.Winner.Id.ToString();
                    resultFight.AppendChild(xmlDoc.CreateElement("loser")).InnerText = fight.FightResult.Loser.Id.ToString();
                    resultFight.AppendChild(xmlDoc.CreateElement("winnerpoint")).InnerText = fight.FightResult.WinnerPoints.ToString().Replace(",", ".");
                    resultFight.AppendChild(xmlDoc.CreateElement("loserpoint")).InnerText = fight.FightResult.LoserPoints.ToString().Replace(",", ".");
                }
                // The comment element is written for every fight, whether or not the fight has a
                // result.
                resultFight.AppendChild(xmlDoc.CreateElement("comment")).InnerText = fight.Comment;
            }
            // No XML declaration was added to the document, so the returned string starts at the
            // results element.
            var result1 = xmlDoc.OuterXml;
            return result1;
        }
    }
}
