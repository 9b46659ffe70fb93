/*
 * Immutable pair of a user group's numeric id and its name.
 */
namespace QuataTix.Logic.Models.Remote;

public class RemoteUserGroup
{
    private readonly long _groupId;
    private readonly string _groupName;

    public RemoteUserGroup(long groupId, string groupName)
    {
        _groupId = groupId;

        _groupName = groupName;
    }

    public long GroupId
    {
        get { return _groupId; }
    }

    public string GroupName
    {
        get { return _groupName; }
    }
}
