/*
 * Wraps VisualTreeHelper calls so that exceptions are logged as warnings and reported as false
 * instead of being thrown. GetChildren builds on both wrappers to lazily yield the direct
 * UIElement children of an element. It skips any child whose lookup throws or that is not a
 * UIElement.
 */
using System;
using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using DravoNia.Logging;

namespace DravoNia.UI
{
    public static class VisualTreeHelperExtension
    {
        public static bool TryGetChildrenCount(DependencyObject element, out int count)
        {
            try
            {
                count = VisualTreeHelper.GetChildrenCount(element);
                return true;
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
                // Out parameters must be assigned on every path, so a failed count reads as 0.
                count = default(int);
                return false;
            }
        }

        public static bool TryGetChild(DependencyObject element, int index, out DependencyObject child)
        {
            try
            {
                child = VisualTreeHelper.GetChild(element, index);
                return true;
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
                child = null;
                return false;
            }
        }

        public static IEnumerable<UIElement> GetChildren(this UIElement element)
        {
            int count;
            // The count is read once, when enumeration starts, and a failed count yields an empty
            // sequence.
            if (!TryGetChildrenCount(element, out count)) yield break;
            for (int i = 0; i < count; i++)
            {
                DependencyObject child;
                if (!TryGetChild(element, i, out child)) continue;
                UIElement childElement = child as UIElement;
                if (childElement == null) continue;
                yield return childElement;
            }
        }
    }
}
