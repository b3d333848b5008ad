/*
 * xUnit tests of the shared library: AES storage of the token, the random-string and Word-HTML
 * helpers, JSON mapping of API response entities, and Slide identity, ordering and MakeLiveDemo.
 * Every test builds its own input, so they share no state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valradex.Enterprise.Framework;
using Valradex.Enterprise.Framework.Api.Response;
using Valradex.Enterprise.Framework.Entities;
using Xunit;

namespace Valradex.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void StoredTokenComesBackOnlyWithItsSecret()
        {
            // Stored form of the token under the add-in's seed.
            var stored = Crypto.EncryptStringAES("token-123", Crypto.Seed);

            Assert.NotEqual("token-123", stored);
            Assert.Equal("token-123", Crypto.DecryptStringAES(stored, Crypto.Seed));

            // A wrong secret may throw CryptographicException, leaving other null, or decrypt to
            // different text; either way it must not equal the token.
            string other = null;
            try { other = Crypto.DecryptStringAES(stored, "another secret"); }
            catch (CryptographicException) { }
            Assert.NotEqual("token-123", other);
        }
    }

    public class UtilsTests
    {
        [Fact]
        public void PitchIdsAreEightLowerCaseLettersAndDiffer()
        {
            // The length and the flag give exactly eight letters, all lower case, as the pattern
            // checks.
            var first = Utils.RandomString(8, true);

            Assert.Matches("^[a-z]{8}$", first);
            // Two draws match by chance with odds of one in 26^8, about 2×10^11.
            Assert.NotEqual(first, Utils.RandomString(8, true));
        }

        [Fact]
        public void DropsWordMarkupAndKeepsTheContent()
        {
            // Input with Office namespaces on html, a conditional comment in head, the MsoNormal
            // class, mso- style entries, an empty o:p element and list markers in conditional
            // brackets.
            var html = "<html xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns=\"http://www.w3.org/TR/REC-html40\">" +
                       "<head><!--[if gte mso 9]><xml><o:OfficeDocumentSettings/></xml><![endif]--></head>" +
                       "<body><p class=MsoNormal style='mso-margin-top-alt:auto;color:red'>Hello<o:p></o:p></p>" +
                       "<p class=\"MsoListParagraph\" style=\"mso-list:l0 level1 lfo1\"><![if !supportLists]>1.<![endif]>Item</p></body></html>";

            var clean = Utils.CleanWordHtml(html);

            // The xmlns attributes, class names, the head comment, o:p and the conditional
            // brackets all go; the style keeps only color:red, and the list marker text "1." stays
            // with "Item".
            Assert.Equal("<html><head></head><body><p style='color:red'>Hello</p><p>1.Item</p></body></html>", clean);
        }
    }

    public class EntityJsonTests
    {
        [Fact]
        public void JoinedResponseReadsTheCrmObjectAndPreflightEmails()
        {
            // The keys are snake_case and "object" is a reserved word, so the entities must map
            // object to CrmObject and account_id to AccountId.
            var json = @"{""success"": true, ""object"": {""id"": ""003A"", ""name"": ""Ann Lee"", ""email"": ""ann@corp.example"", ""account_id"": ""001A"", ""company"": ""Corp"", ""type"": ""Contact""},
                ""emails"": {""leads"": [{""id"": ""00QL"", ""email"": ""lead@corp.example""}], ""absent"": [{""email"": ""nobody@else.example""}],
                            ""accounts"": [{""id"": ""001A"", ""name"": ""Corp"", ""contacts"": [{""id"": ""003A"", ""email"": ""ann@corp.example""}]}]}}";

            var result = JsonConvert.DeserializeObject<JoinedApiResponse>(json);

            Assert.True(result.Success);
            Assert.Equal("003A", result.CrmObject.Id);
            Assert.Equal("001A", result.CrmObject.AccountId);
            Assert.Equal("Contact", result.CrmObject.Type);
            Assert.Equal("lead@corp.example", result.Emails.Leads.Single().Email);
            Assert.Equal("nobody@else.example", result.Emails.Absent.Single().Email);
            // Contacts sit inside each account, so they are flattened before the single email is
            // read.
            Assert.Equal("ann@corp.example", result.Emails.Accounts.SelectMany(a => a.Contacts).Single().Email);
        }

        [Fact]
        public void NotificationPayloadReadsAsConversationAndViewer()
        {
            // The payload holds two sections that are deserialized separately: conversation into
            // Conversation and event into Viewer.
            var payload = JObject.Parse(@"{""conversation"": {""key"": ""c1"", ""subject"": ""Offer""},
                ""event"": {""avatar_url"": ""https://img.example/a.png"", ""view_stats_url"": ""https://app.example/s/1""}}");

            var conversation = JsonConvert.DeserializeObject<Conversation>(payload["conversation"].ToString());
            var viewer = JsonConvert.DeserializeObject<Viewer>(payload["event"].ToString());

            Assert.Equal("c1", conversation.Key);
            Assert.Equal("Offer", conversation.Subject);
            Assert.Equal("https://img.example/a.png", viewer.AvatarUrl);
            Assert.Equal("https://app.example/s/1", viewer.ViewStatsUrl);
        }

        [Fact]
        public void UploadResponseReadsItsDocument()
        {
            // The reply carries its own thumbnail_url beside the document's, and each must land in
            // its own property.
            var json = @"{""success"": true, ""thumbnail_url"": ""https://img.example/t.png"",
                ""document"": {""key"": ""d1"", ""filename"": ""deck.pptx"", ""is_presentation"": true, ""is_video"": false, ""thumbnail_url"": ""https://img.example/d.png""}}";

            var result = JsonConvert.DeserializeObject<UploadResponse>(json);

            Assert.Equal("https://img.example/t.png", result.ThumbnailUrl);
            Assert.Equal("d1", result.Document.Key);
            Assert.Equal("deck.pptx", result.Document.Filename);
            Assert.True(result.Document.IsPresentation);
            Assert.False(result.Document.IsVideo);
            // Document keeps the snake_case name thumbnail_url as its property.
            Assert.Equal("https://img.example/d.png", result.Document.thumbnail_url);
        }
    }

    public class SlideTests
    {
        [Fact]
        public void SlidesAreTheSameByKeyAndSortIgnoringCase()
        {
            // Equality goes by Key alone, so a differing Number does not matter, but it is
            // case-sensitive.
            var a = new Slide { Key = "abc", Number = 1 };
            var same = new Slide { Key = "abc", Number = 2 };
            var upper = new Slide { Key = "ABC" };

            Assert.Equal(a, same);
            // A single entry shows that GetHashCode agrees with Equals.
            Assert.Single(new HashSet<Slide> { a, same });
            Assert.False(a.Equals(upper));
            // Ordering ignores case, so "abc" and "ABC" compare as 0 while not being Equal.
            Assert.Equal(0, a.CompareTo(upper));
            // Ordinal ordering would give B, a, c; ordering that ignores case gives a, B, c.
            Assert.Equal(new[] { "a", "B", "c" },
                new[] { new Slide { Key = "c" }, new Slide { Key = "a" }, new Slide { Key = "B" } }.OrderBy(s => s).Select(s => s.Key));
        }

        [Fact]
        public void MakeLiveDemoTurnsAWebpageIntoALiveDemo()
        {
            var slide = new Slide { Type = "webpage", IsWebpage = true };

            // One call must change all three fields: the Type string and both flags.
            slide.MakeLiveDemo();

            Assert.Equal("live-demo", slide.Type);
            Assert.False(slide.IsWebpage);
            Assert.True(slide.IsLiveDemo);
        }
    }
}
