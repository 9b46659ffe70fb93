/*
 * Shows a dialog with a user group's name and code plus a user count that refreshes while the
 * dialog is open. ShowAsync stores the group and a counting delegate inside the dialog callback,
 * raises change notifications and starts a timer job built with a five-second interval. Each tick
 * awaits the counter and sets UserCount through the UI dispatcher. Releasing the dialog stops the
 * timer and then clears the group and counter.
 */
using DravoNia.Foundation;
using DravoNia.UI;
using QuataTix.Models.Remote;
using Prism.Windows.AppModel;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace QuataTix.ViewModels.SelectNote
{
    public sealed class UserGroupCodeDialogViewModel : DialogSource, IUserGroupCodeDialogViewModel
    {
        #region Fields
        readonly IResourceLoader _resourceLoader;
        RemoteUserGroupEx _userGroup;
        private string _closeLabel;
        readonly TimerJob _timerJob;
        private Func<CancellationToken, Task<int>> _counter;
        private string _userCount;
        #endregion

        #region Constructors
        public UserGroupCodeDialogViewModel(ISafeCommandFactory safeCommandFactory, IResourceLoader resourceLoader)
        {
            _resourceLoader = resourceLoader;
            CloseCommand = safeCommandFactory.FromSyncHandler(new ProcessState(), this.Cancel);
            _timerJob = new TimerJob(this.OnTickAsync, TimeSpan.FromSeconds(5));
        }
        #endregion

        #region Properties
        public string UserGroupName { get { return _userGroup.GroupName; } }
        public string UserGroupCode { get { return _userGroup.Code; } }
        public string CloseLabel
        {
            get { return _closeLabel; }
            private set { SetProperty(ref _closeLabel, value); }
        }
        public ICommand CloseCommand { get; private set; }
        public string UserCount
        {
            get { return _userCount; }
            private set { SetProperty(ref _userCount, value); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// When the counter is null, as after release, the tick does nothing; otherwise the count
        /// is formatted with the invariant culture, so 1234 appears as "1234".
        /// </summary>
        private async Task OnTickAsync(CancellationToken arg)
        {
            if (this._counter == null)
                return;
            int count = await this._counter(arg);
            // UserCount raises a change notification for bound views, so it is assigned through
            // the UI dispatcher.
            await UIThreadDispatcher.RunAsync(() =>
                UserCount = count.ToString(CultureInfo.InvariantCulture));
        }

        async protected override Task OnReleaseDialogAsync()
        {
            // The timer is stopped before the fields are cleared; any tick that still sees a null
            // counter returns early.
            await this._timerJob.StopAsync();
            _userGroup = null;
            _counter = null;
        }

        public async Task ShowAsync(RemoteUserGroupEx userGroup, Func<CancellationToken, Task<int>> counter)
        {
            await this.ShowDialogAsync(async (ct) =>
            {
                CloseLabel = _resourceLoader.GetString("Code_Close");
                this._userGroup = userGroup;
                this._counter = counter;
                // A "---" placeholder shows until the first tick returns a count.
                UserCount = "---";
                // These properties read through _userGroup and have no setters, so their change
                // notifications are raised here by name.
                OnPropertyChanged("UserGroupName");
                OnPropertyChanged("UserGroupCode");
                // The timer starts last, after the counter is assigned, so ticks can use it.
                await _timerJob.StartAsync();
            });
        }
        #endregion

    }
}
