using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services;
using QuataTix.Services.Remote;
using QuataTix.Services.Sessions;
using QuataTix.Tests.App.ViewModels;
using Xunit;

namespace QuataTix.Tests.App.Services
{
    public class SignInTests
    {
        // RemoteClientService's constructor builds the Windows HTTP stack, which no Linux process can
        // activate: the service is made without it and given the members these paths read. A path
        // that reaches a request activates Windows classes (the HTTP stack, the app's settings), which
        // fails here and takes the test host down when it is collected: the health-check date and the
        // renewal of an impersonated token are not tested here.
        private static RemoteClientService Service(IServerInformationProvider provider)
        {
            var service = (RemoteClientService)RuntimeHelpers.GetUninitializedObject(typeof(RemoteClientService));
            void Set(string field, object value) => typeof(RemoteClientService).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(service, value);
            Set("_resourceLoader", new KeyResources());
            Set("_serverInformationProvider", provider);
            Set("_networkStatusMonitor", Fake.Of<INetworkStatusMonitor>());
            Set("_tokenSemaphore", new SemaphoreSlim(1, 1));
            return service;
        }

        private static IServerInformationProvider Server(string uri) =>
            Fake.Of<IServerInformationProvider>(("GetServerInformation", _ => new ServerInformation(new Uri(uri))));

        [Fact]
        public async Task EmptySignInFieldIsReportedBeforeAnyRequest()
        {
            var service = Service(Server("https://school.example/"));

            var error = await Assert.ThrowsAsync<SignInException>(() =>
                service.SignInAsync(Credential.FromClearPassword(new SignInId("student01", "school"), ""), CancellationToken.None));
            Assert.Equal("Code_SignInParameterInsufficient", error.Message);
        }

        [Fact]
        public async Task ClientClockIsCheckedAgainstTheServerDateOverHttpsOnly()
        {
            async Task<(bool Result, int Queries)> Check(string uri, DateTimeOffset? serverDate)
            {
                var queries = 0;
                var checker = new ClientDateTimeChecker(
                    Fake.Of<IServerInformationRepository>(("GetServerInformation", _ => new ServerInformation(new Uri(uri)))),
                    Fake.Of<IUserSessionService>(("QueryServerDateAsync", _ => { queries++; return Task.FromResult(serverDate); })),
                    Fake.Of<IMessageDialogService>());
                return (await checker.CheckAsync(), queries);
            }

            var now = DateTimeOffset.UtcNow;
            Assert.Equal((false, 1), await Check("https://school.example/", now.AddHours(13)));
            Assert.Equal((false, 1), await Check("https://school.example/", now.AddHours(-13)));
            Assert.Equal((true, 1), await Check("https://school.example/", now.AddHours(11)));
            // an unknown server date lets the sign-in go on
            Assert.Equal((true, 1), await Check("https://school.example/", null));
            // over plain http the clock is not checked at all
            Assert.Equal((true, 0), await Check("http://school.example/", now.AddHours(13)));
        }

        // A session left half-built (never started) throws when it is disposed: the service must still
        // let go of it, so the next user never gets the old user's session.
        private static UserSessionService WithSessionThatFailsToDispose()
        {
            var service = new UserSessionService(null, null, null, null, null, null, Fake.Of<ISignedInUserRepository>(), null, null, null);
            typeof(UserSessionService).GetField("_userSession", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(service, RuntimeHelpers.GetUninitializedObject(typeof(UserSession)));
            return service;
        }

        [Fact]
        public async Task SignOutDropsTheSessionEvenWhenItsDisposalFails()
        {
            var service = WithSessionThatFailsToDispose();

            await service.SignOutAsync();

            Assert.Throws<SignedOutException>(() => service.GetUserSession());
        }

        [Fact]
        public async Task FinishingImpersonationDropsTheSessionEvenWhenItsDisposalFails()
        {
            var service = WithSessionThatFailsToDispose();

            await service.FinishImpersonationAsync();

            Assert.Throws<SignedOutException>(() => service.GetUserSession());
        }
    }
}
