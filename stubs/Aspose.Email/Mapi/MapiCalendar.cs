// Replacement for Aspose.Email's MapiCalendar (an appointment), its recurrence and
// Calendar.AppointmentSaveFormat, with the members this program calls. Save writes an iCalendar
// (.ics, RFC 5545) file by hand, as Ical.Net cannot be restored for net48, and FromIcs reads one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Aspose.Email.Calendar
{
    /// <summary>The formats MapiCalendar.Save writes.</summary>
    public enum AppointmentSaveFormat
    {
        Ics
    }
}

namespace Aspose.Email.Mapi
{
    /// <summary>An appointment.</summary>
    public class MapiCalendar
    {
        public MapiCalendar() { }

        public string Subject { get; set; } = string.Empty;

        public string Location { get; set; } = string.Empty;

        public string Body { get; set; } = string.Empty;

        /// <summary>Start; a time of kind Unspecified counts as local time.</summary>
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool IsAllDay { get; set; }

        /// <summary>The organizer, or null when the item names none.</summary>
        public MapiElectronicAddress Organizer { get; set; }

        /// <summary>The attendees: MAPI_TO required, the others optional.</summary>
        public MapiRecipientCollection Attendees { get; } = new MapiRecipientCollection();

        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

        /// <summary>The repetition rule, or null for a single appointment.</summary>
        public MapiCalendarEventRecurrence Recurrence { get; set; }

        public bool ReminderSet { get; set; }

        /// <summary>Minutes before the start that the reminder fires.</summary>
        public int ReminderDelta { get; set; } = 15;

        /// <summary>The sound file the reminder plays, or null.</summary>
        public string ReminderFileParameter { get; set; }

        public string Billing { get; set; }

        public string[] Categories { get; set; }

        public string Mileage { get; set; }

        /// <summary>The iCalendar UID written by Save; a new one per item unless set.</summary>
        public string Uid { get; set; } = Guid.NewGuid().ToString("D");

        /// <summary>Writes the appointment as an iCalendar file, replacing it.</summary>
        public void Save(string fileName, Aspose.Email.Calendar.AppointmentSaveFormat format)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Save(fs, format);
        }

        public void Save(Stream stream, Aspose.Email.Calendar.AppointmentSaveFormat format)
        {
            // The format argument is ignored, so this stub always writes iCalendar text, whereas
            // Aspose.Email's MapiCalendar.Save also writes an MSG file when given
            // AppointmentSaveFormat.Msg.
            byte[] bytes = new UTF8Encoding(false).GetBytes(IcsWriter.Write(this));
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads the first event (VEVENT) of an iCalendar text: summary, location, description,
        /// start and end (a plain date makes an all-day item), organizer, attendees (optional ones
        /// as MAPI_CC), categories, the first reminder, the repetition rule and inline attachments.
        /// </summary>
        public static MapiCalendar FromIcs(Stream stream)
        {
            var calendar = new MapiCalendar();
            bool inEvent = false, inAlarm = false, found = false;
            foreach (ContentLine line in ContentLine.Read(stream))
            {
                if (line.Name == "BEGIN" || line.Name == "END")
                {
                    bool begin = line.Name == "BEGIN";
                    string component = line.Value.Trim().ToUpperInvariant();
                    if (component == "VEVENT")
                    {
                        if (!begin && inEvent) break;
                        inEvent = begin;
                        found |= begin;
                    }
                    else if (component == "VALARM") inAlarm = begin && inEvent;
                    continue;
                }
                if (!inEvent) continue;
                bool allDay;
                if (inAlarm)
                {
                    // A trigger before the start, such as -PT15M or -P1D, sets the reminder.
                    if (line.Name == "TRIGGER" && !calendar.ReminderSet)
                    {
                        try
                        {
                            TimeSpan before = System.Xml.XmlConvert.ToTimeSpan(line.Value.Trim().TrimStart('-', '+'));
                            calendar.ReminderSet = true;
                            calendar.ReminderDelta = (int)before.TotalMinutes;
                        }
                        catch (FormatException) { }
                    }
                    continue;
                }
                switch (line.Name)
                {
                    case "SUMMARY": calendar.Subject = line.Value; break;
                    case "LOCATION": calendar.Location = line.Value; break;
                    case "DESCRIPTION": calendar.Body = line.Value; break;
                    case "UID": calendar.Uid = line.Value; break;
                    case "CATEGORIES": calendar.Categories = line.Value.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray(); break;
                    case "DTSTART":
                        calendar.StartDate = ContentLine.ParseDate(line.Value, out allDay);
                        calendar.IsAllDay = allDay;
                        if (calendar.EndDate < calendar.StartDate) calendar.EndDate = allDay ? calendar.StartDate.AddDays(1) : calendar.StartDate;
                        break;
                    case "DTEND": calendar.EndDate = ContentLine.ParseDate(line.Value, out allDay); break;
                    case "ORGANIZER":
                        calendar.Organizer = new MapiElectronicAddress(line.Parameter("CN") ?? MailTo(line.Value), MailTo(line.Value), line.Parameter("CN") ?? MailTo(line.Value));
                        break;
                    case "ATTENDEE":
                        bool optional = string.Equals(line.Parameter("ROLE"), "OPT-PARTICIPANT", StringComparison.OrdinalIgnoreCase);
                        calendar.Attendees.Add(MailTo(line.Value), line.Parameter("CN") ?? string.Empty, optional ? MapiRecipientType.MAPI_CC : MapiRecipientType.MAPI_TO);
                        break;
                    case "RRULE":
                        calendar.Recurrence = RuleReader.Read(line.Value, calendar.StartDate);
                        break;
                    case "ATTACH":
                        if (string.Equals(line.Parameter("ENCODING"), "BASE64", StringComparison.OrdinalIgnoreCase))
                            calendar.Attachments.Add(MapiAttachment.FromContent(line.Parameter("X-FILENAME"), line.Parameter("FMTTYPE"), null, Convert.FromBase64String(line.Value.Trim())));
                        break;
                }
            }
            if (!found) throw new InvalidDataException("The text holds no calendar event.");
            return calendar;
        }

        private static string MailTo(string value)
        {
            value = value.Trim();
            return value.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ? value.Substring(7) : value;
        }
    }

    public class MapiCalendarEventRecurrence
    {
        public MapiCalendarRecurrencePattern RecurrencePattern { get; set; }
    }

    public enum MapiCalendarRecurrencePatternType
    {
        Day,
        Week,
        /// <summary>On a day number of the month (BYMONTHDAY).</summary>
        Month,
        /// <summary>On the Nth weekday of the month (BYDAY with BYSETPOS).</summary>
        MonthNth,
        Year,
        YearNth
    }

    public enum MapiCalendarRecurrenceEndType
    {
        NeverEnd,
        EndAfterDate,
        EndAfterNOccurrences
    }

    [Flags]
    public enum MapiCalendarDayOfWeek
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    public class MapiCalendarRecurrencePattern
    {
        public MapiCalendarRecurrencePatternType PatternType { get; set; }

        /// <summary>Every how many days, weeks, months or years.</summary>
        public int Period { get; set; } = 1;

        public MapiCalendarDayOfWeek WeekDays { get; set; }

        /// <summary>Day of the month for Month and Year patterns.</summary>
        public int DayOfMonth { get; set; }

        /// <summary>Which occurrence for the Nth patterns: 1 to 4, or -1 for the last.</summary>
        public int Position { get; set; } = 1;

        /// <summary>Month (1 to 12) for yearly patterns; 0 takes the appointment's month.</summary>
        public int Month { get; set; }

        public MapiCalendarRecurrenceEndType EndType { get; set; }

        public DateTime EndDate { get; set; }

        public int OccurrenceCount { get; set; }
    }

    /// <summary>Reads an RRULE value into a recurrence pattern, as IcsWriter writes one.</summary>
    internal static class RuleReader
    {
        public static MapiCalendarEventRecurrence Read(string rule, DateTime start)
        {
            var parts = rule.Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0].Trim().ToUpperInvariant(), p => p[1].Trim().ToUpperInvariant());
            string freq, value;
            if (!parts.TryGetValue("FREQ", out freq)) return null;
            var pattern = new MapiCalendarRecurrencePattern();
            bool nth = parts.ContainsKey("BYSETPOS") || (parts.TryGetValue("BYDAY", out value) && value.Any(char.IsDigit));
            switch (freq)
            {
                case "DAILY": pattern.PatternType = MapiCalendarRecurrencePatternType.Day; break;
                case "WEEKLY": pattern.PatternType = MapiCalendarRecurrencePatternType.Week; break;
                case "MONTHLY": pattern.PatternType = nth ? MapiCalendarRecurrencePatternType.MonthNth : MapiCalendarRecurrencePatternType.Month; break;
                case "YEARLY": pattern.PatternType = nth ? MapiCalendarRecurrencePatternType.YearNth : MapiCalendarRecurrencePatternType.Year; break;
                default: return null;
            }
            int number;
            if (parts.TryGetValue("INTERVAL", out value) && int.TryParse(value, out number)) pattern.Period = number;
            if (parts.TryGetValue("BYMONTHDAY", out value) && int.TryParse(value, out number)) pattern.DayOfMonth = number;
            if (parts.TryGetValue("BYMONTH", out value) && int.TryParse(value, out number)) pattern.Month = number;
            if (parts.TryGetValue("BYSETPOS", out value) && int.TryParse(value, out number)) pattern.Position = number;
            if (parts.TryGetValue("BYDAY", out value))
            {
                foreach (string day in value.Split(','))
                {
                    string digits = new string(day.Where(c => char.IsDigit(c) || c == '-').ToArray());
                    if (digits.Length > 0 && int.TryParse(digits, out number)) pattern.Position = number;
                    int index = Array.IndexOf(IcsWriter.DayNames, new string(day.Where(char.IsLetter).ToArray()));
                    if (index >= 0) pattern.WeekDays |= (MapiCalendarDayOfWeek)(1 << index);
                }
            }
            if (parts.TryGetValue("COUNT", out value) && int.TryParse(value, out number))
            {
                pattern.EndType = MapiCalendarRecurrenceEndType.EndAfterNOccurrences;
                pattern.OccurrenceCount = number;
            }
            else if (parts.TryGetValue("UNTIL", out value))
            {
                bool allDay;
                pattern.EndType = MapiCalendarRecurrenceEndType.EndAfterDate;
                pattern.EndDate = ContentLine.ParseDate(value, out allDay);
            }
            return new MapiCalendarEventRecurrence { RecurrencePattern = pattern };
        }
    }

    /// <summary>Writes one appointment as an iCalendar document.</summary>
    internal static class IcsWriter
    {
        /// <summary>The weekdays as RRULE names them, Sunday first (bit 0 of MapiCalendarDayOfWeek).</summary>
        internal static readonly string[] DayNames = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

        public static string Write(MapiCalendar c)
        {
            var lines = new List<string>
            {
                "BEGIN:VCALENDAR",
                "PRODID:-//WelneLix//Aspose.Email replacement//EN",
                "VERSION:2.0",
                "METHOD:PUBLISH",
                "BEGIN:VEVENT",
                "UID:" + ContentLine.Escape(c.Uid),
                "DTSTAMP:" + Utc(DateTime.UtcNow)
            };
            if (c.IsAllDay)
            {
                lines.Add("DTSTART;VALUE=DATE:" + c.StartDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                DateTime end = c.EndDate.Date > c.StartDate.Date ? c.EndDate : c.StartDate.AddDays(1);
                lines.Add("DTEND;VALUE=DATE:" + end.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            }
            else
            {
                lines.Add("DTSTART:" + Utc(c.StartDate));
                lines.Add("DTEND:" + Utc(c.EndDate < c.StartDate ? c.StartDate : c.EndDate));
            }
            lines.Add("SUMMARY:" + ContentLine.Escape(c.Subject));
            if (!string.IsNullOrEmpty(c.Location)) lines.Add("LOCATION:" + ContentLine.Escape(c.Location));
            if (!string.IsNullOrEmpty(c.Body)) lines.Add("DESCRIPTION:" + ContentLine.Escape(c.Body));
            if (c.Organizer != null && !string.IsNullOrEmpty(c.Organizer.EmailAddress))
                lines.Add("ORGANIZER" + Cn(c.Organizer.DisplayName) + ":mailto:" + c.Organizer.EmailAddress);
            foreach (var a in c.Attendees)
            {
                if (string.IsNullOrEmpty(a.EmailAddress)) continue;
                string role = a.RecipientType == MapiRecipientType.MAPI_TO ? "REQ-PARTICIPANT" : "OPT-PARTICIPANT";
                lines.Add("ATTENDEE" + Cn(a.DisplayName) + ";ROLE=" + role + ":mailto:" + a.EmailAddress);
            }
            if (c.Categories != null && c.Categories.Length > 0)
                lines.Add("CATEGORIES:" + string.Join(",", c.Categories.Where(x => !string.IsNullOrEmpty(x)).Select(ContentLine.Escape)));
            string rule = c.Recurrence?.RecurrencePattern == null ? null : RRule(c.Recurrence.RecurrencePattern, c.StartDate);
            if (rule != null) lines.Add("RRULE:" + rule);
            foreach (var att in c.Attachments)
            {
                string name = att.LongFileName ?? att.DisplayName ?? "attachment";
                lines.Add("ATTACH;FMTTYPE=" + Param(att.MimeTag ?? "application/octet-stream") +
                          ";ENCODING=BASE64;VALUE=BINARY;X-FILENAME=" + Param(name) + ":" +
                          Convert.ToBase64String(att.BinaryData ?? new byte[0]));
            }
            if (c.ReminderSet)
            {
                lines.Add("BEGIN:VALARM");
                lines.Add("TRIGGER:-PT" + Math.Max(0, c.ReminderDelta) + "M");
                if (!string.IsNullOrEmpty(c.ReminderFileParameter))
                {
                    lines.Add("ACTION:AUDIO");
                    lines.Add("ATTACH:" + ContentLine.Escape(c.ReminderFileParameter));
                }
                else
                {
                    lines.Add("ACTION:DISPLAY");
                    lines.Add("DESCRIPTION:" + ContentLine.Escape(string.IsNullOrEmpty(c.Subject) ? "Reminder" : c.Subject));
                }
                lines.Add("END:VALARM");
            }
            lines.Add("END:VEVENT");
            lines.Add("END:VCALENDAR");

            var sb = new StringBuilder();
            foreach (var line in lines) ContentLine.Fold(sb, line);
            return sb.ToString();
        }

        private static string RRule(MapiCalendarRecurrencePattern p, DateTime start)
        {
            var parts = new List<string>();
            int month = p.Month >= 1 && p.Month <= 12 ? p.Month : start.Month;
            int day = p.DayOfMonth >= 1 ? p.DayOfMonth : start.Day;
            switch (p.PatternType)
            {
                case MapiCalendarRecurrencePatternType.Day:
                    parts.Add("FREQ=DAILY");
                    break;
                case MapiCalendarRecurrencePatternType.Week:
                    parts.Add("FREQ=WEEKLY");
                    if (p.WeekDays != MapiCalendarDayOfWeek.None) parts.Add("BYDAY=" + Days(p.WeekDays));
                    break;
                case MapiCalendarRecurrencePatternType.Month:
                    parts.Add("FREQ=MONTHLY");
                    parts.Add("BYMONTHDAY=" + day);
                    break;
                case MapiCalendarRecurrencePatternType.MonthNth:
                    parts.Add("FREQ=MONTHLY");
                    parts.Add("BYDAY=" + Days(p.WeekDays == MapiCalendarDayOfWeek.None ? DayFlag(start) : p.WeekDays));
                    parts.Add("BYSETPOS=" + p.Position);
                    break;
                case MapiCalendarRecurrencePatternType.Year:
                    parts.Add("FREQ=YEARLY");
                    parts.Add("BYMONTH=" + month);
                    parts.Add("BYMONTHDAY=" + day);
                    break;
                case MapiCalendarRecurrencePatternType.YearNth:
                    parts.Add("FREQ=YEARLY");
                    parts.Add("BYMONTH=" + month);
                    parts.Add("BYDAY=" + Days(p.WeekDays == MapiCalendarDayOfWeek.None ? DayFlag(start) : p.WeekDays));
                    parts.Add("BYSETPOS=" + p.Position);
                    break;
                default:
                    return null;
            }
            if (p.Period > 1) parts.Add("INTERVAL=" + p.Period);
            if (p.EndType == MapiCalendarRecurrenceEndType.EndAfterNOccurrences && p.OccurrenceCount > 0)
                parts.Add("COUNT=" + p.OccurrenceCount);
            else if (p.EndType == MapiCalendarRecurrenceEndType.EndAfterDate && p.EndDate > DateTime.MinValue)
                parts.Add("UNTIL=" + Utc(p.EndDate));
            return string.Join(";", parts);
        }

        private static MapiCalendarDayOfWeek DayFlag(DateTime d) => (MapiCalendarDayOfWeek)(1 << (int)d.DayOfWeek);

        private static string Days(MapiCalendarDayOfWeek days)
        {
            var list = new List<string>();
            for (int i = 0; i < 7; i++)
                if (((int)days & (1 << i)) != 0) list.Add(DayNames[i]);
            return string.Join(",", list);
        }

        private static string Utc(DateTime d)
        {
            DateTime u = d.Kind == DateTimeKind.Utc ? d : d.ToUniversalTime();
            return u.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
        }

        private static string Cn(string name) => string.IsNullOrEmpty(name) ? string.Empty : ";CN=" + Param(name);

        // A parameter value: quoted when it holds ':', ';' or ','; double quotes cannot appear in it.
        private static string Param(string value)
        {
            value = (value ?? string.Empty).Replace("\"", "'").Replace("\r", " ").Replace("\n", " ");
            return value.IndexOfAny(new[] { ':', ';', ',' }) >= 0 ? "\"" + value + "\"" : value;
        }
    }
}
