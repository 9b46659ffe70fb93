using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// 遠隔サービスクライアント
    /// </summary>
    public interface IRemoteClientService
    {
        /// <summary>
        /// サインアウト
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        Task SignOutAsync(ISignedInUserCore user, CancellationToken cancellationToken);

        /// <summary>
        /// サインインユーザの情報を最新にする
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>サインインユーザ</returns>
        Task<ISignedInUserCore> RefreshSignedInUserIfPossibleAsync(ISignedInUserCore user, CancellationToken cancellationToken);

        /// <summary>
        /// 一般ユーザでリモートのグレードユーザグループを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>リモートのグレードユーザグループ</returns>
        Task<List<RemoteGrade>> GenericUserListGradeUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);

        /// <summary>
        /// 一般ユーザ権限でユーザーグループ リストを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>一般ユーザ権限で取得したユーザーグループ リスト</returns>
        Task<List<RemoteUserGroup>> ListUserGroupsAsync(ISignedInUserCore user, CancellationToken cancellationToken);

        /// <summary>
        /// 一般ユーザでユーザグループに所属しているユーザを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="userGroupId">ユーザグループID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>ユーザグループのユーザ</returns>
        Task<List<UserTag>> GenericUserListUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);

        /// <summary>
        /// グループ内のユーザ数を取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="userGroupId">ユーザグループID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>グループ内のユーザ数</returns>
        Task<int> CountUsersInGroupAsync(ISignedInUserCore user, long userGroupId, CancellationToken cancellationToken);

        /// <summary>
        /// 一般ユーザのパスワードとの一致確認し、不一致なら例外を起こす
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="teacherPassword">先生パスワード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        Task GenericUserValidateTeacherPasswordAsync(ISignedInUserCore user, string teacherPassword, CancellationToken cancellationToken);

        /// <summary>
        /// 一般ユーザでリモートの先生のユーザを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>先生のユーザ</returns>
        Task<List<UserTag>> GenericUserListTeachersAsync(ISignedInUserCore user, CancellationToken cancellationToken);

        /// <summary>
        /// 代理ログインを行います
        /// </summary>
        /// <param name="user">使用者のトークン</param>
        /// <param name="impersonateUserId">代理ログインを行うユーザのID</param>
        /// <param name="genericTeacherPassword">代理ログインを行うユーザの汎用ユーザ教師パスワード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        Task ImpersonateAsync(ISignedInUserCore user, long impersonateUserId, SecretText genericTeacherPassword, CancellationToken cancellationToken);

        /// <summary>
        /// 特定の学校で用いられている授業 リストを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        /// <summary>
        /// 特定の学校で用いられている授業を取得する
        /// パースに失敗した場合はnullを返す
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesInSchoolAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        /// <summary>
        /// 学校で用いられているコースカードのリストを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> ListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        /// <summary>
        /// 学校で用いられているコースカードのリストを取得する
        /// パースに失敗した場合はnullを返す
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="archive">アーカイブモード</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>教科でまとめられた授業のリスト</returns>
        Task<List<RemoteCourseCategory<RemoteSubject, RemoteUserGroup>>> TryListCoursesForTeacherAsync(ISignedInUserCore user, bool archive, CancellationToken cancellationToken);

        /// <summary>
        /// 特定の学校で用いられている全学年のリモートの先生ユーザを取得する
        /// </summary>
        /// <param name="user">ユーザ</param>
        /// <param name="courseId">コースID</param>
        /// <param name="cancellationToken">キャンセルトークン</param>
        /// <returns>特定の学校で用いられている全学年のリモートの先生ユーザ</returns>
        Task<List<RemoteUser>> GetTemporaryTeachersInCourseAsync(ISignedInUserCore user, long courseId, CancellationToken cancellationToken);
    }
}
