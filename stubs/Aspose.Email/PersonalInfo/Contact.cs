// Replacement for Aspose.Email's PersonalInfo.Contact (a mailbox as the Exchange client lists it)
// with the members this program reads. A plain data holder.
using System.Collections.Generic;

namespace Aspose.Email.PersonalInfo
{
    /// <summary>A mailbox entry: its display name and its addresses.</summary>
    public class Contact
    {
        public Contact(string displayName, params MailAddress[] addresses)
        {
            DisplayName = displayName;
            if (addresses != null) EmailAddresses.AddRange(addresses);
        }

        public string DisplayName { get; set; }

        /// <summary>The mailbox's addresses, the primary one first.</summary>
        public List<MailAddress> EmailAddresses { get; } = new List<MailAddress>();
    }
}
