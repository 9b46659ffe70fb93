/*
 * Groups file-name extensions into fixed categories and uses them to decide whether a storage
 * file's type falls into a set treated as unusable. Each category is an iterator property that
 * yields lowercase, dot-prefixed literals, so every enumeration rebuilds its sequence and the
 * class holds no shared state. Two properties are built from the others with Concat and Distinct:
 * a media set from the video and audio lists, and the unusable set from the text, office,
 * Ichitaro, e-book, compression and design lists. IsUnusable lowercases a file's type and searches
 * that combined unusable set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Storage;

namespace DravoNia.Foundation
{
    public static class FileExtensions
    {
        // Picture
        public static IEnumerable<string> PictureFileExtensions
        {
            // Picture extensions are not part of the unusable set, so IsUnusable returns false for
            // these files.
            get
            {
                yield return ".jpg";
                yield return ".jpeg";
                yield return ".jpe";
                yield return ".png";
                yield return ".bmp";
                yield return ".tif";
                yield return ".tiff";
            }
        }

        // Video
        public static IEnumerable<string> VideoFileExtensions
        {
            // Five entries here also appear in the audio list (.mp4, .3gp, .3gpp, .3g2 and .3gp2),
            // and that overlap is why the media set applies Distinct.
            get
            {
                yield return ".m4v";  // Mpeg4
                yield return ".mp4";
                yield return ".mov";
                yield return ".asf";
                yield return ".wmv";
                yield return ".avi";
                yield return ".3gp";  // 3GPP/3GPP2
                yield return ".3gpp";
                yield return ".3g2";
                yield return ".3gp2";
                yield return ".m2ts";
                yield return ".ts";
                yield return ".tts";
                yield return ".mts";
                yield return ".m2t";
            }
        }

        // Audio
        public static IEnumerable<string> AudioFileExtensions
        {
            // Holds 11 entries, five of them shared with the video list, so it covers containers
            // that may carry sound alone or sound with video.
            get
            {
                yield return ".m4a"; // Apple Lossless*, AAC, ALAC
                yield return ".mp4"; // AAC, ALAC, MP4 (H.264/AVC, Simple, Main, or High Profile)
                yield return ".mp3";
                yield return ".aac";
                yield return ".adts";
                yield return ".wma";
                yield return ".wav";
                yield return ".3gp"; // 3GPP/3GPP2
                yield return ".3gpp";
                yield return ".3g2";
                yield return ".3gp2";
            }
        }
        public static IEnumerable<string> AudioOnlyFileExtensions
        {
            // This is the audio list without the five entries it shares with video, leaving 6
            // extensions that only appear as audio here.
            get
            {
                yield return ".m4a"; // Apple Lossless*, AAC, ALAC
                yield return ".mp3";
                yield return ".aac";
                yield return ".adts";
                yield return ".wma";
                yield return ".wav";
            }
        }

        public static IEnumerable<string> MediaFileExtensions
        {
            get
            {
                // Concat yields 15 video entries and then 11 audio entries, and Distinct drops the
                // five repeats to give 21 extensions in first-seen order, with the video entries
                // first.
                return VideoFileExtensions.Concat(AudioFileExtensions).Distinct();
            }
        }

        // PDF
        public static IEnumerable<string> PdfFileExtensions
        {
            get
            {
                // Like pictures and media, PDF is left out of the unusable set, so IsUnusable
                // returns false for it.
                yield return ".pdf";
            }
        }

        // MicrosoftOffice
        public static IEnumerable<string> MicrosoftOfficeFileExtensions
        {
            get
            {
                yield return ".docx";
                yield return ".doc";
                yield return ".xlsx";
                yield return ".xls";
                yield return ".pptx";
                yield return ".ppt";
                yield return ".mdb";
                yield return ".accdb";
            }
        }

        // OpenOffice
        public static IEnumerable<string> OpenOfficeFileExtensions
        {
            get
            {
                yield return ".odt";
                yield return ".ods";
                yield return ".odp";
                yield return ".odg";
                yield return ".odf";
                yield return ".sxm";
                yield return ".mml";
            }
        }

        // Ichitaro
        public static IEnumerable<string> IchitaroFileExtensions
        {
            get
            {
                yield return ".jtdc";
                yield return ".jttc";
                yield return ".jtd";
                yield return ".jtt";
                yield return ".jfw";
                yield return ".jvw";
                yield return ".jbw";
                yield return ".juw";
                yield return ".jaw";
                yield return ".jtw";
                yield return ".jsw";
                yield return ".jxw";
                yield return ".jtsd";
                yield return ".jtdx";
                yield return ".jsd";
                yield return ".jst";
                yield return ".jac";
                yield return ".jtc";
            }
        }

        // テキスト
        public static IEnumerable<string> TextFileExtensions
        {
            get
            {
                yield return ".txt";
                yield return ".csv";
                yield return ".tsv";
                yield return ".html";
                yield return ".htm";
                yield return ".rtf";
                yield return ".xml";
            }
        }

        // 電子書籍
        public static IEnumerable<string> ElectronicBookFileExtensions
        {
            get
            {
                yield return ".epub";
                yield return ".ibooks";
                yield return ".mobi";
                yield return ".lvf";
            }
        }

        // 圧縮ファイル
        public static IEnumerable<string> CompressionFileExtensions
        {
            get
            {
                yield return ".zip";
                yield return ".lzh";
                yield return ".rar";
                yield return ".7z";
                yield return ".gz";
                yield return ".cab";
            }
        }

        // デザイン系
        public static IEnumerable<string> DesignFileExtensions
        {
            get
            {
                yield return ".psd";
                yield return ".ai";
            }
        }

        // 指定できない拡張子
        public static IEnumerable<string> UnusableFileExtensions
        {
            get
            {
                // Joins seven lists of 52 entries in all, and no entry currently repeats, so
                // Distinct only matters if overlapping entries are added later. Evaluation is
                // lazy, so a lookup stops at the first match: ".txt" is found at once, while ".ai"
                // is reached only after every other entry.
                return TextFileExtensions
                    .Concat(MicrosoftOfficeFileExtensions)
                    .Concat(OpenOfficeFileExtensions)
                    .Concat(IchitaroFileExtensions)
                    .Concat(ElectronicBookFileExtensions)
                    .Concat(CompressionFileExtensions)
                    .Concat(DesignFileExtensions)
                    .Distinct();
            }
        }

        /// <summary>
        /// The file is dereferenced without a null check, so passing null throws
        /// NullReferenceException.
        /// </summary>
        public static bool IsUnusable(StorageFile file)
        {
            // Lowercasing with the invariant culture lets ".TXT" or ".Docx" match the lowercase
            // literals, and each call rebuilds and scans the combined sequence from its start.
            return UnusableFileExtensions.Contains<string>(file.FileType.ToLowerInvariant());
        }
    }
}
