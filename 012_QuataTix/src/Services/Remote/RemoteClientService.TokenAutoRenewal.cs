using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Exceptions;
using QuataTix.Models.Remote;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// リモートサーバーと通信を担当するクライアントサービスを表す。
    /// </summary>
    public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
    {
        // Remarks:
        //   ログイン・ログアウトは排他制御を行い、ひとつのスレッドで行う。

        private async Task<SignedInToken> RenewalPersonalTokenAsync(ISignedInUserCore user, CancellationToken cancellationToken)
        {
            // Shared-account users get a new personal token by posting the shared token to the
            // login endpoint. The exchange itself runs under shared-token renewal and retry.
            if (user.IsGenericUser)
            {
                // Renewal runs under _tokenSemaphore so concurrent callers do not each sign in.
                // Callers that waited re-read the token below and reuse the one just stored.
                using (await ConcurrentRestrictor.WaitAsync(_tokenSemaphore, cancellationToken))
                {
                    SignedInToken personalToken = user.GetPersonalToken();
                    if (!personalToken.IsExpired)
                    {
                        return personalToken;
                    }

                    Log.Info("Start");

                    // The Unsafe variant is used because _tokenSemaphore is already held here; the
                    // locking variant would try to take it again.
                    using (HttpResponseMessage response = await UnsafeRunWithAutoRenewalGenericTokenAsync(
                        (token, ct) => UncheckImpersonateAsync(token, user.PersonalUser.Id, user.GenericTeacherPassword, ct),
                        user,
                        cancellationToken))
                    {
                        this.EnsureSuccessStatusCode(response);

                        Log.Info("Succeeded");
                        string responseStrings = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                        Log.Debug("(token response omitted)");

                        var o = JsonObject.Parse(responseStrings);
                        SignedInToken token = CreateSignedInTokenFromTokenJson(user.ServerInformation, o);
                        RemoteUser remoteUser = CreateUserFromTokenJson(user.GenericUser.SignInId.Domain, o);

                        string schoolName = o.SafeGetNamedString("school_name", null);
                        // A master account cannot stand in as a personal user. Rejecting it before
                        // RenewalPersonalToken leaves the stored user unchanged.
                        if (o.SafeGetNamedBoolean("is_master", false) == true)
                        {
                            throw new InvalidUserTypeException("Not personal user.");
                        }

                        // A missing group id reads as 0.
                        long schoolDocumentGroupId = o.SafeGetNamedInt64("school_document_group_id", 0);
                        long teacherDocumentGroupId = o.SafeGetNamedInt64("teacher_document_group_id", 0);
                        user.RenewalPersonalToken(schoolName, token, remoteUser, schoolDocumentGroupId, teacherDocumentGroupId);
                        // The whole signed-in user is saved, not just the token, so that sign-up
                        // state held alongside it is kept.
                        await _serverInformationProvider.SaveSignedInUserAsync(user); // 他にサインアップ中の情報を保存するのでS(R)IUが保存する
                        return user.GetPersonalToken();
                    }
                }
            }

            // パーソナルなら、ログインを行うことで情報を復帰させる
            using (await ConcurrentRestrictor.WaitAsync(_tokenSemaphore, cancellationToken))
            {
                SignedInToken personalToken = user.GetPersonalToken();
                if (personalToken.IsExpired)
                {
                    Log.Info("Start");

                    // The server comes from the expired token itself, so the new sign-in goes to
                    // the same server that issued it.
                    ServerInformation serverInformation = personalToken.ServerInformation;
                    Credential credential = user.SignInCredential;

                    try
                    {
                        using (HttpResponseMessage response = await UncheckSignInAsync(serverInformation, credential, cancellationToken))
                        {
                            this.EnsureSuccessStatusCode(response);

                            Log.Info("Succeeded");
                            string responseStrings = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
                            Log.Debug("(token response omitted)");
                            var o = JsonObject.Parse(responseStrings);
                            SignedInToken token = CreateSignedInTokenFromTokenJson(serverInformation, o);
                            RemoteUser remoteUser = CreateUserFromTokenJson(credential.Id.Domain, o);

                            string schoolName = o.SafeGetNamedString("school_name", null);
                            if (o.SafeGetNamedBoolean("is_master", false) == true)
                            {
                                throw new InvalidUserTypeException("Not personal user.");
                            }

                            long schoolDocumentGroupId = o.SafeGetNamedInt64("school_document_group_id", 0);
                            long teacherDocumentGroupId = o.SafeGetNamedInt64("teacher_document_group_id", 0);
                            user.RenewalPersonalToken(schoolName, token, remoteUser, schoolDocumentGroupId, teacherDocumentGroupId);
                            await _serverInformationProvider.SaveSignedInUserAsync(user); // 他にサインアップ中の情報を保存するのでS(R)IUが保存する
                            return user.GetPersonalToken();
                        }
                    }
                    catch (Exception ex) when (ex.HResult == HResults.HTTP_E_STATUS_DENIED)
                    {
                        throw new SignedOutException(false, "Failed to renewal token.", ex);
                    }
                }
                else
                {
                    return personalToken;
                }
            }
        }

        /// <summary>
        /// Shared-token request loop for callers that already hold _tokenSemaphore; renewal goes
        /// through UnsafeRenewalGenericTokenAsync. Only a 401 response or an HTTP_E_STATUS_DENIED
        /// failure expires the shared token and retries; anything else is returned or rethrown as
        /// is.
        /// </summary>
        private async Task<HttpResponseMessage> UnsafeRunWithAutoRenewalGenericTokenAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            int retry = 0;
            while (true)
            {
                SignedInToken token = user.GetGenericToken();
                if (token.IsExpired)
                {
                    token = await UnsafeRenewalGenericTokenAsync(user, cancellationToken);
                }

                try
                {
                    using (IDetachable<HttpResponseMessage> response = Detachable.Attach(await func(token, cancellationToken)))
                    {
                        if (!response.Ref.IsSuccessStatusCode)
                        {
                            _networkStatusMonitor.EnsureOnline();
                        }

                        // A non-401 response is handed back for the caller to judge, including
                        // other failures. Once CanRetry refuses, even a 401 is returned rather
                        // than retried.
                        if (!HttpAccessExtension.CanRetry(retry, 2) || response.Ref.StatusCode != HttpStatusCode.Unauthorized)
                        {
                            // Detach moves ownership of the response out of the using block so it
                            // is not disposed here; the caller must dispose it.
                            return response.Detach();
                        }

                        // Expiring by this exact AuthToken value makes the next pass fetch a fresh
                        // shared token instead of resending the rejected one.
                        user.ExpireGenericToken(token.AuthToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and sign-out pass straight through so they are not counted as
                    // network failures or retried.
                    throw;
                }
                catch (SignedOutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _networkStatusMonitor.EnsureOnline();
                    // Only a denied status is treated as a stale token; other errors surface after
                    // the online check has run.
                    if (!HttpAccessExtension.CanRetry(retry, 2) || ex.HResult != HResults.HTTP_E_STATUS_DENIED)
                    {
                        throw;
                    }

                    user.ExpireGenericToken(token.AuthToken);
                }

                // The first retry follows at once, since the cause was a rejected token rather
                // than load; from the second retry on, the delay step is retry - 1, so steps 0, 1,
                // ... are used.
                if (retry > 0)
                {
                    await ExponentialBackoff.DelayAsync(retry - 1, cancellationToken);
                }

                retry++;
                Log.InfoFormat(Log.Current(), "Retry {0}", retry);
            }
        }

        /// <summary>
        /// Same loop as UnsafeRunWithAutoRenewalGenericTokenAsync, but renews through
        /// RenewalGenericTokenAsync for callers that do not hold _tokenSemaphore.
        /// </summary>
        private async Task<HttpResponseMessage> RunWithAutoRenewalGenericTokenAsync(
            Func<SignedInToken, CancellationToken, Task<HttpResponseMessage>> func, ISignedInUserCore user, CancellationToken cancellationToken)
        {
            int retry = 0;
            while (true)
            {
                SignedInToken token = user.GetGenericToken();
                if (token.IsExpired)
                {
                    token = await RenewalGenericTokenAsync(user, cancellationToken);
                }

                try
                {
                    using (IDetachable<HttpResponseMessage> response = Detachable.Attach(await func(token, cancellationToken)))
                    {
                        if (!response.Ref.IsSuccessStatusCode)
                        {
                            _networkStatusMonitor.EnsureOnline();
                        }

                        if (!HttpAccessExtension.CanRetry(retry, 2) || response.Ref.StatusCode != HttpStatusCode.Unauthorized)
                        {
                            return response.Detach();
                        }

                        user.ExpireGenericToken(token.AuthToken);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (SignedOutException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _networkStatusMonitor.EnsureOnline();
                    if (!HttpAccessExtension.CanRetry(retry, 2) || ex.HResult != HResults.HTTP_E_STATUS_DENIED)
                    {
                        throw;
                    }

                    user.ExpireGenericToken(token.AuthToken);
                }

                if (retry > 0)
                {
                    await ExponentialBackoff.DelayAsync(retry - 1, cancellationToken);
                }

                retry++;
                Log.InfoFormat(Log.Current(), "Retry {0}", retry);
            }
        }
    }
}
