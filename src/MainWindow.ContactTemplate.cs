/*
 * Turns Aspose MapiContact objects into exported text in two ways. BuildContactCsvRow flattens one
 * contact into a CSV line of quoted fields and bare empty columns. MergeContactIntoTemplate reads
 * a UTF-8 template from the installation folder, replaces tagged regions with contact values, and
 * writes or appends the result to an output path. Both methods read the same contact properties
 * and treat a property that throws as empty or absent, so one bad value does not fail the whole
 * contact. MergeContactIntoTemplate raises the form's exportedCount after each successful write.
 * MoveFileWithHeader reads that count into the header it puts before a copied file's data, then
 * deletes the source file.
 */
using System;

using System.IO;

using System.Text;

using System.Windows.Forms;

using App.Strings;

namespace WelneLix { public partial class MainWindow : System.Windows.Forms.Form
    {
        #region Contact CSV format
        /// <summary>
        /// Builds one CSV line for a contact. Each known field is written as "value" (a quote in it
        /// doubled), and each bare comma is an empty column, so every column keeps a fixed position.
        /// Every value, and every empty column, ends with its own comma, so the row also ends with a
        /// comma.
        /// </summary>
        private string BuildContactCsvRow(Aspose.Email.Mapi.MapiContact contact)
        {
            // The row grows by string concatenation. If anything escapes the inner catches, the
            // outer catch returns whatever was built up to that point, which may be an empty
            // string.
            string row = string.Empty;
            try
            {
                char quote = '"'; char comma = ',';
                try
                {
                    // The five name reads share one try. If any of them throws, control jumps to
                    // the catch, which appends five empty quoted columns. A null value passes
                    // through CsvText as null and concatenates as nothing, so it is written as "",
                    // the same as an empty value.
                    row += quote + CsvText(contact.NameInfo.DisplayNamePrefix) + quote + comma;
                    row += quote + CsvText(contact.NameInfo.GivenName) + quote + comma;
                    row += quote + CsvText(contact.NameInfo.MiddleName) + quote + comma;
                    row += quote + CsvText(contact.NameInfo.Surname) + quote + comma;
                    row += quote + CsvText(contact.NameInfo.Generation) + quote + comma;
                }
                catch
                {
                    // quote.ToString() is needed here. char + char + char would be added as
                    // numbers and give an int, while a string first operand turns every + into
                    // string concatenation, giving two quote characters and a comma.
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                }
                try
                {
                    // Company, department and title follow the name group, and the catch supplies
                    // three empty quoted columns for this group.
                    row += quote + CsvText(contact.ProfessionalInfo.CompanyName) + quote + comma;
                    row += quote + CsvText(contact.ProfessionalInfo.DepartmentName) + quote + comma;
                    row += quote + CsvText(contact.ProfessionalInfo.Title) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                }
                try
                {
                    // The work street has its own try, so a throw here does not blank the city,
                    // state or province, postal code and country written below.
                    row += quote + CsvText(contact.PhysicalAddresses.WorkAddress.Street) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                }
                // These two bare commas are empty columns between the work street and the work
                // city. Unlike the catches, they put nothing between the commas, not even quotes.
                row += comma;
                row += comma;
                try
                {
                    row += quote + CsvText(contact.PhysicalAddresses.WorkAddress.City) + quote + comma;
                    row += quote + CsvText(contact.PhysicalAddresses.WorkAddress.StateOrProvince) + quote + comma;
                    row += quote + CsvText(contact.PhysicalAddresses.WorkAddress.PostalCode) + quote + comma;
                    row += quote + CsvText(contact.PhysicalAddresses.WorkAddress.Country) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                }
                try
                {
                    // The home address uses the same layout as the work address: street, two bare
                    // empty columns, then city, state or province, postal code and country.
                    row += quote + CsvText(contact.PhysicalAddresses.HomeAddress.Street) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                }
                row += comma;
                row += comma;
                try
                {
                    row += quote + CsvText(contact.PhysicalAddresses.HomeAddress.City) + quote + comma;
                    row += quote + CsvText(contact.PhysicalAddresses.HomeAddress.StateOrProvince) + quote + comma;
                    row += quote + CsvText(contact.PhysicalAddresses.HomeAddress.PostalCode) + quote + comma;
                    row += quote + CsvText(contact.PhysicalAddresses.HomeAddress.Country) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                }
                // Eight bare empty columns separate the home address from the business fax.
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                try
                {
                    // Only Telephones uses ?. here, so a null Telephones gives an empty business
                    // phone column. An exception on the fax path sends both columns to the catch,
                    // which writes two empty quoted columns.
                    row += quote + CsvText(contact.ElectronicAddresses.BusinessFax.FaxNumber) + quote + comma;
                    row += quote + CsvText(contact.Telephones?.BusinessTelephoneNumber) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                    row += quote.ToString() + quote + comma;
                }
                // Five bare empty columns come before the home phone, two come after it, and then
                // the mobile phone follows.
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                try
                {
                    row += quote + CsvText(contact.Telephones.HomeTelephoneNumber) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                }
                row += comma;
                row += comma;
                try
                {
                    row += quote + CsvText(contact.Telephones.MobileTelephoneNumber) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                }
                // After seven bare empty columns, the next positions hold fixed StringTable values
                // that do not depend on the contact. StringAt669 fills two of them, with two empty
                // columns between them.
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += quote + StringTable.aj() + quote + comma;
                row += quote + StringTable.StringAt669() + quote + comma;
                row += comma;
                row += comma;
                row += quote + StringTable.StringAt669() + quote + comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                try
                {
                    // The primary e-mail address gets its own column, and two more fixed
                    // StringTable values follow it.
                    row += quote + CsvText(contact.ElectronicAddresses.Email1.EmailAddress) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                }
                row += quote + StringTable.StringAt670() + quote + comma;
                row += quote + StringTable.aj() + quote + comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                try
                {
                    // Gender is appended in its string form and, unlike the other contact fields,
                    // is not passed through CsvText.
                    row += quote.ToString() + contact.PersonalInfo.Gender + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                }
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                row += comma;
                try
                {
                    // Notes is the last field. When no catch has run, the finished row holds 78
                    // commas, and the last one follows Notes.
                    row += quote + CsvText(contact.PersonalInfo.Notes) + quote + comma;
                }
                catch
                {
                    row += quote.ToString() + quote + comma;
                }
            }
            catch
            {
            }
            // The returned row carries no line terminator.
            return row;
        }

        /// <summary>A value as it goes between a CSV field's quotes: each quote in it doubled (RFC 4180).</summary>
        private static string CsvText(string value)
        {
            // A null value stays null because ?. skips Replace, and string concatenation in
            // BuildContactCsvRow then treats it as empty. For example, the text a"b becomes a""b.
            return value?.Replace("\"", "\"\"");
        }
        #endregion
        #region Support methods
        /// <summary>
        /// NextDouble is in [0, 1), so 26 times it plus 65 lies in [65, 91), and its floor is a
        /// code from 65 to 90, the letters A to Z. For example, 0.5 gives 13 + 65 = 78, which is N.
        /// A length of zero or less skips the loop and returns an empty string.
        /// </summary>
        private string RandomUpperLetters(int length)
        {
            StringBuilder builder = new StringBuilder();
            for (int index = 0; index < length; index++)
            {
                char letter = Convert.ToChar(Convert.ToInt32(Math.Floor(26.0f * this.random.NextDouble() + 65.0f)));
                builder.Append(letter);
            }
            return builder.ToString().ToUpper();
        }
       

        public void MoveFileWithHeader(string source, string destination)
        {
            // 0x80000 is 524,288 bytes. The same size serves as the copy buffer and as each
            // FileStream's internal buffer.
            const int kBufferSize = 0x80000; // 512K
            byte[] buffer = new byte[kBufferSize];
            // Source is opened with FileShare.None, so another open handle on it makes this open
            // throw. Any exception before the delete leaves source in place.
            using (FileStream inputStream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.None, kBufferSize))
            {
                using (BinaryReader reader = new BinaryReader(inputStream))
                {
                    // FileMode.Create makes a new destination file or truncates an existing one,
                    // and FileShare.None again locks out other handles while the copy runs.
                    using (FileStream outputStream = new FileStream(destination, FileMode.Create, FileAccess.Write, FileShare.None, kBufferSize))
                    {
                        using (BinaryWriter writer = new BinaryWriter(outputStream))
                        {
                            string str = StringTable.StringAt671();
                            // exportedCount is turned into text here, between StringTable pieces,
                            // so the header holds the count as it stands at the moment of the
                            // call.
                            str += exportedCount + StringTable.StringAt663() + StringTable.StringAt672();
                            // Writing the encoded byte array, not the string, keeps BinaryWriter
                            // from adding its length prefix, and Encoding.UTF8.GetBytes adds no
                            // byte-order mark.
                            writer.Write(Encoding.UTF8.GetBytes(str));
                            while (true)
                            {
                                // Read may return fewer bytes than requested and returns 0 only at
                                // the end of the stream, so only count bytes of each chunk are
                                // written. For example, a 1,200,000-byte file copies as 524,288 +
                                // 524,288 + 151,424 bytes.
                                int count = reader.Read(buffer, 0, kBufferSize);
                                if (count == 0)
                                {
                                    break;
                                }

                                writer.Write(buffer, 0, count);

                            }
                            // The trailer from StringAt673 is written after the last chunk, also
                            // as raw UTF-8 bytes.
                            string strx = StringTable.StringAt673();
                            writer.Write(Encoding.UTF8.GetBytes(strx));

                        }
                    }
                }
            }

            // The delete runs only after all four using blocks have closed their streams, so the
            // FileShare.None handle on source is released first.
            File.Delete(source);
        }
        #endregion
        #region Contact template
        /// <summary>
        /// Fills the template with the contact's bodies and fields, then saves the result to
        /// outputPath. A new file receives the document, and an existing file has it appended, so
        /// one output file can hold several filled copies in call order.
        /// </summary>
        private void MergeContactIntoTemplate(Aspose.Email.Mapi.MapiContact contact, string outputPath)
        {
            try
            {
                // If the template path cannot be read, the outermost catch ends the method
                // silently: nothing is written, logged or counted.
                string templatePath = strInstallationPath + StringTable.aO() + StringTable.StringAt674();
                byte[] templateBytes = File.ReadAllBytes(templatePath);
                string document;
                document = System.Text.Encoding.UTF8.GetString(templateBytes);

                try
                {
                    // startTag and endTag are shared by the HTML and plain-text steps, and each
                    // step reassigns both before using them.
                    string startTag = string.Empty;
                    string endTag = string.Empty;
                    // The HTML body is used only when the body type is Html. An empty BodyHtml
                    // leaves the template's HTML region unchanged.
                    if (contact.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        string html = contact.BodyHtml;
                        if (html.Length > 0)
                        {
                            // Every value first has StringAt675 replaced with StringAt676 before
                            // it goes into the document.
                            html = html.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                            startTag = StringTable.StringAt677(); endTag = StringTable.StringAt678();
                            // The region from the first start tag to the first end tag after it,
                            // both tags included, is cut out, and a new region is inserted at the
                            // same position. Take a document abSoldEcd with start tag S and end
                            // tag E. Start is 2, E is found at 6, so end is 7. Remove(2, 5) leaves
                            // abcd, and Insert gives ab, S, StringAt682, the value, E, cd. Only
                            // the first matching pair is replaced.
                            int start = document.IndexOf(startTag, 0);
                            int end = document.IndexOf(endTag, start); end += endTag.Length;
                            document = document.Remove(start, end - start);
                            string replacement = string.Empty;
                            #region Replacer
                            // Both bodies also get StringAt679 replaced with StringAt680 and then
                            // StringAt672 replaced with StringAt681, after the StringAt675 step.
                            html = html.Replace(StringTable.StringAt679(), StringTable.StringAt680());
                            html = html.Replace(StringTable.StringAt672(), StringTable.StringAt681());
                            #endregion
                            replacement = startTag + StringTable.StringAt682() + html + endTag;
                            document = document.Insert(start, replacement);
                        }
                    }
                    // This try sits inside the one around the HTML step. If the HTML step throws,
                    // for example on a null BodyHtml, the plain-text body is skipped too.
                    // Otherwise the plain-text body fills its own tag pair whatever the body type
                    // is.
                    try
                    {
                        string text = contact.Body;
                        if (text.Length > 0)
                        {
                            text = text.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                            startTag = StringTable.StringAt683(); endTag = StringTable.StringAt684();
                            int start = document.IndexOf(startTag, 0);
                            int end = document.IndexOf(endTag, start); end += endTag.Length;
                            document = document.Remove(start, end - start);
                            string replacement = string.Empty;
                            #region Replacer
                            text = text.Replace(StringTable.StringAt679(), StringTable.StringAt680());
                            text = text.Replace(StringTable.StringAt672(), StringTable.StringAt681());
                            #endregion
                            replacement = startTag + StringTable.StringAt682() + text + endTag;
                            document = document.Insert(start, replacement);
                        }
                    }
                    catch
                    {
                    }
                }
                catch
                {
                }
                try
                {
                    // Each field below repeats the body pattern in its own try. A null value
                    // throws on Length, and a start tag missing from the document makes IndexOf
                    // throw on start index -1. Either way, only that field is skipped. An empty
                    // value leaves the template's text between the tags unchanged.
                    string value = contact.PhysicalAddresses.WorkAddress.City;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt685();
                        string endTag; endTag = StringTable.StringAt686();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    // Every search starts at the beginning of the document, so the order of the
                    // fields matters only if an inserted value contains another field's start tag.
                    // In that case IndexOf would find the tag inside the value first.
                    string value = contact.ProfessionalInfo.CompanyName;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt687();
                        string endTag; endTag = StringTable.StringAt688();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.PhysicalAddresses.WorkAddress.Country;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt689();
                        string endTag; endTag = StringTable.StringAt690();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    // If ElectronicAddresses or BusinessFax is null, this read throws and the fax
                    // region stays as the template has it.
                    string value = contact.ElectronicAddresses.BusinessFax.FaxNumber;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt691();
                        string endTag; endTag = StringTable.StringAt692();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.ProfessionalInfo.DepartmentName;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt693();
                        string endTag; endTag = StringTable.StringAt694();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    // No ?. guards Telephones here, unlike in the CSV row. A null Telephones
                    // throws, and the business phone region is skipped.
                    string value = contact.Telephones.BusinessTelephoneNumber;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt695();
                        string endTag; endTag = StringTable.StringAt696();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.PhysicalAddresses.WorkAddress.StateOrProvince;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt697();
                        string endTag; endTag = StringTable.StringAt698();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.PhysicalAddresses.WorkAddress.Street;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt699();
                        string endTag; endTag = StringTable.StringAt700();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.ProfessionalInfo.Title;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt701();
                        string endTag; endTag = StringTable.StringAt702();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.ElectronicAddresses.Email1.EmailAddress;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt703();
                        string endTag; endTag = StringTable.StringAt704();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        // The e-mail replacement does not begin with startTag like the other
                        // fields. Instead it starts with fixed StringTable pieces, places the
                        // address between two copies of StringAt663, and ends with endTag.
                        replacement = StringTable.StringAt705() + StringTable.StringAt706() + StringTable.StringAt707() + StringTable.StringAt663() + value + StringTable.StringAt663() + StringTable.aP() + StringTable.StringAt708() + StringTable.StringAt709() + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.NameInfo.GivenName;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt710();
                        string endTag; endTag = StringTable.StringAt711();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.ElectronicAddresses.HomeFax.FaxNumber;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt712();
                        string endTag; endTag = StringTable.StringAt713();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.Telephones.HomeTelephoneNumber;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt714();
                        string endTag; endTag = StringTable.StringAt715();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    string value = contact.NameInfo.Surname;
                    if (value.Length > 0)
                    {
                        value = value.Replace(StringTable.StringAt675(), StringTable.StringAt676());
                        string startTag; startTag = StringTable.StringAt716();
                        string endTag; endTag = StringTable.StringAt717();
                        int start = document.IndexOf(startTag, 0);
                        int end = document.IndexOf(endTag, start); end += endTag.Length;
                        document = document.Remove(start, end - start);
                        string replacement = string.Empty;
                        replacement = startTag + StringTable.StringAt682() + value + endTag;
                        document = document.Insert(start, replacement);
                    }
                }
                catch
                {
                }
                try
                {
                    // Whether outputPath already exists decides the mode. File.AppendAllText
                    // without an encoding also writes UTF-8 with no byte-order mark, so appended
                    // copies share the first copy's encoding.
                    if (!File.Exists(outputPath))
                    {
                        File.WriteAllBytes(outputPath, System.Text.Encoding.UTF8.GetBytes(document));
                        // The count grows only after a write that did not throw. MoveFileWithHeader later puts
                        // this count into the header it writes.
                        exportedCount++;
                    }
                    else
                    {
                        // An I/O error here is logged, and exportedCount is not increased for
                        // this contact.
                        File.AppendAllText(outputPath, document);
                        exportedCount++;
                    }
                }
                catch (Exception ex)
                {
                    // A write failure passes the path and message to AppendLogEntry and sets
                    // ShowSummaryMessage. The exception does not leave the method.
                    AppendLogEntry(outputPath + ": " + ex.Message);
                    ShowSummaryMessage = true;
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
