using System;
using System.Collections.Generic;
using System.Linq;

namespace ResampleExtension
{
    public static class ResampleExt
    {
        /// <summary>
        /// Yields one item every interval from start to end inclusive, interpolated between the two
        /// items of the time-ordered data around that instant; t is 0 where their times are equal.
        /// </summary>
        public static IEnumerable<T> Resample<T>(this IEnumerable<T> data, DateTime start, DateTime end, TimeSpan interval,
            Func<T, DateTime> time, Func<DateTime, T, T, double, T> interpolate)
        {
            List<T> items = data.ToList();
            int before = 0;
            for (DateTime instant = start; instant <= end; instant += interval)
            {
                while (before + 2 < items.Count && time(items[before + 1]) <= instant)
                {
                    ++before;
                }
                int after = Math.Min(before + 1, items.Count - 1);
                TimeSpan span = time(items[after]) - time(items[before]);
                double t = span > TimeSpan.Zero ? (instant - time(items[before])) / span : 0;
                yield return interpolate(instant, items[before], items[after], t);
            }
        }
    }
}
