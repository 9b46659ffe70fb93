/*
 * Supplies one fixed sample activity entry: the constructor sets every value once, and only
 * WithHeader can change afterwards, since it is the one property with a public setter. A bound
 * view sees one received activity, marked as new and stamped with the time of construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DravoNia.UI;
using QuataTix.Models.Remote;
using QuataTix.ViewModels.DataExchange;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class ActivityDesignViewModel : IActivityViewModel, IClickableItem
    {
        public ActivityDesignViewModel()
        {
            this.WithHeader = true;
            this.Timestamp = DateTimeOffset.Now;
            this.ActivityType = ActivityType.Received;
            RemoteUser remoteUser = new RemoteUser(new SignInId("teacher", "dravonia"), 0, "太郎", "ralravia", "ja", Role.Teacher, null);
            this.From = remoteUser;
            // Enumerable.Repeat yields the same RemoteUser instance five times, so the recipient
            // list shows five identical entries that share one object.
            this.To = Enumerable.Repeat(remoteUser, 5);
            this.IsNewItem = true;
        }

        public bool WithHeader { get; set; }

        public DateTimeOffset Timestamp { get; }
        public ActivityType ActivityType { get; }

        public RemoteUser From { get; }

        public IEnumerable<RemoteUser> To { get; }
        public bool IsNewItem { get; }
        public void Validate()
        {
        }

        /// <summary>
        /// Returns null on every read, so a click on the item has no command to run.
        /// </summary>
        public ICommand ClickCommand => null;

    }
}
