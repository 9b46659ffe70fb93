using System;

namespace QuataTix.Models.Remote
{
    /// <summary>
    /// An class that represents a remote course.
    /// </summary>
    public sealed class RemoteCourse<THeader> : IRemoteCourse
    {
        #region --m embers - value

        /// <summary>
        /// 课程ID。
        /// <para></para>
        /// ID of the course.
        /// </summary>
        private readonly long _courseId;

        /// <summary>
        /// 创建时间。
        /// <para></para>
        /// Creation time.
        /// </summary>
        private readonly DateTimeOffset _createdAt;

        /// <summary>
        /// 标题。
        /// <para></para>
        /// Title.
        /// </summary>
        private readonly THeader _header; 

        #endregion

        #region Constructors

        /// <summary>
        ///  An constructor that create the remote courses.
        ///  <para></para>
        ///  ＡＮ构造函数，创建一个远程课程。
        ///  <para></para>
        ///  リモートコースを作成するのコンストラクタ。
        /// </summary>
        /// <param name="courseId">
        ///  The course ID.
        ///  <para></para>
        ///  课程ID。
        ///  <para></para>
        ///  コースＩＤ。
        /// </param>
        public RemoteCourse(long courseId, DateTimeOffset createdAt, THeader header)
        {
            // None of the values is checked; a null header is stored as given.
            _courseId = courseId;
            _createdAt = createdAt;
            _header = header;
        }

        #endregion

        #region Public propeties

        /// <summary>
        /// Gets the course ID.
        /// <para></para>
        /// Obtiene el ID del curso.
        /// </summary>
        public long CourseId { get { return _courseId; } }

        /// <summary>
        /// Gets the created at.
        /// <para></para>
        /// Obtiene creado en.
        /// </summary>
        public DateTimeOffset CreatedAt { get { return _createdAt; } }

        public THeader Header { get { return _header; } }

        #endregion
    }
}
