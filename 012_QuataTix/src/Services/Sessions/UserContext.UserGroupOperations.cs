/*
 * Provides user group actions: lookup by code, joining, deleting and counting members. Each one is
 * forwarded straight to the remote client on behalf of the signed-in user. Nothing here reads or
 * writes the local database.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Series;
using QuataTix.Services.Local;
using Microsoft.Graphics.Canvas;
using System;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
using QuataTix.Models.Remote;
 
namespace QuataTix.Services.Sessions {
	partial class UserContext {
		/// <summary>
		/// The group code is passed through as given, with no trimming or null check here.
		/// </summary>
		public async Task<RemoteUserGroup> GetUserGroupByCodeAsync(string groupCode, CancellationToken cancellationToken) {
			return await this._remoteClientService.GetUserGroupByCodeAsync(this._signedInUser, groupCode, cancellationToken);
		}
		
		public async Task JoinUserGroupAsync(long groupId, CancellationToken cancellationToken) {
			await this._remoteClientService.JoinUserGroupAsync(this._signedInUser, groupId, cancellationToken);
		}

		public async Task DeleteUserGroupAsync(long userGroupId, CancellationToken cancellationToken) {
			await this._remoteClientService.DeleteUserGroupAsync(this._signedInUser, userGroupId, cancellationToken);
		}

		public async Task<int> CountUsersInGroupAsync(long userGroupId, CancellationToken cancellationToken) {
			return await this._remoteClientService.CountUsersInGroupAsync(this._signedInUser, userGroupId, cancellationToken);
		}
	}
}
