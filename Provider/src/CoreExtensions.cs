/*
 * Adds a ForEach extension to IList that runs an action on each item in order.
 */
using System;
using System.Collections.Generic;

namespace Provider
{
    public static class CoreExtensions
    {
        public static void ForEach<T>(this IList<T> list, Action<T> func)
        {
            foreach (var item in list)
            {
                func(item);
            }
        }
    }
}
