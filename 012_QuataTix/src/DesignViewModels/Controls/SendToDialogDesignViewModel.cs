/*
 * Builds a grouped recipient list for the send-to dialog. The constructor creates fresh dialog and
 * process states and fills a List of two SendToViewModel groups, one of 3 teacher users and one of
 * 31 student users. As its last step it assigns that list to a grouped CollectionViewSource,
 * created earlier. SendToView exposes that source's View and is the only property carrying data;
 * the send, cancel and toggle commands are null, CheckedCount is 0 and the checked flags are
 * false.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.ViewModels;
using QuataTix.ViewModels.Controls;
using QuataTix.ViewModels.DataExchange;
using System.Collections.Generic;
using System.Windows.Input;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using QuataTix.Models.Remote;

namespace QuataTix.DesignViewModels.Controls
{
    public sealed class SendToDialogDesignViewModel : ISendToDialogViewModel
    {
        /// <summary>
        /// Held as a field so SendToView can read its View on each access; it is created in the
        /// constructor and never replaced.
        /// </summary>
        private readonly CollectionViewSource _sendToViewSource;

        public SendToDialogDesignViewModel()
        {
            DialogEvent = new DialogEvent();
            DialogState = new ProcessState();
            ProcessState = new ProcessState();

            // IsSourceGrouped makes each item of Source a group, and ItemsPath "Users" reads each
            // group's items from its Users property. Both must be set for the view to expose
            // groups rather than a flat list of SendToViewModel objects.
            _sendToViewSource = new CollectionViewSource { IsSourceGrouped = true, ItemsPath = new PropertyPath("Users") };

            // Two groups, teachers first. Every RemoteUser here is built from the same arguments
            // except the role, giving 3 + 31 = 34 look-alike entries; the two trailing nulls of
            // each SendToViewModel are passed unchanged.
            var source = new List<SendToViewModel>
            {
                new SendToViewModel("先生", new[]
                {
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Teacher, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Teacher, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Teacher, null)
                }, null, null),
                new SendToViewModel("生徒", new[]
                {
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null),
                    new RemoteUser(new SignInId("aaa", "aaa"), 0, "太郎", "山田", "ja", Role.Student, null)
                }, null, null)
            };
        

            // Assigning Source last hands the finished list to the view source, so its View
            // already contains both groups when SendToView is first read.
            _sendToViewSource.Source = source;
        }

        public ProcessState ProcessState { get; private set; }
        public ICommand SendCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// Computed on each read from the view source rather than stored, so it follows whatever
        /// Source holds.
        /// </summary>
        public ICollectionView SendToView { get { return _sendToViewSource.View; } }
        /// <summary>
        /// Never assigned: with 34 users listed, CheckedCount still reads 0 and IsCheckedAll and
        /// IsCheckedAny read false, since no code ties them to the list.
        /// </summary>
        public int CheckedCount { get; private set; }
        public bool IsCheckedAll { get; private set; }
        public ICommand ToggleCheckCommand { get; private set; }
        public bool IsCheckedAny { get; private set; }

        public IDialogEvent DialogEvent { get; private set; }
        public ProcessState DialogState { get; private set; }
        public bool IsEnabled { get; private set; }
    }
}
