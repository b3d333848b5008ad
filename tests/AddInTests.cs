/*
 * xUnit tests of the add-in's sign-in state and of how recipients are listed from Outlook items.
 * SignInTests drives the shared AppState the way a successful sign-in does, then logs out,
 * counting each event. ResolvedContactsTests build mail, appointment and meeting items from the
 * doubles in OfficeDoubles and check GetResolvedContacts.
 */
using System;
using PrivaVan.Framework;
using PrivaVan.Properties;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Entities;
using Valradex.Enterprise.Framework.Interfaces;
using Xunit;

namespace Valradex.Tests
{
    public class SignInTests
    {
        [Fact]
        public void AppStateTakesTheSignInAndLogsOut()
        {
            // The windows reach the add-in's state through the container.
            var state = AppState.Current;
            // AppState.Current and the container's IAppState must be the same object, or windows
            // would change a different state.
            Assert.Same(state, Container<IAppState>.Resolve());

            var settings = Settings.Default;
            // Set false first, so the later assert shows that ApplySettings turns tracking on.
            settings.Track = false;
            // Each counter must end at exactly 1, which shows that each event fires once per call.
            int loaded = 0, authenticated = 0, loggedOut = 0;
            state.StateLoaded += (o, e) => loaded++;
            state.Authenticated += (o, e) => authenticated++;
            state.LoggedOut += (o, e) => loggedOut++;

            // What AuthWindow does when a sign-in succeeds.
            settings.Token = Crypto.EncryptStringAES("tok-1", Crypto.Seed);
            // ApplySettings copies the UserDefaults into Settings, for example the Schedule
            // template's Subject "Meet" into ScheduleTemplateSubject, and raises StateLoaded.
            state.ApplySettings(settings, new UserDefaults
            {
                CanManage = true, HasSalesforce = true, SignalUrl = "https://signal.example/", uid = "u1",
                Templates = new UserTemplates { Schedule = new MessageTemplate { Subject = "Meet", Body = "At {{meeting_date}}" } }
            });
            // Passing the same plain token that was stored encrypted above means AuthToken should
            // read back as "tok-1".
            state.Authenticate("tok-1");

            Assert.Equal(1, loaded);
            Assert.True(settings.Track);
            Assert.True(settings.CanManage && settings.HasSalesforce);
            Assert.Equal("https://signal.example/", settings.SignalUrl);
            Assert.Equal("u1", settings.uid);
            Assert.Equal("Meet", settings.ScheduleTemplateSubject);
            Assert.Equal(1, authenticated);
            Assert.Equal("tok-1", state.AuthToken);
            Assert.True(state.IsLoggedIn);

            state.Logout();

            Assert.False(state.IsLoggedIn);
            Assert.Equal(1, loggedOut);
        }
    }

    public class ResolvedContactsTests
    {
        [Fact]
        public void MailListsOnlyResolvedRecipients()
        {
            // A FakeMailItem starts with an empty FakeRecipients list, so the casts below reach
            // List.Add.
            var mail = new FakeMailItem();
            ((FakeRecipients)mail.Recipients).Add(new FakeRecipient("Ann", "ann@corp.example", true));
            ((FakeRecipients)mail.Recipients).Add(new FakeRecipient("Typo", "typo", false));
            // A one-off internet recipient has no SMTP address property; its address is used.
            var oneOff = new FakeRecipient("Cy", "cy@web.example", true);
            oneOff.PropertyAccessor.DeleteProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
            ((FakeRecipients)mail.Recipients).Add(oneOff);

            // Each entry reads "\"Name\" <address>" in recipient order; the unresolved "Typo" is
            // dropped.
            Assert.Equal(new[] { "\"Ann\" <ann@corp.example>", "\"Cy\" <cy@web.example>" }, mail.GetResolvedContacts());
        }

        [Fact]
        public void MeetingLeavesOutItsOrganizer()
        {
            var meeting = new FakeAppointmentItem();
            var organizer = new byte[] { 1, 2, 3 };
            // The double's BinaryToString gives Base64, so these bytes {1, 2, 3} read as "AQID",
            // the EntryID given to "Me" below.
            meeting.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x00410102", organizer);
            var recipients = (FakeRecipients)meeting.Recipients;
            // Matches the organizer entry, so "Me" must be left out even though it is resolved.
            recipients.Add(new FakeRecipient("Me", "me@corp.example", true, Convert.ToBase64String(organizer)));
            recipients.Add(new FakeRecipient("Bob", "bob@corp.example", true, "other"));
            recipients.Add(new FakeRecipient("Nobody", "nobody", false));
            var oneOff = new FakeRecipient("Cy", "cy@web.example", true, "third");
            oneOff.PropertyAccessor.DeleteProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
            recipients.Add(oneOff);

            var expected = new[] { "\"Bob\" <bob@corp.example>", "\"Cy\" <cy@web.example>" };
            Assert.Equal(expected, meeting.GetResolvedContacts());
            // A meeting request lists its appointment's recipients, and none before it is in
            // the calendar.
            Assert.Equal(expected, new FakeMeetingItem { Appointment = meeting }.GetResolvedContacts());
            // With no Appointment set, GetAssociatedAppointment returns null and the list is
            // empty.
            Assert.Empty(new FakeMeetingItem().GetResolvedContacts());
        }
    }
}
