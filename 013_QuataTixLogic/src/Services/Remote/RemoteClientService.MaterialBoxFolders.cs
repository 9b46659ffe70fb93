using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Web.Http;
using DravoNia.Logging;
using QuataTix.Logic.Models.Remote;

namespace QuataTix.Logic.Services.Remote
{
	public sealed partial class RemoteClientService : IRemoteClientService, IDisposable
	{
		public async Task MoveMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var res = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var reqUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/move");
				var idsDesc = new JsonArray();
				foreach (var id in documentGroupIds)
				{
					idsDesc.Add(JsonValue.CreateNumberValue(id));
				}
				var req = new HttpMultipartFormDataContent
				{
					{ new HttpStringContent(userToken.AuthToken), "auth_token" },
					{ new HttpStringContent(toDocumentGroupToken), "destination" },
					{ new HttpStringContent(idsDesc.Stringify()), "document_group_ids" },
				};
				return await _httpClient.HookPostAsync(reqUri, req, cancelToken);
			}, user, cancellationToken))
			{
				EnsureSuccessStatusCode(res);
				var content = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(content);
			}
		}

		public async Task CopyMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, string toDocumentGroupToken, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var res = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var reqUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/copy");
				var idsDesc = new JsonArray();
				foreach(var id in documentGroupIds)
				{
					idsDesc.Add(JsonValue.CreateNumberValue(id));
				}
				var req = new HttpMultipartFormDataContent
				{
					{ new HttpStringContent(userToken.AuthToken), "auth_token" },
					{ new HttpStringContent(toDocumentGroupToken), "destination" },
					{ new HttpStringContent(idsDesc.Stringify()), "document_group_ids" },
				};
				return await _httpClient.HookPostAsync(reqUri, req, cancelToken);
			}, user, cancellationToken))
			{
				EnsureSuccessStatusCode(res);
				var content = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(content);
			}
		}

		public async Task DeleteMaterialBoxFoldersAsync(IEnumerable<long> documentGroupIds, ISignedInUserCore user, CancellationToken cancellationToken)
		{
			using (var res = await RunPersonalUserFunctionAsync(async (userToken, cancelToken) =>
			{
				var reqUri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation, "/api/document_groups/delete");
				var idsDesc = new JsonArray();
				foreach (var id in documentGroupIds)
				{
					idsDesc.Add(JsonValue.CreateNumberValue(id));
				}
				var req = new HttpMultipartFormDataContent
				{
					{ new HttpStringContent(userToken.AuthToken), "auth_token" },
					{ new HttpStringContent(idsDesc.Stringify()), "document_group_ids" },
				};
				return await _httpClient.HookPostAsync(reqUri, req, cancelToken);
			}, user, cancellationToken))
			{
				EnsureSuccessStatusCode(res);
				var content = await res.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(content);
			}
		}
	}
}
