/*
 * Counts values into equal-width buckets over a range. A Histogram creates its HistogramBucket
 * objects once in the constructor, and every FromData call reuses them. The range-finding
 * overloads scan the data for its minimum and maximum and hand them to the three-argument
 * overload. That overload resets each bucket's bounds and count, fills the buckets from the sorted
 * values and finally records the range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brivizo.Mathematics {
    public class HistogramBucket {
        public double Min;
        public double Max;
        public int Frequency;

        public HistogramBucket() { }

        public HistogramBucket(double min, double max) {
            Min = min;
            Max = max;
        }

        public void Clear() { Frequency = 0; }

        public override string ToString() {
            return string.Format("{0}: Min {1}, Max {2}, Frequency {3}", GetType().Name, Min, Max, Frequency);
        }
    }

    public class Histogram { 
        public double Min { get; protected set; }
        public double Max { get; protected set; }
        public int Total;

        public readonly HistogramBucket[] Buckets;

        public Histogram(int bucketCount) {
            Buckets = new HistogramBucket[bucketCount];
            for (int i = 0; i < bucketCount; i++)
                Buckets[i] = new HistogramBucket();
        }

        public void FromData(params double[] values) { FromData((IEnumerable<double>)values); }

        public void FromData(IEnumerable<double> values) {
            if (values.Count() == 0)
                throw new ArgumentException("Values cannot be empty");

            var min = double.MaxValue;
            var max = double.MinValue;
            foreach (var value in values) {
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }
            FromData(values, min, max);
        }

        public void FromData(IEnumerable<double> values, double min, double max) {
            var interval = (max - min) / Buckets.Length;
            var curr = min;
            for (int BucketIndex = 0; BucketIndex < Buckets.Length; BucketIndex++) {
                Buckets[BucketIndex].Min = curr;
                // The last bucket takes max itself rather than the summed intervals, so rounding
                // in curr cannot leave the largest value above every bucket.
                Buckets[BucketIndex].Max = BucketIndex == Buckets.Length - 1 ? max : curr + interval;
                Buckets[BucketIndex].Clear();
                curr += interval;
            }

            Total = 0;
            int index = 0;
            // Sorting lets index only move forward. A value equal to a bucket's Max stays in that
            // bucket: with min 0, max 10 and 5 buckets, the value 2 counts in bucket 0 and 10 in
            // bucket 4. Values below min land in bucket 0, and values above max throw.
            foreach (var value in values.OrderBy(v => v)) {
                while (value >= Buckets[index].Max) {
                    if (value == Buckets[index].Max) // only increase index if less than max, if its equal stay at the current index
                        break;
                    index++;
                    if (index >= Buckets.Length)
                        throw new InvalidOperationException("Something went wrong, passed the bucket max");

                }
                Buckets[index].Frequency++;
                Total++;
            }

            Min = min;
            Max = max;
        }
    }
}
