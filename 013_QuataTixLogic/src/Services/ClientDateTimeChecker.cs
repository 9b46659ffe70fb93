/*
 * Compares the local clock with the server's date and treats them as consistent when they differ
 * by at most 12 hours, and shows a message from the resource key when they do not.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuataTix.Logic.Repositories;

namespace QuataTix.Logic.Services
{
    public sealed class ClientDateTimeChecker : IClientDateTimeChecker
    {
        private readonly IServerInformationRepository _serverInformationRepository;
        private readonly IUserSessionService _userSessionService;
        private readonly IMessageDialogService _messageDialogService;

        public ClientDateTimeChecker(IServerInformationRepository serverInformationRepository, IUserSessionService userSessionService, IMessageDialogService messageDialogService)
        {
            _serverInformationRepository = serverInformationRepository;
            _userSessionService = userSessionService;
            _messageDialogService = messageDialogService;
        }
        
        public async Task<bool> CheckAsync()
        {
            var info = this._serverInformationRepository.GetServerInformation();
            if (!info.IsSSL) // SSL通信をしていない場合はチェックしない
            {
                return true;
            }

            // Local time is read before the server call, so network delay adds to the measured
            // difference.
            var nowUtc = DateTimeOffset.UtcNow;
            var date = await _userSessionService.QueryServerDateAsync(CancellationToken.None);
            if (date == null)
            {
                // A missing server date counts as a pass, not a failure.
                return true;
            }
            // Example: server 02:00 UTC and local 15:30 UTC give −13.5 hours; the absolute value
            // 13.5 exceeds 12, so the check returns false.
            var dt = date.Value - nowUtc;
            return Math.Abs(dt.TotalHours) <= 12d;
        }

        public async Task EnsureCorrectAsync()
        {
            if (!await CheckAsync())
            {
                await _messageDialogService.ShowResourceAsync("Code_IncorrectSystemDate");
            }
        }
    }
}
