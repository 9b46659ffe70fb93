/*
 * Exercises the server address dialog, the notification settings dialog and the language option
 * list. Confirm supplies the message dialog: it records the resolved text of each question in
 * _asked and answers with a fixed value. Each test can therefore check both whether a confirmation
 * was asked and what follows a yes, no or null answer. CloseDialog counts into _closed, and the
 * tests expect a close only when settings get applied. AppResources reads the app's real English
 * strings so the language texts can be checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DravoNia.UI;
using Prism.Events;
using Prism.Windows.AppModel;
using QuataTix.Events.Configurations;
using QuataTix.Models;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Tests.UI;
using QuataTix.ViewModels;
using Xunit;

namespace QuataTix.Tests.App.ViewModels
{
    public class SettingsDialogTests
    {
        private readonly RecordingService _handler = new RecordingService();
        /// <summary>
        /// The tests expect these entries to be the resource keys themselves, such as
        /// Code_ConfirmLogOut, since the resolver is given KeyResources.
        /// </summary>
        private readonly List<string> _asked = new List<string>();
        private int _closed;

        // The confirmation dialog records the message it shows and answers with the given choice.
        private IMessageDialogService Confirm(object answer) => Fake.Of<IMessageDialogService>(
            ("ShowResourceAsync", a => { _asked.Add(((IStringResolver)a[0]).GetString(new KeyResources())); return Task.FromResult(answer); }));

        [Fact]
        public async Task ServerAddressIsSavedWithoutConfirmationWhenNobodyIsSignedIn()
        {
            var saved = new List<ServerInformation>();
            // SaveServerInformation is recorded and returns null; the tests count the saved
            // entries to tell whether the dialog applied the address.
            var repository = Fake.Of<IServerInformationRepository>(
                ("GetServerInformation", _ => new ServerInformation(new Uri("https://old.example/"))),
                ("SaveServerInformation", a => { saved.Add((ServerInformation)a[0]); return null; }));
            var dialog = new ServerSettingDialogViewModel(new KeyResources(), new SafeCommandFactory(_handler), new EventAggregator(), Confirm(true), repository, Fake.Of<ISignOutService>());
            dialog.CloseDialog = () => _closed++;

            Assert.Equal("https://old.example/", dialog.ServerUri);
            dialog.ServerUri = "http://New.Example:8080/app";
            await ((IAsyncCommand)dialog.ApplyCommand).ExecuteAsync();

            Assert.Equal("http://new.example:8080/app", Assert.Single(saved).UriString);
            // The sign-out fake is given no IsSignedIn answer, and the dialog is expected to save
            // and close once without asking anything.
            Assert.Empty(_asked);
            Assert.Equal(1, _closed);
            Assert.Empty(_handler.Handled);
        }

        /// <summary>
        /// Columns are address, generic user, confirmation answer, expected message, whether it is
        /// saved and closed, and whether ServerSettingChangedEvent is published. A generic user is
        /// asked Code_ConfirmMasterSignOut instead. The OLD.example row differs from the current
        /// server only by host case, so it is saved without a change event. A false or null answer
        /// leaves nothing saved and the dialog open.
        /// </summary>
        [Theory]
        [InlineData("https://new.example/", false, true, "Code_ConfirmLogOut", true, true)]
        [InlineData("https://new.example/", true, true, "Code_ConfirmMasterSignOut", true, true)]
        [InlineData("https://OLD.example/", false, true, "Code_ConfirmLogOut", true, false)]
        [InlineData("https://new.example/", false, false, "Code_ConfirmLogOut", false, false)]
        [InlineData("https://new.example/", false, null, "Code_ConfirmLogOut", false, false)]
        public async Task SignedInUserConfirmsSignOutBeforeTheServerChanges(string uri, bool isGeneric, object answer, string message, bool applied, bool changed)
        {
            var saved = new List<ServerInformation>();
            var repository = Fake.Of<IServerInformationRepository>(
                ("GetServerInformation", _ => new ServerInformation(new Uri("https://old.example/"))),
                ("SaveServerInformation", a => { saved.Add((ServerInformation)a[0]); return null; }));
            var user = Fake.Of<ISignedInUser>(("get_ServerInformation", _ => new ServerInformation(new Uri("https://old.example/"))), ("get_IsGenericUser", _ => isGeneric));
            var signOut = Fake.Of<ISignOutService>(("get_IsSignedIn", _ => true), ("get_SignedInUser", _ => user));
            var aggregator = new EventAggregator();
            var published = 0;
            // Counts ServerSettingChangedEvent publications so the rows can tell a real server
            // change from a save of the same server.
            aggregator.GetEvent<ServerSettingChangedEvent>().Subscribe(_ => published++);
            var dialog = new ServerSettingDialogViewModel(new KeyResources(), new SafeCommandFactory(_handler), aggregator, Confirm(answer), repository, signOut);
            dialog.CloseDialog = () => _closed++;

            dialog.ServerUri = uri;
            await ((IAsyncCommand)dialog.ApplyCommand).ExecuteAsync();

            // Every row expects exactly one question, including the row whose address matches the
            // current server apart from case.
            Assert.Equal(new[] { message }, _asked);
            Assert.Equal(applied ? 1 : 0, saved.Count);
            Assert.Equal(applied ? 1 : 0, _closed);
            Assert.Equal(changed ? 1 : 0, published);
            Assert.Empty(_handler.Handled);
        }

        [Fact]
        public void ServerResetFillsTheDefaultAddress()
        {
            var repository = Fake.Of<IServerInformationRepository>(
                ("GetServerInformation", _ => new ServerInformation(new Uri("https://old.example/"))),
                ("get_DefaultServerInformation", _ => new ServerInformation(new Uri("https://default.example/"))));
            var dialog = new ServerSettingDialogViewModel(new KeyResources(), new SafeCommandFactory(_handler), new EventAggregator(), Confirm(true), repository, Fake.Of<ISignOutService>());

            // Reset is expected to fill ServerUri from DefaultServerInformation rather than from
            // the current server information.
            dialog.ResetCommand.Execute(null);
            Assert.Equal("https://default.example/", dialog.ServerUri);
        }

        /// <summary>
        /// The accelerator's current settings hold numbers, while the dialog edits them as strings:
        /// the dialog is expected to show LongPollIntervalMilliseconds 3000 as "3000".
        /// </summary>
        private static readonly NotificationAcceralatorSettings Current = new NotificationAcceralatorSettings
        {
            IsEnabled = true, Host = "current.host", Port = "5000", SendBytes = 2, LongPollIntervalMilliseconds = 3000, ShortPollIntervalMilliseconds = 400,
        };

        /// <summary>
        /// TestAsync and Reset record the settings they get; TestAsync fails with a
        /// TimeoutException when testFails is set, which drives the dialog's error confirmation.
        /// </summary>
        private NotificationSettingDialogViewModel NotificationDialog(List<NotificationAcceralatorSettings> tested, List<NotificationAcceralatorSettings> applied, bool testFails, object answer)
        {
            var accelerator = Fake.Of<INotificationAcceralator>(
                ("get_CurrentSettings", _ => Current),
                ("TestAsync", a => { tested.Add((NotificationAcceralatorSettings)a[0]); return testFails ? Task.FromException(new TimeoutException()) : Task.CompletedTask; }),
                ("Reset", a => { applied.Add((NotificationAcceralatorSettings)a[0]); return null; }));
            var dialog = new NotificationSettingDialogViewModel(new KeyResources(), new SafeCommandFactory(_handler), Confirm(answer), new EventAggregator(), accelerator);
            dialog.CloseDialog = () => _closed++;
            return dialog;
        }

        /// <summary>
        /// Rows: a passing test applies without asking. A failing test asks
        /// Code_ConfrmApplyNotificationSettingsOnError and applies only on a true answer. A false
        /// or null answer applies nothing and keeps the dialog open.
        /// </summary>
        [Theory]
        [InlineData(false, null, true)]
        [InlineData(true, true, true)]
        [InlineData(true, false, false)]
        [InlineData(true, null, false)]
        public async Task NotificationSettingsAreTestedAndAppliedUnlessTheUserBacksOut(bool testFails, object answer, bool isApplied)
        {
            var tested = new List<NotificationAcceralatorSettings>();
            var applied = new List<NotificationAcceralatorSettings>();
            var dialog = NotificationDialog(tested, applied, testFails, answer);
            Assert.Equal("3000", dialog.LongPollIntervalMilliseconds);

            dialog.Host = "typed.host";
            dialog.SendBytes = "16";
            dialog.ShortPollIntervalMilliseconds = "250";
            await ((IAsyncCommand)dialog.ApplyCommand).ExecuteAsync();

            // The typed strings become numbers ("16" gives SendBytes 16, "250" gives 250), and the
            // untouched Port, IsEnabled and long poll values come from Current.
            var expected = new NotificationAcceralatorSettings { IsEnabled = true, Host = "typed.host", Port = "5000", SendBytes = 16, LongPollIntervalMilliseconds = 3000, ShortPollIntervalMilliseconds = 250 };
            // The typed settings are tested exactly once, whether that test then passes or fails.
            Assert.Equal(expected, Assert.Single(tested));
            Assert.Equal(testFails ? new[] { "Code_ConfrmApplyNotificationSettingsOnError" } : new string[0], _asked);
            Assert.Equal(isApplied ? new[] { expected } : new NotificationAcceralatorSettings[0], applied);
            Assert.Equal(isApplied ? 1 : 0, _closed);
            Assert.Empty(_handler.Handled);
        }

        [Fact]
        public async Task DisabledNotificationKeepsTheCurrentConnectionUntested()
        {
            var tested = new List<NotificationAcceralatorSettings>();
            var applied = new List<NotificationAcceralatorSettings>();
            var dialog = NotificationDialog(tested, applied, false, null);

            // With notification off, the test expects no connection test and applied settings
            // equal to Current with only IsEnabled false. The typed host and byte count are
            // dropped, so Host stays current.host and SendBytes stays 2.
            dialog.IsEnabled = false;
            dialog.Host = "typed.host";
            dialog.SendBytes = "16";
            await ((IAsyncCommand)dialog.ApplyCommand).ExecuteAsync();

            var expected = Current;
            expected.IsEnabled = false;
            Assert.Empty(tested);
            Assert.Equal(expected, Assert.Single(applied));
            Assert.Equal(1, _closed);
        }

        // Reads the texts of the app's own Strings/en-US/Resources.resw, found above the test's output folder.
        private sealed class AppResources : IResourceLoader
        {
            private readonly Dictionary<string, string> _texts;

            public AppResources()
            {
                // Walks up from the output folder until a parent holds
                // 012_QuataTix/Strings/en-US/Resources.resw; the file must exist in some ancestor
                // folder for the search to end.
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "012_QuataTix", "Strings", "en-US", "Resources.resw"))) dir = dir.Parent;
                // Maps each data element's name attribute to its value element; ToDictionary
                // throws if two entries share a name.
                _texts = XDocument.Load(Path.Combine(dir.FullName, "012_QuataTix", "Strings", "en-US", "Resources.resw")).Root.Elements("data")
                    .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));
            }

            /// <summary>
            /// A missing key reads as an empty string rather than throwing.
            /// </summary>
            public string GetString(string resource) => _texts.TryGetValue(resource, out var text) ? text : string.Empty;
        }

        [Fact]
        public void LanguageListOffersTheFiveOptionsWithTheirTextsAndSavedIndexes()
        {
            var options = LanguageOptions.GetLanguageOptionsViewSource(new AppResources()).ToList();

            Assert.Equal(new[] { "Use the system language", "Japanese", "English", "Chinese (Traditional)", "Chinese (Simplified)" }, options.Select(o => o.Text));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, options.Select(o => o.Value));
            // Indexes 0 to 4 map to the five tags in list order; the out-of-range 5 and -1 give
            // the same empty tag as index 0.
            Assert.Equal(new[] { "", "ja", "en-US", "zh-TW", "zh-CN", "", "" }, new[] { 0, 1, 2, 3, 4, 5, -1 }.Select(LanguageOptions.GetLanguageTagByIndex));
            Assert.Equal("Code_LanguageOption_English", LanguageOptions.GetResourceStringNameByIndex(2));
        }
    }
}
