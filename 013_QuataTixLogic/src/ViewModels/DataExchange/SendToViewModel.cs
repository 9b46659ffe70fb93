/*
 * Turns remote users into user view models for a send-to list with a fixed header, and marks a
 * user selected when its Id is in the saved id list.
 */
using System.Collections.Generic;
using System.Linq;
using DravoNia.Foundation;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.ViewModels.DataExchange
{
    public sealed class SendToViewModel
    {
        private readonly string _header;

        public SendToViewModel(string header, IEnumerable<RemoteUser> users, ChangedEventSource changedEventSource = null, IEnumerable<long> savedSendTo = null)
        {
            // A null saved list leaves every user unselected.
            var selectingList = savedSendTo == null ? new List<long>() : savedSendTo.ToList();
            _header = header;
            // Duplicate ids in the saved list change nothing, because each user is only tested for
            // membership.
            Users = new List<UserViewModel>(users.Select(entry => new UserViewModel(entry, changedEventSource) {IsSelected = selectingList.Contains(entry.Id)}).ToList()).AsReadOnly();
        }

        public string Header
        {
            get { return _header; }
        }

        public IReadOnlyCollection<UserViewModel> Users { get; private set; }
    }
}
