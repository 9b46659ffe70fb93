/*
 * Defines the ids of three custom print options and turns the item ids or text chosen for them
 * into values used when printing. ContentLayoutAdjusting maps an item id to a bool and PrintRange
 * maps one to the PrintRange enum; both fall back to their defaults for any id they do not know.
 * PageSelection works on free text such as "1, 3-5": Validate checks its shape with a regular
 * expression. Parse expects text that passed Validate and turns it into zero-based page indices,
 * rejecting numbers outside the document with an InvalidPrintPageRangeException that carries a
 * localized message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Windows.Graphics.Printing.PrintTicket;
using Prism.Windows.AppModel;

namespace QuataTix.Services.Print
{
    /// <summary>
    /// 印刷カスタム オプションの定義を担当する静的クラス。
    /// </summary>
    public static class PrintCustomOptionDefine
    {
        /// <summary>
        /// ページ数調整オプションの定義を担当するクラス。
        /// </summary>
        public static class ContentLayoutAdjusting
        {
            /// <summary>
            /// オプション ID。
            /// </summary>
            public const string OptionId = "ContentLayoutAdjusting";

            /// <summary>
            /// オン。
            /// </summary>
            public const string ItemIdOn = "On";

            /// <summary>
            /// オフ。
            /// </summary>
            public const string ItemIdOff = "Off";

            /// <summary>
            /// 既定値。
            /// </summary>
            public const string DefaultItemId = ItemIdOn;

            /// <summary>
            /// アイテム ID をページ数調整有効フラグに変換する。
            /// </summary>
            /// <param name="itemId">アイテム ID。</param>
            /// <returns>ページ数調整が有効なら <c>true</c>、そうでないなら <c>false</c>。</returns>
            public static bool Parse(string itemId)
            {
                // Only the exact, case-sensitive id "Off" disables adjusting. Null, empty or
                // unknown ids give true, which agrees with DefaultItemId being On.
                return itemId != ItemIdOff;
            }
        }

        /// <summary>
        /// 印刷範囲オプションの定義を担当するクラス。
        /// </summary>
        public static class PrintRange
        {
            /// <summary>
            /// オプション ID。
            /// </summary>
            public const string OptionId = "PrintRange";

            /// <summary>
            /// すべて。
            /// </summary>
            public const string ItemIdAll = "All";

            /// <summary>
            /// 現在のページのみ。
            /// </summary>
            public const string ItemIdCurrent = "Current";

            /// <summary>
            /// ページの範囲を指定。
            /// </summary>
            public const string ItemIdSelectRange = "SelectRange";

            /// <summary>
            /// 既定値。
            /// </summary>
            public const string DefaultItemId = ItemIdAll;

            /// <summary>
            /// アイテム ID を印刷ページ モードに変換する。
            /// </summary>
            /// <param name="itemId">アイテム ID。</param>
            /// <returns>印刷ページモード。</returns>
            public static QuataTix.Services.Print.PrintRange Parse(string itemId)
            {
                // This is a plain string switch, so matching is case-sensitive; "current" or null
                // falls through to default.
                switch (itemId)
                {
                case ItemIdCurrent:
                    return QuataTix.Services.Print.PrintRange.Current;

                case ItemIdSelectRange:
                    return QuataTix.Services.Print.PrintRange.SelectRange;

                // Unknown ids and null map to All, the same as DefaultItemId, so a missing
                // selection behaves like the default.
                default:
                    return QuataTix.Services.Print.PrintRange.All;
                }
            }
        }

        /// <summary>
        /// ページ ページ選択のオプションの定義を担当するクラス。
        /// </summary>
        public static class PageSelection
        {
            /// <summary>
            /// オプション ID。
            /// </summary>
            public const string OptionId = "PageSelection";

            /// <summary>
            /// セパレータの配列。
            /// </summary>
            private static readonly char[] EnumerationSeparator = { ',' };

            /// <summary>
            /// セパレータの配列。
            /// </summary>
            private static readonly char[] RangeSeparator = { '-' };

            /// <summary>
            /// ページ選択欄で指定されたページ選択が正しく入力されているか、印刷が実行できる状態かチェックする。
            /// </summary>
            /// <param name="selection">ページ選択欄の文字列。</param>
            /// <returns><c>true</c> が返却された場合は印刷を実行する。<c>false</c>が返却された場合は正しく入力されていない</returns>
            public static bool Validate(string selection)
            {
                // Accepts one or more comma-separated items, each a page number or two numbers
                // joined by one hyphen, with whitespace allowed around every number and symbol.
                // For example, " 1, 3 - 5" matches, while "", "1,", "3-" and "1-2-3" do not. Only
                // the shape is checked; bounds are checked in Parse.
                return
                    Regex.IsMatch(selection, @"^\s*\d+\s*(\-\s*\d+\s*)?(\,\s*\d+\s*(\-\s*\d+\s*)?)*$");
            }

            /// <summary>
            /// ページ選択欄で指定された文字列を取得する。
            /// </summary>
            /// <param name="selection">ページ選択欄で指定された文字列。</param>
            /// <param name="totalPages">総ページ数。</param>
            /// <param name="resourceLoader">リソースローダ。</param>
            /// <returns>解析されたページ番号一覧。</returns>
            public static List<int> Parse(string selection, int totalPages, IResourceLoader resourceLoader)
            {
                // Splitting on commas keeps the surrounding spaces in each piece. int.Parse
                // accepts leading and trailing whitespace under its default number style, so " 3 "
                // parses as 3.
                var p = selection.Split(EnumerationSeparator);
                var targetPages = new List<int>();

                foreach (var s in p)
                {
                    // A hyphen marks a range. This relies on the precondition that Validate
                    // allowed at most one hyphen per piece, since only range[0] and range[1] are
                    // read.
                    if (s.Contains("-"))
                    {
                        var range = s.Split(RangeSeparator);
                        var start = int.Parse(range[0]);
                        var end = int.Parse(range[1]);

                        // A range must start at 1 or later, end within totalPages and have its
                        // start below its end, so a one-page range such as "4-4" or a reversed one
                        // such as "5-3" throws. Because start is below end and end is at most
                        // totalPages, start never needs its own comparison with totalPages.
                        if (start < 1 || end > totalPages || start >= end)
                        {
                            throw new InvalidPrintPageRangeException(
                                string.Format(
                                    CultureInfo.CurrentUICulture,
                                    resourceLoader.GetString("Code_PrintInvalidPageRangeFormat"),
                                    start,
                                    end));
                        }

                        // Both ends are inclusive and each page is stored zero-based; with
                        // totalPages 10, "3-5" adds 2, 3 and 4.
                        for (var j = start; j <= end; j++)
                        {
                            targetPages.Add(j - 1);
                        }
                    }
                    else
                    {
                        // A single page must lie in 1..totalPages. Both checks throw the same
                        // exception with the same message format and differ only in which bound
                        // failed.
                        var page = int.Parse(s);

                        if (page < 1)
                        {
                            throw new InvalidPrintPageRangeException(
                                string.Format(
                                    CultureInfo.CurrentUICulture,
                                    resourceLoader.GetString("Code_PrintInvalidPageFormat"),
                                    page));
                        }

                        if (page > totalPages)
                        {
                            throw new InvalidPrintPageRangeException(
                                string.Format(
                                    CultureInfo.CurrentUICulture,
                                    resourceLoader.GetString("Code_PrintInvalidPageFormat"),
                                    page));
                        }

                        // Stores the page minus one, so "1,3-5" with 10 pages yields [0, 2, 3, 4].
                        targetPages.Add(page - 1);
                    }
                }

                // Pages appear in input order and are neither sorted nor deduplicated, so "2,1-3"
                // yields [1, 0, 1, 2]. A number too large for an int makes int.Parse throw
                // OverflowException instead of InvalidPrintPageRangeException.
                return targetPages;
            }
        }
    }
}
