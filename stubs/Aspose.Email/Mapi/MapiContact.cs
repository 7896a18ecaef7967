// Replacement for Aspose.Email's MapiContact (with its name, address, telephone, professional and
// personal property sets), MapiElectronicAddress and ContactSaveFormat, with the members this program
// reads. FromVCard reads a vCard (2.1, 3.0 or 4.0) and Save writes one (3.0); the exporters read the
// property sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Aspose.Email.Mapi
{
    /// <summary>An e-mail or fax address of a contact, or the organizer of an appointment.</summary>
    public class MapiElectronicAddress
    {
        public MapiElectronicAddress() { }

        /// <summary>The original display name is not kept: nothing reads it.</summary>
        public MapiElectronicAddress(string displayName, string emailAddress, string originalDisplayName)
        {
            DisplayName = displayName;
            EmailAddress = emailAddress;
        }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>The transport, "SMTP" for Internet mail.</summary>
        public string AddressType { get; set; } = "SMTP";

        public string FaxNumber { get; set; }
    }

    /// <summary>A person's contact card.</summary>
    public class MapiContact
    {
        public MapiContact() { }

        public MapiContactNamePropertySet NameInfo { get; set; } = new MapiContactNamePropertySet();

        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; set; } = new MapiContactElectronicAddressPropertySet();

        public MapiContactTelephonePropertySet Telephones { get; set; } = new MapiContactTelephonePropertySet();

        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; set; } = new MapiContactPhysicalAddressPropertySet();

        public MapiContactProfessionalPropertySet ProfessionalInfo { get; set; } = new MapiContactProfessionalPropertySet();

        public MapiContactPersonalInfoPropertySet PersonalInfo { get; set; } = new MapiContactPersonalInfoPropertySet();

        public string[] Categories { get; set; }

        /// <summary>The notes as plain text.</summary>
        public string Body { get; set; } = string.Empty;

        /// <summary>The notes as HTML, when the card has them so.</summary>
        public string BodyHtml { get; set; } = string.Empty;

        public BodyContentType BodyType => string.IsNullOrEmpty(BodyHtml) ? BodyContentType.PlainText : BodyContentType.Html;

        /// <summary>
        /// Reads the first card of a vCard text: names, up to three e-mail addresses, telephone and
        /// fax numbers by their types, work, home and other addresses, company, title, web page and
        /// notes.
        /// </summary>
        public static MapiContact FromVCard(Stream stream)
        {
            var contact = new MapiContact();
            var emails = new List<string>();
            bool inCard = false, found = false;
            foreach (ContentLine line in ContentLine.Read(stream))
            {
                if (line.Name == "BEGIN" && line.Value.Trim().Equals("VCARD", StringComparison.OrdinalIgnoreCase)) { inCard = found = true; continue; }
                if (line.Name == "END" && inCard) break;
                if (!inCard) continue;
                HashSet<string> types = line.Types;
                string[] p = line.Parts;
                string Part(int i) => i < p.Length && p[i].Length > 0 ? p[i] : null;
                switch (line.Name)
                {
                    case "FN": contact.NameInfo.DisplayName = line.Value; break;
                    case "N":
                        contact.NameInfo.Surname = Part(0);
                        contact.NameInfo.GivenName = Part(1);
                        contact.NameInfo.MiddleName = Part(2);
                        contact.NameInfo.DisplayNamePrefix = Part(3);
                        contact.NameInfo.Generation = Part(4);
                        break;
                    case "NICKNAME": contact.NameInfo.Nickname = line.Value; break;
                    case "EMAIL": emails.Add(line.Value.Trim()); break;
                    case "ORG":
                        contact.ProfessionalInfo.CompanyName = Part(0);
                        contact.ProfessionalInfo.DepartmentName = Part(1);
                        break;
                    case "TITLE": contact.ProfessionalInfo.Title = line.Value; break;
                    case "ROLE": contact.ProfessionalInfo.Profession = line.Value; break;
                    case "URL": contact.PersonalInfo.BusinessHomePage = line.Value; break;
                    case "NOTE": contact.Body = contact.PersonalInfo.Notes = line.Value; break;
                    case "CATEGORIES": contact.Categories = line.Value.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray(); break;
                    case "ADR":
                        MapiContactPhysicalAddress address = types.Contains("WORK") ? contact.PhysicalAddresses.WorkAddress :
                            types.Contains("HOME") ? contact.PhysicalAddresses.HomeAddress : contact.PhysicalAddresses.OtherAddress;
                        address.Street = string.Join("\r\n", new[] { Part(1), Part(2) }.Where(x => x != null));
                        address.City = Part(3);
                        address.StateOrProvince = Part(4);
                        address.PostalCode = Part(5);
                        address.Country = Part(6);
                        break;
                    case "TEL":
                        string number = line.Value.Trim();
                        MapiContactTelephonePropertySet t = contact.Telephones;
                        if (types.Contains("FAX"))
                        {
                            var fax = new MapiElectronicAddress { FaxNumber = number, AddressType = "FAX" };
                            if (types.Contains("HOME")) contact.ElectronicAddresses.HomeFax = fax; else contact.ElectronicAddresses.BusinessFax = fax;
                        }
                        else if (types.Contains("CELL")) t.MobileTelephoneNumber = number;
                        else if (types.Contains("PAGER")) t.PagerTelephoneNumber = number;
                        else if (types.Contains("HOME")) { if (t.HomeTelephoneNumber == null) t.HomeTelephoneNumber = number; else t.Home2TelephoneNumber = number; }
                        else if (types.Contains("WORK")) { if (t.BusinessTelephoneNumber == null) t.BusinessTelephoneNumber = number; else t.Business2TelephoneNumber = number; }
                        else t.OtherTelephoneNumber = number;
                        break;
                }
            }
            if (!found) throw new InvalidDataException("The text holds no vCard.");
            MapiContactNamePropertySet name = contact.NameInfo;
            if (string.IsNullOrEmpty(name.DisplayName))
                name.DisplayName = string.Join(" ", new[] { name.GivenName, name.MiddleName, name.Surname }.Where(x => !string.IsNullOrEmpty(x)));
            name.FileUnder = string.IsNullOrEmpty(name.Surname) ? name.DisplayName : name.Surname + (string.IsNullOrEmpty(name.GivenName) ? string.Empty : ", " + name.GivenName);
            MapiElectronicAddress[] slots = emails.Take(3).Select(e => new MapiElectronicAddress(name.DisplayName + " (" + e + ")", e, e)).ToArray();
            contact.ElectronicAddresses.Email1 = slots.ElementAtOrDefault(0);
            contact.ElectronicAddresses.Email2 = slots.ElementAtOrDefault(1);
            contact.ElectronicAddresses.Email3 = slots.ElementAtOrDefault(2);
            return contact;
        }

        /// <summary>Writes the contact as a vCard 3.0 file, replacing it.</summary>
        public void Save(string fileName, ContactSaveFormat format)
        {
            // The format argument is ignored and a vCard 3.0 text is always written, whereas
            // Aspose.Email's MapiContact.Save also writes an MSG file when given
            // ContactSaveFormat.Msg.
            File.WriteAllText(fileName, ToVCard(), new UTF8Encoding(false));
        }

        /// <summary>The contact as a vCard 3.0 text (also what the EWS stand-in keeps of a contact).</summary>
        internal string ToVCard()
        {
            MapiContactNamePropertySet n = NameInfo;
            var lines = new List<string> { "BEGIN:VCARD", "VERSION:3.0", "FN:" + ContentLine.Escape(n.DisplayName) };
            lines.Add("N:" + string.Join(";", new[] { n.Surname, n.GivenName, n.MiddleName, n.DisplayNamePrefix, n.Generation }.Select(ContentLine.Escape)));
            if (!string.IsNullOrEmpty(n.Nickname)) lines.Add("NICKNAME:" + ContentLine.Escape(n.Nickname));
            if (!string.IsNullOrEmpty(ProfessionalInfo.CompanyName) || !string.IsNullOrEmpty(ProfessionalInfo.DepartmentName))
                lines.Add("ORG:" + ContentLine.Escape(ProfessionalInfo.CompanyName) + ";" + ContentLine.Escape(ProfessionalInfo.DepartmentName));
            if (!string.IsNullOrEmpty(ProfessionalInfo.Title)) lines.Add("TITLE:" + ContentLine.Escape(ProfessionalInfo.Title));
            foreach (MapiElectronicAddress e in new[] { ElectronicAddresses.Email1, ElectronicAddresses.Email2, ElectronicAddresses.Email3 })
                if (!string.IsNullOrEmpty(e?.EmailAddress)) lines.Add("EMAIL;TYPE=INTERNET:" + e.EmailAddress);
            void Tel(string type, string number)
            {
                if (!string.IsNullOrEmpty(number)) lines.Add("TEL;TYPE=" + type + ":" + number);
            }
            Tel("WORK,VOICE", Telephones.BusinessTelephoneNumber);
            Tel("WORK,VOICE", Telephones.Business2TelephoneNumber);
            Tel("HOME,VOICE", Telephones.HomeTelephoneNumber);
            Tel("HOME,VOICE", Telephones.Home2TelephoneNumber);
            Tel("CELL", Telephones.MobileTelephoneNumber);
            Tel("PAGER", Telephones.PagerTelephoneNumber);
            Tel("VOICE", Telephones.OtherTelephoneNumber);
            Tel("WORK,FAX", ElectronicAddresses.BusinessFax?.FaxNumber);
            Tel("HOME,FAX", ElectronicAddresses.HomeFax?.FaxNumber);
            foreach (var a in new[] { ("WORK", PhysicalAddresses.WorkAddress), ("HOME", PhysicalAddresses.HomeAddress), ("POSTAL", PhysicalAddresses.OtherAddress) })
                if (!string.IsNullOrEmpty(a.Item2.Address))
                    lines.Add("ADR;TYPE=" + a.Item1 + ":;;" + string.Join(";", new[] { a.Item2.Street, a.Item2.City, a.Item2.StateOrProvince, a.Item2.PostalCode, a.Item2.Country }.Select(ContentLine.Escape)));
            if (!string.IsNullOrEmpty(PersonalInfo.BusinessHomePage)) lines.Add("URL:" + PersonalInfo.BusinessHomePage);
            if (Categories != null && Categories.Length > 0) lines.Add("CATEGORIES:" + string.Join(",", Categories.Select(ContentLine.Escape)));
            if (!string.IsNullOrEmpty(Body)) lines.Add("NOTE:" + ContentLine.Escape(Body));
            lines.Add("END:VCARD");
            var sb = new StringBuilder();
            foreach (string line in lines) ContentLine.Fold(sb, line);
            return sb.ToString();
        }
    }

    /// <summary>The formats MapiContact.Save writes.</summary>
    public enum ContactSaveFormat
    {
        VCard
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Generation { get; set; }
        public string Initials { get; set; }
        public string Nickname { get; set; }
        public string FileUnder { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiElectronicAddress Email1 { get; set; }
        public MapiElectronicAddress Email2 { get; set; }
        public MapiElectronicAddress Email3 { get; set; }
        public MapiElectronicAddress BusinessFax { get; set; } = new MapiElectronicAddress();
        public MapiElectronicAddress HomeFax { get; set; } = new MapiElectronicAddress();

        /// <summary>The first of Email1, Email2, Email3 that has an address, or null.</summary>
        public MapiElectronicAddress DefaultEmailAddress
        {
            get
            {
                foreach (var e in new[] { Email1, Email2, Email3 })
                    if (e != null && !string.IsNullOrEmpty(e.EmailAddress)) return e;
                return null;
            }
        }
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerTelephoneNumber { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; set; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress HomeAddress { get; set; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress OtherAddress { get; set; } = new MapiContactPhysicalAddress();
    }

    public class MapiContactPhysicalAddress
    {
        private string address;

        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }

        /// <summary>
        /// The whole postal address; unless set, made of the parts: street, then
        /// "city state postal code", then country, one per line.
        /// </summary>
        public string Address
        {
            get
            {
                if (address != null) return address;
                string cityLine = string.Join(" ", new[] { City, StateOrProvince, PostalCode }
                    .Where(s => !string.IsNullOrEmpty(s)));
                return string.Join("\r\n", new[] { Street, cityLine, Country }.Where(s => !string.IsNullOrEmpty(s)));
            }
            set { address = value; }
        }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; set; }
        public string DepartmentName { get; set; }
        public string Title { get; set; }
        public string Profession { get; set; }
        public string OfficeLocation { get; set; }
        public string ManagerName { get; set; }
        public string Assistant { get; set; }
    }

    /// <summary>A card's gender; no card read here gives one, so it stays Unspecified.</summary>
    public enum MapiContactGender
    {
        Unspecified
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public MapiContactGender Gender { get; set; }
        public string Notes { get; set; }
        public string[] Children { get; set; }
        public string SpouseName { get; set; }
        public string BusinessHomePage { get; set; }
        public string InstantMessagingAddress { get; set; }
    }
}
