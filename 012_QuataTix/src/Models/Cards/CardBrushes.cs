/*
 * Hands out one shared SolidColorBrush per Color and keeps every brush ever created.
 */
using System.Collections.Generic;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace QuataTix.Models.Cards
{
	public static class CardBrushes
	{
		private static readonly Dictionary<Color, SolidColorBrush> BrushCache
			= new Dictionary<Color, SolidColorBrush>();

		public static SolidColorBrush GetBrush(Color color)
		{
			SolidColorBrush brush;
			// On a miss, the new brush is stored before it is returned.
			if (!BrushCache.TryGetValue(color, out brush))
			{
				brush = new SolidColorBrush(color);
				BrushCache.Add(color, brush);
			}
			return brush;
		}
	}
}
