/*
 * Extension methods that search the WPF visual tree for the nearest ancestor or first descendant
 * of a type; TimerView uses the descendant search for its ScrollViewer.
 */
using System.Windows;
using System.Windows.Media;

namespace bramerio
{
    public static class VisualTreeExtension
    {
        public static T FindFirstParent<T>(this DependencyObject dp) where T : DependencyObject
        {
            // Starts at the parent, so dp itself never matches; returns null once the root is
            // passed.
            var parent = VisualTreeHelper.GetParent(dp);
            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        public static T FindFirstChild<T>(this DependencyObject dp) where T : DependencyObject
        {
            int iChildrenNum = VisualTreeHelper.GetChildrenCount(dp);
            for (int iChildIndex = 0; iChildIndex < iChildrenNum; iChildIndex++)
            {
                DependencyObject oChild = VisualTreeHelper.GetChild(dp, iChildIndex);
                if (null != oChild && oChild is T)
                {
                    return oChild as T;
                }

                // Depth-first: a match anywhere under an earlier child wins over a later direct
                // child; dp is never tested itself, and null means no match.
                oChild = FindFirstChild<T>(oChild);
                if (null != oChild)
                {
                    return oChild as T;
                }
            }
            return null;
        }
    }
}
