/*
 * Fetches user-group data from the server's user_groups API and turns the JSON array it returns
 * into lists of tags or groups, or into a count. Each method passes a delegate to
 * RunGenericUserFunctionAsync or RunPersonalUserFunctionAsync. The delegate receives a user token
 * and builds the signed-in URI with its auth token. The method then checks the status code, reads
 * and logs the body, and parses it as a JSON array. A body that is not an array gives an empty
 * list or zero instead of an exception, and malformed items are skipped with a warning.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DravoNia.Foundation;
using DravoNia.Logging;
using QuataTix.Models.Cards.Metadata;
using QuataTix.Models.Remote;
using Windows.Data.Json;

namespace QuataTix.Services.Remote
{
	sealed partial class RemoteClientService
	{
		/// <summary>
		/// Lists the members of one user group as UserTag values in server order. An item is
		/// dropped if it is not an object or its id is 0, and a missing sort_key becomes an empty
		/// string.
		/// </summary>
		public async Task<List<UserTag>> GenericUserListUsersInGroupAsync(
			long userGroupId,
			ISignedInUserCore user,
			System.Threading.CancellationToken cancellationToken)
		{
			var response = await this.RunGenericUserFunctionAsync(
				(userToken, canceltoken) =>
				{
					// The format placeholders put the auth token in {0} and the group id in {1}.
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
						"/api/user_groups/{1}?auth_token={0}",
						userToken.AuthToken, userGroupId);
					return _httpClient.HookGetAsync(uri, cancellationToken);
				}, user, cancellationToken);
			// The using block disposes the response when the method returns, including when
			// EnsureSuccessStatusCode or parsing throws.
			using (response)
			{
				this.EnsureSuccessStatusCode(response);
				var resultText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(resultText);

				JsonArray jsonArray;
				if (!JsonArray.TryParse(resultText, out jsonArray))
				{
					Log.Warn("Invalid response.(not json array)");
					return new List<UserTag>();
				}

				var userTags = new List<UserTag>();
				foreach (var item in jsonArray)
				{
					var jsonObject = item.SafeGetObject();
					if (jsonObject == null)
					{
						Log.Warn("Invalid item in response.(not json object)");
						continue;
					}
					// An id of 0 counts as invalid, so such an item never reaches the result.
					var id = jsonObject.SafeGetNamedInt64("id");
					if (id == 0)
					{
						Log.Warn("Invalid item in response.(id = 0)");
						continue;
					}
					var name = jsonObject.SafeGetNamedString("name");
					var sortKey = jsonObject.SafeGetNamedString("sort_key", String.Empty);
					var userTag = new UserTag(id, name, sortKey);
					userTags.Add(userTag);
				}
				return userTags;
			}
		}

		/// <summary>
		/// Counts the group's members by reading the same endpoint as the listing method, but it
		/// counts raw array elements without validating them. For example, a three-element array
		/// with one id-0 item gives 3 here but a two-element list from
		/// GenericUserListUsersInGroupAsync.
		/// </summary>
		public async Task<int> CountUsersInGroupAsync(
			long userGroupId,
			ISignedInUserCore user,
			System.Threading.CancellationToken cancellationToken)
		{
			var response = await this.RunGenericUserFunctionAsync(
				(userToken, canceltoken) =>
				{
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
						"/api/user_groups/{1}?auth_token={0}",
						userToken.AuthToken, userGroupId);
					return _httpClient.HookGetAsync(uri, cancellationToken);
				}, user, cancellationToken);
			using (response)
			{
				this.EnsureSuccessStatusCode(response);
				var resultText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(resultText);

				JsonArray jsonArray;
				if (!JsonArray.TryParse(resultText, out jsonArray))
				{
					Log.Warn("Invalid response.(not json array)");
					return 0;
				}

				return jsonArray.Count;
			}
		}

		/// <summary>
		/// Lists the signed-in user's groups through the personal-user path. Both parameters are
		/// optional; a null user is passed on to RunPersonalUserFunctionAsync.
		/// </summary>
		public async Task<List<RemoteUserGroup>> ListUserGroupsAsync(
			ISignedInUserCore user = null,
			System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
		{
			var response = await this.RunPersonalUserFunctionAsync(
				(userToken, canceltoken) =>
				{
					var uri = ServerApiUriBuilder.GetSignedInServerApiUri(userToken.ServerInformation,
						"/api/user_groups?auth_token={0}",
						userToken.AuthToken);
					return _httpClient.HookGetAsync(uri, cancellationToken);
				}, user, cancellationToken);
			using (response)
			{
				this.EnsureSuccessStatusCode(response);
				var resultText = await response.Content.ReadAsStringAsync().AsTask(cancellationToken);
				Log.Debug(resultText);

				JsonArray jsonArray;
				if (!JsonArray.TryParse(resultText, out jsonArray))
				{
					Log.Warn("Invalid response.(not json array)");
					return new List<RemoteUserGroup>();
				}

				var userGroups = new List<RemoteUserGroup>();
				foreach (var item in jsonArray)
				{
					var jsonObject = item.SafeGetObject();
					if (jsonObject == null)
					{
						Log.Warn("Invalid item in response.(not json object)");
						continue;
					}
					var id = jsonObject.SafeGetNamedInt64("id");
					if (id == 0)
					{
						Log.Warn("Invalid item in response.(id = 0)");
						continue;
					}
					var name = jsonObject.SafeGetNamedString("name");
					var userGroup = new RemoteUserGroup(id, name);
					userGroups.Add(userGroup);
				}

				// sort by groupname.
				userGroups.Sort((left, right) => String.Compare(left.GroupName, right.GroupName, StringComparison.CurrentCulture));

				return userGroups;
			}
		}
	}
}
