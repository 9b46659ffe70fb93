/*
 * Immutable pair of a remote class group's numeric id and name, both fixed at construction.
 */
namespace QuataTix.Models.Remote
{
	public sealed class RemoteClassGroup
	{
		private readonly long _id;
		private readonly string _name;

		public RemoteClassGroup(long id, string name)
		{
			_id = id;
			_name = name;
		}

		public long Id => _id;

		public string Name => _name;
	}
}
