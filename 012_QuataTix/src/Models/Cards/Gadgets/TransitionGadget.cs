/*
 * Describes a view move between a start frame and an end frame. Both frames default to center
 * (0.5, 0.5) at scale 1.0, and the move references no asset files.
 */
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using QuataTix.Models.Assets;

namespace QuataTix.Models.Cards.Gadgets
{
	/// <summary>
	/// この表示の移動を表現する。
	/// </summary>
	public sealed class TransitionGadget : IGadget, IAssetHolder
	{
		/// <summary>
		/// 生成
		/// </summary>
		public TransitionGadget()
		{
			Start = new TransitionFrame(new Point(0.5, 0.5), 1.0);
			End = new TransitionFrame(new Point(0.5, 0.5), 1.0);
		}

		/// <summary>
		/// 開始位置。
		/// </summary>
		public TransitionFrame Start{ get; set; }

		/// <summary>
		/// 終了位置。
		/// </summary>
		public TransitionFrame End { get; set; }



		/// <summary>
		/// アセットと依存関係がある場合、反復子を取得します。
		/// </summary>
		/// <value>アセットのシーケンス</value>
		public IEnumerable<AssetFile> Assets
		{
			get { return Enumerable.Empty<AssetFile>(); }
		}

		public TransitionGadget Clone()
		{
			// The copy shares the frame instances, which have no setters, so the two gadgets can
			// only diverge by assigning new frames.
			return new TransitionGadget
			{
				Start = Start,
				End = End
			};
		}
	}
}
