/*
 * Exception carrying the numbers of document and annotation thumbnails that are not yet rendered,
 * so a catcher can see which ones to produce before retrying. The base exception receives no
 * message, so Message holds the default text.
 */
using System;
using System.Collections.Generic;

namespace QuataTix.Logic.Services.Remote
{
    /// <summary>受講者ドキュメントが依存するサムネが用意されていない場合にスローされる例外です。</summary>
    /// <seealso cref="System.Exception" />
    public sealed class ReplyDocumentThumbnailNotReadiedException : Exception
    {
        /// <summary>未レンダリングのドキュメントサムネ番号リスト</summary>
        public List<Int32> DocumentThumbnails { get; }
        /// <summary>未レンダリングの注釈サムネ番号リスト</summary>
        public List<Int32> AnnotationThumbnails { get; }

        /// <summary>
        /// <see cref="ReplyDocumentThumbnailNotReadiedException"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="documentThumbnails">未レンダリングのドキュメントサムネ番号リスト</param>
        /// <param name="annotationThumbnails">未レンダリングの注釈サムネ番号リスト</param>
        public ReplyDocumentThumbnailNotReadiedException(List<Int32> documentThumbnails, List<Int32> annotationThumbnails)
        {
            // The lists are stored as given, not copied, and either one may be null if the thrower
            // passes null.
            DocumentThumbnails = documentThumbnails;
            AnnotationThumbnails = annotationThumbnails;
        }
    }
}
