/*
 * Converts one MAPI contact into a Microsoft Graph contact and posts it to the target mailbox
 * through the shared Constants.graphClientTarget client, either into the default contacts
 * collection or into the contact folder given by contactFolderId. Each source field is read inside
 * its own guard, so a missing value or an exception while reading it leaves a
 * StringTable.DefaultText value or an empty list instead of stopping the conversion. The post goes
 * through Users[targetUserId] when ImpersonateUsersCheckBox is checked and through Me otherwise,
 * and the same checkbox picks which token renewal runs. A failed post is reported through
 * SetStatusText with statusFlag passed along, and it is retried once only when the error text
 * matches one of the strings in IsTokenError and the renewal succeeds. The result is the created
 * Graph contact, or null when no post succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using Microsoft.Graph.Models;
using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        //
        #region Functions
        //
        /// <summary>
        /// converts an Outlook contact into a Graph contact and creates it in the target mailbox, either in the default contacts or in the given contact folder
        /// </summary>
        /// <param name="item"></param>
        /// <param name="contactFolderId"></param>
        /// <param name="useDefaultFolder"></param>
        /// <param name="targetAccount"></param>
        /// <param name="statusFlag"></param>
        /// <param name="targetUserId"></param>
        /// <returns></returns>
        //
        private async Task<Microsoft.Graph.Models.Contact> CreateTargetContactAsync(Aspose.Email.Mapi.MapiContact item, string contactFolderId, bool useDefaultFolder, string targetAccount, bool statusFlag, string targetUserId)
        {
            // The list starts empty and each of the three MAPI email slots that is not null adds
            // one entry, in slot order, so Graph receives zero to three addresses; a slot that is
            // null adds nothing.
            var emailAddresses = new List<EmailAddress>();

            // A slot that exists always yields an entry, even if both of its parts fall back to
            // DefaultText, because the address and the name are filled separately and neither
            // check removes the slot.
            if (item.ElectronicAddresses.Email1 != null)
            {
                var email1 = new EmailAddress();
                try
                {
                    // The address text is copied only when AddressType is non-empty, so a slot
                    // whose AddressType is null or empty gets DefaultText as its address even if
                    // its EmailAddress holds a value.
                    if (item.ElectronicAddresses.Email1.AddressType != null && item.ElectronicAddresses.Email1.AddressType.Length > 0)
                    {
                        email1.Address = item.ElectronicAddresses.Email1.EmailAddress;
                    }
                    else
                    {
                        email1.Address = StringTable.DefaultText();
                    }
                }
                catch (Exception)
                {
                    // An exception while reading the type or address leaves DefaultText as the
                    // address, and the name is still read below.
                    email1.Address = StringTable.DefaultText();
                }
                // The display name has its own guard, so an exception while reading the address
                // does not affect the name, and the reverse also holds.
                try
                {
                    if (item.ElectronicAddresses.Email1.DisplayName != null && item.ElectronicAddresses.Email1.DisplayName.Length > 0)
                    {
                        email1.Name = item.ElectronicAddresses.Email1.DisplayName;
                    }
                    else
                    {
                        email1.Name = StringTable.DefaultText();
                    }
                }
                catch (Exception)
                {
                    email1.Name = StringTable.DefaultText();
                }
                // The entry is added after both parts are set, so it never goes into the list half
                // filled.
                emailAddresses.Add(email1);
            }

            // The second slot follows exactly the rules of the first: the address needs a
            // non-empty AddressType, the name needs a non-empty DisplayName, and either part falls
            // back to DefaultText.
            if (item.ElectronicAddresses.Email2 != null)
            {
                var email2 = new EmailAddress();
                try
                {
                    if (item.ElectronicAddresses.Email2.AddressType != null && item.ElectronicAddresses.Email2.AddressType.Length > 0)
                    {
                        email2.Address = item.ElectronicAddresses.Email2.EmailAddress;
                    }
                    else
                    {
                        email2.Address = StringTable.DefaultText();
                    }
                }
                catch (Exception)
                {
                    email2.Address = StringTable.DefaultText();
                }
                try
                {
                    if (item.ElectronicAddresses.Email2.DisplayName != null && item.ElectronicAddresses.Email2.DisplayName.Length > 0)
                    {
                        email2.Name = item.ElectronicAddresses.Email2.DisplayName;
                    }
                    else
                    {
                        email2.Name = StringTable.DefaultText();
                    }
                }
                catch (Exception)
                {
                    email2.Name = StringTable.DefaultText();
                }
                emailAddresses.Add(email2);
            }

            // The third slot follows the same rules; for example, if only Email1 and Email3 exist,
            // the list holds two entries, first Email1 and then Email3.
            if (item.ElectronicAddresses.Email3 != null)
            {
                var email3 = new EmailAddress();
                try
                {
                    if (item.ElectronicAddresses.Email3.AddressType != null && item.ElectronicAddresses.Email3.AddressType.Length > 0)
                    {
                        email3.Address = item.ElectronicAddresses.Email3.EmailAddress;
                    }
                    else
                    {
                        email3.Address = StringTable.DefaultText();
                    }
                }
                catch (Exception)
                {
                    email3.Address = StringTable.DefaultText();
                }
                try
                {
                    if (item.ElectronicAddresses.Email3.DisplayName != null && item.ElectronicAddresses.Email3.DisplayName.Length > 0)
                    {
                        email3.Name = item.ElectronicAddresses.Email3.DisplayName;
                    }
                    else
                    {
                        email3.Name = StringTable.DefaultText();
                    }
                }
                catch (Exception)
                {
                    email3.Name = StringTable.DefaultText();
                }
                emailAddresses.Add(email3);
            }

            // The name parts start at DefaultText and are replaced only by a non-empty source
            // value, so an empty string from the source never overwrites the default.
            String LastName = StringTable.DefaultText();
            String MiddleName = StringTable.DefaultText();
            String FirstName = StringTable.DefaultText();
            //
            try
            {
                // Each name field has its own try, so an exception from one (for instance a
                // NullReferenceException when NameInfo is null) keeps only that field at its
                // default while the later fields are still read.
                if (item.NameInfo.GivenName != null && item.NameInfo.GivenName.Length > 0)
                {
                    FirstName = item.NameInfo.GivenName;
                }
            }
            catch (Exception) { }

            try
            {
                if (item.NameInfo.MiddleName != null && item.NameInfo.MiddleName.Length > 0)
                {
                    MiddleName = item.NameInfo.MiddleName;
                }
            }
            catch (Exception) { }

            try
            {
                if (item.NameInfo.Surname != null && item.NameInfo.Surname.Length > 0)
                {
                    LastName = item.NameInfo.Surname;
                }
            }
            catch (Exception) { }

            // Generation, display name, file-under, initials and nickname follow the same rule as
            // the name parts: default first, replaced only when the source value is non-empty.
            String Generation = StringTable.DefaultText();
            try
            {
                if (item.NameInfo.Generation != null && item.NameInfo.Generation.Length > 0)
                {
                    Generation = item.NameInfo.Generation;
                }
            }
            catch (Exception) { }

            String DisplayName = StringTable.DefaultText();
            try
            {
                if (item.NameInfo.DisplayName != null && item.NameInfo.DisplayName.Length > 0)
                {
                    DisplayName = item.NameInfo.DisplayName;
                }
            }
            catch (Exception) { }

            // The MAPI file-under value becomes the Graph contact's FileAs property.
            String FileUnder = StringTable.DefaultText();
            try
            {
                if (item.NameInfo.FileUnder != null && item.NameInfo.FileUnder.Length > 0)
                {
                    FileUnder = item.NameInfo.FileUnder;
                }
            }
            catch (Exception) { }

            String Initials = StringTable.DefaultText();
            try
            {
                if (item.NameInfo.Initials != null && item.NameInfo.Initials.Length > 0)
                {
                    Initials = item.NameInfo.Initials;
                }
            }
            catch (Exception) { }

            String Nickname = StringTable.DefaultText();
            try
            {
                if (item.NameInfo.Nickname != null && item.NameInfo.Nickname.Length > 0)
                {
                    Nickname = item.NameInfo.Nickname;
                }
            }
            catch (Exception) { }

            // Home numbers are gathered in the order home, then home 2, and only non-empty ones
            // are added, so the list holds zero, one or two entries; with only Home2 set it holds
            // that single number.
            var hPhoneNumbers = new List<string>();
            try
            {
                if (item.Telephones.HomeTelephoneNumber != null && item.Telephones.HomeTelephoneNumber.Length > 0)
                {
                    hPhoneNumbers.Add(item.Telephones.HomeTelephoneNumber);
                }
            }
            catch (Exception) { }
            // Home 2 is read in its own try, so an exception on the first home number does not
            // stop this one from being added.
            try
            {
                if (item.Telephones.Home2TelephoneNumber != null && item.Telephones.Home2TelephoneNumber.Length > 0)
                {
                    hPhoneNumbers.Add(item.Telephones.Home2TelephoneNumber);
                }
            }
            catch (Exception) { }

            // Business numbers follow the same pattern as the home numbers, business first and
            // business 2 second, and they go to Graph's BusinessPhones list.
            var bPhoneNumbers = new List<string>();
            try
            {
                if (item.Telephones.BusinessTelephoneNumber != null && item.Telephones.BusinessTelephoneNumber.Length > 0)
                {
                    bPhoneNumbers.Add(item.Telephones.BusinessTelephoneNumber);
                }
            }
            catch (Exception) { }

            try
            {
                if (item.Telephones.Business2TelephoneNumber != null && item.Telephones.Business2TelephoneNumber.Length > 0)
                {
                    bPhoneNumbers.Add(item.Telephones.Business2TelephoneNumber);
                }
            }
            catch (Exception) { }

            // Graph takes a single mobile number as a string, so it uses the default-then-replace
            // rule instead of a list.
            String MobilePhone = StringTable.DefaultText();
            try
            {
                if (item.Telephones.MobileTelephoneNumber != null && item.Telephones.MobileTelephoneNumber.Length > 0)
                {
                    MobilePhone = item.Telephones.MobileTelephoneNumber;
                }
            }
            catch (Exception) { }


            // The address object is created even when the source work address is null, so Graph
            // always receives an address object, possibly with no part set.
            var workAddress = new PhysicalAddress();
            if (item.PhysicalAddresses.WorkAddress != null)
            {
                // One try covers all five parts, read in the order street, city, country, state,
                // postal code; if reading one throws, the parts already copied stay and the later
                // ones stay unset.
                try
                {
                    if (item.PhysicalAddresses.WorkAddress.Street != null && item.PhysicalAddresses.WorkAddress.Street.Length > 0)
                    {
                        workAddress.Street = item.PhysicalAddresses.WorkAddress.Street;
                    }

                    if (item.PhysicalAddresses.WorkAddress.City != null && item.PhysicalAddresses.WorkAddress.City.Length > 0)
                    {
                        workAddress.City = item.PhysicalAddresses.WorkAddress.City;
                    }

                    // The MAPI Country value maps to Graph's CountryOrRegion, and StateOrProvince
                    // maps to State below.
                    if (item.PhysicalAddresses.WorkAddress.Country != null && item.PhysicalAddresses.WorkAddress.Country.Length > 0)
                    {
                        workAddress.CountryOrRegion = item.PhysicalAddresses.WorkAddress.Country;
                    }

                    if (item.PhysicalAddresses.WorkAddress.StateOrProvince != null && item.PhysicalAddresses.WorkAddress.StateOrProvince.Length > 0)
                    {
                        workAddress.State = item.PhysicalAddresses.WorkAddress.StateOrProvince;
                    }

                    if (item.PhysicalAddresses.WorkAddress.PostalCode != null && item.PhysicalAddresses.WorkAddress.PostalCode.Length > 0)
                    {
                        workAddress.PostalCode = item.PhysicalAddresses.WorkAddress.PostalCode;
                    }
                }
                catch (Exception) { }
            }

            // The home address is built by the same rules as the work address: always created,
            // each part copied only when non-empty, one try for all parts.
            var homeAddress = new PhysicalAddress();
            if (item.PhysicalAddresses.HomeAddress != null)
            {
                try
                {
                    if (item.PhysicalAddresses.HomeAddress.Street != null && item.PhysicalAddresses.HomeAddress.Street.Length > 0)
                    {
                        homeAddress.Street = item.PhysicalAddresses.HomeAddress.Street;
                    }

                    if (item.PhysicalAddresses.HomeAddress.City != null && item.PhysicalAddresses.HomeAddress.City.Length > 0)
                    {
                        homeAddress.City = item.PhysicalAddresses.HomeAddress.City;
                    }

                    if (item.PhysicalAddresses.HomeAddress.Country != null && item.PhysicalAddresses.HomeAddress.Country.Length > 0)
                    {
                        homeAddress.CountryOrRegion = item.PhysicalAddresses.HomeAddress.Country;
                    }

                    if (item.PhysicalAddresses.HomeAddress.StateOrProvince != null && item.PhysicalAddresses.HomeAddress.StateOrProvince.Length > 0)
                    {
                        homeAddress.State = item.PhysicalAddresses.HomeAddress.StateOrProvince;
                    }

                    if (item.PhysicalAddresses.HomeAddress.PostalCode != null && item.PhysicalAddresses.HomeAddress.PostalCode.Length > 0)
                    {
                        homeAddress.PostalCode = item.PhysicalAddresses.HomeAddress.PostalCode;
                    }
                }
                catch (Exception) { }
            }

            // The other address follows the same rules and goes to Graph's OtherAddress.
            var otherAddress = new PhysicalAddress();
            if (item.PhysicalAddresses.OtherAddress != null)
            {
                try
                {
                    if (item.PhysicalAddresses.OtherAddress.Street != null && item.PhysicalAddresses.OtherAddress.Street.Length > 0)
                    {
                        otherAddress.Street = item.PhysicalAddresses.OtherAddress.Street;
                    }

                    if (item.PhysicalAddresses.OtherAddress.City != null && item.PhysicalAddresses.OtherAddress.City.Length > 0)
                    {
                        otherAddress.City = item.PhysicalAddresses.OtherAddress.City;
                    }

                    if (item.PhysicalAddresses.OtherAddress.Country != null && item.PhysicalAddresses.OtherAddress.Country.Length > 0)
                    {
                        otherAddress.CountryOrRegion = item.PhysicalAddresses.OtherAddress.Country;
                    }

                    if (item.PhysicalAddresses.OtherAddress.StateOrProvince != null && item.PhysicalAddresses.OtherAddress.StateOrProvince.Length > 0)
                    {
                        otherAddress.State = item.PhysicalAddresses.OtherAddress.StateOrProvince;
                    }

                    if (item.PhysicalAddresses.OtherAddress.PostalCode != null && item.PhysicalAddresses.OtherAddress.PostalCode.Length > 0)
                    {
                        otherAddress.PostalCode = item.PhysicalAddresses.OtherAddress.PostalCode;
                    }
                }
                catch (Exception) { }
            }

            // The professional fields differ from the name fields: the source value is assigned
            // with no null or empty check, so whatever the source returns, null or empty included,
            // replaces DefaultText; only an exception keeps the default.
            String assistantName = StringTable.DefaultText();
            try
            {
                assistantName = item.ProfessionalInfo.Assistant;
            }
            catch (Exception) { }

            // Company name, department, manager, office location, profession and title are each
            // read in a separate try under that same assign-as-is rule.
            String companyName = StringTable.DefaultText();
            try
            {
                companyName = item.ProfessionalInfo.CompanyName;
            }
            catch (Exception) { }

            String department = StringTable.DefaultText();
            try
            {
                department = item.ProfessionalInfo.DepartmentName;
            }
            catch (Exception) { }

            String manager = StringTable.DefaultText();
            try
            {
                manager = item.ProfessionalInfo.ManagerName;
            }
            catch (Exception) { }

            String officeLocation = StringTable.DefaultText();
            try
            {
                officeLocation = item.ProfessionalInfo.OfficeLocation;
            }
            catch (Exception) { }

            String profession = StringTable.DefaultText();
            try
            {
                profession = item.ProfessionalInfo.Profession;
            }
            catch (Exception) { }

            String title = StringTable.DefaultText();
            try
            {
                title = item.ProfessionalInfo.Title;
            }
            catch (Exception) { }

            // Children are copied one by one into a new list, which stays empty when the source
            // array is null, empty, or throws while being read.
            var children = new List<string>();
            try
            {
                if (item.PersonalInfo.Children != null && item.PersonalInfo.Children.Length > 0)
                {
                    foreach (var item_child in item.PersonalInfo.Children)
                    {
                        children.Add(item_child);
                    }
                }
            }
            catch (Exception) { }

            // Spouse name and business home page use the assign-as-is rule of the professional
            // fields, so only an exception keeps DefaultText.
            String SpouseName = StringTable.DefaultText();
            try
            {
                SpouseName = item.PersonalInfo.SpouseName;
            }
            catch (Exception) { }

            String BusinessHomePage = StringTable.DefaultText();
            try
            {
                BusinessHomePage = item.PersonalInfo.BusinessHomePage;
            }
            catch (Exception) { }

            // The instant messaging address is added without a check, so the list always gets
            // exactly one element, whatever value it holds, unless the read throws and the list
            // stays empty.
            var im_address = new List<string>();
            try
            {
                im_address.Add(item.PersonalInfo.InstantMessagingAddress);
            }
            catch (Exception) { }

            // The notes text becomes Graph's PersonalNotes and also keeps DefaultText only when
            // the read throws.
            String Notes = StringTable.DefaultText();
            try
            {
                Notes = item.PersonalInfo.Notes;
            }
            catch (Exception) { }

            // Categories are copied in their source order into a new list; a null or empty source
            // array leaves the list empty.
            var Categories = new List<string>();
            try
            {
                if (item.Categories != null && item.Categories.Length > 0)
                {
                    foreach (var item_categories in item.Categories)
                    {
                        Categories.Add(item_categories);
                    }
                }
            }
            catch (Exception) { }

            // The Graph contact is built once from the values gathered above, and the same object
            // is sent in the first post and in the retry.
            var contact = new Microsoft.Graph.Models.Contact
            {
                EmailAddresses = emailAddresses,
                Surname = LastName,
                MiddleName = MiddleName,
                GivenName = FirstName,
                Generation = Generation,
                DisplayName = DisplayName,
                FileAs = FileUnder,
                Initials = Initials,
                NickName = Nickname,
                HomePhones = hPhoneNumbers,
                BusinessPhones = bPhoneNumbers,
                MobilePhone = MobilePhone,
                BusinessAddress = workAddress,
                HomeAddress = homeAddress,
                OtherAddress = otherAddress,
                AssistantName = assistantName,
                CompanyName = companyName,
                Department = department,
                Manager = manager,
                OfficeLocation = officeLocation,
                Profession = profession,
                Title = title,
                Children = children,
                SpouseName = SpouseName,
                BusinessHomePage = BusinessHomePage,
                ImAddresses = im_address,
                PersonalNotes = Notes,
                Categories = Categories
            };

            // A local function that flags an error text as a token problem when any one of the
            // seven StringTable strings occurs in it; IndexOf with a start index of zero searches
            // the whole message using the current culture's comparison.
            bool IsTokenError(string message)
            {
                return message.IndexOf(StringTable.StringAt839(), 0) != -1 ||
                       message.IndexOf(StringTable.StringAt840(), 0) != -1 ||
                       message.IndexOf(StringTable.StringAt841(), 0) != -1 ||
                       message.IndexOf(StringTable.StringAt842(), 0) != -1 ||
                       message.IndexOf(StringTable.StringAt843(), 0) != -1 ||
                       message.IndexOf(StringTable.StringAt844(), 0) != -1 ||
                       message.IndexOf(StringTable.StringAt845(), 0) != -1;
            }

            // This stays null unless a post returns a contact, and it is returned unchanged at the
            // end.
            Microsoft.Graph.Models.Contact createdContact = null;

            // When useDefaultFolder is true the contact goes to the mailbox's default Contacts
            // collection and contactFolderId is not used; when false it goes into ContactFolders
            // with that id.
            if (useDefaultFolder)
            {
                // The exception is turned into text with Constants.ERROR_FORMAT so that the status
                // line and the token check both work on the same string.
                string errorMessage = null;
                try
                {
                    // The checkbox is read again at each post, so posts go to Users with
                    // targetUserId while it is checked and to Me, the signed-in account, while it
                    // is not.
                    if (ImpersonateUsersCheckBox.Checked)
                    {
                        createdContact = await Constants.graphClientTarget.Users[targetUserId].Contacts.PostAsync(contact);
                    }
                    else
                    {
                        createdContact = await Constants.graphClientTarget.Me.Contacts.PostAsync(contact);
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = string.Format(Constants.ERROR_FORMAT, ex);
                }

                if (errorMessage != null)
                {
                    // Every first failure is reported, whether or not a retry follows; an error
                    // whose text does not match IsTokenError is not retried, and the method
                    // returns null.
                    SetStatusText(StringTable.LogPrefix() + errorMessage + StringTable.GetString1579(), statusFlag);
                    if (IsTokenError(errorMessage))
                    {
                        // The sign-in is renewed before the retry; posting again on the old token
                        // would fail the same way. The admin refresh matches Users[...], and
                        // RefreshUserTargetToken matches Me for targetAccount.
                        if (ImpersonateUsersCheckBox.Checked)
                        {
                            if (!RefreshAdminTargetToken())
                            {
                                // A failed renewal is reported with its own message and ends the
                                // method with null, so no retry is made on a token that was not
                                // renewed.
                                SetStatusText(StringTable.GetString1580(), statusFlag);
                                return null;
                            }
                        }
                        else
                        {
                            if (!RefreshUserTargetToken(targetAccount))
                            {
                                SetStatusText(StringTable.GetString1580(), statusFlag);
                                return null;
                            }
                        }

                        // There is only one retry. If it throws, its error is reported the same
                        // way and createdContact stays null.
                        try
                        {
                            if (ImpersonateUsersCheckBox.Checked)
                            {
                                // The retry posts the same contact to the same place as the first
                                // attempt, chosen again by the checkbox.
                                createdContact = await Constants.graphClientTarget.Users[targetUserId].Contacts.PostAsync(contact);
                            }
                            else
                            {
                                createdContact = await Constants.graphClientTarget.Me.Contacts.PostAsync(contact);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure of the retry is only reported; its text is not checked for
                            // token errors, so there is never a second renewal.
                            SetStatusText(StringTable.LogPrefix() + string.Format(Constants.ERROR_FORMAT, ex) + StringTable.GetString1579(), statusFlag);
                        }
                    }
                }
            }
            else
            {
                // The folder branch mirrors the default-folder branch step for step; only the
                // request path and the renewal-failure message differ.
                string errorMessage = null;
                try
                {
                    if (ImpersonateUsersCheckBox.Checked)
                    {
                        // The contact is created inside the folder with contactFolderId in the
                        // impersonated user's mailbox.
                        createdContact = await Constants.graphClientTarget.Users[targetUserId].ContactFolders[contactFolderId].Contacts.PostAsync(contact);
                    }
                    else
                    {
                        // Without impersonation the folder is looked up in the signed-in account's
                        // own mailbox.
                        createdContact = await Constants.graphClientTarget.Me.ContactFolders[contactFolderId].Contacts.PostAsync(contact);
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = string.Format(Constants.ERROR_FORMAT, ex);
                }

                if (errorMessage != null)
                {
                    // As in the default branch, the first failure is always reported before the
                    // token check decides on a retry.
                    SetStatusText(StringTable.LogPrefix() + errorMessage + StringTable.GetString1579(), statusFlag);
                    if (IsTokenError(errorMessage))
                    {
                        // The renewal is chosen the same way as the post target: admin renewal
                        // when impersonating, otherwise RefreshUserTargetToken for targetAccount.
                        if (ImpersonateUsersCheckBox.Checked)
                        {
                            if (!RefreshAdminTargetToken())
                            {
                                // A failed renewal here reports a different message from the
                                // default-folder branch, then returns null without a retry.
                                SetStatusText(StringTable.GetString1581(), statusFlag);
                                return null;
                            }
                        }
                        else
                        {
                            if (!RefreshUserTargetToken(targetAccount))
                            {
                                SetStatusText(StringTable.GetString1581(), statusFlag);
                                return null;
                            }
                        }

                        // There is one retry into the same folder; its failure is reported and
                        // leaves null.
                        try
                        {
                            if (ImpersonateUsersCheckBox.Checked)
                            {
                                // The retry targets the same folder id and mailbox path as the
                                // first attempt.
                                createdContact = await Constants.graphClientTarget.Users[targetUserId].ContactFolders[contactFolderId].Contacts.PostAsync(contact);
                            }
                            else
                            {
                                createdContact = await Constants.graphClientTarget.Me.ContactFolders[contactFolderId].Contacts.PostAsync(contact);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The retry's error is reported with the same prefix and suffix as the
                            // first failure, and createdContact stays null.
                            SetStatusText(StringTable.LogPrefix() + string.Format(Constants.ERROR_FORMAT, ex) + StringTable.GetString1579(), statusFlag);
                        }
                    }
                }
            }

            // Returns the contact from whichever post succeeded, or null; an exception from a post
            // is caught and reported rather than passed to the caller.
            return createdContact;
        }
        #endregion
    }
}
