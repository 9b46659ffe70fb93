/*
 * Exercises the remote models built from a server address, sign-in ids and tokens. It covers
 * parsing and equality of sign-in ids, credential and secret-text forms, and the endpoints and
 * limits derived from a server URI and API version. It also follows the token life of personal and
 * generic signed-in users through renewal, impersonation and sign-out, plus tag ordering,
 * map-layout equality and multi-slot upload percentages. The shared Server and User helper are
 * only read, so the tests do not depend on each other's order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuataTix.Exceptions;
using QuataTix.Models.Cards.Contents;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using Xunit;

namespace QuataTix.Tests.App.Models
{
    public class RemoteModelTests
    {
        /// <summary>
        /// The host is mixed case with an explicit port, so the endpoint test can show that the
        /// host is lowered and the port is kept.
        /// </summary>
        static readonly ServerInformation Server = new ServerInformation(new Uri("https://School.Example:8443/"));

        /// <summary>
        /// The API-version arguments differ per test, but every user built here has the number 7,
        /// the name Ann Lee and "en", and defaults to Teacher.
        /// </summary>
        static RemoteUser User(string signInId, Role role = Role.Teacher) => new RemoteUser(SignInId.Parse(signInId), 7, "Ann", "Lee", "en", role);

        [Theory]
        [InlineData("taro@school.example", "taro", "school.example")]
        [InlineData("a@b@school.example", "a@b", "school.example")]
        [InlineData("@school.example", "", "school.example")]
        public void SignInIdSplitsAtTheLastAt(string text, string localPart, string domain)
        {
            var id = SignInId.Parse(text);
            Assert.Equal(localPart, id.LocalPart);
            Assert.Equal(domain, id.Domain);
            Assert.Equal(text, id.ToString());
        }

        /// <summary>
        /// Text with no @ at all, including null and empty, makes TryParse return false with a null
        /// id, and makes Parse throw FormatException.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("no-domain")]
        public void SignInIdRejectsTextWithoutAt(string text)
        {
            Assert.False(SignInId.TryParse(text, out var id));
            Assert.Null(id);
            Assert.Throws<FormatException>(() => SignInId.Parse(text));
        }

        /// <summary>
        /// Case is ignored in both parts, and equal ids hash alike. A string with the same text is
        /// still not equal, and == against null is false.
        /// </summary>
        [Fact]
        public void SignInIdsEqualIgnoringCase()
        {
            var a = SignInId.Parse("Taro@School.Example");
            var b = SignInId.Parse("taro@school.example");
            Assert.True(a == b);
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.True(a != SignInId.Parse("jiro@school.example"));
            Assert.False(a.Equals((object)"Taro@School.Example"));
            Assert.False(a == null);
        }

        /// <summary>
        /// FromEmptyPassword reports no password. A clear password is read back unchanged through
        /// GetAsync.
        /// </summary>
        [Fact]
        public async Task CredentialFormsTellWhetherAPasswordIsThere()
        {
            var id = SignInId.Parse("taro@school.example");
            Assert.False(Credential.FromEmptyPassword(id).HasPassword);

            var clear = Credential.FromClearPassword(id, "pw");
            Assert.True(clear.HasPassword);
            Assert.Equal("pw", await clear.Password.GetAsync());

            // an encrypted password is handed back as it is, with no decryption
            var encrypted = Credential.FromEncryptedPassword(id, "cipher");
            Assert.True(encrypted.HasPassword);
            Assert.Equal("cipher", await encrypted.Password.ProtectAsync());
        }

        /// <summary>
        /// Empty reads back as null, but ProtectAsync on it throws. Both factories refuse null with
        /// ArgumentNullException instead of producing Empty.
        /// </summary>
        [Fact]
        public async Task SecretTextRefusesMissingText()
        {
            Assert.True(SecretText.Empty.IsEmpty);
            Assert.Null(await SecretText.Empty.GetAsync());
            await Assert.ThrowsAsync<NullReferenceException>(() => SecretText.Empty.ProtectAsync());
            Assert.Throws<ArgumentNullException>(() => SecretText.FromClearText(null));
            Assert.Throws<ArgumentNullException>(() => SecretText.FromEncryptedText(null));
        }

        /// <summary>
        /// https maps the notification socket to wss and /notification, and the URI string comes
        /// back with a lowercase host.
        /// </summary>
        [Fact]
        public void ServerInformationDerivesItsEndpoints()
        {
            Assert.True(Server.IsSSL);
            Assert.Equal("https://school.example:8443/", Server.UriString);
            Assert.Equal(new Uri("wss://school.example:8443/notification"), Server.NotificationUri);
            // the health check goes over plain http, keeping host and port
            Assert.Equal(new Uri("http://school.example:8443/health_check"), Server.HealthCheckUri);

            // Plain http maps to ws. With the default port, no port appears in either derived URI.
            var plain = new ServerInformation(new Uri("http://school.example/"));
            Assert.Equal(new Uri("ws://school.example/notification"), plain.NotificationUri);
            Assert.Equal(new Uri("http://school.example/health_check"), plain.HealthCheckUri);
        }

        /// <summary>
        /// Only http and https are taken. TryCreate gives false with a null result for ftp, and the
        /// constructor throws ArgumentException for it.
        /// </summary>
        [Fact]
        public void ServerInformationTakesOnlyWebSchemes()
        {
            Assert.False(ServerInformation.TryCreate(new Uri("ftp://school.example/"), out var info));
            Assert.Null(info);
            Assert.Throws<ArgumentException>(() => new ServerInformation(new Uri("ftp://school.example/")));
            Assert.True(ServerInformation.TryCreate(new Uri("http://school.example/"), out info));
        }

        /// <summary>
        /// API 11 allows 400 MB and API 12 allows 1 GB. Both are counted in powers of 1000, not
        /// 1024, and the label comes back alongside the byte count.
        /// </summary>
        [Theory]
        [InlineData(11, 400L * 1000 * 1000, "400MB")]
        [InlineData(12, 1000L * 1000 * 1000, "1GB")]
        public void VideoSizeLimitRisesWithTheApiVersion(long apiVersion, long bytes, string label)
        {
            var limit = new ServerCapabilities(apiVersion).GetMaxVideoFileBytes();
            Assert.Equal(bytes, limit.Item1);
            Assert.Equal(label, limit.Item2);
        }

        /// <summary>
        /// The user starts on token "t1" at API 3 with an empty school name, so the display name
        /// falls back to the sign-in id's domain. A personal user has no generic token.
        /// </summary>
        [Fact]
        public void PersonalUserSignsOutAndRenews()
        {
            var user = new PersonalSignedInUser(new SignedInToken(Server, "t1", 3), "", User("taro@school.example"), SecretText.FromClearText("pw"), 1, 2);
            Assert.Equal("taro@school.example", user.SignInCredential.Id.ToString());
            Assert.Equal("school.example", user.GetDisplaySchoolName());
            Assert.Throws<InvalidUserTypeException>(() => user.GetGenericToken());

            // only the current token expires
            user.ExpirePersonalToken("other");
            Assert.False(user.GetPersonalToken().IsExpired);
            user.ExpirePersonalToken("t1");
            Assert.True(user.GetPersonalToken().IsExpired);

            // Renewing at the same API version 3 raises no CapabilitiesChanged, while the move to
            // 12 raises it once and turns on quick sendback. The given school name replaces the
            // domain fallback.
            var changes = 0;
            user.CapabilitiesChanged += (s, e) => changes++;
            user.RenewalPersonalToken("School", new SignedInToken(Server, "t2", 3), User("taro@school.example"), 1, 2);
            Assert.Equal(0, changes);
            Assert.Equal("School", user.GetDisplaySchoolName());
            user.RenewalPersonalToken("School", new SignedInToken(Server, "t3", 12), User("taro@school.example"), 1, 2);
            Assert.Equal(1, changes);
            Assert.True(user.GetCapabilities().IsQuickSendbackSupported);

            // After Invalidate, both the credential and the token read throw SignedOutException
            // with FromImpersonation false.
            user.Invalidate();
            Assert.False(Assert.Throws<SignedOutException>(() => user.SignInCredential).FromImpersonation);
            Assert.Throws<SignedOutException>(() => user.GetPersonalToken());
        }

        /// <summary>
        /// A null school name also falls back to the domain. Before any impersonation, reading the
        /// teacher password throws SignedOutException flagged FromImpersonation.
        /// </summary>
        [Fact]
        public void GenericUserImpersonatesAndSignsOutBothSides()
        {
            var user = new GenericSignedInUser(new SignedInToken(Server, "g1", 3), null, User("shared@school.example", Role.Student), SecretText.FromClearText("pw"), 1, 2);
            Assert.False(user.IsPersonalized);
            Assert.Equal("school.example", user.GetDisplaySchoolName());
            Assert.True(Assert.Throws<SignedOutException>(() => user.GenericTeacherPassword).FromImpersonation);

            // Impersonating at API 12 over a generic token at 3 raises CapabilitiesChanged once
            // and keeps the very password instance passed in. The sign-in credential stays the
            // shared account's.
            var changes = 0;
            user.CapabilitiesChanged += (s, e) => changes++;
            var teacherPassword = SecretText.FromClearText("teacher");
            user.Impersonate("School", new SignedInToken(Server, "p1", 12), User("taro@other.example"), teacherPassword, 3, 4);
            Assert.True(user.IsPersonalized);
            Assert.Same(teacherPassword, user.GenericTeacherPassword);
            Assert.Equal(1, changes);
            // the generic token takes the personal token's API version
            Assert.Equal(12, user.GetGenericToken().ApiVersion);
            Assert.Equal("shared@school.example", user.SignInCredential.Id.ToString());

            // InvalidatePersonalUser drops only the impersonated side, and the generic token stays
            // readable.
            user.InvalidatePersonalUser();
            Assert.False(user.IsPersonalized);
            Assert.NotNull(user.GetGenericToken());

            // A full Invalidate clears both sides. A generic token read then throws with
            // FromImpersonation false, and any later Impersonate is refused.
            user.Impersonate("School", new SignedInToken(Server, "p2", 12), User("taro@other.example"), teacherPassword, 3, 4);
            user.Invalidate();
            Assert.False(user.IsPersonalized);
            Assert.False(Assert.Throws<SignedOutException>(() => user.GetGenericToken()).FromImpersonation);
            Assert.Throws<SignedOutException>(() => user.Impersonate("School", new SignedInToken(Server, "p3", 12), User("taro@other.example"), teacherPassword, 3, 4));
        }

        /// <summary>
        /// A null expiry keeps the tag open, and an expiry a minute before the time passed in
        /// closes it. The open tag sorts ahead of the closed one.
        /// </summary>
        [Fact]
        public void SubmissionTagWithoutExpiryStaysOpen()
        {
            var now = new DateTimeOffset(2024, 4, 1, 10, 0, 0, TimeSpan.Zero);
            var open = new OpenSubmissionTag(1, "open", null, false, now);
            var closed = new OpenSubmissionTag(2, "closed", now.AddMinutes(-1), false, now);
            Assert.True(open.IsOpened);
            Assert.False(closed.IsOpened);
            Assert.True(open.CompareTo(closed) < 0);
        }

        /// <summary>
        /// Each call builds its own annotation list, so equality and hashing must compare the
        /// list's contents. That is why the HashSet keeps a single layout.
        /// </summary>
        [Fact]
        public void EqualMapLayoutsHashAlike()
        {
            MapLayout Layout() => new MapLayout(new MapRegion(new MapLocation(35, 139), new MapLocation(1, 1)), default(MapMode),
                new List<MapAnnotation> { new MapAnnotation { Location = new MapLocation(35, 139), Title = "Station" } });
            Assert.Equal(Layout(), Layout());
            Assert.Single(new HashSet<MapLayout> { Layout(), Layout() });
        }

        /// <summary>
        /// Records each reported percentage in the order it arrives.
        /// </summary>
        sealed class Reports : IProgress<ProgressMessage>
        {
            public readonly List<double> Values = new List<double>();
            public void Report(ProgressMessage value) => Values.Add(value.Percentage);
        }

        /// <summary>
        /// With two slots, each covers half of 0 to 100. The recorded values are the first slot's
        /// start at 0, the report inside it at 25 and the second slot's start at 50.
        /// </summary>
        [Fact]
        public void CompositeUploadProgressStartsEachSlotAtItsShare()
        {
            var reports = new Reports();
            var progress = new CompositeUploadProgress(reports, 2);
            progress.Next("first");
            progress.Detail("first");
            progress.Report(new UploadProgressInfo(1, 0, 50));
            progress.Next("second");
            progress.Detail("second");
            Assert.Equal(new[] { 0.0, 25.0, 50.0 }, reports.Values);
        }
    }
}
