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
