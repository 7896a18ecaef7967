/*
 * Copies one parsed mail message into a mailbox folder through Microsoft Graph and returns the
 * item that Graph created, or null. UploadIMAPMessageAsync first maps the source body, the four
 * recipient lists, the sent date and the file attachments onto a Graph Message. It logs any
 * failure in those steps to logFile and carries on with whatever was gathered. It then posts the
 * message either to the mailbox named by UPN or to the signed-in account, depending on the form's
 * impersonation checkbox. When the source has linked resources, on the message or inside alternate
 * views, each one is posted afterwards as a separate attachment of the created item. A Graph call
 * that fails with a message matching any of seven table strings triggers a token refresh, a
 * replacement of the shared client in Constants, and one retry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Graph;
using App.Strings;

namespace WelneLix
{
    public partial class MainWindow : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns the created Graph message. It returns null when building or posting the message
        /// fails, when an admin token refresh fails in impersonation mode, or when an exception
        /// escapes the inner handlers. Failed uploads of linked resources are only logged and don't
        /// change the result. graphClientTarget is reassigned after a refresh, so every later Graph
        /// call in this same invocation uses the new client. isRead sets both the IsRead property
        /// and the message-flags extended property.
        /// </summary>
        private async System.Threading.Tasks.Task<Microsoft.Graph.Models.Message> UploadIMAPMessageAsync(System.String UPN, Aspose.Email.MailMessage sourceMessagesToUpload, System.String folderName, GraphServiceClient graphClientTarget, bool isRead, System.String resourceId, System.String logFile)
        {
            string OdataType;
            // Each catch block overwrites ex with its own exception before formatting it, so ex
            // only ever holds the most recent failure.
            Exception ex;
            DateTime dt1;
            int num1;
            bool attachFlag;
            // Starts false and is set true only by the two linked-resource scans further down. It
            // decides whether the second upload phase runs after the message is created.
            bool linkedFlag = false;

            try
            {
                string bodyText = string.Empty;
                // These are the defaults that get sent when the source body kind matches none of
                // the three branches below: an empty body marked as HTML.
                var bodyType = Microsoft.Graph.Models.BodyType.Html;
                try
                {
                    // Plain text and RTF both read Body and are sent as Graph Text, so RTF content
                    // is not carried over as RTF. HTML reads HtmlBody and is sent as Html.
                    if (sourceMessagesToUpload.BodyType == Aspose.Email.Mapi.BodyContentType.PlainText)
                    {
                        bodyText = sourceMessagesToUpload.Body;
                        bodyType = Microsoft.Graph.Models.BodyType.Text;
                    }
                    else if (sourceMessagesToUpload.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        bodyText = sourceMessagesToUpload.HtmlBody;
                        bodyType = Microsoft.Graph.Models.BodyType.Html;
                    }
                    else if (sourceMessagesToUpload.BodyType == Aspose.Email.Mapi.BodyContentType.Rtf)
                    {
                        bodyText = sourceMessagesToUpload.Body;
                        bodyType = Microsoft.Graph.Models.BodyType.Text;
                    }
                }
                catch (Exception ex2)
                {
                    // A failure here leaves bodyText and bodyType at whatever they held, and the
                    // upload still goes ahead with that body.
                    ex = ex2;
                    string errorMsg = string.Format(Constants.ERROR_FORMAT, ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + Environment.NewLine, logFile);
                }

                // Each recipient list is built inside its own try. An exception part-way through
                // one list keeps the entries already added to that list and leaves the other lists
                // unaffected.
                var to = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (Aspose.Email.MailAddress toEnum in sourceMessagesToUpload.To)
                    {
                        // Address and display name are copied exactly as they are. Nothing is
                        // validated or de-duplicated, so repeated addresses stay repeated.
                        to.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = toEnum.Address,
                                Name = toEnum.DisplayName,
                            },
                        });
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                // Built the same way as the To list and mapped to CcRecipients.
                var cc = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (Aspose.Email.MailAddress ccEnum in sourceMessagesToUpload.CC)
                    {
                        cc.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = ccEnum.Address,
                                Name = ccEnum.DisplayName,
                            },
                        });
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                // Built the same way as the To list and mapped to BccRecipients.
                var bcc = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (Aspose.Email.MailAddress bccEnum in sourceMessagesToUpload.Bcc)
                    {
                        bcc.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = bccEnum.Address,
                                Name = bccEnum.DisplayName,
                            },
                        });
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                // The source reply-to addresses become the Graph ReplyTo list.
                var rto = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (Aspose.Email.MailAddress rEnum in sourceMessagesToUpload.ReplyToList)
                    {
                        rto.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = rEnum.Address,
                                Name = rEnum.DisplayName,
                            },
                        });
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                // Month, day, hour, minute and second are each turned into two-digit text in
                // separate try blocks. Each block reads Date again, so one failing part does not
                // stop the others.
                string sentDateMonth = string.Empty;
                try
                {
                    dt1 = sourceMessagesToUpload.Date;
                    num1 = dt1.Month;
                    sentDateMonth = num1.ToString();
                    // Pads single digits. Month 3 gives "3", which has length 1 and becomes "03";
                    // month 11 stays "11".
                    if (sentDateMonth.Length == 1)
                    {
                        sentDateMonth = "0" + sentDateMonth;
                    }

                    // int.ToString always yields at least one character, so this branch does not
                    // run. The "00" fallback actually comes from the catch below.
                    if (sentDateMonth.Length == 0)
                    {
                        sentDateMonth += "00";
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                    // If reading Date throws, the month falls back to "00" and the remaining parts
                    // are still attempted.
                    sentDateMonth = "00";
                }

                string sentDateDay = string.Empty;
                try
                {
                    dt1 = sourceMessagesToUpload.Date;
                    num1 = dt1.Day;
                    sentDateDay = num1.ToString();
                    if (sentDateDay.Length == 1)
                    {
                        sentDateDay = "0" + sentDateDay;
                    }

                    if (sentDateDay.Length == 0)
                    {
                        sentDateDay += "00";
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                    // Same fallback as for the month: the day becomes "00" when Date cannot be
                    // read.
                    sentDateDay = "00";
                }

                string sentDateHour = string.Empty;
                try
                {
                    dt1 = sourceMessagesToUpload.Date;
                    num1 = dt1.Hour;
                    sentDateHour = num1.ToString();
                    if (sentDateHour.Length == 1)
                    {
                        sentDateHour = "0" + sentDateHour;
                    }

                    if (sentDateHour.Length == 0)
                    {
                        sentDateHour += "00";
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                    // The hour falls back to "00" on failure, like the month and the day.
                    sentDateHour = "00";
                }

                string sentDateMinute = string.Empty;
                try
                {
                    dt1 = sourceMessagesToUpload.Date;
                    num1 = dt1.Minute;
                    sentDateMinute = num1.ToString();
                    if (sentDateMinute.Length == 1)
                    {
                        sentDateMinute = "0" + sentDateMinute;
                    }

                    if (sentDateMinute.Length == 0)
                    {
                        sentDateMinute += "00";
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                    // The minute falls back to "00" on failure, like the parts above.
                    sentDateMinute = "00";
                }

                string sentDateSecond = string.Empty;
                try
                {
                    dt1 = sourceMessagesToUpload.Date;
                    num1 = dt1.Second;
                    sentDateSecond = num1.ToString();
                    if (sentDateSecond.Length == 1)
                    {
                        sentDateSecond = "0" + sentDateSecond;
                    }

                    if (sentDateSecond.Length == 0)
                    {
                        sentDateSecond += "00";
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                // Joins the parts into a sortable timestamp with no time-zone suffix. Year Y,
                // month 3, day 7 and time 9:05:02 give "Y-03-07T09:05:02". The year is not padded,
                // so a year below 1000 gives fewer than four digits.
                string sentDate = string.Empty;
                // This read of Date sits outside any inner try. If it throws, control goes to the
                // outermost catch and the method returns null.
                dt1 = sourceMessagesToUpload.Date;
                sentDate = dt1.Year.ToString() + "-" + sentDateMonth + "-" + sentDateDay +
                    "T" + sentDateHour + ":" + sentDateMinute + ":" + sentDateSecond;

                // attachFlag becomes true whenever the source lists any attachment. This happens
                // before conversion, so HasAttachments can be true even when fewer attachments
                // than that end up in the list.
                attachFlag = false;
                // Reading Attachments.Count is also outside an inner try, so a failure here ends
                // the whole upload through the outermost catch.
                int attachCount = sourceMessagesToUpload.Attachments.Count;
                if (attachCount > 0)
                {
                    attachFlag = true;
                }

                List<Microsoft.Graph.Models.Attachment> attachments = new List<Microsoft.Graph.Models.Attachment>();
                // One try wraps the entire loop. An exception on any attachment stops the loop:
                // attachments already converted are kept and the later ones are dropped.
                try
                {
                    if (attachCount > 0)
                    {
                        foreach (Aspose.Email.Attachment attachment in sourceMessagesToUpload.Attachments)
                        {
                            Aspose.Email.Attachment att1 = attachment;
                            var cType1 = att1.ContentType;
                            var xstream = att1.ContentStream;
                            // Rewinds the content stream so the copy below reads from the start,
                            // even if something already read the stream.
                            xstream.Position = 0;
                            byte[] attBytes = null;

                            string name = att1.Name;
                            // Picks a name in order: the attachment name, then the
                            // Content-Disposition file name, then the Content-Type name parameter.
                            if (string.IsNullOrEmpty(name))
                            {
                                name = att1.ContentDisposition.FileName;
                                if (string.IsNullOrEmpty(name))
                                {
                                    name = att1.ContentType.Name;
                                }
                            }

                            // Matches any media type containing "message/rfc", such as an embedded
                            // message. The IndexOf call starts four characters before the end, so
                            // it only checks the tail. "Report" becomes "Report.eml", "Note.eml"
                            // is left unchanged, and "ab" (shorter than four characters) becomes
                            // "ab.eml".
                            if ((att1.ContentType.MediaType.IndexOf("message/rfc") != -1))
                            {
                                if (name.Length < 4 || name.IndexOf(".eml", name.Length - 4) == -1)
                                {
                                    name = name + ".eml";
                                }
                            }

                            // The OData type tells Graph to deserialize the entry as a file
                            // attachment.
                            OdataType = "#microsoft.graph.fileAttachment";

                            using (MemoryStream ms1 = new MemoryStream())
                            {
                                // Copies the whole stream into memory; the bytes travel inline in
                                // the create request together with the message.
                                xstream.CopyTo(ms1);
                                attBytes = ms1.ToArray();
                            }

                            // Size is the stream length cast to int. IsInline and ContentId come
                            // from the source disposition and headers, so HTML references to
                            // inline parts keep their content IDs.
                            attachments.Add(new Microsoft.Graph.Models.FileAttachment
                            {
                                Name = name,
                                ContentId = att1.ContentId,
                                ContentBytes = attBytes,
                                ContentType = att1.ContentType.MediaType,
                                OdataType = OdataType,
                                IsInline = att1.ContentDisposition.Inline,
                                Size = (int)(att1.ContentStream.Length),
                            });
                        }
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                try
                {
                    // Only records that message-level linked resources exist. They are uploaded
                    // after the message is created.
                    if (sourceMessagesToUpload.LinkedResources.Count > 0)
                    {
                        linkedFlag = true;
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                // A single alternate view that carries linked resources is enough to set
                // linkedFlag. The views' resources are uploaded in the second phase.
                try
                {
                    var totalAltViews = sourceMessagesToUpload.AlternateViews.Count;
                    if (totalAltViews > 0)
                    {
                        var aviews = sourceMessagesToUpload.AlternateViews;
                        foreach (Aspose.Email.AlternateView av1 in aviews)
                        {
                            if (av1.LinkedResources.Count > 0)
                            {
                                linkedFlag = true;
                            }
                        }
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                string newSubject = string.Empty;
                string newSubject2 = sourceMessagesToUpload.Subject;
                try
                {
                    int removeFW1 = sourceMessagesToUpload.Subject.IndexOf("FW: ", 0);
                    if (removeFW1 != (-1))
                    {
                        newSubject = "FW: ";
                        newSubject2 = sourceMessagesToUpload.Subject.Remove(0, 4);
                    }

                    int removeRE1 = sourceMessagesToUpload.Subject.IndexOf("RE: ", 0);
                    if (removeRE1 != (-1))
                    {
                        newSubject = "RE: ";
                        newSubject2 = sourceMessagesToUpload.Subject.Remove(0, 4);
                    }

                    if ((attachments.Count > 0))
                    {
                        attachFlag = true;
                    }
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                // Stays null if the object initializer throws, for example when From is null and
                // .Address is dereferenced. In that case nothing is posted and the method returns
                // null.
                Microsoft.Graph.Models.Message requestBodyUploadMessage = null;
                try
                {
                    // The subject is taken from the source unchanged. Sender carries only the
                    // address, while From carries the address and the display name.
                    requestBodyUploadMessage = new Microsoft.Graph.Models.Message
                    {
                        Subject = sourceMessagesToUpload.Subject,
                        Body = new Microsoft.Graph.Models.ItemBody
                        {
                            ContentType = bodyType,
                            Content = bodyText,
                        },
                        IsRead = isRead,
                        ToRecipients = to,
                        CcRecipients = cc,
                        BccRecipients = bcc,
                        ReplyTo = rto,
                        Sender = new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = sourceMessagesToUpload.From.Address.ToString(),
                            },
                        },
                        From = new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = sourceMessagesToUpload.From.Address.ToString(),
                                Name = sourceMessagesToUpload.From.DisplayName
                            },
                        },
                        HasAttachments = attachFlag,
                        Attachments = attachments,
                        SingleValueExtendedProperties = new List<Microsoft.Graph.Models.SingleValueLegacyExtendedProperty> {
                            new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
                            {
                                // These are raw MAPI properties set by tag. The message flags
                                // (0x0E07, an integer) mark the item read or unread and not a
                                // draft. 0x0039 and 0x0E06 both receive sentDate, so the item
                                // shows the source date instead of the upload time.
                                Id = "Integer 0x0E07",
                                Value = isRead ? "1" : "0",
                            },
                            new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
                            {
                                Id="SystemTime 0x0039",
                                Value=sentDate,
                            },
                            new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
                            {
                                Id="SystemTime 0x0E06",
                                Value=sentDate,
                            },
                        },
                    };
                }
                catch (Exception ex2)
                {
                    ex = ex2;
                    string errorMsg = string.Format("{0}", ex);
                    AppendLineToFile("EXCEPTION: " + errorMsg + "\r\n", logFile);
                }

                Microsoft.Graph.Models.Message createdMessageResult = null;
                // Skips posting when building the request body failed.
                if ((requestBodyUploadMessage != null))
                {
                    try
                    {
                        // The checkbox is read at the moment of each call. Users[UPN] targets the
                        // named mailbox, while Me targets whichever account the client's token
                        // belongs to, and UPN is then ignored. folderName is used directly as the
                        // mail folder path segment.
                        if (ImpersonateUsersCheckBox.Checked)
                        {
                            createdMessageResult = await graphClientTarget.Users[UPN].MailFolders[folderName].Messages.PostAsync(requestBodyUploadMessage);
                        }
                        else
                        {
                            createdMessageResult = await graphClientTarget.Me.MailFolders[folderName].Messages.PostAsync(requestBodyUploadMessage);
                        }
                    }
                    catch (Exception ex2)
                    {
                        ex = ex2;
                        string errorMsg = string.Format(Constants.ERROR_FORMAT, ex);
                        // Logs the failure first, whatever happens next, so the original error is
                        // kept even when the retry succeeds.
                        AppendLineToFile("EXCEPTION: " + errorMsg + StringTable.GetString1567(), logFile);

                        // Checks the exception message against seven strings from the string
                        // table. Only a match leads to the refresh-and-retry branch; any other
                        // failure is just logged and createdMessageResult stays null.
                        bool tokenExpired = ex.Message.IndexOf(StringTable.StringAt839(), 0) != -1
                            || ex.Message.IndexOf(StringTable.StringAt840(), 0) != -1
                            || ex.Message.IndexOf(StringTable.StringAt841(), 0) != -1
                            || ex.Message.IndexOf(StringTable.StringAt842(), 0) != -1
                            || ex.Message.IndexOf(StringTable.StringAt843(), 0) != -1
                            || ex.Message.IndexOf(StringTable.StringAt844(), 0) != -1
                            || ex.Message.IndexOf(StringTable.StringAt845(), 0) != -1;
                        if (tokenExpired)
                        {
                            if (ImpersonateUsersCheckBox.Checked)
                            {
                                // In impersonation mode, a failed admin token refresh is logged
                                // and the whole upload is abandoned with null.
                                if (!RefreshAdminTargetToken())
                                {
                                    AppendLineToFile(StringTable.GetString1568(), logFile);
                                    return null;
                                }
                                // Takes the shared client from Constants for the retry and for
                                // every later call in this invocation.
                                graphClientTarget = Constants.graphClientTarget;
                            }
                            else
                            {
                                // The order matters here. First the token is refreshed for
                                // resourceId, then the shared target client gets that ResourceId
                                // and lists its folders, and only then is a new Graph client built
                                // from Constants.resultTarget.AccessToken. Building the client
                                // last means it reads whatever token the preceding calls left
                                // there.
                                RefreshTargetAccessToken(resourceId);
                                Constants.clientTarget.ResourceId = resourceId;
                                Constants.clientTarget.ListFolders();
                                // Stores the new client in Constants so other callers pick it up
                                // too, then uses it locally.
                                Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(Constants.resultTarget.AccessToken));
                                graphClientTarget = Constants.graphClientTarget;
                            }

                            // Exactly one retry, sending the same request body. If the retry fails
                            // it is only logged; createdMessageResult stays null, the
                            // linked-resource phase is skipped and null is returned.
                            try
                            {
                                if (ImpersonateUsersCheckBox.Checked)
                                {
                                    createdMessageResult = await graphClientTarget.Users[UPN].MailFolders[folderName].Messages.PostAsync(requestBodyUploadMessage);
                                }
                                else
                                {
                                    createdMessageResult = await graphClientTarget.Me.MailFolders[folderName].Messages.PostAsync(requestBodyUploadMessage);
                                }
                            }
                            catch (Exception ex3)
                            {
                                string retryMsg = string.Format(Constants.ERROR_FORMAT, ex3);
                                AppendLineToFile("EXCEPTION: " + retryMsg + StringTable.GetString1569(), logFile);
                            }
                        }
                    }
                }

                // The second phase runs only when the item exists and linkedFlag is set. Each
                // resource is posted to the created item's attachments, addressed by its Id under
                // the same folder path.
                if (createdMessageResult != null && linkedFlag)
                {
                    // One try wraps the whole message-level loop, so an unexpected exception skips
                    // the remaining resources. The alternate-view phase below still runs
                    // afterwards.
                    try
                    {
                        if (sourceMessagesToUpload.LinkedResources.Count > 0)
                        {
                            foreach (Aspose.Email.LinkedResource resource in sourceMessagesToUpload.LinkedResources)
                            {
                                var resourceStream = resource.ContentStream;
                                // Rewinds the resource stream so the full content is copied.
                                resourceStream.Position = 0;
                                byte[] resourceBytes = null;
                                // The copy has its own try. If it fails, resourceBytes stays null
                                // and the attachment is still built and posted without content
                                // bytes.
                                try
                                {
                                    using (MemoryStream ms1 = new MemoryStream())
                                    {
                                        resourceStream.CopyTo(ms1);
                                        resourceBytes = ms1.ToArray();
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    ex = ex2;
                                    string errorMsg = string.Format("{0}", ex);
                                    AppendLineToFile(StringTable.GetString1570() + errorMsg, logFile);
                                }

                                // Falls back from the disposition file name to the Content-Type
                                // name. Unlike the file attachments above, the resource's own Name
                                // is not consulted.
                                string resourceName = resource.ContentDisposition.FileName;
                                if (string.IsNullOrEmpty(resourceName))
                                {
                                    resourceName = resource.ContentType.Name;
                                }

                                // Inline status and content ID come from the resource.
                                // AdditionalData adds two extra entries taken from the string
                                // table to the request payload; the second entry's value is the
                                // resource media type.
                                var resourceAttachment = new Microsoft.Graph.Models.FileAttachment
                                {
                                    Name = resourceName,
                                    ContentId = resource.ContentId,
                                    ContentBytes = resourceBytes,
                                    ContentType = resource.ContentType.MediaType,
                                    OdataType = "#microsoft.graph.fileAttachment",
                                    IsInline = resource.ContentDisposition.Inline,
                                    Size = (int)(resource.ContentStream.Length),
                                    AdditionalData = new Dictionary<string, object>
                                    {
                                        { StringTable.GetString1571(), StringTable.GetString1571() },
                                        { StringTable.GetString1572(), resource.ContentType.MediaType },
                                    },
                                };

                                try
                                {
                                    // The same impersonation switch as for the message. A failure
                                    // here affects only this one resource.
                                    if (ImpersonateUsersCheckBox.Checked)
                                    {
                                        await graphClientTarget.Users[UPN].MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(resourceAttachment);
                                    }
                                    else
                                    {
                                        await graphClientTarget.Me.MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(resourceAttachment);
                                    }
                                }
                                catch (Exception ex2)
                                {
                                    ex = ex2;
                                    string errorMsg = string.Format("{0}", ex);
                                    AppendLineToFile(StringTable.GetString1570() + errorMsg, logFile);

                                    // The same seven-string test as for the message post, followed
                                    // by the same refresh and a single retry.
                                    bool tokenExpired = ex.Message.IndexOf(StringTable.StringAt839(), 0) != -1
                                        || ex.Message.IndexOf(StringTable.StringAt840(), 0) != -1
                                        || ex.Message.IndexOf(StringTable.StringAt841(), 0) != -1
                                        || ex.Message.IndexOf(StringTable.StringAt842(), 0) != -1
                                        || ex.Message.IndexOf(StringTable.StringAt843(), 0) != -1
                                        || ex.Message.IndexOf(StringTable.StringAt844(), 0) != -1
                                        || ex.Message.IndexOf(StringTable.StringAt845(), 0) != -1;
                                    if (tokenExpired)
                                    {
                                        if (ImpersonateUsersCheckBox.Checked)
                                        {
                                            // When the admin refresh fails here, null is returned
                                            // even though the message was already created in the
                                            // folder.
                                            if (!RefreshAdminTargetToken())
                                            {
                                                AppendLineToFile(StringTable.GetString1573(), logFile);
                                                return null;
                                            }
                                            graphClientTarget = Constants.graphClientTarget;
                                        }
                                        else
                                        {
                                            // The same refresh sequence as for the message post.
                                            // It replaces both the shared client and the local
                                            // one.
                                            RefreshTargetAccessToken(resourceId);
                                            Constants.clientTarget.ResourceId = resourceId;
                                            Constants.clientTarget.ListFolders();
                                            Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(Constants.resultTarget.AccessToken));
                                            graphClientTarget = Constants.graphClientTarget;
                                        }

                                        // One retry of this resource; a second failure is only
                                        // logged and the loop moves on to the next resource.
                                        try
                                        {
                                            if (ImpersonateUsersCheckBox.Checked)
                                            {
                                                await graphClientTarget.Users[UPN].MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(resourceAttachment);
                                            }
                                            else
                                            {
                                                await graphClientTarget.Me.MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(resourceAttachment);
                                            }
                                        }
                                        catch (Exception ex3)
                                        {
                                            string retryMsg = string.Format(Constants.ERROR_FORMAT, ex3);
                                            AppendLineToFile("EXCEPTION: " + retryMsg + StringTable.GetString1569(), logFile);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Catches failures outside the per-resource handlers, such as reading
                        // LinkedResources or a content stream. The remaining message-level
                        // resources are skipped.
                        ex = ex2;
                        string errorMsg = string.Format("{0}", ex);
                        AppendLineToFile(StringTable.GetString1570() + errorMsg, logFile);
                    }

                    // Uploads every linked resource of every alternate view as a separate
                    // attachment, using the same item, path and payload shape as the message-level
                    // resources.
                    try
                    {
                        if (sourceMessagesToUpload.AlternateViews.Count > 0)
                        {
                            foreach (Aspose.Email.AlternateView view in sourceMessagesToUpload.AlternateViews)
                            {
                                if (view.LinkedResources.Count > 0)
                                {
                                    foreach (Aspose.Email.LinkedResource viewResource in view.LinkedResources)
                                    {
                                        byte[] viewBytes = null;
                                        var viewStream = viewResource.ContentStream;
                                        // Here the stream copy has no try of its own. A failing
                                        // copy jumps to the catch at the end of this block and
                                        // skips all remaining view resources, including those in
                                        // later views.
                                        viewStream.Position = 0;
                                        using (MemoryStream ms1 = new MemoryStream())
                                        {
                                            viewStream.CopyTo(ms1);
                                            viewBytes = ms1.ToArray();
                                        }

                                        // The same name fallback as for the message-level
                                        // resources: disposition file name first, then
                                        // Content-Type name.
                                        string viewResourceName = viewResource.ContentDisposition.FileName;
                                        if (string.IsNullOrEmpty(viewResourceName))
                                        {
                                            viewResourceName = viewResource.ContentType.Name;
                                        }

                                        // Built like the message-level resource attachment,
                                        // including the two extra AdditionalData entries.
                                        var viewAttachment = new Microsoft.Graph.Models.FileAttachment
                                        {
                                            Name = viewResourceName,
                                            ContentId = viewResource.ContentId,
                                            ContentBytes = viewBytes,
                                            ContentType = viewResource.ContentType.MediaType,
                                            OdataType = "#microsoft.graph.fileAttachment",
                                            IsInline = viewResource.ContentDisposition.Inline,
                                            Size = (int)(viewResource.ContentStream.Length),
                                            AdditionalData = new Dictionary<string, object>
                                            {
                                                { StringTable.GetString1571(), StringTable.GetString1571() },
                                                { StringTable.GetString1572(), viewResource.ContentType.MediaType },
                                            },
                                        };

                                        // The post is routed by the checkbox as before. A failure
                                        // is confined to this resource unless the refresh path
                                        // returns.
                                        try
                                        {
                                            if (ImpersonateUsersCheckBox.Checked)
                                            {
                                                await graphClientTarget.Users[UPN].MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(viewAttachment);
                                            }
                                            else
                                            {
                                                await graphClientTarget.Me.MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(viewAttachment);
                                            }
                                        }
                                        catch (Exception ex2)
                                        {
                                            ex = ex2;
                                            string errorMsg = string.Format("{0}", ex);
                                            AppendLineToFile(StringTable.GetString1570() + errorMsg, logFile);

                                            // The same seven-string test, leading to a refresh and
                                            // a single retry.
                                            bool tokenExpired = ex.Message.IndexOf(StringTable.StringAt839(), 0) != -1
                                                || ex.Message.IndexOf(StringTable.StringAt840(), 0) != -1
                                                || ex.Message.IndexOf(StringTable.StringAt841(), 0) != -1
                                                || ex.Message.IndexOf(StringTable.StringAt842(), 0) != -1
                                                || ex.Message.IndexOf(StringTable.StringAt843(), 0) != -1
                                                || ex.Message.IndexOf(StringTable.StringAt844(), 0) != -1
                                                || ex.Message.IndexOf(StringTable.StringAt845(), 0) != -1;
                                            if (tokenExpired)
                                            {
                                                if (ImpersonateUsersCheckBox.Checked)
                                                {
                                                    if (!RefreshAdminTargetToken())
                                                    {
                                                        AppendLineToFile(StringTable.GetString1574(), logFile);
                                                        // Returns null after the message has already been
                                                        // created, so the caller sees a failure for an item
                                                        // that exists.
                                                        return null;
                                                    }
                                                    graphClientTarget = Constants.graphClientTarget;
                                                }
                                                else
                                                {
                                                    // The same non-impersonation refresh sequence. It
                                                    // updates both Constants.graphClientTarget and the
                                                    // local client.
                                                    RefreshTargetAccessToken(resourceId);
                                                    Constants.clientTarget.ResourceId = resourceId;
                                                    Constants.clientTarget.ListFolders();
                                                    Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(Constants.resultTarget.AccessToken));
                                                    graphClientTarget = Constants.graphClientTarget;
                                                }

                                                // One retry only; a failure is logged and processing
                                                // continues with the next view resource.
                                                try
                                                {
                                                    if (ImpersonateUsersCheckBox.Checked)
                                                    {
                                                        await graphClientTarget.Users[UPN].MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(viewAttachment);
                                                    }
                                                    else
                                                    {
                                                        await graphClientTarget.Me.MailFolders[folderName].Messages[createdMessageResult.Id].Attachments.PostAsync(viewAttachment);
                                                    }
                                                }
                                                catch (Exception ex3)
                                                {
                                                    string retryMsg = string.Format(Constants.ERROR_FORMAT, ex3);
                                                    AppendLineToFile("EXCEPTION: " + retryMsg + StringTable.GetString1569(), logFile);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Any exception reaching this catch ends the alternate-view uploads. The
                        // created message is still returned below.
                        ex = ex2;
                        string errorMsg = string.Format("{0}", ex);
                        AppendLineToFile(StringTable.GetString1570() + errorMsg, logFile);
                    }
                }

                // Returns the created item even when some linked-resource uploads failed; those
                // failures appear only in the log.
                return createdMessageResult;
            }
            catch (Exception ex2)
            {
                // Catches anything the inner handlers don't, such as the Date read or the
                // attachment count. It logs the error and falls through to return null.
                ex = ex2;
                string errorMsg = string.Format("{0}", ex);
                AppendLineToFile("EXCEPTION: " + errorMsg + StringTable.GetString1575(), logFile);
            }

            // Reached only through the outermost catch.
            return null;
        }
    }
}
