using System.Windows.Forms;

namespace WelneLix
{
    /// <summary>
    /// Main application class.
    /// </summary>
    public partial class MainWindow : Form
    {
        //Prepare contact CSV row
        private string BuildContactCsvRowOfType(Aspose.Email.Mapi.MapiContact mapiContact, int userExportType)
        {
            // Builds one row for export type 1, 2, 3 or 4, with a comma after every field, the
            // last one included, and no line break. Any other type value leaves the string empty,
            // so an empty string comes back. Fields per type: 1 gives 78, 2 gives 33, 3 gives 29
            // and 4 gives 54.
            string str = string.Empty;
            // Only the StringTable calls in format 1 run outside an inner try and do more than
            // join chars and strings, so they are what this outer catch is for. If one of them
            // throws, the row stops after the field before it. For example, a throw at field 49
            // returns 48 fields instead of 78.
            try
            {
                // Code 34 is the double quote and code 44 the comma. Every populated or
                // placeholder field is written as quote, value (its quotes doubled), quote, comma.
                char chQuote = (char) 34;
                // Every field, quoted or bare, ends with this character. Outside quoted values,
                // the comma count of a row therefore equals its field count: 78, 33, 29 or 54 for
                // types 1 to 4.
                char chComma = (char) 44;

                // Format 4 has 54 fields: names 1 to 4, Email1 at 5, phones and fax at 9 to 13,
                // DefaultEmailAddress at 15, Email2 and Email3 at 16 and 17, title and company at
                // 20 and 21, work address at 22 to 26, home address at 27 to 31.
                if (userExportType == 4)
                {
                    // Each group of fields sits in its own try. If a parent object such as
                    // NameInfo is null, reading its member throws, and the catch writes one empty
                    // quoted field per field the try would have written. That keeps the following
                    // columns where the target format expects them.
                    try
                    {
                        //first name
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.GivenName)
                                       + chQuote.ToString() + chComma.ToString();

                        //middle name
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.MiddleName)
                                       + chQuote.ToString() + chComma.ToString();

                        //last name
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Surname)
                                       + chQuote.ToString() + chComma.ToString();

                        //nickname
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Nickname)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        //empty first 
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        //empty middle 
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        //empty last 
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        //empty nick
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //email 1
                    try
                    {
                        // A null ElectronicAddresses or Email1 makes this member access throw, and
                        // the catch writes an empty field 5 instead.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.Email1.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Three empty quoted placeholders, fields 6 to 8, keep the home phone at field
                    // 9.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //home phone
                    try
                    {
                        // Telephones is read again in each phone block. A null Telephones
                        // therefore empties fields 9, 10, 12 and 13 one block at a time, while the
                        // fax at 11, read from ElectronicAddresses, can still be filled.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.HomeTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //business
                    try
                    {
                        // Field 10. Format 4 puts the home phone before the business phone, while
                        // formats 2 and 1 put the business phone first.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.BusinessTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //work fax
                    try
                    {
                        // Field 11. Unlike the phones around it, this comes from
                        // ElectronicAddresses.BusinessFax, so it shares its null parents with the
                        // e-mail fields rather than with the phones.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.BusinessFax.FaxNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //mobile
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.MobileTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //other phone
                    try
                    {
                        // Field 13. Only format 4 writes OtherTelephoneNumber.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.OtherTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Field 14 is left empty between the other phone and the default e-mail.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //default email
                    try
                    {
                        // Field 15. DefaultEmailAddress is read apart from Email1 to Email3. When
                        // it holds the same address as one of them, the row carries that address
                        // twice.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.DefaultEmailAddress.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //email 2
                    try
                    {
                        // Field 16. Email2 and Email3 sit in separate try blocks, so a null Email2
                        // leaves Email3 at 17 unaffected. Only formats 4 and 2 write Email2, and
                        // only format 4 writes Email3.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.Email2.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //email 3
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.Email3.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Fields 18 and 19 are left empty before the job title.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //job title, company
                    try
                    {
                        // Format 4 writes the title before the company, while format 3 writes the
                        // company first.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.Title)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.CompanyName)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Two empty fields, title and company, so the work address still starts at
                        // field 22.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //work address
                    try
                    {
                        // Formats 4 and 2 read WorkAddress.Address, while formats 3 and 1 read
                        // Street. In this format the state comes before the postal code.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Address)
                                       + chQuote.ToString() + chComma.ToString();
                        // Every line in a try block reads through the same parent objects. A null
                        // parent therefore throws at the first line, before anything is appended,
                        // and the catch's blank count matches. Because str is only reassigned once
                        // the whole right side is built, a throw inside one statement appends
                        // nothing for that statement. A throw after the first line would still
                        // keep the fields already appended and then add the full set of blanks, so
                        // new lines in a block should read through the same parent.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five empty fields, one per address part, so the home address still
                        // starts at field 27.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //home address
                    try
                    {
                        // Fields 27 to 31, read through HomeAddress, so a null WorkAddress above
                        // does not empty these.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Address)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five empty fields, one per address part, so fields 32 and 33 follow in
                        // place.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Fields 32 and 33 are left empty before the bare columns.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //skip rest
                    str = str + chComma.ToString();
                    // With the comma above, 21 bare commas close the row as unquoted empty
                    // columns, fields 34 to 54. Dropping any of them shortens the row below the 54
                    // fields this format needs.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    // Field 54, the last. Nothing from the contact is written past field 31 in
                    // format 4.
                    str = str + chComma.ToString();
                }
                else if (userExportType == 3)
                {
                    // Format 3 has 29 fields. The name order here is first, last, middle, display,
                    // nickname, which is not the order format 4 uses.
                    try
                    {
                        //first
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.GivenName)
                                       + chQuote.ToString() + chComma.ToString();

                        //last
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Surname)
                                       + chQuote.ToString() + chComma.ToString();

                        //middle
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.MiddleName)
                                       + chQuote.ToString() + chComma.ToString();

                        //display
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.DisplayName)
                                       + chQuote.ToString() + chComma.ToString();

                        //nickname
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Nickname)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five empty fields to match the five names in the try.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        // Only formats 2 and 3 write DisplayName. Format 1 has DisplayNamePrefix
                        // and Generation instead, and format 4 has none of these.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //email 
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.Email1.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //home address
                    try
                    {
                        // This format takes Street rather than the Address member used by formats
                        // 2 and 4, and puts PostalCode before StateOrProvince. Formats 1, 2 and 4
                        // put the state first.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Street)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        //country
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five blanks for street, city, postal code, state and country, so the
                        // home phone stays at field 12.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //home phone
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.HomeTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //home fax
                    try
                    {
                        // Field 13. Only format 3 writes HomeFax; the other formats take only
                        // BusinessFax.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.HomeFax.FaxNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //mobile
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.MobileTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Field 15 is left empty between the mobile and the work address.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //work address
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Street)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five blanks for fields 16 to 20, so the empty field 21 and the work
                        // phone at 22 stay in place.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Field 21 is left empty between the work address and the work phone.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //work phone
                    try
                    {
                        // Field 22. Format 3 reads Telephones in four separate blocks: home at 12,
                        // mobile at 14, this one, and the pager at 24. A null Telephones empties
                        // each of them separately.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.BusinessTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //work fax
                    try
                    {
                        // Field 23, read through ElectronicAddresses like the home fax at 13.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.BusinessFax.FaxNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //pager
                    try
                    {
                        // Only format 3 writes the pager, at field 24.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.PagerTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //company name, job title, department
                    try
                    {
                        // Fields 25 to 27, company first. A null ProfessionalInfo throws at
                        // CompanyName, and the catch supplies all three blanks.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.CompanyName)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.Title)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.DepartmentName)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Three empty fields for company, title and department.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // A single unquoted empty column, field 28, sits between the department and
                    // the notes.
                    str = str + chComma.ToString();

                    //note
                    try
                    {
                        // Notes is field 29, the last one in this format.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PersonalInfo.Notes)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // A blank notes field still ends with a comma, so a format 3 row has 29
                        // fields however many parent objects are null.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }
                }
                else if (userExportType == 2)
                {
                    // Format 2 has 33 fields: four names, Email1 and Email2 at 5 and 6, work and
                    // home phone at 8 and 9, work fax at 10, mobile at 12, home address at 13 to
                    // 17, work address at 18 to 22, then title, department and company at 23 to
                    // 25, and notes at 33.
                    try
                    {
                        //first
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.GivenName)
                                       + chQuote.ToString() + chComma.ToString();

                        //last
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Surname)
                                       + chQuote.ToString() + chComma.ToString();

                        //display
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.DisplayName)
                                       + chQuote.ToString() + chComma.ToString();

                        //nickname
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Nickname)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Four blanks, not five. Format 2 has no middle-name column, so its name
                        // block is first, last, display and nickname.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //email 1
                    try
                    {
                        // Field 5. Each e-mail has its own try, so a null Email1 empties field 5
                        // without touching Email2 at 6.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.Email1.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //email 2
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.Email2.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Field 7 is left empty between Email2 and the phones.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //work phone
                    //home phone
                    try
                    {
                        // Both phones share one try, so a null Telephones empties field 8 and
                        // field 9 together.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.BusinessTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                        // Field 9, right after the business phone at 8.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.HomeTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Two blanks for the business and home phone, so the work fax stays at
                        // field 10.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //work fax
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.BusinessFax.FaxNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Field 11 is left empty between the work fax and the mobile.
                    str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();

                    //mobile
                    try
                    {
                        // Field 12. Telephones is read here again, so a null Telephones empties
                        // fields 8, 9 and 12, while the work fax at 10 can still be filled.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.MobileTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //home address
                    try
                    {
                        // The home address comes before the work address in this format, the
                        // reverse of format 4.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Address)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five blanks keep the work address at fields 18 to 22.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //work address
                    try
                    {
                        // Like the home address above, this reads Address rather than Street, with
                        // the state before the postal code.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Address)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five blanks keep title, department and company at fields 23 to 25.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //job title
                    //department
                    //company
                    try
                    {
                        // The order here is title, department, company. Format 1 uses company,
                        // department, title, and format 3 uses company, title, department.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.Title)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.DepartmentName)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.CompanyName)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Three empty fields for title, department and company.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Seven unquoted empty columns, fields 26 to 32, come before notes at field
                    // 33.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    //notes
                    try
                    {
                        // Field 33, the last in format 2. PersonalInfo is read only here in this
                        // format.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PersonalInfo.Notes)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // A blank notes field keeps the row at 33 fields, still ending with a
                        // comma.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }
                }
                else if (userExportType == 1)
                {
                    // Format 1 has 78 fields, most of them left empty. Prefix, first, middle, last
                    // and Generation fill 1 to 5, company, department and title fill 6 to 8, the
                    // work address fills 9 to 15 and the home address 16 to 22.
                    try
                    {
                        //prefix
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.DisplayNamePrefix)
                                       + chQuote.ToString() + chComma.ToString();

                        //first
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.GivenName)
                                       + chQuote.ToString() + chComma.ToString();

                        //middle
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.MiddleName)
                                       + chQuote.ToString() + chComma.ToString();

                        //last
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Surname)
                                       + chQuote.ToString() + chComma.ToString();

                        //suffix
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.NameInfo.Generation)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Five empty fields for prefix, first, middle, last and Generation.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        // Only format 1 writes DisplayNamePrefix and Generation. A null NameInfo
                        // sends all five names to this catch together.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //company, department, job title
                    try
                    {
                        // Fields 6 to 8. A null ProfessionalInfo throws at CompanyName, and the
                        // catch supplies all three blanks.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.CompanyName)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.DepartmentName)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ProfessionalInfo.Title)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Three empty fields for company, department and title.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //work address
                    try
                    {
                        // The street and the city-to-country part sit in separate try blocks, and
                        // two bare empty columns, fields 10 and 11, lie between them.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Street)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // A blank work street at field 9. The two bare columns after this block
                        // are written whether or not it throws.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }
                    // These two unquoted empty columns sit between the work street and the work
                    // city. Removing them shifts every later field.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    // The work street has its own try above, so this catch writes four blanks, not
                    // five. A throw here leaves whatever street was written at field 9 in place.
                    try
                    {
                        // City at field 12, after the street at 9 and the bare columns at 10 and
                        // 11.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        // StateOrProvince at 13 before PostalCode at 14, the same order as formats
                        // 2 and 4.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.WorkAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Four empty fields, one each for city, state, postal code and country in
                        // the try above.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //home address
                    try
                    {
                        // Same layout as the work address: street at 16, two bare columns, then
                        // city to country at 19 to 22.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Street)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }
                    // Fields 17 and 18, written between the home street and the city-to-country
                    // block whatever either block does.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    // Fields 19 to 22. As with the work address, a throw here leaves the street at
                    // 16 in place, and the catch writes four blanks.
                    try
                    {
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.City)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.StateOrProvince)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.PostalCode)
                                       + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PhysicalAddresses.HomeAddress.Country)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // Four blanks to match city, state, postal code and country, so the eight
                        // bare columns stay at 23 to 30.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }
                    // Eight unquoted empty columns, fields 23 to 30, come before the work fax at
                    // field 31.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    //work fax
                    try
                    {
                        // In this format the fax comes before the business phone, at fields 31 and
                        // 32, which is the reverse of the other formats.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.BusinessFax.FaxNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // A blank fax at 31 keeps the business phone at 32.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    //work phone
                    try
                    {
                        // Field 32. Telephones is read again for the home phone at 38 and the
                        // mobile at 41, each in its own try.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.BusinessTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Five unquoted empty columns, fields 33 to 37, then the home phone at 38.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    //home 
                    try
                    {
                        // Field 38, after the five bare columns at 33 to 37.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.HomeTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Two empty columns, 39 and 40, then the mobile at 41.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    //mobile
                    try
                    {
                        // Field 41, the last phone in this format. The seven bare columns after it
                        // lead to the table value at 49.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.Telephones.MobileTelephoneNumber)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Seven empty columns, 42 to 48, come before the first table value.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    // This field and those written from App.Strings.StringTable below are not
                    // taken from the contact. They land at fields 49, 50, 53, 59 and 60 of every
                    // format 1 row.
                    str = str + chQuote.ToString()
                                   + App.Strings.StringTable.aj()
                                   + chQuote.ToString() + chComma.ToString();
                    // The same table value is written here at field 50 and again at field 53, with
                    // two bare empty columns between them.
                    str = str + chQuote.ToString()
                                   + App.Strings.StringTable.StringAt669()
                                   + chQuote.ToString() + chComma.ToString();
                    // Fields 51 and 52 are left empty.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    // Fields 50 and 53 come from the same call, so changing what it returns
                    // changes both columns. Like the other table values, it goes between the
                    // quotes as returned, without passing through CsvText.
                    str = str + chQuote.ToString()
                                   + App.Strings.StringTable.StringAt669()
                                   + chQuote.ToString() + chComma.ToString();
                    // Fields 54 to 57 are left empty, and Email1 follows at 58.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    //email 1
                    try
                    {
                        // Field 58. Format 1 writes Email1 only and has no column for Email2,
                        // Email3 or the default address.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.ElectronicAddresses.Email1.EmailAddress)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // A blank at 58 keeps the table values at 59 and 60 in place.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Field 59 follows Email1 at field 58, and field 60 repeats the call used at
                    // field 49.
                    str = str + chQuote.ToString()
                                   + App.Strings.StringTable.StringAt670()
                                   + chQuote.ToString() + chComma.ToString();
                    // Field 60 repeats the value from field 49. This call is outside any inner
                    // try, so a throw here goes to the outer catch and the row ends after field
                    // 59.
                    str = str + chQuote.ToString()
                                   + App.Strings.StringTable.aj()
                                   + chQuote.ToString() + chComma.ToString();

                    // Six empty columns, 61 to 66, come before gender at 67.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    //gender
                    try
                    {
                        // String concatenation writes Gender in its string form, whatever its
                        // type.
                        str = str + chQuote.ToString()
                                       + mapiContact.PersonalInfo.Gender
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // A null PersonalInfo lands here. PersonalInfo is read again for notes at
                        // field 78, so the same null empties both gender and notes.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }

                    // Ten empty columns, 68 to 77, come before notes at 78.
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();
                    str = str + chComma.ToString();

                    //notes
                    try
                    {
                        // Notes is the last field, and like the others it ends with a comma.
                        str = str + chQuote.ToString()
                                       + CsvText(mapiContact.PersonalInfo.Notes)
                                       + chQuote.ToString() + chComma.ToString();
                    }
                    catch
                    {
                        // A blank notes field keeps the row at 78 fields, each ending in a comma.
                        str = str + chQuote.ToString() + chQuote.ToString() + chComma.ToString();
                    }
                }
            }
            catch
            { }
            // If something outside the inner try blocks throws, whatever was built so far is
            // returned as the row.
            return str;
        }
    }
}
