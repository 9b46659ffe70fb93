/*
 * Forwards a request for subject name suggestions in one user group to the remote client as the
 * signed-in user, and returns the remote list as it comes back.
 */
using DravoNia;
using DravoNia.Foundation;
using DravoNia.Series;
using QuataTix.Services.Local;
using Microsoft.Graphics.Canvas;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;
 
namespace QuataTix.Services.Sessions {
	partial class UserContext {

		public async Task<List<string>> ListSubjectSuggestionNamesAsync(long userGroupId, CancellationToken cancellationToken) {
			return await this._remoteClientService.ListSubjectSuggestionNamesAsycn(this._signedInUser, userGroupId, cancellationToken);
		}
	}
}
