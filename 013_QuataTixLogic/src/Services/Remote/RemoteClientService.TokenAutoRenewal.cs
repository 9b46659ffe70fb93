/*
 * Renews a user's personal sign-in token and runs HTTP requests under a generic token with
 * automatic renewal and retry. RenewalPersonalTokenAsync takes _tokenSemaphore and returns the
 * stored personal token if it is still valid. Otherwise it signs in again, parses the JSON reply
 * into a new token and user record, stores them on the user, and saves the user through
 * _serverInformationProvider. For a generic user, that sign-in request is itself sent through
 * UnsafeRunWithAutoRenewalGenericTokenAsync, which supplies a current generic token and retries
 * after a 401 or a denied status. The two retry helpers share one loop and differ only in which
 * generic-token renewal method they call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Storage.Streams;
using Windows.Web.Http;
using Windows.Web.Http.Headers;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Logic.Exceptions;
using QuataTix.Logic.Models.Remote;
using QuataTix.Logic.Services.Settings;
using HttpVersion = Windows.Web.Http.HttpVersion;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>
    /// HttpClientを使うヘルパメソッドを提供します。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        /// <summary>
        /// サインインを行い、トークンを作成します。
        /// </summary>
        /// <param name="user">サインイン処理中のユーザーです。</param>
        /// <param name="cancellationToken">操作のキャンセルを通知するトークンです。</param>
        /// <returns>サインイン中のユーザー トークンです。</returns>
        public async Task<SignedInToken> RenewalPersonalTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Generic users send the sign-in through the generic-token retry loop, using the
            // server information of the generic token it supplies; other users sign in directly
            // with the personal token's server information.
            if (user.IsGenericUser)
            {
                using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
                {
                    // Expiry is checked only after the semaphore is taken, so callers that queued
                    // behind a renewal get the token it stored and return without a second
                    // sign-in.
                    var signedInToken = user.GetPersonalToken();
                    if (!signedInToken.IsExpired) return signedInToken;
                    Log.Info("Start");
                    // The Unsafe variant is used here, while _tokenSemaphore is already held; its
                    // renewal step calls UnsafeRenewalGenericTokenAsync rather than
                    // RenewalGenericTokenAsync.
                    using (var response = await this.UnsafeRunWithAutoRenewalGenericTokenAsync(async (sit, c) =>
                    {
                        var serverInformation = sit.ServerInformation;
                        var credential = user.SignInCredential;
                        return
                        await this.UncheckSignInAsync(serverInformation, credential, c).ConfigureAwait(false);
                    },
                    user, cancellationToken))
                    {
                        // レスポンスコードが200以外ならば失敗
                        this.EnsureSuccessStatusCode(response);
                        Log.Info("Succeeded");
                        // 取得結果をJsonObjectに変更
                        var resultString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        var resultJson = JsonObject.Parse(resultString);

                        // 取得結果を再構築してトークンを再更新する
                        var token = CreateSignedInTokenFromTokenJson(user.ServerInformation, resultJson);
                        // The domain comes from the generic user's sign-in ID here, while the
                        // non-generic path takes it from the credential ID.
                        var savedUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, resultJson);
                        var schoolName = resultJson.SafeGetNamedString("school_name");
                        var isMaster = resultJson.SafeGetNamedBoolean("is_master", false);
                        // A master account is rejected after parsing but before
                        // RenewalPersonalToken and SaveSignedInUserAsync, so the user's stored
                        // token and record stay unchanged when this throws.
                        if (isMaster) throw new InvalidUserTypeException("Not personal user.");
                        // A missing group ID defaults to 0.
                        var schoolDocumentGroupId = resultJson.SafeGetNamedInt64("school_document_group_id", 0L);
                        var teacherDocumentGroupId = resultJson.SafeGetNamedInt64("teacher_document_group_id", 0L);
                        user.RenewalPersonalToken(schoolName, token, savedUser, schoolDocumentGroupId, teacherDocumentGroupId);

                        // Saved after the in-memory update and still inside the semaphore, so the
                        // next caller to take it sees the renewed token.
                        await this._serverInformationProvider.SaveSignedInUserAsync(user);

                        // Reads the token back from the user rather than returning the local token
                        // object.
                        return user.GetPersonalToken();
                    }
                }
            }


            // Non-generic users take the same semaphore and double-check expiry, but sign in
            // directly, without the generic retry loop.
            using (await ConcurrentRestrictor.WaitAsync(this._tokenSemaphore, cancellationToken))
            {
                {
                    var signedInToken = user.GetPersonalToken();
                    if (!signedInToken.IsExpired) return signedInToken;
                    Log.Info("Start");
                    // Uses the server information stored on the personal token, because no generic
                    // token is involved on this path.
                    var serverInformation = signedInToken.ServerInformation;
                    var credential = user.SignInCredential;
                    try
                    {
                        // トークンを更新
                        using (var response = await this.UncheckSignInAsync(serverInformation, credential, cancellationToken))
                        {
                            // レスポンスコードが200以外ならば失敗
                            this.EnsureSuccessStatusCode(response);
                            Log.Info("Succeeded");
                            // 取得結果をJsonObjectに変更
                            var resultString = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                            var resultJson = JsonObject.Parse(resultString);

                            // 取得結果を再構築してトークンを再更新する
                            var token = CreateSignedInTokenFromTokenJson(serverInformation, resultJson);
                            var savedUser = CreateUserFromTokenJson(credential.Id.Domain, resultJson);
                            var schoolName = resultJson.SafeGetNamedString("school_name");
                            var isMaster = resultJson.SafeGetNamedBoolean("is_master", false);
                            if (isMaster) throw new InvalidUserTypeException("Not personal user.");
                            var schoolDocumentGroupId = resultJson.SafeGetNamedInt64("school_document_group_id", 0L);
                            var teacherDocumentGroupId = resultJson.SafeGetNamedInt64("teacher_document_group_id", 0L);
                            user.RenewalPersonalToken(schoolName, token, savedUser, schoolDocumentGroupId, teacherDocumentGroupId);

                            await this._serverInformationProvider.SaveSignedInUserAsync(user);

                            return user.GetPersonalToken();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A denied HTTP status during re-sign-in becomes a SignedOutException with
                        // false as its first argument; any exception with a different HResult,
                        // including one from parsing, saving or the master check, is rethrown
                        // unchanged.
                        if (ex.HResult == HResults.HTTP_E_STATUS_DENIED) throw new SignedOutException(false, "Failed to renewal token.", ex);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// サインイン処理中のトークンを利用しながら、リクエストを行います。
        /// サインイン処理中のトークンが使えない場合は自動更新を行います。
        /// </summary>
        /// <param name="func">対象のメソッドです。</param>
        /// <param name="user">リクエスト対象のユーザー トークンです。</param>
        /// <param name="cancellationToken">操作のキャンセルを通知するトークンです。</param>
        /// <returns>リクエストの応答データです。</returns>
        private async Task<HttpResponseMessage> UnsafeRunWithAutoRenewalGenericTokenAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func,
            ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // retryCount counts the retries already made; it is 0 on the first attempt and drives
            // both CanRetry and the backoff delay.
            var retryCount = 0;
            while (true)
            {
                // The generic token is re-read on each pass, so a token expired after a 401 is
                // renewed before the next attempt.
                var generic = user.GetGenericToken();
                if (generic.IsExpired)
                {
                    generic = await this.UnsafeRenewalGenericTokenAsync(user, cancellationToken);
                }

                try
                {
                    using (var response = Detachable.Attach(await func(generic, cancellationToken)))
                    {
                        // Any non-success status calls EnsureOnline before the retry decision,
                        // whether or not a retry follows.
                        if (!response.Ref.IsSuccessStatusCode)
                            this._networkStatusMonitor.EnsureOnline();

                        // Only a 401 is retried, and only while CanRetry allows it with a limit of
                        // 2; any other status, including errors, is returned for the caller to
                        // check, and once retries run out the 401 response itself is returned.
                        if (!HttpAccessExtension.CanRetry(retryCount, 2) || response.Ref.StatusCode != HttpStatusCode.Unauthorized)
                        {
                            return response.Detach();
                        }

                        // Marks the token that just failed as expired so the next pass renews it;
                        // the undetached response wrapper is disposed when the using block ends.
                        user.ExpireGenericToken(generic.AuthToken);
                    }
                }
                catch (OperationCanceledException)
                { throw; }
                catch (SignedOutException) { throw; }
                catch (Exception hex)
                {
                    // Cancellation and sign-out exceptions were rethrown above without this
                    // network check; all other exceptions run it first.
                    this._networkStatusMonitor.EnsureOnline();

                    // An exception is retried only when its HResult is HTTP_E_STATUS_DENIED and
                    // retries remain; otherwise it propagates with its original stack.
                    if (!HttpAccessExtension.CanRetry(retryCount, 2) || hex.HResult != HResults.HTTP_E_STATUS_DENIED) throw;
                    user.ExpireGenericToken(generic.AuthToken);
                }

                // Example: a first 401 at retryCount 0 retries at once, a second at retryCount 1
                // waits DelayAsync(0), and a third at 2 waits DelayAsync(1).
                if (retryCount > 0)
                {
                    await ExponentialBackoff.DelayAsync(retryCount - 1, cancellationToken);
                }
                retryCount++;
                // Logs the number of the retry about to start, so the first retry logs Retry 1.
                Log.InfoFormat(Log.Current(), "Retry {0}", retryCount);
            }
        }

        /// <summary>
        /// サインイン処理中のトークンを利用しながら、リクエストを行います。
        /// サインイン処理中のトークンが使えない場合は自動更新を行います。
        /// </summary>
        /// <param name="func">対象のメソッドです。</param>
        /// <param name="user">リクエスト対象のユーザー トークンです。</param>
        /// <param name="cancellationToken">操作のキャンセルを通知するトークンです。</param>
        /// <returns>リクエストの応答データです。</returns>
        private async Task<HttpResponseMessage> RunWithAutoRenewalGenericTokenAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func,
            ISignedInUserCore user, CancellationToken cancellationToken)
        {
            var retryCount = 0;
            while (true)
            {
                var generic = user.GetGenericToken();
                if (generic.IsExpired)
                {
                    // Same loop as UnsafeRunWithAutoRenewalGenericTokenAsync, except that an
                    // expired generic token is renewed through RenewalGenericTokenAsync instead of
                    // the Unsafe variant.
                    generic = await this.RenewalGenericTokenAsync(user, cancellationToken);
                }

                try
                {
                    using (var response = Detachable.Attach(await func(generic, cancellationToken)))
                    {
                        if (!response.Ref.IsSuccessStatusCode)
                            this._networkStatusMonitor.EnsureOnline();

                        // As above, only a 401 with retries left loops; every other response is
                        // handed back detached.
                        if (!HttpAccessExtension.CanRetry(retryCount, 2) || response.Ref.StatusCode != HttpStatusCode.Unauthorized)
                        {
                            return response.Detach();
                        }

                        user.ExpireGenericToken(generic.AuthToken);
                    }
                }
                catch (OperationCanceledException)
                { throw; }
                catch (SignedOutException) { throw; }
                catch (Exception hex)
                {
                    this._networkStatusMonitor.EnsureOnline();

                    // Same rule as the other helper: only a denied status with retries left is
                    // retried, after the failed token is expired.
                    if (!HttpAccessExtension.CanRetry(retryCount, 2) || hex.HResult != HResults.HTTP_E_STATUS_DENIED) throw;
                    user.ExpireGenericToken(generic.AuthToken);
                }

                if (retryCount > 0)
                {
                    // Backoff matches the other helper: no delay before the first retry, then
                    // DelayAsync(retryCount - 1).
                    await ExponentialBackoff.DelayAsync(retryCount - 1, cancellationToken);
                }
                retryCount++;
                Log.InfoFormat(Log.Current(), "Retry {0}", retryCount);
            }
        }
    }
}
