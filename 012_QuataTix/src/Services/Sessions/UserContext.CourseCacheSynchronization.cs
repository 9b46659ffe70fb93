/*
 * Refreshes the signed-in user's local course cache from the remote service, with one entry point
 * per role. Each method asks _remoteClientService for the user's courses, passing the archive flag
 * through. It then hands that list, the same flag and the same token to CacheOwnCoursesAsync and
 * returns that call's bool.
 */
using QuataTix.Models.Remote;
using QuataTix.Services.Local;
using QuataTix.Services.Remote;
using DravoNia.Compat;
using DravoNia.Foundation;
using DravoNia.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext
        : DravoNia.Foundation.IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        /// <summary>
        /// Teacher path: the list comes from ListCoursesForTeacherAsync, and the one token reaches
        /// both the fetch and the caching step.
        /// </summary>
        public async Task<bool> SynchronizeCourseCacheForTeacherAsync(bool archive, CancellationToken cancellationToken)
        {
            // 自分の授業群を取得する
            var userCourses = await _remoteClientService
                .ListCoursesForTeacherAsync(_signedInUser, archive, cancellationToken);

            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }

        /// <summary>
        /// Student path differs only in fetching with TryListCoursesForStudentAsync; the caching
        /// step is the same.
        /// </summary>
        public async Task<bool> SynchronizeCourseCacheForStudentAsync(bool archive, CancellationToken cancellationToken)
        {
            // 自分の授業群を取得する
            var userCourses = await _remoteClientService
                .TryListCoursesForStudentAsync(_signedInUser, archive, cancellationToken);

            return await CacheOwnCoursesAsync(archive, userCourses, cancellationToken);
        }
    }
}
