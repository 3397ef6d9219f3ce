/*
 * Holds a DaloId with a start and end time, compares instances by value over all three, and merges
 * overlapping ranges that share a DaloId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvavel.Solar.Models
{
    public class DaloIdDateRange
    {
        /// <summary>
        ///     the daloId of the archive data
        /// </summary>
        public DaloId DaloId { get; set; }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }

        protected bool Equals(DaloIdDateRange other)
        {
            return Equals(DaloId, other.DaloId) && Start.Equals(other.Start) && End.Equals(other.End);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a derived type never equals a base
            // instance, even when all three values match.
            if (obj.GetType() != GetType()) return false;
            return Equals((DaloIdDateRange)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 inside unchecked lets the hash wrap on overflow instead of
            // throwing.
            unchecked
            {
                int hashCode = DaloId != null ? DaloId.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Start.GetHashCode();
                hashCode = (hashCode * 397) ^ End.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Groups by DaloId, sorts each group by Start, and folds each range into the previous one
        /// while its Start lies before the previous End: 1–5, 3–8, 4–6, 8–10 gives 1–8 and 8–10,
        /// because ranges that only touch stay apart. Groups appear in the order their DaloId first
        /// occurs, and empty input gives an empty list.
        /// </summary>
        public static List<DaloIdDateRange> SimplifyDaloIdRanges(IEnumerable<DaloIdDateRange> daloIdRanges)
        {
            var simplifiedList = new List<DaloIdDateRange>();
            foreach (var dataRangeGroup in daloIdRanges.GroupBy(r => r.DaloId))
            {
                var orderedDataRange = dataRangeGroup.OrderBy(x => x.Start);

                DaloIdDateRange lastDateRange = null;
                foreach (var daloRange in orderedDataRange)
                {
                    if (lastDateRange == null)
                    {
                        lastDateRange = daloRange;
                        continue;
                    }
                    if (daloRange.Start < lastDateRange.End)
                    {
                        if (daloRange.End < lastDateRange.End) continue;

                        // The kept range is the caller's own object, so its End is overwritten in
                        // place.
                        lastDateRange.End = daloRange.End;
                        continue;
                    }
                    simplifiedList.Add(lastDateRange);
                    lastDateRange = daloRange;
                }
                // Each group holds at least one range, so lastDateRange is never null here.
                simplifiedList.Add(lastDateRange);
            }
            return simplifiedList;
        }
    }
}
