using Aspose.Email;
using Aspose.Email.Mapi;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using App.Strings;
using File = System.IO.File;
using Task = System.Threading.Tasks.Task;
using GraphEvent = Microsoft.Graph.Models.Event;
using GraphMessage = Microsoft.Graph.Models.Message;
using GraphUser = Microsoft.Graph.Models.User;


namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Maps fields one to one inside a single object initializer and returns the event. If any
        /// read or conversion there throws, the catch block rebuilds the event property by property
        /// so that a partial event still comes back; for example, a null Recurrence makes reading
        /// RecurrencePattern throw and sends control to that path. A missing organizer is written
        /// back onto the passed mapiCalendar, so later uses of the same object, such as saving it
        /// as .ics, see that organizer.
        /// </summary>
        public Microsoft.Graph.Models.Event ConvertMapiCalendarToGraphEvent(MapiCalendar mapiCalendar)
        {
            try
            {
                // The organizer is assigned on the source object itself, not only on the Graph
                // event, so the change stays on mapiCalendar after this method returns.
                if (mapiCalendar.Organizer == null)
                {
                    try
                    {
                        string strUserAddress = string.Empty;
                        // A non-empty primaryOrganizerAddress wins; otherwise
                        // defaultOrganizerAddress is used. If primaryOrganizerAddress is null,
                        // Length throws, the inner catch swallows it and Organizer stays null;
                        // reading Organizer.EmailAddress below then throws, and the fallback path
                        // builds the event instead.
                        if (primaryOrganizerAddress.Length > 0)
                        {
                            strUserAddress = primaryOrganizerAddress;
                        }
                        else { strUserAddress = defaultOrganizerAddress; }

                        // The same address is passed as both address arguments, and the display
                        // name comes from a string table entry.
                        mapiCalendar.Organizer = new MapiElectronicAddress(StringTable.StringAt869(), strUserAddress, strUserAddress);
                    }
                    catch
                    {
                        // Ignore errors when setting organizer
                    }
                }

                // Start and End use the same format and time zone entries from the string table
                // for both dates. The body type is chosen by IsHtml on the body text.
                var graphEvent = new Microsoft.Graph.Models.Event
                {
                    Subject = mapiCalendar.Subject,
                    Start = new DateTimeTimeZone
                    {
                        DateTime = mapiCalendar.StartDate.ToString(StringTable.StringAt870()),
                        TimeZone = StringTable.StringAt871()
                    },
                    End = new DateTimeTimeZone
                    {
                        DateTime = mapiCalendar.EndDate.ToString(StringTable.StringAt870()),
                        TimeZone = StringTable.StringAt871()
                    },
                    Location = new Microsoft.Graph.Models.Location
                    {
                        DisplayName = mapiCalendar.Location
                    },

                    Body = new Microsoft.Graph.Models.ItemBody
                    {
                        Content = mapiCalendar.Body,
                        ContentType = IsHtml(mapiCalendar.Body) ? Microsoft.Graph.Models.BodyType.Html : Microsoft.Graph.Models.BodyType.Text
                    },
                    Organizer = new Microsoft.Graph.Models.Recipient
                    {
                        EmailAddress = new Microsoft.Graph.Models.EmailAddress
                        {
                            Address = mapiCalendar.Organizer.EmailAddress,
                            Name = mapiCalendar.Organizer.DisplayName
                        }
                    },
                    Recurrence = GetPatternedRecurrence(
                    mapiCalendar.Recurrence.RecurrencePattern,
                    mapiCalendar.StartDate,
                    mapiCalendar.EndDate)
                };

                // This is reached only when every property, including the recurrence, was mapped
                // without an exception.
                return graphEvent;
            }
            catch
            {
                // Each property is guarded on its own, so a failure leaves only that property null
                // and the rest are still filled in.
                var graphEvent = new Microsoft.Graph.Models.Event();
                try { graphEvent.Subject = mapiCalendar.Subject; } catch { }
                try {
                    graphEvent.Start = new DateTimeTimeZone
                    {
                        DateTime = mapiCalendar.StartDate.ToString(StringTable.StringAt870()),
                        TimeZone = StringTable.StringAt871()
                    };
                } catch { }
                try {
                    graphEvent.End = new DateTimeTimeZone
                    {
                        DateTime = mapiCalendar.EndDate.ToString(StringTable.StringAt870()),
                        TimeZone = StringTable.StringAt871()
                    };
                } catch { }
                try {
                    graphEvent.Location = new Microsoft.Graph.Models.Location
                    {
                        DisplayName = mapiCalendar.Location
                    };
                } catch { }
                try {
                    graphEvent.Body = new Microsoft.Graph.Models.ItemBody
                    {
                        Content = mapiCalendar.Body,
                        ContentType = IsHtml(mapiCalendar.Body) ? Microsoft.Graph.Models.BodyType.Html : Microsoft.Graph.Models.BodyType.Text
                    };
                } catch { }
                // Reading Organizer throws here when the source still has no organizer, for
                // example after the organizer assignment above failed.
                try
                {
                    graphEvent.Organizer = new Microsoft.Graph.Models.Recipient
                    {
                        EmailAddress = new Microsoft.Graph.Models.EmailAddress
                        {
                            Address = mapiCalendar.Organizer.EmailAddress,
                            Name = mapiCalendar.Organizer.DisplayName
                        }
                    };
                }
                catch
                {
                    // This uses the same primary-or-default address choice as above. Unlike above,
                    // the result is not written back to mapiCalendar, and this code is not wrapped
                    // in its own try, so a null primaryOrganizerAddress makes the exception leave
                    // the method.
                    string strUserAddress = string.Empty;
                    if (primaryOrganizerAddress.Length > 0)
                    {
                        strUserAddress = primaryOrganizerAddress;
                    }
                    else { strUserAddress = defaultOrganizerAddress; }

                    graphEvent.Organizer = new Microsoft.Graph.Models.Recipient
                    {
                        EmailAddress = new Microsoft.Graph.Models.EmailAddress
                        {
                            Address = strUserAddress,
                            Name = StringTable.StringAt869()
                        }
                    };
                }
                // Recurrence is mapped last. When the calendar has no readable pattern, it is left
                // null, and Graph then treats the event as a single occurrence.
                try
                {
                    graphEvent.Recurrence = GetPatternedRecurrence(
                mapiCalendar.Recurrence.RecurrencePattern,
                mapiCalendar.StartDate,
                mapiCalendar.EndDate);
                } catch { }

                // The returned event may lack any property whose mapping threw, so callers cannot
                // count on every field being present.
                return graphEvent;

            }
            
        }

        
        /// <summary>
        /// A recipient of type MAPI_TO becomes a required attendee, and every other type, such as
        /// CC or BCC, becomes optional. An empty collection yields an empty list.
        /// </summary>
        private static List<Microsoft.Graph.Models.Attendee> ConvertRecipientsToAttendees(MapiRecipientCollection attendees)
        {

            var graphAttendees = new List<Microsoft.Graph.Models.Attendee>();

            foreach (MapiRecipient attendee in attendees)
            {

                // The address and display name are copied as they are, with no check, so a
                // recipient without an address produces an attendee with a null address.
                graphAttendees.Add(new Microsoft.Graph.Models.Attendee
                {
                    EmailAddress = new Microsoft.Graph.Models.EmailAddress
                    {
                        Address = attendee.EmailAddress,
                        Name = attendee.DisplayName
                    },
                    Type = attendee.RecipientType == MapiRecipientType.MAPI_TO
                        ? AttendeeType.Required
                        : AttendeeType.Optional
                });
            }
            return graphAttendees;
        }
        /// <summary>
        /// Saves the calendar as an .ics file named after EventId, reads the file back and posts it
        /// as a file attachment on event1 in the calendar held in strTargetEventfolderId. It
        /// returns the created attachment on success. It returns an empty Attachment object when
        /// the post fails and has been reported, and null when anything outside the post throws,
        /// such as the save or the file read.
        /// </summary>
        public async System.Threading.Tasks.Task<Microsoft.Graph.Models.Attachment> CreateEventAttachmentInTarget(string EventId, MapiCalendar mapiCalendar, Microsoft.Graph.Models.Event event1, string folderID, string strTargetOutlookUserName, string id, string strReportPath )
        {
            try
            {
                var result = new Microsoft.Graph.Models.Attachment();
                // Subjects longer than 100 characters are cut to their first 100, so a
                // 150-character subject keeps characters 0 to 99. A null subject stays null
                // through the ?. operator and is then replaced by the fixed name.
                string subject = mapiCalendar.Subject?.Length > 100 ? mapiCalendar.Subject.Substring(0, 100) : mapiCalendar.Subject;
                if (string.IsNullOrWhiteSpace(subject))
                {
                    subject = "CalendarEvent";
                }
                // Removes the characters / \ : ? | < and >, so "Q1: Plan/Review?" becomes "Q1
                // PlanReview". The result goes into the SafeSubject field, which
                // CreateEventInTarget also reads when it reports a limit; it holds whatever the
                // most recent call here stored.
                SafeSubject = Regex.Replace(subject, @"[/\\:?|<>]", "");
                // A file left over from an earlier call with the same EventId is removed before
                // the new save.
                if (File.Exists($"{DirectoryPath}\\Temp\\{EventId}.ics"))
                {
                    File.Delete($"{DirectoryPath}\\Temp\\{EventId}.ics");
                }
                // The Temp folder under DirectoryPath must already exist. If it does not, the save
                // throws and the outer catch returns null.
                mapiCalendar.Save($"{DirectoryPath}\\Temp\\{EventId}.ics", Aspose.Email.Calendar.AppointmentSaveFormat.Ics);
                byte[] contentBytes = File.ReadAllBytes($"{DirectoryPath}\\Temp\\{EventId}.ics");
                // The attachment is named after EventId, not after the subject, so it matches the
                // temp file name.
                var fileAttachment = new FileAttachment
                {
                    OdataType = "#microsoft.graph.fileAttachment",
                    Name = $"{EventId}.ics",
                    ContentBytes = contentBytes,
                };
                try
                {
                    // event1.Id must be the server id of an event already created in the target
                    // calendar, for example the event returned by CreateEventInTarget.
                    result = await Constants.graphClientTarget
                    .Users[strTargetOutlookUserName]
                    .Calendars[this.strTargetEventfolderId]
                    .Events[event1.Id]
                    .Attachments
                    .PostAsync(fileAttachment);
                }
                catch (Exception ex)
                {
                    // The checks run in order: any message containing "Limit" or "limit" counts as
                    // a limit error, even if it also contains "unable". For that case the method
                    // reports the limit and blocks the calling thread for 30 seconds with
                    // Thread.Sleep, but it does not retry the post.
                    if (ex.Message.Contains("Limit")||ex.Message.Contains("limit"))
                    {
                        ReportCalendarLimitReached(id, SafeSubject);
                        System.Threading.Thread.Sleep(30000);
                    }
                    else if (ex.Message.IndexOf("unable", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Only a placeholder reason is written for messages that contain "unable"
                        // in any letter case. All other errors get their raw message in the next
                        // branch.
                        System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: <unable to determine> {Environment.NewLine}");
                    }
                    else
                    {
                        System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                    }

                }

                // The temp file is deleted after both a successful post and a reported failure,
                // because the post failure is handled above without leaving the method.
                if (File.Exists($"{DirectoryPath}\\Temp\\{EventId}.ics"))
                {
                    File.Delete($"{DirectoryPath}\\Temp\\{EventId}.ics");
                }
                // On a reported post failure, result is still the empty Attachment created at the
                // start, not null.
                return result;
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// Posts event1 into the calendar held in strTargetEventfolderId for
        /// strTargetOutlookUserName and returns the created event, which carries its server Id. On
        /// failure it returns an empty GraphEvent, not null, so callers must check Id to tell
        /// success from failure.
        /// </summary>
        public async System.Threading.Tasks.Task<GraphEvent> CreateEventInTarget(
        Microsoft.Graph.Models.Event event1, string folderID, string strTargetOutlookUserName, string id, string strReportPath)
        {
            var newEvent = new GraphEvent();
            try
            {
                 // On success, the returned object replaces the empty placeholder, and its Id is
                 // what CreateEventAttachmentInTarget needs.
                 newEvent = await Constants.graphClientTarget
                .Users[strTargetOutlookUserName]
                .Calendars[this.strTargetEventfolderId]
                .Events
                .PostAsync(event1);

            }
            catch (Exception ex)

            {
                // Failures are classified the same way as for attachments. The limit report uses
                // SafeSubject, which still holds the value stored by the most recent attachment
                // call, since this method does not set it.
                if (ex.Message.Contains("Limit") || ex.Message.Contains("limit"))
                {
                    ReportCalendarLimitReached(id, SafeSubject);
                    System.Threading.Thread.Sleep(30000);
                }
                else if (ex.Message.IndexOf("unable", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: <unable to determine> {Environment.NewLine}");
                }
                else
                {
                    System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                }
            }
            // The result is either the created event or the empty GraphEvent from the start of the
            // method.
            return newEvent;
        }

        /// <summary>
        /// Builds a Graph message from an Aspose MailMessage and posts it, attachments included, to
        /// mail folder folderID of strTargetOutlookUserName through the given client. It returns
        /// the created message on success. When the post fails it returns null only if the largest
        /// MailBee attachment in mbAttachments exceeds 500000 bytes, and an empty GraphMessage
        /// otherwise. It returns null when building the message throws outside the per-part guards.
        /// </summary>
        public async System.Threading.Tasks.Task<GraphMessage> CreateGraphMessageDraft(GraphServiceClient graphClientTarget, Aspose.Email.MailMessage mailMessage, 
            string folderID, bool isRead, string strTargetOutlookUserName, string id, string strReportPath)
        {
            // The empty message is the return value on a failed post that does not pass the size
            // check.
            var draft = new GraphMessage();
            try
            {
                    var newMessage = new GraphMessage
                    {
                        Subject = mailMessage.Subject,
                        Body = new ItemBody
                        {
                            ContentType = IsHtml(mailMessage.Body) ? BodyType.Html : BodyType.Text,
                            Content = mailMessage.Body
                        },
                        ToRecipients = new List<Microsoft.Graph.Models.Recipient>(),
                        CcRecipients = new List<Microsoft.Graph.Models.Recipient>(),
                        BccRecipients = new List<Microsoft.Graph.Models.Recipient>(),
                        Attachments = new List<Microsoft.Graph.Models.Attachment>(),
                        HasAttachments = mailMessage.Attachments.Count > 0,
                        IsRead = isRead,
                        InternetMessageHeaders = new List<InternetMessageHeader>()
                    };

                    // Both the received and sent times are set to the single Date of the source
                    // message, converted to UTC.
                    if (Startup.copyMessageDates)
                    {
                        newMessage.ReceivedDateTime = mailMessage.Date.ToUniversalTime();
                        newMessage.SentDateTime = mailMessage.Date.ToUniversalTime();
                    }

                    //From
                    if (mailMessage.From != null)
                    {
                        // The first attempt uses the bare From address. If that throws, the
                        // address is extracted from the address or display name. If no address is
                        // found, From is left unset.
                        try
                        {
                            // When the bare From address is read without an exception, it is used
                            // as it is, even if it is null or empty.
                            newMessage.From = new Microsoft.Graph.Models.Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = mailMessage.From.Address
                                }
                            };
                        } catch
                        {
                            // The display name is used only when Address is null. The extracted
                            // address is kept only if it is not blank.
                            try
                            {
                                string fromRaw = mailMessage.From.Address ?? mailMessage.From.DisplayName;
                                string fromAddr = ExtractEmailAddress(fromRaw);
                                if (!string.IsNullOrWhiteSpace(fromAddr))
                                {
                                    newMessage.From = new Microsoft.Graph.Models.Recipient
                                    {
                                        EmailAddress = new EmailAddress
                                        {
                                            Address = fromAddr
                                        }
                                    };
                                }
                            } catch
                            {

                            }
                        }

                    }

                    //To
                    if (mailMessage.To != null)
                    {
                        try
                        {
                            // The To list is converted first. If the first ";"-separated part of
                            // To's string form contains "undisclosed" (case-sensitive), for
                            // example "undisclosed-recipients:", the list is replaced: the sender
                            // is used if present, else the target user for id, else id itself.
                            newMessage.ToRecipients = ConvertRecipients(mailMessage.To) ;
                            string toString = mailMessage.To.ToString();
                            string[] toaddress = toString.Split(';');
                            if (toaddress[0].Contains("undisclosed"))
                            {
                                if (mailMessage.From != null)
                                {
                                    newMessage.ToRecipients = ConvertRecipients(mailMessage.From);
                                }
                                else
                                {
                                    // Both AddressList and userByIdMapTarget are looked up with id
                                    // in upper case, so their keys must be stored in upper case
                                    // for the lookup to find the target user.
                                    if (AddressList.Contains(id.ToUpper()))
                                    {
                                        GraphUser currentUserObj = userByIdMapTarget[id.ToUpper()];
                                        newMessage.ToRecipients = ConvertRecipients(new MailAddress(currentUserObj.Mail, currentUserObj.DisplayName));
                                    }
                                    else
                                    {
                                        // When id is not a known target user, id in upper case is
                                        // used as both the address and the display name.
                                        newMessage.ToRecipients = ConvertRecipients(new MailAddress(id.ToUpper(), id.ToUpper()));
                                    }
                                }
                            }
                        } catch
                        {
                            // This fallback runs when converting or checking To throws. An
                            // exception raised inside this catch is not caught here and ends in
                            // the method's outer catch, which reports it and returns null.
                            if (mailMessage.From != null)
                            {
                                newMessage.ToRecipients = ConvertRecipients(mailMessage.From);
                            }
                            else
                            {
                                if (AddressList.Contains(id.ToUpper()))
                                {
                                    GraphUser currentUserObj = userByIdMapTarget[id.ToUpper()];
                                    newMessage.ToRecipients = ConvertRecipients(new MailAddress(currentUserObj.Mail, currentUserObj.DisplayName));
                                }
                                else
                                {
                                    newMessage.ToRecipients = ConvertRecipients(new MailAddress(id.ToUpper(), id.ToUpper()));
                                }
                            }
                        }
                       

                    }


                    //CC
                    if (mailMessage.CC != null)
                    {
                        try
                        {
                            // If conversion throws, CcRecipients keeps the empty list set when the
                            // message was created, so the message is still posted without CC. The
                            // same holds for BCC below.
                            newMessage.CcRecipients = ConvertRecipients(mailMessage.CC);
                        } catch
                        {

                        }
                    }

                    //BCC
                    if (mailMessage.Bcc != null)
                    {
                        try
                        {
                            newMessage.BccRecipients = ConvertRecipients(mailMessage.Bcc);
                        } catch
                        {

                        }
                    }

                    // Other headers set
                    foreach (KeyValuePair<String, String> header in mailMessage.Headers)
                    {
                        try
                        {

                            // Headers are copied one by one, and a header that fails is skipped
                            // without affecting the others.
                            newMessage.InternetMessageHeaders.Add(new InternetMessageHeader
                            {
                                Name = header.Key,
                                Value = header.Value
                            });

                        }
                        catch
                        {

                        }
                    }


                    // To attach attachments
                    foreach (Aspose.Email.Attachment att in mailMessage.Attachments)
                    {
                        try
                        {
                            // The attachment name carries the content id after the separator, with
                            // the angle brackets stripped, so the content id can be recovered
                            // later. An attachment without a ContentId throws here; it is then
                            // added under its name alone.
                            var attachment = new FileAttachment
                            {
                                OdataType = "#microsoft.graph.fileAttachment",
                                Name = att.Name + Startup.doubleSeparator + att.ContentId.Replace("<", "").Replace(">", ""),
                                ContentBytes = ReadAttachmentBytes(att)

                            };
                            // HasAttachments was set from the source count, so it stays true even
                            // if every attachment is dropped below.
                            newMessage.Attachments.Add(attachment);
                        }
                        catch
                        {
                            try
                            {
                                var attachment = new FileAttachment
                                {
                                    OdataType = "#microsoft.graph.fileAttachment",

                                    Name = att.Name,
                                    ContentBytes = ReadAttachmentBytes(att)

                                };
                                // If reading the bytes throws in this second attempt as well, the
                                // attachment is dropped without any report.
                                newMessage.Attachments.Add(attachment);
                            }
                            catch
                            {

                            }
                        }

                    }
                    try
                        {
                            // The whole message, attachments included, goes up in a single POST to
                            // the folder's message collection.
                            draft = await graphClientTarget.Users[strTargetOutlookUserName].MailFolders[folderID]
                            .Messages
                            .PostAsync(newMessage);
                        }
                    catch (Exception ex)
                    {

                        // Matches the exact, case-sensitive text "The resource limit". It reports
                        // through SafeMailSubject and blocks the thread for 30 seconds, with no
                        // retry.
                        if (ex.Message.Contains("The resource limit"))
                        {
                            ReportMailLimitReached(id, SafeMailSubject);
                            System.Threading.Thread.Sleep(30000);
                        }

                        // The largest size is measured over the shared mbAttachments field, which
                        // nothing in this method fills.
                        long largestMessageByteSize = 0;


                        // Each MailBee attachment is disposed after its size is read, and the list
                        // is cleared, so the next message starts with an empty list.
                        foreach (MailBee.Mime.Attachment a in mbAttachments)
                        {
                            if (a.GetStream().Length > largestMessageByteSize)
                            {
                                largestMessageByteSize = a.GetStream().Length;
                            }
                            a.Dispose();
                        }
                        mbAttachments.Clear();
                        // The 500000-byte threshold is strict: a 600000-byte attachment sets the
                        // result to null and reports an oversize failure, while exactly 500000
                        // bytes does not.
                        if (largestMessageByteSize > 500000)
                        {

                            draft = null;
                            ReportMailFailure($"message Size is big for {mailMessage.From}");
                            System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                        }

                        // This check runs even after the size branch, so an oversize failure
                        // writes two lines to Report.txt.
                        if (ex.Message.IndexOf("unable to determine", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: <unable to determine> {Environment.NewLine}");
                        }
                        else
                        {
                            System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                        }
                        // Returning here skips the method's final return. The value is null only
                        // if the size branch ran.
                        return draft;

                    }

            }
            catch (Exception ex)
            {
                // The outer catch reports a limit against inputFilePath with a fixed label and
                // does not sleep, and it always returns null.
                if (ex.Message.Contains("The resource limit"))
                {
                    ReportMailLimitReachedInThreadCreation(inputFilePath, "Microsoft Account To Microsoft Account");
                }
                if (ex.Message.IndexOf("unable to determine", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: <unable to determine> {Environment.NewLine}");
                }
                else
                {
                    System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                }
                // Unlike a failed post, a failure while building the message always yields null.
                draft = null;
            }
            return draft;
        }

        /// <summary>
        /// Builds and posts the message through the same steps as CreateGraphMessageDraft. It
        /// returns the created message on success; on a failed post it returns null only after the
        /// 500000-byte size check fires and an empty GraphMessage otherwise; when building throws
        /// it returns null.
        /// </summary>
        public async System.Threading.Tasks.Task<GraphMessage> CreateGraphMessage(GraphServiceClient graphClientTarget, Aspose.Email.MailMessage mailMessage,
            string folderID, bool isRead, string strTargetOutlookUserName, string id, string strReportPath)
        {
            // This empty message is what comes back from a failed post that does not trigger the
            // size branch.
            var graphMessageCreated = new GraphMessage();
            try
            {
                    var newMessage = new GraphMessage
                    {
                        Subject = mailMessage.Subject,
                        Body = new ItemBody
                        {
                            ContentType = IsHtml(mailMessage.Body) ? BodyType.Html : BodyType.Text,
                            Content = mailMessage.Body
                        },
                        ToRecipients = new List<Microsoft.Graph.Models.Recipient>(),
                        CcRecipients = new List<Microsoft.Graph.Models.Recipient>(),
                        BccRecipients = new List<Microsoft.Graph.Models.Recipient>(),
                        Attachments = new List<Microsoft.Graph.Models.Attachment>(),
                        HasAttachments = mailMessage.Attachments.Count > 0,
                        IsRead = isRead,
                        InternetMessageHeaders = new List<InternetMessageHeader>()
                    };

                    // With copyMessageDates off, both dates are left unset.
                    if (Startup.copyMessageDates)
                    {
                        newMessage.ReceivedDateTime = mailMessage.Date.ToUniversalTime();
                        newMessage.SentDateTime = mailMessage.Date.ToUniversalTime();
                    }

                    //From
                    if (mailMessage.From != null)
                    {
                        try
                        {
                            // The first attempt uses the From address as it is.
                            newMessage.From = new Microsoft.Graph.Models.Recipient
                            {
                                EmailAddress = new EmailAddress
                                {
                                    Address = mailMessage.From.Address
                                }
                            };
                        }
                        catch
                        {
                            try
                            {
                                // The display name is tried only when the address is null, and a
                                // blank extraction leaves From unset.
                                string fromRaw = mailMessage.From.Address ?? mailMessage.From.DisplayName;
                                string fromAddr = ExtractEmailAddress(fromRaw);
                                if (!string.IsNullOrWhiteSpace(fromAddr))
                                {
                                    newMessage.From = new Microsoft.Graph.Models.Recipient
                                    {
                                        EmailAddress = new EmailAddress
                                        {
                                            Address = fromAddr
                                        }
                                    };
                                }
                            }
                            catch
                            {

                            }
                        }

                    }

                    //To
                    if (mailMessage.To != null)
                    {
                        try
                        {
                            // Conversion failures jump to the catch below, which picks a
                            // replacement recipient.
                            newMessage.ToRecipients = ConvertRecipients(mailMessage.To);
                            string toString = mailMessage.To.ToString();
                            string[] toaddress = toString.Split(';');
                            // A case-sensitive "undisclosed" in the first ";"-separated part
                            // replaces the converted list with the sender, the target user, or id.
                            if (toaddress[0].Contains("undisclosed"))
                            {
                                if (mailMessage.From != null)
                                {
                                    newMessage.ToRecipients = ConvertRecipients(mailMessage.From);
                                }
                                else
                                {
                                    if (AddressList.Contains(id.ToUpper()))
                                    {
                                        GraphUser currentUserObj = userByIdMapTarget[id.ToUpper()];
                                        newMessage.ToRecipients = ConvertRecipients(new MailAddress(currentUserObj.Mail, currentUserObj.DisplayName));
                                    }
                                    else
                                    {
                                        newMessage.ToRecipients = ConvertRecipients(new MailAddress(id.ToUpper(), id.ToUpper()));
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // The fallback mirrors the "undisclosed" case. An exception raised
                            // here reaches the outer catch, so the whole message yields null.
                            if (mailMessage.From != null)
                            {
                                newMessage.ToRecipients = ConvertRecipients(mailMessage.From);
                            }
                            else
                            {
                                // The upper-cased id must match the keys in both AddressList and
                                // userByIdMapTarget.
                                if (AddressList.Contains(id.ToUpper()))
                                {
                                    GraphUser currentUserObj = userByIdMapTarget[id.ToUpper()];
                                    newMessage.ToRecipients = ConvertRecipients(new MailAddress(currentUserObj.Mail, currentUserObj.DisplayName));
                                }
                                else
                                {
                                    newMessage.ToRecipients = ConvertRecipients(new MailAddress(id.ToUpper(), id.ToUpper()));
                                }
                            }
                        }
                       

                    }


                    //CC
                    if (mailMessage.CC != null)
                    {
                        try
                        {
                            // A failed CC or BCC conversion keeps the empty list, so the message
                            // is still posted.
                            newMessage.CcRecipients = ConvertRecipients(mailMessage.CC);
                        }
                        catch
                        {

                        }
                    }

                    //BCC
                    if (mailMessage.Bcc != null)
                    {
                        try
                        {
                            newMessage.BccRecipients = ConvertRecipients(mailMessage.Bcc);
                        }
                        catch
                        {

                        }
                    }

                    // Other headers set
                    foreach (KeyValuePair<String, String> header in mailMessage.Headers)
                    {
                        try
                        {

                            // Each header is added under its own guard, and a failing header is
                            // simply left out.
                            newMessage.InternetMessageHeaders.Add(new InternetMessageHeader
                            {
                                Name = header.Key,
                                Value = header.Value
                            });

                        }
                        catch
                        {

                        }
                    }


                    // To attach attachments
                    foreach (Aspose.Email.Attachment att in mailMessage.Attachments)
                    {
                        try
                        {
                            // The same name scheme as in CreateGraphMessageDraft applies, so names
                            // built here can be split on Startup.doubleSeparator in the same way.
                            var attachment = new FileAttachment
                            {
                                OdataType = "#microsoft.graph.fileAttachment",
                                Name = att.Name + Startup.doubleSeparator + att.ContentId.Replace("<", "").Replace(">", ""),
                                ContentBytes = ReadAttachmentBytes(att)

                            };
                            newMessage.Attachments.Add(attachment);
                        }
                        catch
                        {
                            // The second attempt keeps only the plain name. If it fails as well,
                            // the attachment is dropped and HasAttachments stays as set from the
                            // source count.
                            try
                            {
                                var attachment = new FileAttachment
                                {
                                    OdataType = "#microsoft.graph.fileAttachment",

                                    Name = att.Name,
                                    ContentBytes = ReadAttachmentBytes(att)

                                };
                                newMessage.Attachments.Add(attachment);
                            }
                            catch
                            {

                            }
                        }

                    }
                    try
                    {
                        // folderID must name an existing mail folder of the target user.
                        graphMessageCreated = await graphClientTarget.Users[strTargetOutlookUserName].MailFolders[folderID].Messages.PostAsync(newMessage);
                    }
                    catch (Exception ex)
                    {

                        // Only the exact case-sensitive text counts as a limit. The method sleeps
                        // for 30 seconds and then carries on to report the failure, with no retry.
                        if (ex.Message.Contains("The resource limit"))
                        {
                            ReportMailLimitReached(id, SafeMailSubject);
                            System.Threading.Thread.Sleep(30000);
                        }

                        // mbAttachments is shared field state. Every MailBee attachment in it is
                        // disposed and the list is emptied here, whatever the result.
                        long largestMessageByteSize = 0;


                        foreach (MailBee.Mime.Attachment a in mbAttachments)
                        {
                            if (a.GetStream().Length > largestMessageByteSize)
                            {
                                largestMessageByteSize = a.GetStream().Length;
                            }
                            a.Dispose();
                        }
                        mbAttachments.Clear();
                        // Only a largest attachment above 500000 bytes turns the result into null.
                        if (largestMessageByteSize > 500000)
                        {

                            graphMessageCreated = null;
                            ReportMailFailure($"message Size is big for {mailMessage.From}");
                            System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                        }

                        // This runs after the size check too, so oversize failures get two lines
                        // in Report.txt.
                        if (ex.Message.IndexOf("unable to determine", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: <unable to determine> {Environment.NewLine}");
                        }
                        else
                        {
                            System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                        }

                        // The value is null or an empty GraphMessage, depending on the size
                        // branch.
                        return graphMessageCreated;

                    }

            }
            catch (Exception ex)
            {
                // Building errors are reported against inputFilePath, with no sleep.
                if (ex.Message.Contains("The resource limit"))
                {
                    ReportMailLimitReachedInThreadCreation(inputFilePath, "Microsoft Account To Microsoft Account");
                }
                if (ex.Message.IndexOf("unable to determine", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: <unable to determine> {Environment.NewLine}");
                }
                else
                {
                    System.IO.File.AppendAllText($"{strReportPath}\\Report.txt", $"Failed Subject: {Environment.NewLine}Reason: {ex.Message} {Environment.NewLine}");
                }
                // Every exception outside the per-part guards ends with a null result.
                graphMessageCreated = null;
            }
            return graphMessageCreated;
        }

        /// <summary>
        /// Saves the whole attachment content into memory and returns it as an array. Any exception
        /// goes to the caller, whose try block handles it.
        /// </summary>
        private static byte[] ReadAttachmentBytes(Aspose.Email.Attachment att)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The whole attachment is held in memory here, and ToArray copies it again, so
                // large attachments cost twice their size.
                att.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Moves a matched bracketed part of the text to the end, joined by separator entries from
        /// the string table. Null or blank input, and any exception, give the default text entry.
        /// Input without a match comes back unchanged.
        /// </summary>
        private static string NormalizeBracketedText(string input)
        {
            try
            {
                // Whitespace-only input is treated the same as null.
                if (string.IsNullOrWhiteSpace(input)) return StringTable.DefaultText();

                // The regex pattern comes from the string table, and only the first match is used
                // as the trailing part.
                Match bracketMatch = Regex.Match(input, StringTable.StringAt872());

                if (!bracketMatch.Success)
                    return input;

                string trailing = bracketMatch.Value;
                // Replace removes every occurrence of the matched text, not only the first match,
                // before the remainder is trimmed.
                string mainContent = input.Replace(trailing, StringTable.DefaultText()).Trim();

                // When nothing but the matched text remains, the matched text alone is returned.
                if (string.IsNullOrEmpty(mainContent))
                {
                    // Subject was only brackets
                    return trailing;
                }

                // The result is the main content, then a separator entry, then the matched text,
                // then a closing entry.
                return mainContent + StringTable.StringAt873() + trailing + StringTable.StringAt672();
            }
            catch
            {
                // A regex or replace failure yields the default text entry instead of an
                // exception.
                return StringTable.DefaultText();
            }
        }


        /// <summary>
        /// Tries two ways to find the blob for a message and mailbox id. It first looks for one
        /// table that holds all three column groups and reads it with ReadMessageBlob. If that
        /// fails, it finds two tables and runs a join built from string table fragments. Table and
        /// column discovery runs again on every call, and nothing is cached. Database exceptions
        /// are not caught here and reach the caller.
        /// </summary>
        public bool TryReadMessageByIds(
    OleDbConnection conn,
    int messageId,
    int mailboxId,
    out BlobConverter.BlobContent content)
        {
            content = null;

            // Returns without querying when there is no connection, when the scan was stopped, or
            // when cancellation was requested.
            if (conn == null || scanStopRequested || cancelRequested) return false;

            // These three candidate lists feed both the table search and the column search below,
            // one list per column role.
            string[] lookups = new string[]
            {
                StringTable.StringAt874(),
                StringTable.StringAt875(),
                StringTable.StringAt876(),
                StringTable.StringAt877(),
                StringTable.StringAt878(),
                StringTable.StringAt879(),
                StringTable.StringAt880(),
                StringTable.StringAt881()
            };
            string[] Data = new string[]
            {
                StringTable.StringAt882(),
                StringTable.StringAt883(),
                StringTable.StringAt884(),
                StringTable.StringAt885(),
                StringTable.StringAt886(),
                StringTable.StringAt887(),
                StringTable.StringAt888()
            };

            string[] meta = new string[]
            {
        StringTable.StringAt889(),
        StringTable.StringAt890(),
        StringTable.StringAt891(),
        StringTable.StringAt892(),
        StringTable.StringAt893(),
        StringTable.StringAt894(),
        StringTable.StringAt895(),
        StringTable.StringAt896(),
        StringTable.StringAt897(),
        StringTable.StringAt898(),
        StringTable.StringAt899(),
        StringTable.StringAt900(),
        StringTable.StringAt901()
            };

            // FindTable receives the key names, a map from each key to its candidate list, and a
            // further list of names. An empty result skips straight to the join strategy.
            string Tablename = FindTable(conn, new string[] { StringTable.StringAt882(), StringTable.StringAt874(), StringTable.StringAt889() }, new Dictionary<string, string[]>
        {
            { StringTable.StringAt882(), Data },
            { StringTable.StringAt874(), lookups },
            { StringTable.StringAt889(), meta }
        }, new string[] { StringTable.StringAt902(), StringTable.StringAt903(), StringTable.GetCachedString904(), StringTable.GetCachedString905(), StringTable.GetCachedString906(), StringTable.StringAt890(), StringTable.GetCachedString907() });

            // A null or empty table name means no single table was found.
            if (!string.IsNullOrEmpty(Tablename))
            {
                // One column is picked per candidate list, and all three must be found before the
                // table is queried.
                string MetadataIDColumn = FindColumn(conn, Tablename, Data);
                string StreamMetadataIdColumn = FindColumn(conn, Tablename, lookups);
                string Wrapped_EntityBlobIdColumn = FindColumn(conn, Tablename, meta);

                // If any column is missing, control falls through to the join strategy instead of
                // returning false.
                if (!string.IsNullOrEmpty(MetadataIDColumn) && !string.IsNullOrEmpty(StreamMetadataIdColumn) && !string.IsNullOrEmpty(Wrapped_EntityBlobIdColumn))
                {
                    // A null blob, meaning no row or a DB null, also falls through to the join
                    // strategy.
                    byte[] blob = ReadMessageBlob(
                        conn,
                        Tablename,
                        MetadataIDColumn,
                        StreamMetadataIdColumn,
                        Wrapped_EntityBlobIdColumn,
                        messageId,
                        mailboxId
                    );

                    // A single-table hit wins, and the join strategy is not tried.
                    if (blob != null)
                    {
                        content = BlobConverter.FromDbValue(blob);
                        return true;
                    }
                }
            }

            // The join needs one table that matches the Data and meta groups.
            string MetaBy_Table_MetadataIDColumn = FindTable(conn, new string[] { StringTable.StringAt882(), StringTable.StringAt889() }, new Dictionary<string, string[]>
        {
            { StringTable.StringAt882(), Data },
            { StringTable.StringAt889(), meta }
        }, new string[] { StringTable.StringAt890(), StringTable.GetCachedString907(), StringTable.StringAt902(), StringTable.GetCachedString904(), StringTable.GetCachedString905(), StringTable.GetCachedString906() });

            // It also needs a second table that matches the Data and lookups groups, searched with
            // its own list of further names.
            string BlobBy_Table_MetadataIDColumn = FindTable(conn, new string[] { StringTable.StringAt882(), StringTable.StringAt874() }, new Dictionary<string, string[]>
        {
            { StringTable.StringAt882(), Data },
            { StringTable.StringAt874(), lookups }
        }, new string[] { StringTable.StringAt902(), StringTable.StringAt903(), StringTable.GetCachedString904(), StringTable.GetCachedString905(), StringTable.GetCachedString908(), StringTable.GetCachedString909() });

            // Both tables must be found, or the method returns false.
            if (!string.IsNullOrEmpty(MetaBy_Table_MetadataIDColumn) && !string.IsNullOrEmpty(BlobBy_Table_MetadataIDColumn))
            {
                string MetaBy_DataColumn = FindColumn(conn, MetaBy_Table_MetadataIDColumn, Data);
                string MetaBy_MetaColumn = FindColumn(conn, MetaBy_Table_MetadataIDColumn, meta);

                string BlobBy_DataColumn = FindColumn(conn, BlobBy_Table_MetadataIDColumn, Data);
                string BlobBy_LookupColumn = FindColumn(conn, BlobBy_Table_MetadataIDColumn, lookups);

                if (!string.IsNullOrEmpty(MetaBy_DataColumn) && !string.IsNullOrEmpty(MetaBy_MetaColumn) &&
                    !string.IsNullOrEmpty(BlobBy_DataColumn) && !string.IsNullOrEmpty(BlobBy_LookupColumn))
                {
                    // The SQL is built by concatenating string table fragments with the column and
                    // table names found above. Those names go straight into the query text; only
                    // the ids are passed as parameters.
                    string mapLinkingSql =
                          StringTable.GetCachedString910() + MetaBy_MetaColumn +
                          StringTable.GetCachedString911() + MetaBy_Table_MetadataIDColumn +
                          StringTable.GetCachedString912() + BlobBy_Table_MetadataIDColumn +
                          StringTable.GetCachedString913() + MetaBy_DataColumn +
                          StringTable.GetCachedString914() + BlobBy_DataColumn +
                          StringTable.GetCachedString915() + BlobBy_DataColumn +
                          StringTable.GetCachedString916() + BlobBy_LookupColumn +
                          StringTable.GetCachedString917();
                    // Both ids are passed as parameters, and the first column of the first row
                    // becomes the content.
                    if (ReadSingleValue(conn, mapLinkingSql, p =>
                    {
                        // The OleDb provider binds parameters by position, not by name, so these
                        // two must be added in the order their placeholders appear in the SQL.
                        p.AddWithValue("@messageId", messageId);
                        p.AddWithValue("@mailboxId", mailboxId);
                    }, out object dataObj))
                    {
                        // dataObj is either a string or a byte array, as produced by
                        // ReadSingleValue.
                        content = BlobConverter.FromDbValue(dataObj);
                        return true;
                    }
                }
            }

            // Returns false when neither strategy finds a non-null value, and content stays null.
            return false;
        }


        /// <summary>
        /// Opens the store with OpenStore, runs the lookup, and disposes the connection afterwards.
        /// A null connection returns false.
        /// </summary>
        public bool TryReadMessageByIds(
    string dbPath,
    int messageId,
    int mailboxId,
    out BlobConverter.BlobContent content)
        {
            content = null;

            // The using block closes the connection even when the lookup throws.
            using (OleDbConnection conn = OpenStore(dbPath))
            {
                if (conn == null) return false;
                return TryReadMessageByIds(conn, messageId, mailboxId, out content);
            }
        }

        /// <summary>
        /// Succeeds only when a blob is found and BlobConverter marks it as text. On a binary blob
        /// it returns false with messageText still null.
        /// </summary>
        public bool TryReadMessageByIds(
            string dbPath,
            int messageId,
            int mailboxId,
            out string messageText)
        {
            messageText = null;

            if (!TryReadMessageByIds(
                dbPath,
                messageId,
                mailboxId,
                out BlobConverter.BlobContent content))
                return false;

            // A binary result counts as failure here, even though the blob was found.
            if (!content.IsText)
                return false;
            
            messageText = content.Text;
            return true;
        }


        /// <summary>
        /// Reads the first column of the first row. A string column comes back as a string, and
        /// anything else is read as bytes. A missing row or DB null returns false. Database
        /// exceptions are not caught here.
        /// </summary>
        private static bool ReadSingleValue(
    OleDbConnection conn,
    string sql,
    Action<OleDbParameterCollection> bindParams,
    out object result)
        {
            result = null;

            using (OleDbCommand cmd = new OleDbCommand(sql, conn))
            {
                // The caller adds the parameters in placeholder order, since OleDb binds them by
                // position.
                bindParams(cmd.Parameters);

                // SequentialAccess streams the column in order, so it must be read from offset 0
                // forward, as the loop below does.
                using (OleDbDataReader r = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    // No row and a DB null in the first row both count as not found.
                    if (!r.Read() || r.IsDBNull(0)) return false;

                    // The field type decides between reading text and reading bytes.
                    Type t = r.GetFieldType(0);

                    if (t == typeof(string))
                    {
                        result = r.GetString(0);
                        return true;
                    }

                    // Calling GetBytes with a null buffer returns the total length without copying
                    // any data.
                    long len = r.GetBytes(0, 0, null, 0, 0);
                    byte[] buf = new byte[len];
                    long off = 0;

                    // Copies in chunks of at most 81920 bytes, so 200000 bytes are read as 81920,
                    // 81920 and 36160. A read of zero stops early and leaves the rest of the
                    // buffer as zeros.
                    while (off < len)
                    {
                        // The offsets and lengths are cast to int, so values must stay below about
                        // 2 GB.
                        int n = (int)r.GetBytes(0, off, buf, (int)off, (int)Math.Min(81920, len - off));
                        if (n <= 0) break;
                        off += n;
                    }

                    result = buf;
                    return true;
                }
            }
        }

        /// <summary>
        /// Runs a scalar query and converts the first column of the first row to text. A null or DB
        /// null value returns false, and so does a conversion that yields null.
        /// </summary>
        private static bool ReadScalarText(
            OleDbConnection conn,
            string sql,
            Action<OleDbCommand> bindParams,
            out string result)
        {
            result = null;

            using (OleDbCommand cmd = new OleDbCommand(sql, conn))
            {
                bindParams(cmd);
                // ExecuteScalar returns null when there is no row and DBNull.Value when the column
                // is null; both are treated as not found.
                object value = cmd.ExecuteScalar();
                if (value == null || value == DBNull.Value) return false;

                // A null from ConvertToText makes the method return false even though a value was
                // read.
                result = ConvertToText(value);
                return result != null;
            }
        }

        /// <summary>
        /// Turns a database value into text. A string is returned as it is. A byte array is decoded
        /// as UTF-8, then with the default code page, then as Base64. Other values go through
        /// Convert.ToString. Any exception gives null.
        /// </summary>
        private static string ConvertToText(object value)
        {
            try
            {
                // A string value needs no conversion.
                if (value is string s) return s;

                // Byte arrays try UTF-8 first, then the system default code page, and only then
                // Base64.
                if (value is byte[] bytes)
                {
                    try
                    {
                        // Best effort UTF-8 decode
                        return System.Text.Encoding.UTF8.GetString(bytes);
                    }
                    catch
                    {
                    }

                    // The default code page is used only if UTF-8 decoding threw.
                    try
                    {
                        // Fallback to system default code page
                        return System.Text.Encoding.Default.GetString(bytes);
                    }
                    catch
                    {
                    }

                    // Last resort: Base64 for byte[] data
                    return Convert.ToBase64String(bytes);
                }

                // Default string conversion for other DB-provider types
                return Convert.ToString(value);
            }
            catch
            {
                // Returning null makes ReadScalarText report failure instead of throwing.
                return null;
            }
        }

        /// <summary>
        /// Selects the blob column from a single table, filtered by the two ids. A text column is
        /// returned as its UTF-8 bytes, and a binary column is read in 81920-byte chunks. No row or
        /// a DB null returns null, which lets the caller fall back to the join strategy.
        /// </summary>
        private static byte[] ReadMessageBlob(
    OleDbConnection conn,
    string tableName,
    string metadataId,
    string streamMetadataId,
    string wrappedEntityBlobId,
    int messageId,
    int mailboxId)
        {
            // The query joins string table fragments with the given column and table names. The
            // names are inserted as text, and only the ids are parameters.
            string query = StringTable.GetCachedString918() + wrappedEntityBlobId +
                           StringTable.GetCachedString911() + tableName +
                           StringTable.GetCachedString919() + metadataId +
                           StringTable.GetCachedString920() + streamMetadataId +
                           StringTable.GetCachedString917();

            using (OleDbCommand cmd = new OleDbCommand(query, conn))
            {
                // The two ids are bound by position, so their order must match the placeholders in
                // the query.
                cmd.Parameters.AddWithValue(StringTable.GetCachedString921(), messageId); // item_Reference
                cmd.Parameters.AddWithValue(StringTable.GetCachedString922(), mailboxId); // mailbox_Reference

                using (OleDbDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    // No row and a DB null both return null.
                    if (!reader.Read() || reader.IsDBNull(0)) return null;

                    Type dataType = reader.GetFieldType(0);

                    // A text column is turned into UTF-8 bytes, so callers always receive a byte
                    // array.
                    if (dataType == typeof(string))
                    {
                        string s = reader.GetString(0);
                        return System.Text.Encoding.UTF8.GetBytes(s);
                    }

                    // OLE/OBJECT/BLOB column
                    long totalLen = reader.GetBytes(0, 0, null, 0, 0);
                    // GetBytes with a null buffer gave the total length, so the buffer is sized to
                    // hold the whole value.
                    byte[] buffer = new byte[totalLen];

                    long offset = 0;
                    // The read walks forward in steps of at most 81920 bytes. Stopping on a zero
                    // read leaves any unread tail as zeros.
                    while (offset < totalLen)
                    {
                        int read = (int)reader.GetBytes(0, offset, buffer, (int)offset, (int)Math.Min(81920, totalLen - offset));
                        if (read <= 0) break;
                        offset += read;
                    }

                    return buffer;
                }
            }
        }
    }
}
