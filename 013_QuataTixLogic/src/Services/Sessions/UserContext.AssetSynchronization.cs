/*
 * Synchronizes the assets of a set of cards with the local SQLite database in one transaction,
 * then returns the cards' asset files that are still local-only. The connection lock is held
 * through both steps, so the final query sees what the committed synchronization left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using DravoNia.UI;
using QuataTix.Logic.Models.Assets;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Local.Entities;
using QuataTix.Logic.Models.Publishes;
using QuataTix.Logic.Models.Remote.Entities;
using QuataTix.Logic.Services.Local;
using QuataTix.Logic.Services.Remote;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace QuataTix.Logic.Services.Sessions
{


    public sealed partial class UserContext : DravoNia.Foundation.IAsyncDisposable
    {
		async Task<List<IGrouping<Guid, AssetFile>>> IUserContext.SynchronizeAssetInClipAsync( IEnumerable<ICard> cards, CancellationToken cancellationToken )
		{
            // The cards are copied into a list only once, because they are walked twice: by the
            // synchronization and by the grouping query.
            IList<ICard> localCards = cards as IList<ICard> ?? cards.ToList();
            List<IGrouping<Guid, AssetFile>> list;
			SQLiteConnectionHandle currentLockedConnectionHandle;
            using ( currentLockedConnectionHandle = await _localDatabaseService.LockConnectionAsync( cancellationToken ) )
			{
				using ( SQLiteTransaction transaction = await currentLockedConnectionHandle.BeginTransactionAsync() )
				{
					await SynchronizeAssetInClipAsync( currentLockedConnectionHandle.Connection, localCards, cancellationToken );
					// The transaction is committed only after the synchronization finishes without
					// an exception.
					await transaction.CommitAsync();
				}
				
				// Every card must implement IAssetHolder or the cast throws. Files whose asset has
				// an empty RemoteId are grouped by LocalId, so two frames of one unsynced asset
				// form one group.
				list = (from entry in localCards.SelectMany(entry=>((IAssetHolder)entry).Assets) where entry.Asset.RemoteId == Guid.Empty select entry).GroupBy(entry => entry.Asset.LocalId).ToList<IGrouping<Guid, AssetFile>>();
			}
			return list;
		}
    }
}
