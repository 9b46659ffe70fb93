using QuataTix.Models.Local.Entities;
using QuataTix.Models.Remote;
using QuataTix.Repositories;
using QuataTix.Services.Local;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using QuataTix.Models.Assets;
using Models = QuataTix.Models.Local.Entities;
using DravoNia.UI;
using DravoNia.Logging;
using SQLite;

namespace QuataTix.Services.Sessions
{
    partial class UserContext
	{


		/// <summary>
		/// ユーザ情報が異なる等や、コースリストに更新されたサブジェクト情報があれば、ローカルDBを更新します。
		/// </summary>
		private async Task<KeyValuePair<LocalSubject, bool>> ResolveSubjectAsync(RemoteSubject remoteSubject, SQLiteConnection connection)
		{
			// A subject is local per server and per user: the same RemoteId under another server
			// URI or user serial is a separate row.
			var localSubject = await connection
				.FindAsync<Models.LocalSubject>(entry =>
					(entry.RemoteId == remoteSubject.SubjectId) &&
					(entry.ServerUri == this._signedInUser.ServerInformation.UriString) &&
					(entry.UserSerial == this._signedInUser.PersonalUser.Id));
				
			if (localSubject == null)
			{
				localSubject = new LocalSubject() {
					LocalId = Guid.NewGuid(),
					RemoteId = remoteSubject.SubjectId,
					Name = remoteSubject.SubjectName,
					ServerUri = this._signedInUser.ServerInformation.UriString,
					UserSerial = this._signedInUser.PersonalUser.Id,
				};
				await connection.InsertAsync(localSubject);
				// The bool is true when the local database was written (insert or rename) and
				// false when nothing changed.
				return new KeyValuePair<LocalSubject, bool>(localSubject, true);
			}
			else
			{
				// Only the name is synchronised; other fields of an existing row are left as
				// stored.
				if (localSubject.Name != remoteSubject.SubjectName)
				{
					localSubject.Name = remoteSubject.SubjectName;
					await connection.UpdateAsync(localSubject);
					return new KeyValuePair<LocalSubject, bool>(localSubject, true);
				}
				else
				{
					return new KeyValuePair<LocalSubject, bool>(localSubject, false);
				}
			}
		}

		/// <summary>
		/// Same matching and result rules as ResolveSubjectAsync, applied to user groups.
		/// </summary>
		private async Task<KeyValuePair<LocalUserGroup, bool>> ResolveUserGroupAsync(RemoteUserGroup remoteUserGroup, SQLiteConnection connection)
		{
			var localUserGroup = await connection
				.FindAsync<Models.LocalUserGroup>(entry =>
					(entry.RemoteId == remoteUserGroup.UserGroupId) &&
					(entry.ServerUri == this._signedInUser.ServerInformation.UriString) &&
					(entry.UserSerial == this._signedInUser.PersonalUser.Id));
				
			if (localUserGroup == null)
			{
				localUserGroup = new LocalUserGroup() {
					LocalId = Guid.NewGuid(),
					RemoteId = remoteUserGroup.UserGroupId,
					Name = remoteUserGroup.UserGroupName,
					ServerUri = this._signedInUser.ServerInformation.UriString,
					UserSerial = this._signedInUser.PersonalUser.Id,
				};
				await connection.InsertAsync(localUserGroup);
				return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, true);
			}
			else
			{
				if (localUserGroup.Name != remoteUserGroup.UserGroupName)
				{
					localUserGroup.Name = remoteUserGroup.UserGroupName;
					await connection.UpdateAsync(localUserGroup);
					return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, true);
				}
				else
				{
					return new KeyValuePair<LocalUserGroup, bool>(localUserGroup, false);
				}
			}
		}

		public async Task ClearUnreadDistributedFilesCountAsync(long courseId, CancellationToken cancellationToken)
		{
			var capabilities = this._signedInUser.GetPersonalToken().GetCapabilities();
			// Servers whose token does not report this capability are skipped without error, so
			// callers cannot tell whether the count was cleared.
			if (capabilities.IsClearUnreadCountSupported)
			{
				await this._remoteClientService.ClearUnreadDistributedFilesCountAsync(this._signedInUser, courseId, cancellationToken);
			}
		}
		public async Task ClearUnreadSharedFilesCountAsync(long courseId, CancellationToken cancellationToken)
		{
			var capabilities = this._signedInUser.GetPersonalToken().GetCapabilities();
			if (capabilities.IsClearUnreadCountSupported)
			{
				await this._remoteClientService.ClearUnreadSharedFilesCountAsync(this._signedInUser, courseId, cancellationToken);
			}
		}
	}
}
