// Part of the replacement for Aspose.Email's MapiContact and MapiCalendar: reads and writes the content
// lines that vCard (RFC 2426 / 6350, and 2.1) and iCalendar (RFC 5545) texts are made of.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Aspose.Email.Mapi
{
    /// <summary>One content line: NAME;PARAM=a,b;FLAG:value, with its value unescaped.</summary>
    internal sealed class ContentLine
    {
        public string Name;

        /// <summary>Parameters by upper-case name; a bare vCard 2.1 parameter (";WORK") counts as a TYPE.</summary>
        public Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Value;

        /// <summary>The TYPE values, upper case ("WORK", "CELL", ...).</summary>
        public HashSet<string> Types
        {
            get
            {
                string types;
                Parameters.TryGetValue("TYPE", out types);
                return new HashSet<string>((types ?? string.Empty).ToUpperInvariant().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        public string Parameter(string name)
        {
            string value;
            return Parameters.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>The value split at unescaped ';' (the parts of N and ADR), each unescaped.</summary>
        public string[] Parts { get; private set; }

        /// <summary>The lines of a text, unfolded (a line that starts with a space or tab continues the one before).</summary>
        public static List<ContentLine> Read(Stream stream)
        {
            string text;
            using (var reader = new StreamReader(stream, Encoding.UTF8, true))
                text = reader.ReadToEnd();
            var lines = new List<ContentLine>();
            var physical = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            var current = new StringBuilder();
            foreach (string raw in physical.Concat(new[] { string.Empty }))
            {
                if (raw.Length > 0 && (raw[0] == ' ' || raw[0] == '\t'))
                {
                    current.Append(raw, 1, raw.Length - 1);
                    continue;
                }
                // A quoted-printable value ending in '=' goes on in the next line (vCard 2.1).
                if (current.Length > 0 && current[current.Length - 1] == '=' && current.ToString().IndexOf("QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase) >= 0 && raw.Length > 0)
                {
                    current.Length--;
                    current.Append(raw);
                    continue;
                }
                if (current.Length > 0)
                {
                    ContentLine line = Parse(current.ToString());
                    if (line != null) lines.Add(line);
                }
                current.Clear().Append(raw);
            }
            return lines;
        }

        private static ContentLine Parse(string line)
        {
            int colon = -1;
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"') quoted = !quoted;
                else if (line[i] == ':' && !quoted) { colon = i; break; }
            }
            if (colon <= 0) return null;

            var result = new ContentLine();
            string[] head = line.Substring(0, colon).Split(';');
            result.Name = head[0];
            int dot = result.Name.IndexOf('.');
            if (dot >= 0) result.Name = result.Name.Substring(dot + 1);   // "item1.EMAIL" groups
            result.Name = result.Name.ToUpperInvariant();
            for (int i = 1; i < head.Length; i++)
            {
                int eq = head[i].IndexOf('=');
                string key = eq < 0 ? "TYPE" : head[i].Substring(0, eq);
                string value = (eq < 0 ? head[i] : head[i].Substring(eq + 1)).Trim('"');
                string before;
                result.Parameters[key] = result.Parameters.TryGetValue(key, out before) ? before + "," + value : value;
            }

            string rawValue = line.Substring(colon + 1);
            if (string.Equals(result.Parameter("ENCODING"), "QUOTED-PRINTABLE", StringComparison.OrdinalIgnoreCase))
                rawValue = DecodeQuotedPrintable(rawValue, result.Parameter("CHARSET"));
            result.Parts = SplitUnescaped(rawValue).Select(Unescape).ToArray();
            result.Value = Unescape(rawValue);
            return result;
        }

        private static IEnumerable<string> SplitUnescaped(string value)
        {
            var part = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    part.Append(value[i]).Append(value[++i]);
                }
                else if (value[i] == ';')
                {
                    yield return part.ToString();
                    part.Clear();
                }
                else part.Append(value[i]);
            }
            yield return part.ToString();
        }

        private static string Unescape(string value)
        {
            var sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    char next = value[++i];
                    sb.Append(next == 'n' || next == 'N' ? "\r\n" : next.ToString());
                }
                else sb.Append(value[i]);
            }
            return sb.ToString();
        }

        private static string DecodeQuotedPrintable(string value, string charset)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < value.Length; i++)
            {
                int code;
                if (value[i] == '=' && i + 2 < value.Length &&
                    int.TryParse(value.Substring(i + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                {
                    bytes.Add((byte)code);
                    i += 2;
                }
                else bytes.AddRange(Encoding.UTF8.GetBytes(value[i].ToString()));
            }
            Encoding encoding = Encoding.UTF8;
            try { if (!string.IsNullOrEmpty(charset)) encoding = Encoding.GetEncoding(charset); } catch { }
            return encoding.GetString(bytes.ToArray());
        }

        /// <summary>A TEXT value: backslash, semicolon and comma escaped, line breaks as \n.</summary>
        public static string Escape(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            return value.Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,")
                        .Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        /// <summary>Appends a line, folded at 75 octets (UTF-8) and never inside a character.</summary>
        public static void Fold(StringBuilder sb, string line)
        {
            int octets = 0;
            foreach (char ch in line)
            {
                int size = char.IsHighSurrogate(ch) ? 4 : char.IsLowSurrogate(ch) ? 0 : Encoding.UTF8.GetByteCount(new[] { ch });
                if (octets + size > 75)
                {
                    sb.Append("\r\n ");
                    octets = 1;
                }
                sb.Append(ch);
                octets += size;
            }
            sb.Append("\r\n");
        }

        /// <summary>
        /// A DATE or DATE-TIME value: UTC ("Z") becomes local time, a floating or TZID time is taken as
        /// local; allDay tells a plain date.
        /// </summary>
        public static DateTime ParseDate(string value, out bool allDay)
        {
            value = (value ?? string.Empty).Trim();
            allDay = value.Length == 8;
            if (allDay)
                return DateTime.ParseExact(value, "yyyyMMdd", CultureInfo.InvariantCulture);
            bool utc = value.EndsWith("Z", StringComparison.OrdinalIgnoreCase);
            DateTime d = DateTime.ParseExact(value.TrimEnd('Z', 'z'), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            return utc ? DateTime.SpecifyKind(d, DateTimeKind.Utc).ToLocalTime() : d;
        }
    }
}
