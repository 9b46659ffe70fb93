/*
 * Maps positions in a fixed list of five language choices to resource names and language tags. A
 * picker binds to the index values, and the chosen index is later turned back into a tag or
 * resource name. Entry 0 carries an empty tag.
 */
using DravoNia.UI;
using System.Collections.Generic;
using System.Linq;
using Prism.Windows.AppModel;

namespace QuataTix.Models
{
    public static class LanguageOptions
    {
        /// <summary>
        /// Order matters: each entry's position is the value handed out and looked up again, so
        /// inserting an entry shifts every later index. Each get builds a new list.
        /// </summary>
        private static IList<LanguageOption> OptionList
        {
            get
            {
                return new List<LanguageOption>()
                {
                    new LanguageOption()
                    {
                        ResourceName = "Code_LanguageOption_DeferToSystem",
                        LanguageTag = string.Empty,
                    },
                    new LanguageOption()
                    {
                        ResourceName = "Code_LanguageOption_Japanese",
                        LanguageTag = "ja",
                    },
                    new LanguageOption()
                    {
                        ResourceName = "Code_LanguageOption_English",
                        LanguageTag = "en-US",
                    },
                    new LanguageOption()
                    {
                        ResourceName = "Code_LanguageOption_TaiwaneseMandarin",
                        LanguageTag = "zh-TW",
                    },
                    new LanguageOption()
                    {
                        ResourceName = "Code_LanguageOption_SimplifiedMandarin",
                        LanguageTag = "zh-CN",
                    }
                };
            }
        }

        public static string GetLanguageTagByIndex(int index)
        {
            // Out-of-range indexes, such as -1 or 5, return an empty string, which is the same as
            // entry 0's tag.
            if (index < 0 || index >= OptionList.Count)
            {
                return string.Empty;
            }

            return OptionList[index].LanguageTag;
        }

        public static string GetResourceStringNameByIndex(int index)
        {
            if (index < 0 || index >= OptionList.Count)
            {
                return string.Empty;
            }

            return OptionList[index].ResourceName;
        }

        public static IEnumerable<TextValuePair<int>> GetLanguageOptionsViewSource(IResourceLoader resourceLoader)
        {
            // Value is the entry's position, so English gets Value 2; Text is the localized string
            // for its resource name.
            return OptionList.Select((option, index) => new TextValuePair<int>()
            {
                Text = resourceLoader.GetString(option.ResourceName),
                Value = index
            });
        }
    }
}
