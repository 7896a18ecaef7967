// Replacement for Aspose.Email's MapiContact (with its name, address, telephone, professional and
// personal property sets) and MapiElectronicAddress, with the members this program reads. Plain
// data holders: the conversion fills them from the store and the exporters read them.
using System;
using System.Linq;

namespace Aspose.Email.Mapi
{
    /// <summary>An e-mail or fax address of a contact, or the organizer of an appointment.</summary>
    public class MapiElectronicAddress
    {
        public MapiElectronicAddress() { }

        public MapiElectronicAddress(string displayName, string emailAddress, string originalDisplayName)
        {
            DisplayName = displayName;
            EmailAddress = emailAddress;
            OriginalDisplayName = originalDisplayName;
        }

        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>The transport, "SMTP" for Internet mail.</summary>
        public string AddressType { get; set; } = "SMTP";

        public string OriginalDisplayName { get; set; }

        public string FaxNumber { get; set; }
    }

    /// <summary>A person's contact card.</summary>
    public class MapiContact : IDisposable
    {
        public MapiContact() { }

        public MapiContactNamePropertySet NameInfo { get; set; } = new MapiContactNamePropertySet();

        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; set; } = new MapiContactElectronicAddressPropertySet();

        public MapiContactTelephonePropertySet Telephones { get; set; } = new MapiContactTelephonePropertySet();

        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; set; } = new MapiContactPhysicalAddressPropertySet();

        public MapiContactProfessionalPropertySet ProfessionalInfo { get; set; } = new MapiContactProfessionalPropertySet();

        public MapiContactPersonalInfoPropertySet PersonalInfo { get; set; } = new MapiContactPersonalInfoPropertySet();

        public string[] Categories { get; set; }

        public string Subject { get; set; }

        /// <summary>The notes as plain text.</summary>
        public string Body { get; set; } = string.Empty;

        /// <summary>The notes as HTML, when the card has them so.</summary>
        public string BodyHtml { get; set; } = string.Empty;

        public BodyContentType BodyType => string.IsNullOrEmpty(BodyHtml) ? BodyContentType.PlainText : BodyContentType.Html;

        public void Dispose() { }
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
        public MapiElectronicAddress BusinessFax { get; set; }
        public MapiElectronicAddress HomeFax { get; set; }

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

    public enum MapiContactGender
    {
        Unspecified,
        Female,
        Male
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
