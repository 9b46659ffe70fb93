/*
 * Checks whether the device clock is within 12 hours of the server clock, and through
 * EnsureCorrectAsync keeps showing a warning dialog until it is. The check is skipped entirely for
 * servers that do not use HTTPS.
 */
using QuataTix.Repositories;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services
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
            var serverInformation = _serverInformationRepository.GetServerInformation();
            if (!serverInformation.IsSSL)
            {
                // HTTPS でなければチェックはしない
                return true;
            }

            // Client time is read before the server query is awaited. For example, a server time
            // 13 hours ahead gives TotalHours of 13, which is above 12, so the check returns
            // false, while a gap of exactly 12 hours passes. A null server date counts as correct.
            var clientDateTimeOffset = DateTimeOffset.UtcNow;
            var serverDateTimeOffset = await _userSessionService.QueryServerDateAsync(CancellationToken.None);
            if (serverDateTimeOffset != null)
            {
                var timeSpan = serverDateTimeOffset.Value - clientDateTimeOffset;
                if (Math.Abs(timeSpan.TotalHours) > 12)
                {
                    return false;
                }
            }
            return true;
        }

        public async Task EnsureCorrectAsync()
        {
            // Returns only once a check passes; each failed check shows the resource-keyed message
            // and then checks again.
            while (false == await CheckAsync())
            {
                await _messageDialogService.ShowResourceAsync("Code_IncorrectSystemDate");
            }
        }
    }
}
