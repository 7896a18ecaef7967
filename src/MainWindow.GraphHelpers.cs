using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Aspose.Email;
using Aspose.Email.Mapi;
using Microsoft.Graph.Models;

namespace WelneLix
{
    public partial class MainWindow
    {
        /// <summary>
        /// True when the text holds HTML markup: a tag such as &lt;html&gt;, &lt;body&gt;, &lt;p&gt;, &lt;div&gt; or &lt;br&gt;.
        /// </summary>
        private static bool IsHtml(string text)
        {
            // \b stops a longer tag name from matching a listed one, e.g. "<pre>" does not count
            // as "<p".
            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"<\s*(html|body|head|p|div|br|table|span|a|b|i|font)\b[^>]*>", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The first e-mail address found in a text such as "Name &lt;user@host&gt;", or an empty string.
        /// </summary>
        private static string ExtractEmailAddress(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            Match match = Regex.Match(text, @"[A-Za-z0-9._%+'\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}");
            return match.Success ? match.Value : string.Empty;
        }

        /// <summary>
        /// Graph recipients for the addresses of a message field; an address without its mailbox part is skipped.
        /// </summary>
        private static List<Recipient> ConvertRecipients(MailAddressCollection addresses)
        {
            List<Recipient> recipients = new List<Recipient>();
            if (addresses == null)
                return recipients;
            foreach (MailAddress address in addresses)
            {
                // When the address is blank, the display name is searched for one. The Graph name
                // falls back to the address.
                string mail = string.IsNullOrWhiteSpace(address.Address) ? ExtractEmailAddress(address.DisplayName) : address.Address;
                if (string.IsNullOrWhiteSpace(mail))
                    continue;
                recipients.Add(new Recipient
                {
                    EmailAddress = new EmailAddress
                    {
                        Address = mail,
                        Name = string.IsNullOrWhiteSpace(address.DisplayName) ? mail : address.DisplayName
                    }
                });
            }
            return recipients;
        }

        /// <summary>
        /// The Graph recurrence of an appointment's pattern, starting on its start date; null without a pattern.
        /// </summary>
        private static PatternedRecurrence GetPatternedRecurrence(MapiCalendarRecurrencePattern pattern, DateTime start, DateTime end)
        {
            if (pattern == null)
                return null;
            RecurrencePattern graphPattern = new RecurrencePattern
            {
                Interval = Math.Max(1, pattern.Period),
                DaysOfWeek = new List<DayOfWeekObject?>(),
                DayOfMonth = pattern.DayOfMonth > 0 ? pattern.DayOfMonth : start.Day,
                Month = pattern.Month > 0 ? pattern.Month : start.Month
            };
            // Each set flag is mapped by name. Enum.Parse throws if a name has no DayOfWeekObject
            // counterpart.
            foreach (MapiCalendarDayOfWeek day in Enum.GetValues(typeof(MapiCalendarDayOfWeek)))
            {
                if (day != MapiCalendarDayOfWeek.None && (pattern.WeekDays & day) == day)
                    graphPattern.DaysOfWeek.Add((DayOfWeekObject)Enum.Parse(typeof(DayOfWeekObject), day.ToString()));
            }
            if (pattern.Position != 0)
                graphPattern.Index = pattern.Position < 0 ? WeekIndex.Last : (WeekIndex)(Math.Min(pattern.Position, 5) - 1);
            switch (pattern.PatternType)
            {
                case MapiCalendarRecurrencePatternType.Day: graphPattern.Type = RecurrencePatternType.Daily; break;
                case MapiCalendarRecurrencePatternType.Week: graphPattern.Type = RecurrencePatternType.Weekly; break;
                case MapiCalendarRecurrencePatternType.Month: graphPattern.Type = RecurrencePatternType.AbsoluteMonthly; break;
                case MapiCalendarRecurrencePatternType.MonthNth: graphPattern.Type = RecurrencePatternType.RelativeMonthly; break;
                case MapiCalendarRecurrencePatternType.Year: graphPattern.Type = RecurrencePatternType.AbsoluteYearly; break;
                // Any other pattern type is treated as RelativeYearly.
                default: graphPattern.Type = RecurrencePatternType.RelativeYearly; break;
            }
            // Weekly and relative patterns need at least one day, so the start's weekday is used.
            // The cast relies on both enums numbering Sunday 0 through Saturday 6.
            if (graphPattern.DaysOfWeek.Count == 0 && (graphPattern.Type == RecurrencePatternType.Weekly || graphPattern.Type == RecurrencePatternType.RelativeMonthly || graphPattern.Type == RecurrencePatternType.RelativeYearly))
                graphPattern.DaysOfWeek.Add((DayOfWeekObject)(int)start.DayOfWeek);

            // The range starts on the start's date and is kept in UTC.
            RecurrenceRange range = new RecurrenceRange { StartDate = new Microsoft.Kiota.Abstractions.Date(start), RecurrenceTimeZone = "UTC" };
            if (pattern.EndType == MapiCalendarRecurrenceEndType.EndAfterNOccurrences)
            {
                range.Type = RecurrenceRangeType.Numbered;
                range.NumberOfOccurrences = pattern.OccurrenceCount;
            }
            else if (pattern.EndType == MapiCalendarRecurrenceEndType.EndAfterDate)
            {
                range.Type = RecurrenceRangeType.EndDate;
                // An end date before the start is replaced by the appointment's end.
                range.EndDate = new Microsoft.Kiota.Abstractions.Date(pattern.EndDate < start ? end : pattern.EndDate);
            }
            else
            {
                range.Type = RecurrenceRangeType.NoEnd;
            }
            return new PatternedRecurrence { Pattern = graphPattern, Range = range };
        }

        private void ReportCalendarLimitReached(string id, string subject)
        {
            AppendLogEntry("Calendar item of " + id + " not uploaded, the service's limit was reached: " + subject);
        }

        private void ReportMailLimitReached(string id, string subject)
        {
            AppendLogEntry("Message of " + id + " not uploaded, the service's limit was reached: " + subject);
        }

        private void ReportMailLimitReachedInThreadCreation(string source, string direction)
        {
            AppendLogEntry("The service's limit was reached while preparing " + source + " (" + direction + ")");
        }

        private void ReportMailFailure(string reason)
        {
            AppendLogEntry("Message not uploaded: " + reason);
        }
    }
}
