/*
 * Template kinds whose Description is a snake_case string; for example, SendEmail carries
 * "send_email".
 */
using System.ComponentModel;

namespace Valradex.Enterprise.Framework
{
    public enum MessageTemplateTypes
    {
        [Description("send_email")] SendEmail,

        [Description("schedule_meeting_invite")] ScheduleMeetingInvite
    }
}
