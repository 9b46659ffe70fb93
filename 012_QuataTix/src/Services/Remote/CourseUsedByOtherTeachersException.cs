using System;

namespace QuataTix.Services.Remote
{
    /// <summary>
    /// クラスが他の先生で使用中の場合にスローされる例外です。
    /// </summary>
    public sealed class CourseUsedByOtherTeachersException :
        Exception
    {
        /// <summary>
        /// <see cref="CourseUsedByOtherTeachersException"/>クラスの
        /// インスタンスを初期化します。
        /// </summary>
        public CourseUsedByOtherTeachersException()
        {
        }

        /// <summary>
        /// 例外の説明を指定して
        /// <see cref="CourseUsedByOtherTeachersException"/>クラスの
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="message">例外説明。</param>
        public CourseUsedByOtherTeachersException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// 例外の説明と発生原因の内部例外を指定して
        /// <see cref="CourseUsedByOtherTeachersException"/>クラスの
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="message">例外説明。</param>
        /// <param name="inner">内部例外。</param>
        public CourseUsedByOtherTeachersException(
            string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
