/*
 * Chooses column and row counts for laying out itemCount items in a display area. GetLayoutSize
 * scales the display height by the item template's aspect ratio and evaluates a baseline, the most
 * columns that fit at minimumItemWidth. It then walks candidate column counts starting near the
 * square root of itemCount, scoring each with Score and keeping the best through
 * GridSizeEvaluator.
 */
using System;
using System.Collections.Generic;

namespace DravoNia.UI.Lite
{
	public static class GridLayouter
	{
		/// <summary>
		/// Portrait starts from floor(sqrt(n)), otherwise from ceil(sqrt(n)); for 10 items that is
		/// 3 or 4.
		/// </summary>
		private static int EstimateColumnCount(double displayWidth, double displayHeight, int itemCount)
		{
			if (displayWidth < displayHeight)
			{
				return Math.Max(1, (int)Math.Floor(Math.Sqrt(itemCount)));
			}
			else
			{
				return Math.Max(1, (int)Math.Ceiling(Math.Sqrt(itemCount)));
			}
		}

		/// <summary>
		/// Portrait walks down to 1, otherwise up to itemCount; GetLayoutSize stops the walk at its
		/// column cap.
		/// </summary>
		private static IEnumerable<int> EnumerateCandidateColmunCounts(double displayWidth, double displayHeight, int itemCount)
		{
			var estimatedColCount = EstimateColumnCount(displayWidth, displayHeight, itemCount);
			if (displayWidth < displayHeight)
			{
				// 優先して小さい値を検出する
				for (var colCount = estimatedColCount; colCount > 0; colCount--)
				{
					yield return colCount;
				}
			}
			else
			{
				// 優先して大きい値を検出する
				for (var colCount = estimatedColCount; colCount <= itemCount; colCount++)
				{
					yield return colCount;
				}
			}
		}

		/// <summary>
		/// For a 800x600 display, minimum 100, 4 columns x 3 rows: 200x200 cells, area 40000, ideal
		/// rows 3 and columns 4, score 40000. With 8x2 the score is 10000 minus 9.33.
		/// </summary>
		private static double Score(double displayWidth, double displayHeight, double minimumItemLength, int colCount, int rowCount)
		{
			// 各アイテムの長さが minimumItemLength を下回らない範囲で 正方形格子 を作りたい。

			// 矩形の一辺の長さ
			var itemWidth = Math.Max(minimumItemLength, displayWidth / colCount);
			var itemHeight = Math.Max(minimumItemLength, displayHeight / rowCount);

			// 各矩形の長さのうち、短い辺をアイテムの一辺の長さとする。
			var itemLength = Math.Min(itemWidth, itemHeight);

			var itemArea = itemLength * itemLength;

			// 面積が大きければよいとも言い切れないので、補正したい。
			double idealRowCount = displayHeight / itemWidth;
			double idealColCount = displayWidth / itemHeight;

			// 理想の行数・列数から、ずれるほど、得点を減点する
			return itemArea - (Math.Abs(rowCount - idealRowCount) + Math.Abs(colCount - idealColCount));
		}

		/// <summary>
		/// Falls back to 1.0 when either side is near zero, avoiding division by zero.
		/// </summary>
		private static double GetAspectRatio(double width, double height)
		{
			if (Math.Abs(width) < 1e-10 || Math.Abs(height) < 1e-10)
			{
				return 1.0;
			}

			return width / height;
		}

		public static GridSize GetLayoutSize(
			double displayWidth, double displayHeight,
			double itemTemplateWidth, double itemTemplateHeight,
			double minimumItemWidth,
			int itemCount)
		{
			if (itemCount <= 0)
			{
				return new GridSize(1, 1);
			}

			var itemRatio = GetAspectRatio(itemTemplateWidth, itemTemplateHeight);
			// Scaling height by the item ratio lets square cells in Score stand for cells with the
			// item's aspect.
			var displayHeightMaximum = displayHeight * itemRatio;

			var evaluator = new GridSizeEvaluator();

			// Despite its name this is the column cap: how many columns of at least
			// minimumItemWidth fit across.
			var minimumColCount = Math.Max(1, (int)Math.Floor(displayWidth / Math.Max(1.0, minimumItemWidth)));
			var minimumRowCount = Math.Max(1, (int)Math.Ceiling(itemCount / (double)minimumColCount));
			var minimumScore = Score(displayWidth, displayHeightMaximum, minimumItemWidth, minimumColCount, minimumRowCount);

			evaluator.Evaluate(minimumColCount, minimumRowCount, minimumScore);

			foreach (var colCount in EnumerateCandidateColmunCounts(displayWidth, displayHeightMaximum, itemCount))
			{
				// 列数が表示横最大を越える場合
				if (colCount > minimumColCount)
				{
					// In the portrait walk this triggers on the first candidate if the estimate
					// already exceeds the cap, leaving only the baseline.
					break;
				}

				var rowCount = Math.Max(1, (int)Math.Ceiling(itemCount / (double)colCount));
				var score = Score(displayWidth, displayHeightMaximum, minimumItemWidth, colCount, rowCount);

				evaluator.Evaluate(colCount, rowCount, score);
			}

			return evaluator.GetSize();
		}
	}

	public struct GridSize
	{
		public GridSize(int columnCount, int rowCount)
		{
			ColumnCount = columnCount;
			RowCount = rowCount;
		}

		public int ColumnCount { get; }
		public int RowCount { get; }
		public bool IsEmpty { get { return (ColumnCount <= 0) || (RowCount <= 0); } }
	}

	public sealed class GridSizeEvaluator
	{
		private double _score;
		private int _columnCount;
		private int _rowCount;

		public GridSizeEvaluator()
		{
			_score = double.MinValue;
		}

		/// <summary>
		/// Strict comparison keeps the earlier entry on ties; returns whether this one was taken.
		/// </summary>
		public bool Evaluate(int columnCount, int rowCount, double score)
		{
			if (_score < score)
			{
				_columnCount = columnCount;
				_rowCount = rowCount;
				_score = score;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns 0x0 (IsEmpty) if nothing was evaluated.
		/// </summary>
		public GridSize GetSize()
		{
			return new GridSize(_columnCount, _rowCount);
		}
	}
}
