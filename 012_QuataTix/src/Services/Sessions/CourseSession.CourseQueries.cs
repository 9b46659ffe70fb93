/*
 * Course-scoped queries for the session: each getter first awaits one of PreloadAsync,
 * LoadCourseDataAsync or UpdateCourseDataAsync, then reads a value from the shared _courseData, so
 * the loader chosen decides how fresh the answer is. RemoteCourseId 0 is treated as having no
 * remote course, which makes sending cards fail and the status list come back empty. Screen unlock
 * combines a refresh with notifications pushed through the _subscription channel, and the status
 * list combines remote teacher and student lists with per-user lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models;
using QuataTix.Models.Cards;
using QuataTix.Models.Materials;
using QuataTix.Models.Publishes;
using QuataTix.Models.Remote;
using QuataTix.Models.Submissions;
using QuataTix.Services.Remote;

namespace QuataTix.Services.Sessions
{
  public sealed partial class CourseSession : ICourseSession, IResourceResolver, IAssetResolver, ISignedInToken, IDocumentResolver, ICourseUserGroupWatcher, IAsyncDisposable, IRemoteNotificationCallback
  {
    #region

    /// <summary>
    /// Uses PreloadAsync rather than LoadCourseDataAsync before reading the open submission info.
    /// </summary>
    public async Task<OpenSubmissionInfo> GetOpenSubmissionInfoAsync(CancellationToken cancellationToken) {
      await this.PreloadAsync(cancellationToken);
      return _courseData.GetOpenSubmissionInfo();
    }

    /// <summary>
    /// カードを戻します。
    /// </summary>
    public async Task SendBackCardsAsync(long documentId, CardClip cardClip, IEnumerable<RemoteUser> sendTo, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
      // Sending cards needs a remote course id, so a course without one fails immediately with no
      // remote call.
      if (this.Course.RemoteCourseId == 0L) {
        throw new InvalidOperationException();
      }
      await _userContext.SendBackCardsAsync(this.Course.RemoteCourseId, documentId, cardClip, sendTo, cancellationToken, progress);
    }

    /// <summary>
    /// 資料箱のルートを取得します。
    /// </summary>
    public async Task<MaterialBoxRoot> GetMaterialBoxRootAsync(CancellationToken cancellationToken) {
      await this.LoadCourseDataAsync(cancellationToken);
      return _courseData.MaterialBoxRoot;
    }

    /// <summary>
    /// 授業中であるメンバの名簿を返します。
    /// </summary>
    public async Task<List<RemoteUser>> GetStudentsAsync(CancellationToken cancellationToken) {
      await this.LoadCourseDataAsync(cancellationToken);
      // ToList returns a new list, so callers can add or remove entries without changing the
      // session's roster.
      return _courseData.Students.ToList();
    }

    #endregion

    #region RUD

    /// <summary>
    /// 送信提出物を取得します。
    /// </summary>
    /// <exception cref="UnknownException">エラーが発生した場合に発生します。</exception>
    /// <exception cref="OperationCanceledException">ユーザにより中断された場合に発生します。</exception>
    public async Task<SubmissionTag> GetLegacyCurrentSubmissionAsync(CancellationToken cancellationToken) {
      await this.LoadCourseDataAsync(cancellationToken);
      return _courseData.LegacyCurrentSubmission;
    }

    /// <summary>
    /// 講義専用トンネルの有効・無効を最新の状態に更新して取得します。
    /// </summary>
    /// <exception cref="UnexpectedException">状態が取得できなかった場合に発生します。</exception>
    /// <exception cref="OperationCanceledException">ユーザにより中断された場合に発生します。</exception>
    public async Task<bool> GetTunnelEnableAsync(CancellationToken cancellationToken) {
      await this.UpdateCourseDataAsync(cancellationToken);
      // A null state is reported as UnexpectedException here, whereas TryGetTunnelEnableAsync
      // hands the null back to the caller.
      if (!_courseData.IsTunnelEnabled.HasValue) {
        throw new UnexpectedException();
      }
      return _courseData.IsTunnelEnabled.Value;
    }

    /// <summary>
    /// 講義専用トンネルの有効・無効。
    /// <para>"有効" 講義専用トンネルを有効にします。講義専用トンネルを有効にすると、ネットワークアクセスが制限され、QuataTixサーバ及びTank操作のみに制限されます。</para>
    /// <para>"無効" 講義専用トンネルを無効にします。講義専用トンネルを無効にすると、ネットワークアクセスは無制限となります。</para>
    /// </summary>
    /// <exception cref="UnknownException">エラーが発生した場合に発生します。</exception>
    /// <exception cref="OperationCanceledException">ユーザにより中断された場合に発生します。</exception>
    public async Task<bool?> TryGetTunnelEnableAsync(CancellationToken cancellationToken) {
      await this.PreloadAsync(cancellationToken);
      return _courseData.IsTunnelEnabled;
    }

    /// <summary>
    /// スクリーンロック。
    /// <para>"有効" スクリーンロックを有効にします。スクリーンロックを有効にすると、講師が授業アプリでロック解除ボタンを押すまで、学生はロック解除できなくなります。</para>
    /// <para>"無効" スクリーンロックを無効にします。</para>
    /// </summary>
    /// <exception cref="UnknownException">エラーが発生した場合に発生します。</exception>
    /// <exception cref="OperationCanceledException">ユーザにより中断された場合に発生します。</exception>
    public async Task<bool?> TryGetScreenLockStateAsync(CancellationToken cancellationToken) {
      await this.PreloadAsync(cancellationToken);
      return _courseData.IsScreenLocked;
    }

    /// <summary>
    /// スクリーンロック要求。
    /// <para>授業アプリのロック解除ボタンを押下します。</para>
    /// </summary>
    /// <exception cref="UnknownException">エラーが発生した場合に発生します。</exception>
    /// <exception cref="OperationCanceledException">ユーザにより中断された場合に発生します。</exception>
    public async Task<bool> RequestUnlockScreenAsync(CancellationToken cancellationToken) {
      // With no subscription there is no channel to notify, and the unlock request is simply
      // reported as allowed.
      if (_subscription == null) {
        return true;
      }

      try {
        await this.UpdateCourseDataAsync(cancellationToken);
        // An unknown lock state is treated as unlocked: the channel is told the screen is unlocked
        // (false) and true is returned.
        if (!_courseData.IsScreenLocked.HasValue) {
          _subscription.Channel.OnScreenLockNotified(new ScreenLockNotification(false));
          return true;
        }

        // Still locked after the refresh, so the request is refused and no notification is sent.
        if (_courseData.IsScreenLocked.Value) {
          return false;
        }

        _subscription.Channel.OnScreenLockNotified(new ScreenLockNotification(false));
        return true;
      }
      catch (OperationCanceledException) {
        // Cancellation is rethrown so it reaches the caller instead of falling into the catch-all
        // below.
        throw;
      }
      catch (Exception ex) {
        // Any other failure is logged and ends in an unlock notification and true, so a failed
        // refresh unlocks rather than raising an error.
        Log.Warn(ex);
        _subscription.Channel.OnScreenLockNotified(new ScreenLockNotification(false));
        return true;
      }
    }

    /// <summary>
    /// 講義に参加している各ユーザの状態を取得する。
    /// </summary>
    public async Task<List<UserStatusInfo>> ListUserStatusAsync(bool withoutMe, CancellationToken cancellationToken) {
      // Without a remote course there is no one to query, so an empty list is returned without
      // contacting the server.
      if (this.Course.RemoteCourseId == 0L) {
        return new List<UserStatusInfo>();
      }

      // The whole query runs through _userStatusProxy.RunAsync, and its result becomes the
      // method's return value.
      var users = await _userStatusProxy.RunAsync(async () => {
        var myUserId = this.SignedInUser.PersonalUser.Id;
        var userStatuses = await _userContext.ListTeacherStatusAsync(this.Course.RemoteCourseId, cancellationToken);
        // Student statuses are appended after the teacher statuses, so the result lists teachers
        // first, then students.
        userStatuses.AddRange(await _userContext.ListStudentStatusAsync(this.Course.RemoteCourseId, cancellationToken));

        var statusInfos = new List<UserStatusInfo>();
        foreach (var st in userStatuses) {
          // When withoutMe is true, the entry whose id matches the signed-in user is dropped.
          if (withoutMe && st.Id == myUserId) {
            continue;
          }

          // Users are resolved one at a time, so 30 statuses mean 30 sequential RetrieveUserAsync
          // awaits.
          var user = await this.RetrieveUserAsync(st.Id, cancellationToken);
          statusInfos.Add(new UserStatusInfo(st.Id, user, st.Status));
        }

        return statusInfos;
      }, cancellationToken);

      return users;
    }

    #endregion
  }
}
