/*
 * Copies an archived MAPI appointment into a Microsoft Graph calendar through the shared
 * Constants.graphClientTarget client. PostCalendarEventAsync creates the event in calendarId and
 * then patches three legacy extended properties onto it, while PostEventAttachmentsAsync posts the
 * appointment's attachments to an event that already exists and is found by id. Each Graph call
 * goes through Users[mailboxUser] or Me, depending on ImpersonateUsersCheckBox. A failure is
 * logged, and when the formatted error text contains any of seven string-table substrings, the
 * token is refreshed and the same step is retried once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Strings;
using Aspose.Email.Mapi;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.Calendars.Item.Events;
namespace WelneLix;

partial class MainWindow
{
    /// <summary>
    /// Uploads every attachment of the archived appointment to the already-created event eventId;
    /// returns only the last attachment posted, or null if there are none or the upload never
    /// succeeds.
    /// </summary>
    private async Task<Attachment?> PostEventAttachmentsAsync(MapiCalendar calItem, string targetAccount, string eventId, string mailboxUser, string calendarId, string logFolder)
    {
        Attachment? _postedAttach = null;
        List<Attachment> sAttachments = new List<Attachment>();
        int postedCount = 0;
        try
        {
            // Every attachment is converted before any upload starts, so the retry can later drop
            // the ones already posted by position in this list.
            foreach (MapiAttachment fileAttachment in calItem.Attachments)
            {
                // The name and bytes come from the MAPI attachment, but ContentType is the same
                // string-table value for every attachment, whatever the source file's type.
                FileAttachment _attach2 = new FileAttachment
                {
                    Name = fileAttachment.DisplayName,
                    ContentBytes = fileAttachment.BinaryData,
                    ContentType = StringTable.GetString1520()
                };
                sAttachments.Add(_attach2);
            }
            // Impersonation addresses the event through Users[mailboxUser]; otherwise it goes through
            // Me, the signed-in account, and mailboxUser is not used.
            if (ImpersonateUsersCheckBox.Checked)
                foreach (var at in sAttachments)
                {
                    // postedCount rises only after PostAsync returns, so it counts the attachments
                    // that reached the event before an exception.
                    _postedAttach = await Constants.graphClientTarget.Users[mailboxUser].Events[eventId].Attachments.PostAsync(at);
                    postedCount++;
                }
            else
                foreach (var at in sAttachments)
                {
                    _postedAttach = await Constants.graphClientTarget.Me.Events[eventId].Attachments.PostAsync(at);
                    postedCount++;
                }
        }
        catch (Exception _retriErrTarget)
        {
            // The search below runs over this formatted text, so it checks whatever ERROR_FORMAT
            // renders from the exception.
            string strerrTarget = string.Format(Constants.ERROR_FORMAT, _retriErrTarget);
            AppendLineToFile(StringTable.GetRetryMessagePrefix() + strerrTarget + StringTable.GetString1534(), logFolder);
            // IndexOf(string, int) runs a case-sensitive, culture-sensitive search from index 0.
            // Any error text without one of these seven substrings is only logged, and the method
            // returns whatever attachment was posted last before the failure.
            if ((strerrTarget.IndexOf(StringTable.StringAt839(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt840(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt841(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt842(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt843(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt844(), 0) != -1)
          || (strerrTarget.IndexOf(StringTable.StringAt845(), 0) != -1))
            {
                if (ImpersonateUsersCheckBox.Checked)
                {
                    // Impersonation uses the admin token refresh, while the signed-in path
                    // refreshes the token for targetAccount; either failure ends the method with
                    // null.
                    if (RefreshAdminTargetToken() == false)
                    {
                        AppendLineToFile(StringTable.GetString1535(), logFolder);
                        return null;
                    }
                }
                else if (!RefreshUserTargetToken(targetAccount))
                {
                    AppendLineToFile(StringTable.GetString1535(), logFolder);
                    return null;
                }

                // The retry posts only the attachments after those already posted, so none
                // appears twice on the event.
                try
                {
                    // With five attachments where the third one throws, postedCount is 2, so
                    // RemoveRange(0, 2) leaves three items and the retry posts the third through
                    // the fifth. postedCount is not updated in this retry.
                    sAttachments.RemoveRange(0, postedCount);
                    if (ImpersonateUsersCheckBox.Checked)
                        foreach (FileAttachment at in sAttachments)
                            _postedAttach = await Constants.graphClientTarget.Users[mailboxUser].Events[eventId].Attachments.PostAsync(at);
                    else
                        foreach (FileAttachment at in sAttachments)
                            _postedAttach = await Constants.graphClientTarget.Me.Events[eventId].Attachments.PostAsync(at);
                }
                catch (Exception _retryErrTarget)
                {
                    // A second failure is logged with its own suffix and is not rethrown, and no
                    // further retry follows.
                    string str_RetryErrTarget = string.Format(Constants.ERROR_FORMAT, _retryErrTarget);
                    AppendLineToFile(StringTable.GetRetryMessagePrefix() + str_RetryErrTarget + StringTable.GetString1536(), logFolder);
                }
            }
        }
        // After a partial retry this is the last attachment that succeeded, not a full record of
        // what was uploaded.
        return _postedAttach;
    }
    /// <summary>
    /// Creates caleventTarget in calendarId and then patches organizer data onto it as extended
    /// properties. It returns the patched event, or null when creation, a token refresh or the
    /// patch does not succeed.
    /// </summary>
    private async Task<Microsoft.Graph.Models.Event?> PostCalendarEventAsync(Microsoft.Graph.Models.Event? caleventTarget, string targetAccount, string mailboxUser, string calendarId, string logFolder)
    {
        // eventadd is the server's copy of the created event, upevt is the patch body, and upd is
        // the patch response and the return value.
        Microsoft.Graph.Models.Event? eventadd = null;
        Microsoft.Graph.Models.Event? upd = null;
        Microsoft.Graph.Models.Event? upevt = null;
        try
        {
            if (ImpersonateUsersCheckBox.Checked)
                eventadd = await Constants.graphClientTarget.Users[mailboxUser].Calendars[calendarId].Events.PostAsync(caleventTarget);
            else
                eventadd = await Constants.graphClientTarget.Me.Calendars[calendarId].Events.PostAsync(caleventTarget);
        }
        catch (Exception _retriErrTarget)
        {
            string strerrTarget = string.Format(Constants.ERROR_FORMAT, _retriErrTarget);
            AppendLineToFile(StringTable.GetRetryMessagePrefix() + strerrTarget + StringTable.GetString1534(), logFolder);
            // The same seven-substring check as for attachments decides whether a token refresh
            // and a single retry of the creation are attempted.
            if ((strerrTarget.IndexOf(StringTable.StringAt839(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt840(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt841(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt842(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt843(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt844(), 0) != -1)
           || (strerrTarget.IndexOf(StringTable.StringAt845(), 0) != -1))
            {
                if (ImpersonateUsersCheckBox.Checked)
                {
                    if (RefreshAdminTargetToken() == false)
                    {
                        AppendLineToFile(StringTable.GetString1535(), logFolder);
                        return null;
                    }
                }
                else if (!RefreshUserTargetToken(targetAccount))
                {
                    AppendLineToFile(StringTable.GetString1535(), logFolder);
                    return null;
                }

                // If this retry also fails, eventadd stays null, the patch stage below is skipped,
                // and the method returns null.
                try
                {
                    if (ImpersonateUsersCheckBox.Checked)
                        eventadd = await Constants.graphClientTarget.Users[mailboxUser].Calendars[calendarId].Events.PostAsync(caleventTarget);
                    else
                        eventadd = await Constants.graphClientTarget.Me.Calendars[calendarId].Events.PostAsync(caleventTarget);
                }
                catch (Exception _retryErrTarget)
                {
                    string str_RetryErrTarget = string.Format(Constants.ERROR_FORMAT, _retryErrTarget);
                    AppendLineToFile(StringTable.GetRetryMessagePrefix() + str_RetryErrTarget + StringTable.GetString1536(), logFolder);
                }
            }
        }

        //The custom Property may already exist if this item has been moved once already by this utility
        try
        {
            // The patch needs the server-assigned Id, so it only runs once the creation returned
            // an event.
            if (eventadd != null)
            {
                // upevt carries only the three extended properties, so the PATCH leaves the
                // event's other fields as the server stored them.
                upevt = new();
                upevt.SingleValueExtendedProperties = new List<SingleValueLegacyExtendedProperty>
                        {
                        new SingleValueLegacyExtendedProperty
                        {
                          // The property ids and the middle value come from the string table, and
                          // the other two values copy the organizer's display name and address
                          // from the source event.
                          Id = StringTable.GetString1537(),
                          Value = caleventTarget.Organizer.EmailAddress.Name
                        },
                        new SingleValueLegacyExtendedProperty
                        {
                          Id = StringTable.GetString1538(),
                          Value = StringTable.StringAt670()
                        },
                        new SingleValueLegacyExtendedProperty
                        {
                          Id = StringTable.GetString1539(),
                          Value = caleventTarget.Organizer.EmailAddress.Address
                        }
                    };

                // The event is addressed by eventadd.Id in the same calendar it was created in.
                if (ImpersonateUsersCheckBox.Checked)
                    upd = await Constants.graphClientTarget.Users[mailboxUser].Calendars[calendarId].Events[eventadd.Id].PatchAsync(upevt);
                else
                    upd = await Constants.graphClientTarget.Me.Calendars[calendarId].Events[eventadd.Id].PatchAsync(upevt);

            }
        }
        catch (Exception _retriErrTarget)
        {
            string strerrTarget = string.Format(Constants.ERROR_FORMAT, _retriErrTarget);
            // The patch stage logs with different string-table suffixes than the creation stage,
            // which keeps the two failures apart in the log.
            AppendLineToFile(StringTable.GetRetryMessagePrefix() + strerrTarget + StringTable.GetString1540(), logFolder);
            if ((strerrTarget.IndexOf(StringTable.StringAt839(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt840(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt841(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt842(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt843(), 0) != -1) || (strerrTarget.IndexOf(StringTable.StringAt844(), 0) != -1)
           || (strerrTarget.IndexOf(StringTable.StringAt845(), 0) != -1))
            {
                if (ImpersonateUsersCheckBox.Checked)
                {
                    if (RefreshAdminTargetToken() == false)
                    {
                        AppendLineToFile(StringTable.GetString1541(), logFolder);
                        return null;
                    }
                }
                else if (!RefreshUserTargetToken(targetAccount))
                {
                    AppendLineToFile(StringTable.GetString1541(), logFolder);
                    return null;
                }

                // The retry sends the same upevt body to the same event id.
                try
                {
                    if (ImpersonateUsersCheckBox.Checked)
                        upd = await Constants.graphClientTarget.Users[mailboxUser].Calendars[calendarId].Events[eventadd.Id].PatchAsync(upevt);
                    else
                        upd = await Constants.graphClientTarget.Me.Calendars[calendarId].Events[eventadd.Id].PatchAsync(upevt);
                }
                catch (Exception _retryErrTarget)
                {
                    string str_RetryErrTarget = string.Format(Constants.ERROR_FORMAT, _retryErrTarget);
                    AppendLineToFile(StringTable.GetRetryMessagePrefix() + str_RetryErrTarget + StringTable.GetString1542(), logFolder);
                }
            }
        }

        // When the patch fails twice, the event still exists on the server, but the method returns
        // null because it returns upd rather than eventadd.
        return upd;
    }
}
