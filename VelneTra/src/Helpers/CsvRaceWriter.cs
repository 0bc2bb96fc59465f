/*
 * Writes the given users to a semicolon-separated UTF-8 file, one line per user. The current
 * event's age category codes are fetched once through the application context and looked up by
 * each user's EventAgeCategoryId. Any failure, from the lookup or the file writing, is rethrown as
 * an ExportException that wraps the cause.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Exceptions;
using VelneTra.Server;

namespace VelneTra.Helpers
{
    public static class CsvRaceWriter
    {
        private const string CSV_SEPARATOR = ";";

        public static void Export(IList<UserDto> users, string exportFileFullPath)
        {
            try
            {
                var ageCategories = AppContext.GetInstance().EvidenceFacade.GetAgeCategoryCodes(AppContext.GetInstance().CurrentEvent.Id);

                // Append is false, so an existing file at this path is overwritten.
                var swFile = new StreamWriter(exportFileFullPath, false, Encoding.UTF8);
                foreach (var user in users)
                {
                    var ageCategoryCode = string.Empty;
                    // On a miss TryGetValue sets the code to null, and appending null leaves that
                    // field empty.
                    ageCategories.TryGetValue(user.EventAgeCategoryId, out ageCategoryCode);

                    var line = getLine(user, ageCategoryCode);
                    swFile.WriteLine(line);
                }
                swFile.Close();
            }
            catch (Exception ex)
            {
                throw new ExportException("Nelze exportovat závodníky.", ex);
            }
        }

        /// <summary>
        /// Builds 17 fields from 16 separators: Id, ClubId, Club, empty, LastName, empty,
        /// FirstName, Gender, empty, DateOfBirth, "Competitor", category code, EventWeightCategory
        /// and four empty fields.
        /// </summary>
        private static string getLine(UserDto user, string categoryCode)
        {
            var sb = new StringBuilder();
            sb.Append(user.Id);
            sb.Append(CSV_SEPARATOR);
            sb.Append(user.ClubId);
            sb.Append(CSV_SEPARATOR);
            sb.Append(user.Club);
            sb.Append(CSV_SEPARATOR);
            sb.Append(string.Empty);
            sb.Append(CSV_SEPARATOR);
            sb.Append(user.LastName);
            sb.Append(CSV_SEPARATOR);
            sb.Append(string.Empty);
            sb.Append(CSV_SEPARATOR);
            sb.Append(user.FirstName);
            sb.Append(CSV_SEPARATOR);
            sb.Append(user.Gender);
            sb.Append(CSV_SEPARATOR);
            // The second separator leaves an empty field between Gender and DateOfBirth.
            sb.Append(CSV_SEPARATOR);
            // The date is formatted with the current culture, and a missing date gives an empty
            // field.
            sb.Append(user.DateOfBirth.HasValue ? user.DateOfBirth.Value.ToString() : "");
            sb.Append(CSV_SEPARATOR);
            sb.Append("Competitor");
            sb.Append(CSV_SEPARATOR);
            sb.Append(categoryCode);
            sb.Append(CSV_SEPARATOR);
            sb.Append(user.EventWeightCategory);
            sb.Append(string.Empty);
            sb.Append(CSV_SEPARATOR);
            sb.Append(string.Empty);
            sb.Append(CSV_SEPARATOR);
            sb.Append(string.Empty);
            sb.Append(CSV_SEPARATOR);
            sb.Append(string.Empty);
            sb.Append(CSV_SEPARATOR);
            sb.Append(string.Empty);
            return sb.ToString();
        }
    }
}
