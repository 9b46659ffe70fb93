/*
 * Groups courses under a category header of any type and exposes them as a mutable ICollection
 * whose members all forward to a private List. The header is fixed at construction, and the
 * collection starts empty.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuataTix.Logic.Models.Remote;

public sealed class RemoteCourseCategory<TCategoryHeader, TCourseHeader> : ICollection<RemoteCourse<TCourseHeader>>
{
    private readonly TCategoryHeader _header;
    private readonly List<RemoteCourse<TCourseHeader>> _courses;

    public RemoteCourseCategory(TCategoryHeader header)
    {
        _header = header;

        _courses = new List<RemoteCourse<TCourseHeader>>();
    }

    public TCategoryHeader Header
    {
        get { return _header; }
    }

    public IEnumerator<RemoteCourse<TCourseHeader>> GetEnumerator()
    {
        return _courses.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(RemoteCourse<TCourseHeader> item)
    {
        // Duplicates and nulls are accepted, as List.Add allows both.
        _courses.Add(item);
    }

    public void Clear()
    {
        _courses.Clear();
    }

    public bool Contains(RemoteCourse<TCourseHeader> item)
    {
        // RemoteCourse has no Equals override, so Contains and Remove match by reference, not by
        // course id.
        return _courses.Contains(item);
    }

    public void CopyTo(RemoteCourse<TCourseHeader>[] array, int arrayIndex)
    {
        _courses.CopyTo(array, arrayIndex);
    }

    public bool Remove(RemoteCourse<TCourseHeader> item)
    {
        return _courses.Remove(item);
    }

    public int Count
    {
        get { return _courses.Count; }
    }

    public bool IsReadOnly
    {
        // Always false, matching the forwarding Add, Remove and Clear above.
        get { return false; }
    }
}
