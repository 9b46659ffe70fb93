using DravoNia.UI;
using QuataTix.Logic.Models.Cards;
using QuataTix.Logic.Models.Documents;
using QuataTix.Logic.Services.Sessions;
using QuataTix.Logic.Services.Sessions.Activity;
using Microsoft.Practices.Prism.StoreApps.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace QuataTix.Logic.Models.Remote
{
  /// <summary>
  /// Represents a featrue of timeline entry value.
  /// </summary>
  public interface ITimeline2EntryValue
  {
    /// <summary>
    /// Prepares the user for the value.
    /// </summary>
    /// <param name="userRetriever">The retriever to resolve the user from user's id.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <exception cref="Microsoft.Practices.Prism.StoreApps.Exceptions.NoNetworkAvailableException"/>
    /// <exception cref="Microsoft.Practices.Prism.StoreApps.Exceptions.HttpRequestExceptionWrapper"/>
    System.Threading.Tasks.Task ResolveUserAsync(Func<long, CancellationToken, Task<RemoteUser>> userRetriever, CancellationToken cancellationToken);

    /// <summary>
    /// Prepares the document for the link of the value.
    /// </summary>
    /// <param name="documentResolver">The retriever to resolve the document from document's id and page and revision.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <exception cref="Microsoft.Practices.Prism.StoreApps.Exceptions.NoNetworkAvailableException"/>
    /// <exception cref="Microsoft.Practices.Prism.StoreApps.Exceptions.HttpRequestExceptionWrapper"/>
    System.Threading.Tasks.Task PrepareDocumentAsync(Func<long, string, int, CancellationToken, Task<Document>> documentResolver, CancellationToken cancellationToken);
  }
}
