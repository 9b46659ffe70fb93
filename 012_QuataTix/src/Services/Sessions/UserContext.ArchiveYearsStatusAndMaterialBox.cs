/*
 * Lists courses or archive years, lists teacher status and builds or extends material box folders
 * for the signed-in user, using the remote client and, for folder contents, the locked local
 * database. Course refresh picks a student or school update by role, then lists archive years.
 * Folder contents come from a remote call, and each remote file is matched to a local asset row or
 * a local document inside one transaction. Subfolders, including newly added ones, are built with
 * CreateSubFolder on the parent folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using QuataTix.Models.Assets;
using QuataTix.Models.Local.Entities;
using QuataTix.Models.Materials;
using QuataTix.Models.Remote;
using QuataTix.Services.Local;

namespace QuataTix.Services.Sessions
{
    public sealed partial class UserContext : IAsyncDisposable, IUserContext, IUserTemporaryFileFactory, ISignedInToken, IResourceResolver, IAssetResolver, IDocumentResolver, IDocumentPublisher
    {
        private async Task<IReadOnlyCollection<string>> ListCoursesOrArchiveYearsAsync(CancellationToken cancellationToken)
        {
            // Every role other than Teacher takes the student update. If either update reports
            // failure, the method returns null, not an empty collection, so callers can tell
            // failure from no years.
            if ((_signedInUser.PersonalUser.Role != Role.Teacher) ?
                    (!await TryUpdateCoursesForStudentAsync(true, cancellationToken)) :
                    (!await TryUpdateCoursesInSchoolAsync(true, cancellationToken)))
            {
                return null;
            }

            return await ListArchiveYearsAsync(cancellationToken);
        }

        private async Task<List<RemoteUserStatusInfo>> ListTeacherStatusCoreAsync(long courseId, CancellationToken cancellationToken)
        {
            var canCapabilities = _signedInUser.GetCapabilities();
            // Without the watch capability, the method returns an empty list and makes no remote
            // call.
            if (!canCapabilities.IsTeacherStatusWatchable)
            {
                return new List<RemoteUserStatusInfo>();
            }

            return await _remoteClientService.ListTeacherStatusAsync(_signedInUser, courseId, cancellationToken);
        }

        private async Task<MaterialBoxContents> PrepareMaterialBoxContentsAsync(MaterialBoxFolder folder, CancellationToken cancellationToken)
        {
            var remoteContents = await _remoteClientService.TryGetMaterialBoxContentsAsync(_signedInUser, folder.Token, cancellationToken);
            // A null remote result becomes empty contents, and the database lock is never taken.
            if (remoteContents == null)
            {
                return new MaterialBoxContents(new List<IMaterialBoxFile>(), new List<MaterialBoxFolder>());
            }

            // The connection lock stays held through the transaction and while the subfolder list
            // is built.
            using (var conn = await _localDatabaseService.LockConnectionAsync(cancellationToken))
            {
                var files = new List<IMaterialBoxFile>();
                using (var tran = await conn.BeginTransactionAsync())
                {
                    foreach (var remoteFile in remoteContents.Files)
                    {
                        // A non-empty AssetProxy marks the file as an asset. Guid.Empty sends it
                        // down the document path.
                        if (remoteFile.AssetProxy != Guid.Empty)
                        {
                            // The lookup matches both the remote id and the server URI, so the
                            // same remote id from two servers maps to separate local rows.
                            var asset = await conn.Connection.FindAsync<LocalAsset>(entity =>
                                (entity.RemoteId == remoteFile.AssetProxy) &&
                                (entity.ServerUri == _signedInUser.ServerInformation.UriString));
                            if (asset == null)
                            {
                                // One timestamp is used for both CreatedAt and LastAccessedAt, so
                                // a new row starts with the two equal.
                                var now = DateTime.UtcNow;
                                asset = new LocalAsset()
                                {
                                    LocalId = Guid.NewGuid(),
                                    Extension = remoteFile.Extension,
                                    Description = remoteFile.Name,
                                    CreatedAt = now,
                                    LastAccessedAt = now,
                                    RemoteId = remoteFile.AssetProxy,
                                    ServerUri = _signedInUser.ServerInformation.UriString,
                                };

                                await conn.Connection.InsertAsync(asset);
                            }

                            // LocalUri is never assigned on insert, so a newly created row passes
                            // on whatever default it holds.
                            var desire = new Asset()
                            {
                                LocalId = asset.LocalId,
                                RemoteId = asset.RemoteId,
                                Extension = asset.Extension,
                                Description = asset.Description,
                                LocalUri = asset.LocalUri,
                            };

                            files.Add(new MaterialBoxAsset(remoteFile.Name, remoteFile.Timestamp, remoteFile.Id, desire, remoteFile.Publisher));
                        }
                        else
                        {
                            var document = await PrepareLocalDocumentAsync(conn.Connection, remoteFile.Id, remoteFile.Extension, 0);
                            files.Add(new MaterialBoxDocument(remoteFile.Name, remoteFile.Timestamp, document, remoteFile.Publisher));
                        }
                    }

                    // Inserts made for earlier files are committed together only after every file
                    // in the listing has been mapped.
                    await tran.CommitAsync();
                }

                var folders = remoteContents.Folders.Select(remoteSubfolder => folder.CreateSubFolder(remoteSubfolder.Name, remoteSubfolder.Id)).ToList();
                return new MaterialBoxContents(files, folders);
            }
        }

        private async Task<MaterialBoxFolder> AddMaterialBoxFolderAsync(MaterialBoxFolder toFolder, string name, CancellationToken cancellationToken)
        {
            var folderId = await _remoteClientService.AddMaterialBoxFolderAsync(_signedInUser, toFolder.Token, name, cancellationToken);
            // The subfolder uses the requested name as given, paired with the id the server
            // returned.
            return toFolder.CreateSubFolder(name, folderId);
        }
    }
}
