/*
 * Reads, writes and deletes named properties on the item open in Outlook's active inspector,
 * through the item's PropertyAccessor. The static properties name one key each from Constants and
 * go through GetPropertyFromCurrentItem or SetPropertyOnCurrentItem. Those methods pick a helper
 * by item type: mail, meeting or appointment; any other type throws. Each helper releases the
 * item's COM wrapper in its finally block and ignores errors. A failed read gives default(T), and
 * a failed write or delete passes without notice. Deletion handles only mail and appointment
 * items.
 */
using Valradex.Enterprise.Framework;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Windows.Interop;

namespace PrivaVan.Framework
{
    public class MessageProperties
    {
        /// <summary>
        /// Read-only, with no setter. It gives null when the property is missing or can't be read
        /// as a string.
        /// </summary>
        public static string Pitch
        {
            get
            {
                return GetPropertyFromCurrentItem<string>(Constants.PitchProp);
            }
        }

        public static string Conversation
        {
            get
            {
                return GetPropertyFromCurrentItem<string>(Constants.ConversationProp);
            }
        }

        /// <summary>
        /// The getter gives false when the property is missing or unreadable. The setter ignores
        /// failures, so a read right after a set can still give the old value.
        /// </summary>
        public static bool Track
        {
            get
            {
                return GetPropertyFromCurrentItem<bool>(Constants.TrackProp);
            }
            set
            {
                SetPropertyOnCurrentItem(Constants.TrackProp, value);
            }
        }

        public static bool BulkEmails
        {
            get
            {
                return GetPropertyFromCurrentItem<bool>(Constants.BulkEmailsProp);
            }
            set
            {
                SetPropertyOnCurrentItem(Constants.BulkEmailsProp, value);
            }
        }

        public static bool SalesforceLogging
        {
            get
            {
                return GetPropertyFromCurrentItem<bool>(Constants.SalesforceLoggingProp);
            }
            set
            {
                SetPropertyOnCurrentItem(Constants.SalesforceLoggingProp, value);
            }
        }

        public static bool Alert
        {
            get
            {
                return GetPropertyFromCurrentItem<bool>(Constants.AlertProp);
            }
            set
            {
                SetPropertyOnCurrentItem(Constants.AlertProp, value);
            }
        }

        /// <summary>
        /// Unlike Pitch and Conversation, this string property can also be written.
        /// </summary>
        public static string Template
        {
            get
            {
                return GetPropertyFromCurrentItem<string>(Constants.TemplateProp);
            }
            set
            {
                SetPropertyOnCurrentItem(Constants.TemplateProp, value);
            }
        }

        /// <summary>
        /// CurrentItem is fetched anew on every call. It is held as dynamic, so the call to the
        /// chosen helper binds at run time to that helper's typed parameter. The helper releases
        /// the item, so curr must not be used after the call returns.
        /// </summary>
        public static T GetPropertyFromCurrentItem<T>(string propertyname)
        {
            dynamic curr = AppState.Current.ActiveInspector().CurrentItem;

            if (curr is Microsoft.Office.Interop.Outlook.MailItem)
                return GetPropertyFromMailItem<T>(curr, propertyname);

            else if (curr is Microsoft.Office.Interop.Outlook.MeetingItem)
                return GetPropertyFromMeetingItem<T>(curr, propertyname);

            else if (curr is Microsoft.Office.Interop.Outlook.AppointmentItem)
                return GetPropertyFromAppointmentItem<T>(curr, propertyname);

            else
                throw new ApplicationException("Unknown item type");
        }

        public static T GetPropertyFromMailItem<T>(MailItem mailItem, string propertyname)
        {
            try
            {
                // GetProperty returns object. A stored value of another type makes this cast
                // throw, and the catch turns that into default(T): a bool read as string gives
                // null.
                return (T)mailItem.PropertyAccessor.GetProperty(propertyname);
            }
            catch
            {
                return default(T);
            }
            finally
            {
                // ReleaseComObject lowers the wrapper's reference count even when the read has
                // already returned, so the caller's reference to this item is spent.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
            }
        }

        public static T GetPropertyFromMeetingItem<T>(MeetingItem meetingItem, string propertyname)
        {
            try
            {
                return (T)meetingItem.PropertyAccessor.GetProperty(propertyname);
            }
            catch
            {
                return default(T);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(meetingItem);
            }
        }

        public static T GetPropertyFromAppointmentItem<T>(AppointmentItem appointmentItem, string propertyname)
        {
            try
            {
                return (T)appointmentItem.PropertyAccessor.GetProperty(propertyname);
            }
            catch
            {
                return default(T);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(appointmentItem);
            }
        }

        /// <summary>
        /// Mirrors GetPropertyFromCurrentItem: it uses the same type dispatch and throws
        /// ApplicationException for any other item type.
        /// </summary>
        public static void SetPropertyOnCurrentItem<T>(string propertyname, T value)
        {
            dynamic curr = AppState.Current.ActiveInspector().CurrentItem;

            if (curr is Microsoft.Office.Interop.Outlook.MailItem)
                SetPropertyOnMailitem<T>(curr, propertyname, value);

            else if (curr is Microsoft.Office.Interop.Outlook.MeetingItem)
                SetPropertyOnMeetingItem<T>(curr, propertyname, value);

            else if (curr is Microsoft.Office.Interop.Outlook.AppointmentItem)
                SetPropertyOnAppointmentItem<T>(curr, propertyname, value);

            else
                throw new ApplicationException("Unknown item type");
        }

        public static void SetPropertyOnMailitem<T>(MailItem mailItem, string propertyname, T value)
        {
            try
            {
                // The value is passed as a boxed T. Any error from SetProperty is swallowed, so
                // callers can't tell whether the write took place.
                mailItem.PropertyAccessor.SetProperty(propertyname, value);
            }
            catch { }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
            }
        }

        public static void SetPropertyOnMeetingItem<T>(MeetingItem meetingItem, string propertyname, T value)
        {
            try
            {
                meetingItem.PropertyAccessor.SetProperty(propertyname, value);
            }
            catch { }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(meetingItem);
            }
        }

        public static void SetPropertyOnAppointmentItem<T>(AppointmentItem appointmentItem, string propertyname, T value)
        {
            try
            {
                appointmentItem.PropertyAccessor.SetProperty(propertyname, value);
            }
            catch { }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(appointmentItem);
            }
        }

        /// <summary>
        /// This is a direct cast with no type check. A meeting or appointment item open in the
        /// inspector throws InvalidCastException here, before any release happens.
        /// </summary>
        public static void RemovePropertyOnCurrentMailitem(string propertyname)
        {
            var mailItem = (MailItem)AppState.Current.ActiveInspector().CurrentItem;
            RemovePropertyOnMailitem(mailItem, propertyname);
        }

        public static void RemovePropertyOnCurrentAppointmentItem(string propertyname)
        {
            // Also a direct cast, so only an appointment item gets through.
            var appointmentItem = (AppointmentItem)AppState.Current.ActiveInspector().CurrentItem;
            RemovePropertyOnAppointmentItem(appointmentItem, propertyname);
        }

        public static void RemovePropertyOnMailitem(MailItem mailItem, string propertyname)
        {
            try
            {
                // Errors from DeleteProperty are swallowed, and the item is released whether the
                // delete worked or not.
                mailItem.PropertyAccessor.DeleteProperty(propertyname);
            }
            catch { }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(mailItem);
            }
        }

        public static void RemovePropertyOnAppointmentItem(AppointmentItem appointmentItem, string propertyname)
        {
            try
            {
                appointmentItem.PropertyAccessor.DeleteProperty(propertyname);
            }
            catch { }
            finally
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(appointmentItem);
            }
        }
    }
}
