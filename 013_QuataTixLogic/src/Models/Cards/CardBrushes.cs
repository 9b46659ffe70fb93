/*
 * Caches one SolidColorBrush per Color, so repeated requests for an equal colour return the same
 * brush instance.
 */
using System.Collections.Generic;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Logic.Models.Cards
{
	public static class CardBrushes
	{
		static CardBrushes()
		{
			BrushCache = new Dictionary<Color, SolidColorBrush>();
		}

		private static readonly Dictionary<Color, SolidColorBrush> BrushCache;
		public static SolidColorBrush GetBrush(Color color)
		{
			SolidColorBrush brush;
			// On a miss, the new brush is stored, so later calls return this instance.
			if (!BrushCache.TryGetValue(color, out brush))
			{
				brush = new SolidColorBrush(color);
				BrushCache.Add(color, brush);
			}
			return brush;
		}
	}
}
