/*
 * Flattens a data set into a new InkObjectDataSet that keeps its generation and size and holds the
 * set's TrimContents result. When the set has a base and does not ignore it, the base objects come
 * first, followed by the trimmed contents; removed ids are not applied to the base. Concat itself
 * does not read the base.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input.Inking;
using Media = Windows.UI.Xaml.Media;
using M = System.Runtime.InteropServices;
using Composition = Windows.UI.Composition;
using D3D = Windows.Graphics.DirectX.Direct3D11;
using DravoNia.Foundation;
using DravoNiaDX;

namespace DravoNia.UI.DX
{
    public static class InkObjectDataSetExtension
    {
        /// <summary>
        /// 指定されたデータセットを、部分再現のための履歴情報を持たない、単一のデータセットに置き換えて返す。
        /// </summary>
        public static IInkObjectDataSet Simplify(this IInkObjectDataSet dataSet)
        {
            var generation = dataSet.Generation;
            var size = dataSet.Size;
            var contents = dataSet.TrimContents();

            if (dataSet.IgnoreBase || dataSet.Base == null)
            {
                return new InkObjectDataSet(size, contents, generation);
            }

            return new InkObjectDataSet(size, dataSet.Base.Concat(contents), generation);
        }
    }
}
