// Replacement for Aspose.Email's MailAddress and MailAddressCollection with the members this
// program calls, over MimeKit (address parsing).
using System.Collections.Generic;
using System.Linq;

namespace Aspose.Email
{
    /// <summary>One mailbox: an address and an optional display name.</summary>
    public class MailAddress
    {
        public MailAddress(string address, string displayName)
        {
            Address = address ?? string.Empty;
            DisplayName = displayName ?? string.Empty;
        }

        public string Address { get; set; }

        public string DisplayName { get; set; }

        /// <summary>The local part of the address (before the '@').</summary>
        public string User
        {
            get
            {
                int at = Address.LastIndexOf('@');
                return at < 0 ? Address : Address.Substring(0, at);
            }
        }

        /// <summary>"Name &lt;address&gt;" when there is a display name, else the bare address.</summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(DisplayName) || DisplayName == Address)
                return Address;
            if (Address.Length == 0)
                return DisplayName;
            return DisplayName + " <" + Address + ">";
        }

        internal MimeKit.MailboxAddress ToMailbox()
        {
            try { return new MimeKit.MailboxAddress(DisplayName, Address); }
            catch { return null; }
        }

        internal static MailAddress FromMailbox(MimeKit.MailboxAddress mailbox)
        {
            return new MailAddress(mailbox.Address, mailbox.Name);
        }
    }

    /// <summary>An ordered list of addresses (To, CC, Bcc, Reply-To).</summary>
    public class MailAddressCollection : List<MailAddress>
    {
        public MailAddressCollection() { }

        /// <summary>A single address used where a collection is expected.</summary>
        public static implicit operator MailAddressCollection(MailAddress address)
        {
            var c = new MailAddressCollection();
            if (address != null) c.Add(address);
            return c;
        }

        /// <summary>The addresses joined with "; ".</summary>
        public override string ToString()
        {
            return string.Join("; ", this.Select(a => a.ToString()));
        }

        internal void AddFrom(MimeKit.InternetAddressList list)
        {
            foreach (var item in list)
            {
                if (item is MimeKit.MailboxAddress mb)
                {
                    Add(MailAddress.FromMailbox(mb));
                }
                else if (item is MimeKit.GroupAddress group)
                {
                    // A group's members are listed one by one; an empty group
                    // ("undisclosed-recipients:;") is kept under its name so that it stays visible.
                    if (group.Members.Count == 0)
                        Add(new MailAddress(string.Empty, group.Name));
                    else
                        foreach (var member in group.Members.Mailboxes)
                            Add(MailAddress.FromMailbox(member));
                }
            }
        }

        internal void CopyTo(MimeKit.InternetAddressList list)
        {
            foreach (var a in this)
            {
                if (a.Address.Length == 0)
                {
                    if (a.DisplayName.Length > 0) list.Add(new MimeKit.GroupAddress(a.DisplayName));
                    continue;
                }
                var mb = a.ToMailbox();
                if (mb != null) list.Add(mb);
            }
        }
    }
}
