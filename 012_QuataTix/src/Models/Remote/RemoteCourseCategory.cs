/*
 * Generic collection of remote courses grouped under one category header. It implements
 * ICollection by forwarding every member to a private list. Enumeration therefore follows the
 * order of Add, and duplicates are allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// 代表的班级类别。 
    /// <para></para>
    /// 收集并代表课程信息的开课。 
    /// </summary>
    public sealed class RemoteCourseCategory<TCategoryHeader, TCourseHeader> : ICollection<RemoteCourse<TCourseHeader>>
    {
        #region --m embers - value

        private readonly TCategoryHeader _header;

        /// <summary>
        /// Created empty in the constructor and never replaced, so Clear empties this same list
        /// instead of swapping in a new one.
        /// </summary>
        private readonly List<RemoteCourse<TCourseHeader>> _courses; 

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="RemoteCourseCategory{TCategoryHeader, TCourseHeader}"/>.
        /// </summary>
        public RemoteCourseCategory(TCategoryHeader header)
        {
            _header = header;
            _courses = new List<RemoteCourse<TCourseHeader>>();
        }

        #endregion

        #region Public properties and methods

        public TCategoryHeader Header { get { return _header; } }

        public IEnumerator<RemoteCourse<TCourseHeader>> GetEnumerator()
        {
            return _courses.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator reuses the generic one, so both walk the same list.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        } 

        public void Add(RemoteCourse<TCourseHeader> item)
        {
            _courses.Add(item);
        }

        public void Clear()
        {
            _courses.Clear();
        }

        public bool Contains(RemoteCourse<TCourseHeader> item)
        {
            // Uses the list's equality test. RemoteCourse does not override Equals, so matching is
            // by reference: a new RemoteCourse with the same id is not found.
            return _courses.Contains(item);
        }

        public void CopyTo(RemoteCourse<TCourseHeader>[] array, int arrayIndex)
        {
            _courses.CopyTo(array, arrayIndex);
        }

        public bool Remove(RemoteCourse<TCourseHeader> item)
        {
            // Removes only the first match and returns false when there is none.
            return _courses.Remove(item);
        }

        public int Count { get { return _courses.Count; } }

        public bool IsReadOnly { get { return false; } }
        #endregion
    }
}
