using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;

namespace PrivaVan.Framework
{
    public static class MailItemExtensions
    {
        private const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";

        public static List<string> GetResolvedContacts(this MailItem mailItem)
        {
            // Resolve first so the Resolved check below sees every recipient that can be matched;
            // unresolved ones are skipped and never listed.
            mailItem.Recipients.ResolveAll();

            var returnSource = new List<string>();
            foreach (Recipient recipient in mailItem.Recipients)
            {
                if (recipient.Resolved)
                {
                    // Reads the SMTP address through the MAPI tag so the result is an address
                    // rather than a directory entry; a recipient without that property, such as a
                    // one-off internet address, gives its own address instead.
                    string SMTPAddress = GetSmtpAddress(recipient);
                    returnSource.Add(string.Format("\"{0}\" <{1}>", recipient.Name, SMTPAddress));

                }
            }

            return returnSource;
        }

        public static List<string> GetResolvedContacts(this AppointmentItem appointment)
        {
            appointment.Recipients.ResolveAll();

            // To get the entry ID of the organizer
            string dnNamePropTag = "http://schemas.microsoft.com/mapi/proptag/0x00410102";
            // Reads the binary value behind the 0x00410102 tag and turns it into a string for
            // comparison with each recipient's EntryID.
            string exchangeDn = appointment.PropertyAccessor.BinaryToString(
                appointment.PropertyAccessor.GetProperty(dnNamePropTag));

            // To get recipient info
            var returnSource = new List<string>();
            foreach (Recipient recipient in appointment.Recipients)
            {
                if (recipient.Resolved)
                {
                    string SMTPAddress = GetSmtpAddress(recipient);
                    // Drops the recipient whose EntryID equals that string, so the organizer is
                    // left out; every other resolved recipient is kept.
                    if(recipient.EntryID!=exchangeDn)
                        returnSource.Add(string.Format("\"{0}\" <{1}>", recipient.Name, SMTPAddress));

                }
            }

            return returnSource;
        }

        public static List<string> GetResolvedContacts(this MeetingItem meetingItem)
        {
            // False means no appointment is created when none exists yet; the list comes from the
            // appointment's recipients, not the request's, so a request with none lists nobody.
            var appointment = meetingItem.GetAssociatedAppointment(false);
            return appointment == null ? new List<string>() : GetResolvedContacts(appointment);
        }

        private static string GetSmtpAddress(Recipient recipient)
        {
            try
            {
                return recipient.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS).ToString();
            }
            catch (System.Exception)
            {
                return recipient.Address;
            }
        }
    }
}
