/*
 * Removes list items in constant time by taking them from the end, at the cost of item order; an
 * empty list or an out-of-range index throws from the List indexer.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace torneTec.Veos.Components.PortCommunication.Internal.Deadlocks
{
    internal static class ListExtensions
    {
        [NotNull]
        public static T DequeueLast<T>([NotNull] this List<T> list)
        {
            var index = list.Count - 1;
            var item = list[index];
            list.RemoveAt(index);
            return item;
        }

        [NotNull]
        public static T DequeueAt<T>([NotNull] this List<T> list, int index)
        {
            var item = list[index];

            var lastIndex = list.Count - 1;
            if (index < lastIndex)
            {
                // Moves the last item into the gap, so the items after index do not shift.
                list[index] = list[lastIndex];
            }

            list.RemoveAt(lastIndex);

            return item;
        }
    }
}
