/*
 * Converts one Aspose.Email MailMessage into a Microsoft Graph message, creates it in a target
 * mail folder, and then uploads the message's embedded linked resources as separate attachments to
 * that new message. The steps run in a fixed order: map the body, copy the recipient lists, build
 * a zero-padded date string, copy regular attachments, detect embedded resources, build and post
 * the message, then post each embedded resource against the returned message id. Each Graph call
 * goes either to Users[targetUsername] or to Me, depending on ImpersonateUsersCheckBox. When a
 * call fails with an error text that matches one of seven table strings, the code refreshes the
 * token and retries once. That refresh rewrites the shared Constants.graphClientTarget, so later
 * calls in the program also see the new client. The method returns the created message, or null
 * when creation fails or an unhandled exception reaches the outer catch.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Aspose.Email;
using App.Strings;
using Microsoft.Graph;
using Task = System.Threading.Tasks.Task;

namespace WelneLix
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Returns the message as Graph created it, not the locally built object, so callers can
        /// read the server-assigned Id. A null return means no created message is reported: the
        /// build failed, the post failed (including its single retry), an admin token refresh
        /// failed, or an exception reached the outer catch. After the message has been posted, a
        /// null can still come back from an admin token-refresh failure during the
        /// embedded-resource uploads. ex_log_filename receives every logged line.
        /// resourceDestination is used only for a non-admin token refresh.
        /// </summary>
        public async System.Threading.Tasks.Task<Microsoft.Graph.Models.Message> TransformToOffice365MailAsync(Aspose.Email.MailMessage msgin, GraphServiceClient graphClient, string written_message_folder_id, bool msg_was_read, string targetUsername, string resourceDestination, string ex_log_filename)
        {
            // Set to true when the message has top-level linked resources or any alternate view
            // with linked resources. It gates the upload phase after posting; when it stays false,
            // that whole phase is skipped.
            bool has_embeds = false;
            // Any exception not caught by an inner try lands in the final catch, which logs it and
            // returns null. This covers the date string, the attachment count and the non-admin
            // token refresh, whose calls run inside catch blocks and so escape the inner try
            // blocks.
            try
            {
                // identify the message body type is plaintext, HTML or RTF
                string body_value = string.Empty;
                // The default is Html with an empty body. Both stay that way when the BodyType
                // read throws or matches none of the three cases below.
                Microsoft.Graph.Models.BodyType body_type = Microsoft.Graph.Models.BodyType.Html;

                // The three checks compare the same property, so at most one assignment pair runs.
                // Html is the only type that takes HtmlBody; the other two take Body.
                try
                {
                    if (msgin.BodyType == Aspose.Email.Mapi.BodyContentType.PlainText)
                    {
                        body_value = msgin.Body;
                        body_type = Microsoft.Graph.Models.BodyType.Text;
                    }

                    if (msgin.BodyType == Aspose.Email.Mapi.BodyContentType.Html)
                    {
                        body_value = msgin.HtmlBody;
                        body_type = Microsoft.Graph.Models.BodyType.Html;
                    }

                    // Graph's item body supports only Text or Html, so an RTF message is sent as
                    // the plain Body text with type Text and loses its formatting.
                    if (msgin.BodyType == Aspose.Email.Mapi.BodyContentType.Rtf)
                    {
                        body_value = msgin.Body;
                        body_type = Microsoft.Graph.Models.BodyType.Text;
                    }
                }

                catch (System.Exception)
                {
                }

                // If enumeration or an address read throws partway through, the recipients added
                // before the failure are kept and the rest are dropped. The formatted error is not
                // written to the log file.
                var rec_list_to = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (MailAddress crec_to in msgin.To)
                    {
                        string recip_addy_to = crec_to.Address;
                        rec_list_to.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = recip_addy_to,
                                Name = crec_to.DisplayName
                            }
                        });
                    }
                }
                catch (System.Exception exto)
                {
                    string error_message = string.Format(StringTable.StringAt853(), exto);
                }

                // Same copying rule as the To list: a failure keeps only the CC recipients added
                // before it.
                var rec_list_cc = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (MailAddress crec_cc in msgin.CC)
                    {
                        string recip_addy_cc = crec_cc.Address;
                        rec_list_cc.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = recip_addy_cc,
                                Name = crec_cc.DisplayName
                            }
                        });
                    }
                }
                catch (System.Exception exto)
                {
                    string error_message = string.Format(StringTable.StringAt853(), exto);
                }

                // Same copying rule for BCC: partial on failure, and nothing goes to the log file.
                var rec_list_bcc = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (MailAddress crec_bcc in msgin.Bcc)
                    {
                        string recip_addy_bcc = crec_bcc.Address;
                        rec_list_bcc.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = recip_addy_bcc,
                                Name = crec_bcc.DisplayName
                            }
                        });
                    }
                }
                catch (System.Exception exto)
                {
                    string error_message = string.Format(StringTable.StringAt853(), exto);
                }

                // Reply-to addresses are copied the same way and end up in the message's ReplyTo
                // list.
                var rec_list_reply = new List<Microsoft.Graph.Models.Recipient>();
                try
                {
                    foreach (MailAddress crec_reply in msgin.ReplyToList)
                    {
                        string recip_addy_reply = crec_reply.Address;
                        rec_list_reply.Add(new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = recip_addy_reply,
                                Name = crec_reply.DisplayName
                            }
                        });
                    }
                }
                catch (System.Exception exto)
                {
                    string error_message = string.Format(StringTable.StringAt853(), exto);
                }

                // Each date part is padded to two digits, so month 3 becomes "03" and month 12
                // stays "12". If reading the date throws, the part falls back to table string
                // 1548.
                string themonth = string.Empty;
                try
                {
                    themonth = msgin.Date.Month.ToString();
                    if (themonth.Length == 1)
                    {
                        themonth = "0" + themonth;
                    }

                    if (themonth.Length == 0)
                    {
                        themonth = StringTable.GetString1548();
                    }
                }
                catch (System.Exception s_ex)
                {
                    string error_message = string.Format(StringTable.StringAt853(), s_ex);
                    themonth = StringTable.GetString1548();
                }

                // Same padding for the day: 7 becomes "07". On an exception the same fallback
                // string is used.
                string theday = string.Empty;
                try
                {
                    theday = msgin.Date.Day.ToString();
                    if (theday.Length == 1)
                    {
                        theday = "0" + theday;
                    }

                    if (theday.Length == 0)
                    {
                        theday = StringTable.GetString1548();
                    }
                }
                catch (System.Exception s_ex)
                {
                    string error_message = string.Format(StringTable.StringAt853(), s_ex);
                    theday = StringTable.GetString1548();
                }

                // Same padding for the hour: 9 becomes "09", and 0 becomes "00".
                string thehour = string.Empty;
                try
                {
                    thehour = msgin.Date.Hour.ToString();
                    if (thehour.Length == 1)
                    {
                        thehour = "0" + thehour;
                    }

                    if (thehour.Length == 0)
                    {
                        thehour = StringTable.GetString1548();
                    }
                }
                catch (System.Exception s_ex)
                {
                    string error_message = string.Format(StringTable.StringAt853(), s_ex);
                    thehour = StringTable.GetString1548();
                }

                // Same padding for the minute: 5 becomes "05".
                string theminute = string.Empty;
                try
                {
                    theminute = msgin.Date.Minute.ToString();
                    if (theminute.Length == 1)
                    {
                        theminute = "0" + theminute;
                    }

                    if (theminute.Length == 0)
                    {
                        theminute = StringTable.GetString1548();
                    }
                }
                catch (System.Exception s_ex)
                {
                    string error_message = string.Format(StringTable.StringAt853(), s_ex);
                    theminute = StringTable.GetString1548();
                }

                // Same padding for the second: 4 becomes "04". In the catch below, thesecond is
                // not assigned a fallback, so after an exception it keeps its initial empty
                // string.
                string thesecond = string.Empty;
                try
                {
                    thesecond = msgin.Date.Second.ToString();
                    if (thesecond.Length == 1)
                    {
                        thesecond = "0" + thesecond;
                    }

                    if (thesecond.Length == 0)
                    {
                        thesecond = StringTable.GetString1548();
                    }
                }
                catch (System.Exception s_ex)
                {
                    string error_message = string.Format(StringTable.StringAt853(), s_ex);
                }

                // The year is not padded, and the separators come from table strings 751 and 752.
                // For 2021-03-07 09:05:04 the result is "2021-03-07", then separator 751, "09",
                // separator 752, "05", separator 752, "04". This line sits outside any inner try,
                // so a throwing Date property ends the method through the outer catch.
                string msg_create_date_de = msgin.Date.Year.ToString() + "-" + themonth + "-" + theday + StringTable.StringAt751() + thehour + StringTable.StringAt752() + theminute + StringTable.StringAt752() + thesecond;

                bool has_attachments = false;
                // The count is read outside an inner try, so a missing attachment collection sends
                // control to the outer catch, and the method returns null before anything is
                // posted.
                int attachment_count = msgin.Attachments.Count;
                if (attachment_count > 0)
                {
                    has_attachments = true;
                }

                var attach_list = new List<Microsoft.Graph.Models.Attachment>();
                try
                {
                    if (attachment_count > 0)
                    {
                        foreach (Aspose.Email.Attachment cur_attach in msgin.Attachments)
                        {
                            var attach_ctype = cur_attach.ContentType;

                            var attach_content = cur_attach.ContentStream;
                            // Rewinds the stream so CopyTo starts at the first byte even if the
                            // stream was read before. This needs a seekable stream; a non-seekable
                            // one throws here and ends the attachment loop.
                            attach_content.Position = 0;

                            byte[] attach_data = null;
                            // If all three name sources are empty, the name stays null or empty. A
                            // null name then throws at the Length check below, but only when the
                            // media-type test matches.
                            string attach_fname = cur_attach.Name;
                            // Name fallback order is the attachment name, then the disposition
                            // filename, then the content-type name; a null counts as empty.
                            if (string.IsNullOrEmpty(attach_fname))
                            {
                                attach_fname = cur_attach.ContentDisposition.FileName;
                                if (string.IsNullOrEmpty(attach_fname))
                                {
                                    attach_fname = cur_attach.ContentType.Name;
                                }
                            }

                            // Only for media types containing table string 1554 is suffix 994
                            // appended. It is skipped when that suffix is found starting within
                            // the last four characters. Any name shorter than four characters
                            // always gets the suffix.
                            if (cur_attach.ContentType.MediaType.IndexOf(StringTable.GetString1554()) != -1)
                            {
                                if (attach_fname.Length < 4 || attach_fname.IndexOf(StringTable.GetCachedString994(), attach_fname.Length - 4) == -1)
                                {
                                    attach_fname = attach_fname + StringTable.GetCachedString994();
                                }
                            }

                            // The same OData type string 1555 is used later for the
                            // embedded-resource attachments, so both kinds are posted as the same
                            // Graph attachment type.
                            string msg_attach_type = StringTable.GetString1555();
                            using (var ms = new MemoryStream())
                            {
                                // Copies the whole stream into a byte array because Graph's
                                // FileAttachment carries content bytes, not a stream.
                                attach_content.CopyTo(ms);
                                attach_data = ms.ToArray();
                            }

                            // Size is taken from the stream length, not from the copied array. The
                            // two match because the stream was rewound to 0 before the copy.
                            attach_list.Add(new Microsoft.Graph.Models.FileAttachment
                            {
                                Name = attach_fname,
                                ContentId = cur_attach.ContentId,
                                ContentBytes = attach_data,
                                ContentType = cur_attach.ContentType.MediaType,
                                OdataType = msg_attach_type,
                                IsInline = cur_attach.ContentDisposition.Inline,
                                Size = (int)cur_attach.ContentStream.Length
                            });
                        }
                    }
                }
                catch (System.Exception str_ex)
                {
                    // One failing attachment ends the whole loop. Attachments added before it are
                    // kept in attach_list and posted with the message, and the later ones are
                    // skipped. This failure, unlike the recipient failures, is written to the log.
                    string error_message = string.Format(StringTable.StringAt853(), str_ex);
                    AppendLineToFile(string.Concat(Constants.SPACE, error_message), ex_log_filename);
                }

                //Check for message with image attachments and embedded inline images
                try
                {
                    // Only sets the flag. The resources themselves are read again after posting,
                    // so they are not part of attach_list or the message post.
                    int embed_attachment_count = msgin.LinkedResources.Count;
                    if (embed_attachment_count > 0)
                    {
                        has_embeds = true;
                    }
                }
                catch (System.Exception attx)
                {
                    string error_message = string.Format(StringTable.StringAt853(), attx);
                }

                try
                {
                    // Any single alternate view with at least one linked resource is enough to set
                    // the flag. The views are walked again after posting to upload the resources.
                    int int_attachment_count = msgin.AlternateViews.Count;
                    if (int_attachment_count > 0)
                    {
                        AlternateViewCollection inline_atts = msgin.AlternateViews;
                        foreach (AlternateView inline_att in inline_atts)
                        {
                            if (inline_att.LinkedResources.Count > 0)
                            {
                                has_embeds = true;
                            }
                        }
                    }
                }
                catch (System.Exception attx)
                {
                    string error_message = string.Format(StringTable.StringAt853(), attx);
                }

                string subject_remainder = string.Empty;
                var msg_subject = msgin.Subject;
                try
                {
                    // When Subject contains table string 1559 anywhere, its first four characters
                    // are removed into msg_subject and that string is recorded. A null Subject
                    // throws here, which also skips the has_attachments update below.
                    int pos = msgin.Subject.IndexOf(StringTable.GetString1559(), 0);
                    if (pos != -1)
                    {
                        subject_remainder = StringTable.GetString1559();
                        msg_subject = msgin.Subject.Remove(0, 4);
                    }

                    // Checked after the first prefix, so when both strings occur,
                    // subject_remainder ends up as string 1560. In both cases msg_subject is the
                    // original subject minus four characters.
                    int pos2 = msgin.Subject.IndexOf(StringTable.GetString1560(), 0);
                    if (pos2 != -1)
                    {
                        subject_remainder = StringTable.GetString1560();
                        msg_subject = msgin.Subject.Remove(0, 4);
                    }

                    // Re-derives the flag from the attachments actually copied. A count above zero
                    // already set it earlier, so this only confirms it.
                    if (attach_list.Count > 0)
                    {
                        has_attachments = true;
                    }
                }

                catch (System.Exception head_ex)
                {
                    string error_message = string.Format(StringTable.StringAt853(), head_ex);
                }

                // If building the message throws, message stays null, nothing is posted, the
                // error is logged, and the method returns null.
                Microsoft.Graph.Models.Message message = null;
                try
                {
                    // The subject is taken straight from msgin.Subject, not from msg_subject.
                    // Sender carries only the address, while From also carries the display name. A
                    // null From throws a NullReferenceException here, which leaves message null.
                    message = new Microsoft.Graph.Models.Message
                    {
                        Subject = msgin.Subject,
                        Body = new Microsoft.Graph.Models.ItemBody
                        {
                            ContentType = body_type,
                            Content = body_value
                        },
                        IsRead = msg_was_read,
                        ToRecipients = rec_list_to,
                        CcRecipients = rec_list_cc,
                        BccRecipients = rec_list_bcc,
                        ReplyTo = rec_list_reply,
                        Sender = new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = msgin.From.Address.ToString()
                            }
                        },
                        From = new Microsoft.Graph.Models.Recipient
                        {
                            EmailAddress = new Microsoft.Graph.Models.EmailAddress
                            {
                                Address = msgin.From.Address.ToString(),
                                Name = msgin.From.DisplayName
                            }
                        },
                        HasAttachments = has_attachments,
                        Attachments = attach_list,
                        SingleValueExtendedProperties = new List<Microsoft.Graph.Models.SingleValueLegacyExtendedProperty>
                        {
                            new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
                            {
                                // Both extended properties carry the same date string. Their ids
                                // come from table strings 1564 and 1565, so Graph stores the
                                // source message's date rather than the upload time.
                                Id = StringTable.GetString1564(),
                                Value = msg_create_date_de
                            },
                            new Microsoft.Graph.Models.SingleValueLegacyExtendedProperty
                            {
                                Id = StringTable.GetString1565(),
                                Value = msg_create_date_de
                            }
                        }
                    };
                }

                catch (System.Exception msg_ex)
                {
                    string error_message = string.Format(StringTable.StringAt853(), msg_ex);
                    AppendLineToFile(string.Concat(Constants.SPACE, error_message, StringTable.GetString1575()), ex_log_filename);
                }

                // Stays null unless a post succeeds. Only a non-null result unlocks the
                // embedded-resource phase and becomes the return value.
                Microsoft.Graph.Models.Message msg_res = null;

                // First post the message
                if (message != null)
                {
                    try
                    {
                        // The checkbox state is read at each call. Checked posts into
                        // targetUsername's mailbox; unchecked posts into the signed-in user's own
                        // folder. The folder id has to belong to whichever mailbox is used.
                        if (ImpersonateUsersCheckBox.Checked)
                        {
                            msg_res = await graphClient.Users[targetUsername].MailFolders[written_message_folder_id].Messages.PostAsync(message);
                        }

                        else
                        {
                            msg_res = await graphClient.Me.MailFolders[written_message_folder_id].Messages.PostAsync(message);
                        }
                    }

                    catch (System.Exception ex)
                    {
                        // The post failure uses Constants.ERROR_FORMAT rather than table string
                        // 853 and appends suffix 1567, so a log reader can tell it apart from the
                        // other failures.
                        string error_message = string.Format(Constants.ERROR_FORMAT, ex);
                        AppendLineToFile(string.Concat(Constants.SPACE, error_message, StringTable.GetString1567()), ex_log_filename);
                        // A token refresh and one retry happen only when the error text
                        // contains one of the seven table strings; other errors are only logged.
                        if (ex.Message.IndexOf(StringTable.StringAt839(), 0) != -1 ||
                            ex.Message.IndexOf(StringTable.StringAt840(), 0) != -1 ||
                            ex.Message.IndexOf(StringTable.StringAt841(), 0) != -1 ||
                            ex.Message.IndexOf(StringTable.StringAt842(), 0) != -1 ||
                            ex.Message.IndexOf(StringTable.StringAt843(), 0) != -1 ||
                            ex.Message.IndexOf(StringTable.StringAt844(), 0) != -1 ||
                            ex.Message.IndexOf(StringTable.StringAt845(), 0) != -1)
                        {
                            // The refresh path depends on the same checkbox as the post, so the
                            // retry always targets the same mailbox route as the failed attempt.
                            if (ImpersonateUsersCheckBox.Checked)
                            {
                                // In admin mode, a failed token refresh abandons this item and
                                // returns null; after a renewal the retry uses the new client.
                                if (!RefreshAdminTargetToken())
                                {
                                    AppendLineToFile(StringTable.GetString1568(), ex_log_filename);
                                    return null;
                                }
                                // The retry uses whatever client Constants.graphClientTarget holds
                                // after the admin refresh. Reassigning the parameter makes the
                                // later attachment posts in this call use it too.
                                graphClient = Constants.graphClientTarget;
                            }
                            else
                            {
                                // The order matters. The refresh has to update
                                // Constants.resultTarget before a new Graph client is built from
                                // its AccessToken. An exception in these calls escapes the catch
                                // block and ends the method through the outer catch with null.
                                RefreshTargetAccessToken(resourceDestination);
                                Constants.clientTarget.ResourceId = resourceDestination;
                                Constants.clientTarget.ListFolders();
                                // Stores the new client in shared Constants so other code using
                                // graphClientTarget also picks it up. The local graphClient is
                                // then pointed at the same instance.
                                Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(Constants.resultTarget.AccessToken));
                                graphClient = Constants.graphClientTarget;
                            }

                            // This is the only retry. If it fails, the error is logged with suffix
                            // 1576, msg_res stays null, no embedded resources are uploaded, and
                            // the method returns null.
                            try
                            {
                                if (ImpersonateUsersCheckBox.Checked)
                                {
                                    msg_res = await graphClient.Users[targetUsername].MailFolders[written_message_folder_id].Messages.PostAsync(message);
                                }

                                else
                                {
                                    msg_res = await graphClient.Me.MailFolders[written_message_folder_id].Messages.PostAsync(message);
                                }
                            }

                            catch (System.Exception idz)
                            {
                                string error_message2 = string.Format(Constants.ERROR_FORMAT, idz);
                                AppendLineToFile(string.Concat(Constants.SPACE, error_message2, StringTable.GetString1576()), ex_log_filename);
                            }
                        }
                    }
                }

                // Embedded resources are posted as attachments to the already-created message by
                // its Id. This phase needs both a successful post and has_embeds.
                if (msg_res != null)
                {
                    if (has_embeds)
                    {
                        try
                        {
                            // Top-level linked resources are handled first, then those inside
                            // alternate views. Each resource becomes its own attachment POST
                            // request.
                            int attachment_total = msgin.LinkedResources.Count;
                            if (attachment_total > 0)
                            {
                                foreach (LinkedResource mtf in msgin.LinkedResources)
                                {
                                    var attach_content = mtf.ContentStream;
                                    // Rewinds before copying so the whole resource is read, just
                                    // as for regular attachments.
                                    attach_content.Position = 0;

                                    byte[] attach_data = null;
                                    // If the copy throws, attach_data stays null and the
                                    // attachment is still built and posted with null content
                                    // bytes. This copy error is not logged.
                                    try
                                    {
                                        using (var ms = new MemoryStream())
                                        {
                                            attach_content.CopyTo(ms);
                                            attach_data = ms.ToArray();
                                        }
                                    }

                                    catch (System.Exception imgex)
                                    {
                                        string error_message = string.Format(StringTable.StringAt853(), imgex);
                                    }

                                    // Unlike regular attachments, the resource's own name is not
                                    // consulted; only the disposition filename, then the
                                    // content-type name, are tried. A null ContentDisposition
                                    // throws and ends this loop through the catch below.
                                    string attach_fname = mtf.ContentDisposition.FileName;
                                    // No further fallback after the content-type name; a null
                                    // disposition filename counts as empty.
                                    if (string.IsNullOrEmpty(attach_fname))
                                    {
                                        attach_fname = mtf.ContentType.Name;
                                    }

                                    // IsInline and ContentId come from the resource so the body's
                                    // references can match it. Both AdditionalData entries use
                                    // keys from table strings 1571 and 1572. The first maps its
                                    // key to the same string, and the second carries the media
                                    // type.
                                    var msg_res_attachment = new Microsoft.Graph.Models.FileAttachment
                                    {
                                        Name = attach_fname,
                                        ContentId = mtf.ContentId,
                                        ContentBytes = attach_data,
                                        ContentType = mtf.ContentType.MediaType,
                                        OdataType = StringTable.GetString1555(),
                                        IsInline = mtf.ContentDisposition.Inline,
                                        Size = (int)mtf.ContentStream.Length,
                                        AdditionalData = new Dictionary<string, object>()
                                        {
                                            {StringTable.GetString1571(), StringTable.GetString1571()},
                                            {StringTable.GetString1572(), mtf.ContentType.MediaType}
                                        }
                                    };

                                    // A failure here affects only this resource. After logging,
                                    // and a possible retry, the loop moves on to the next linked
                                    // resource.
                                    try
                                    {
                                        if (ImpersonateUsersCheckBox.Checked)
                                        {
                                            _ = await graphClient.Users[targetUsername].MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                        }
                                        else
                                        {
                                            _ = await graphClient.Me.MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                        }
                                    }
                                    catch (System.Exception id)
                                    {
                                        string error_message = string.Format(StringTable.StringAt853(), id);
                                        AppendLineToFile(string.Concat(StringTable.GetString1570(), error_message), ex_log_filename);
                                        // Uses the same seven-string test as the message post, so
                                        // only errors whose text contains one of those strings
                                        // trigger a refresh and retry. All other errors are just
                                        // logged.
                                        if (id.Message.IndexOf(StringTable.StringAt839(), 0) != -1 ||
                                            id.Message.IndexOf(StringTable.StringAt840(), 0) != -1 ||
                                            id.Message.IndexOf(StringTable.StringAt841(), 0) != -1 ||
                                            id.Message.IndexOf(StringTable.StringAt842(), 0) != -1 ||
                                            id.Message.IndexOf(StringTable.StringAt843(), 0) != -1 ||
                                            id.Message.IndexOf(StringTable.StringAt844(), 0) != -1 ||
                                            id.Message.IndexOf(StringTable.StringAt845(), 0) != -1)
                                        {
                                            if (ImpersonateUsersCheckBox.Checked)
                                            {
                                                // A failed admin refresh here returns null even
                                                // though the message has already been created in the
                                                // folder. The caller cannot tell this case apart
                                                // from a failed creation.
                                                if (!RefreshAdminTargetToken())
                                                {
                                                    AppendLineToFile(StringTable.GetString1573(), ex_log_filename);
                                                    return null;
                                                }
                                                graphClient = Constants.graphClientTarget;
                                            }
                                            else
                                            {
                                                // Same non-admin refresh sequence as for the message
                                                // post, including the shared Constants update. An
                                                // exception here propagates to the outer catch.
                                                RefreshTargetAccessToken(resourceDestination);
                                                Constants.clientTarget.ResourceId = resourceDestination;
                                                Constants.clientTarget.ListFolders();
                                                Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(Constants.resultTarget.AccessToken));
                                                graphClient = Constants.graphClientTarget;
                                            }

                                            // This is the single retry for this resource. Its
                                            // failure is logged with suffix 1577, and the loop
                                            // continues with the next resource.
                                            try
                                            {
                                                if (ImpersonateUsersCheckBox.Checked)
                                                {
                                                    _ = await graphClient.Users[targetUsername].MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                                }
                                                else
                                                {
                                                    _ = await graphClient.Me.MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                                }
                                            }
                                            catch (System.Exception ids)
                                            {
                                                string error_message2 = string.Format(Constants.ERROR_FORMAT, ids);
                                                AppendLineToFile(string.Concat(Constants.SPACE, error_message2, StringTable.GetString1577()), ex_log_filename);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception idat)
                        {
                            // Catches failures outside the per-resource post, such as a stream
                            // rewind or a name lookup. Such a failure stops the top-level loop,
                            // but the alternate-view phase below still runs because it has its own
                            // try.
                            string error_message = string.Format(StringTable.StringAt853(), idat);
                            AppendLineToFile(string.Concat(StringTable.GetString1570(), error_message), ex_log_filename);
                        }

                        try
                        {
                            // Check total number of alternateviews
                            if (msgin.AlternateViews.Count > 0)
                            {
                                // Each view's linked resources are uploaded in view order, with
                                // the same attachment shape and retry rules as the top-level
                                // resources.
                                AlternateViewCollection atts = msgin.AlternateViews;
                                foreach (AlternateView att in atts)
                                {
                                    if (att.LinkedResources.Count > 0)
                                    {
                                        LinkedResourceCollection avs = att.LinkedResources;
                                        foreach (LinkedResource av in avs)
                                        {
                                            byte[] attach_data = null;
                                            var attach_content = av.ContentStream;
                                            // Here the copy has no inner try, so an unreadable
                                            // stream ends every remaining alternate view through
                                            // the catch at the end of this phase.
                                            attach_content.Position = 0;

                                            using (var ms = new MemoryStream())
                                            {
                                                attach_content.CopyTo(ms);
                                                attach_data = ms.ToArray();
                                            }

                                            // Same name fallback as the top-level resources: the
                                            // disposition filename, then the content-type name.
                                            string attach_fname = av.ContentDisposition.FileName;
                                            if (string.IsNullOrEmpty(attach_fname))
                                            {
                                                attach_fname = av.ContentType.Name;
                                            }

                                            // Built exactly like the top-level resource
                                            // attachment, so both sources reach Graph in the same
                                            // form.
                                            var msg_res_attachment = new Microsoft.Graph.Models.FileAttachment
                                            {
                                                Name = attach_fname,
                                                ContentId = av.ContentId,
                                                ContentBytes = attach_data,
                                                ContentType = av.ContentType.MediaType,
                                                OdataType = StringTable.GetString1555(),
                                                IsInline = av.ContentDisposition.Inline,
                                                Size = (int)av.ContentStream.Length,
                                                AdditionalData = new Dictionary<string, object>()
                                                {
                                                    {StringTable.GetString1571(), StringTable.GetString1571()},
                                                    {StringTable.GetString1572(), av.ContentType.MediaType}
                                                }
                                            };

                                            // Only this resource's post is covered here. A failure
                                            // with a matching error text leads to a token refresh
                                            // and one retry.
                                            try
                                            {
                                                if (ImpersonateUsersCheckBox.Checked)
                                                {
                                                    _ = await graphClient.Users[targetUsername].MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                                }
                                                else
                                                {
                                                    _ = await graphClient.Me.MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                                }
                                            }
                                            catch (System.Exception ida)
                                            {
                                                string error_message = string.Format(StringTable.StringAt853(), ida);
                                                AppendLineToFile(string.Concat(StringTable.GetString1570(), error_message), ex_log_filename);
                                                // The same seven table strings decide whether a
                                                // refresh is attempted; errors that match none of
                                                // them are only logged.
                                                if (ida.Message.IndexOf(StringTable.StringAt839(), 0) != -1 ||
                                                    ida.Message.IndexOf(StringTable.StringAt840(), 0) != -1 ||
                                                    ida.Message.IndexOf(StringTable.StringAt841(), 0) != -1 ||
                                                    ida.Message.IndexOf(StringTable.StringAt842(), 0) != -1 ||
                                                    ida.Message.IndexOf(StringTable.StringAt843(), 0) != -1 ||
                                                    ida.Message.IndexOf(StringTable.StringAt844(), 0) != -1 ||
                                                    ida.Message.IndexOf(StringTable.StringAt845(), 0) != -1)
                                                {
                                                    if (ImpersonateUsersCheckBox.Checked)
                                                    {
                                                        // As in the other phases, a failed admin refresh
                                                        // returns null even though the message already
                                                        // exists in the target folder.
                                                        if (!RefreshAdminTargetToken())
                                                        {
                                                            AppendLineToFile(StringTable.GetString1574(), ex_log_filename);
                                                            return null;
                                                        }
                                                        graphClient = Constants.graphClientTarget;
                                                    }
                                                    else
                                                    {
                                                        // The non-admin refresh rebuilds the shared Graph
                                                        // client from the new access token before the single
                                                        // retry below.
                                                        RefreshTargetAccessToken(resourceDestination);
                                                        Constants.clientTarget.ResourceId = resourceDestination;
                                                        Constants.clientTarget.ListFolders();
                                                        Constants.graphClientTarget = StandIn.GraphEndpoint.Client(new AccessTokenCredential(Constants.resultTarget.AccessToken));
                                                        graphClient = Constants.graphClientTarget;
                                                    }

                                                    // The retry failure is logged with suffix 1578, so a
                                                    // log reader can tell alternate-view upload failures
                                                    // from top-level ones (1577) and from message
                                                    // failures (1576).
                                                    try
                                                    {
                                                        if (ImpersonateUsersCheckBox.Checked)
                                                        {
                                                            _ = await graphClient.Users[targetUsername].MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                                        }
                                                        else
                                                        {
                                                            _ = await graphClient.Me.MailFolders[written_message_folder_id].Messages[msg_res.Id].Attachments.PostAsync(msg_res_attachment);
                                                        }
                                                    }
                                                    catch (System.Exception idb)
                                                    {
                                                        string error_message2 = string.Format(Constants.ERROR_FORMAT, idb);
                                                        AppendLineToFile(string.Concat(Constants.SPACE, error_message2, StringTable.GetString1578()), ex_log_filename);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception idav)
                        {
                            // Ends the alternate-view phase only. The created message is still
                            // returned, because msg_res was set before this phase began.
                            string error_message = string.Format(StringTable.StringAt853(), idav);
                            AppendLineToFile(string.Concat(StringTable.GetString1570(), error_message), ex_log_filename);
                        }
                    }
                }

                // Returns the created message even when some embedded-resource uploads failed, so
                // a non-null result does not guarantee every image was attached.
                return msg_res;
            }
            catch (System.Exception om_ex)
            {
                // Reached by exceptions that escape the inner try blocks. It logs with suffix
                // 1575, the same suffix used for a failed message build, and then falls through to
                // return null.
                string error_message = string.Format(StringTable.StringAt853(), om_ex);
                AppendLineToFile(string.Concat(Constants.SPACE, error_message, StringTable.GetString1575()), ex_log_filename);
            }

            // Only reached after the outer catch. Every normal path returns msg_res above.
            return null;
        }
    }
}
