/*
 * Decides which scheduled patches apply at a given moment and caches the answer until the next
 * time boundary. Each XML-serialized patch has Timing entries whose GetCloseRange(time) yields a
 * TimeRange or null. GetOngoingPatches rebuilds its list only when none is cached or the stored
 * next update time has been reached; otherwise it returns the same list instance. TimeRange is a
 * start plus a span, with inclusive containment and overlap tests, and it is used to merge
 * overlapping timings of one patch.
 */
using Zenmetor.ContractKiller3.Model;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

namespace Zenmetor.ContractKiller3
{
	#region Patch
	public class PatchState
	{
		public DateTime starts;
		public DateTime ends;
	}
	#endregion Patch

	#region TimeRange
	public class TimeRange
	  {
	    public TimeRange(DateTime start, TimeSpan span)
	    {
	      this.start = start;
	      this.span = span;
	    }

	    /// <summary>
	    /// Swaps the arguments when given in reverse, so this constructor never produces a negative
	    /// span.
	    /// </summary>
	    public TimeRange(DateTime start, DateTime end)
	    {
	      if (start > end)
	      {
	        this.start = end;
	        this.span = start - end;
	      }
	      else
	      {
	        this.start = start;
	        this.span = end - start;
	      }
	    }

	    public DateTime end
	    {
	      get
	      {
	        return this.start + this.span;
	      }
	    }

	    public bool Contains(DateTime time)
	    {
	      // Both ends are inclusive, so a time equal to end counts as inside.
	      if (time < this.start || time > this.end)
	      {
	        return false;
	      }

	      return true; 
	    }

	    public bool Intersects(TimeRange range)
	    {
	      // Ranges that only touch, where one ends exactly when the other starts, count as
	      // intersecting.
	      if (this.end < range.start || this.start > range.end)
	      {
	        return false;
	      }

	      return true;
	    }

	    /// <summary>
	    /// Grows this range to cover both ranges; for example, 10:00 plus 1h expanded by
	    /// 10:30–12:00 becomes 10:00–12:00.
	    /// </summary>
	    public void Expand(TimeRange range)
	    {
	      DateTime newEnd = this.end > range.end ? this.end : range.end;
	      DateTime newStart = this.start < range.start ? this.start : range.start;

	      this.start = newStart;
	      this.span = newEnd - newStart;
	    }

	    public DateTime start;
	    public TimeSpan span;
	  }
	#endregion TimeRange

	#region Schedule
	[Serializable]
	public class PatchingSchedule<TSchedulePatchContent>
	{
		public class Patch<TPatchContent>
		{
			[XmlArray("timings")]
			[XmlArrayItem("timing")]
			public List<Timing> timings;
			public TPatchContent patchContent;
		};

		public class OngoingPatch
		{
			public OngoingPatch(TSchedulePatchContent patch, TimeRange timeRange)
			{
				this.patchContent = patch;
				this.timeRange = timeRange;
			}

			public TSchedulePatchContent patchContent;
			public TimeRange timeRange;
		};

		[XmlArray("overrides")]
		[XmlArrayItem("override")]
		public List<Patch<TSchedulePatchContent>> patches;

		public List<OngoingPatch> GetOngoingPatches(DateTime time)
		{
			if (_ongoingPatches == null || _nextUpdateTime <= time)
			{
				_ongoingPatches = new List<OngoingPatch>();

				// Finds the nearest future start or end across all ranges. If no range has a
				// future boundary, _nextUpdateTime keeps its old value, so the next call rebuilds
				// again.
				TimeSpan timeToNextUpdate = TimeSpan.MaxValue;
				foreach (var patch in this.patches)
				{
					// With a single timing, the patch is ongoing only if that range contains time.
					// Its future start or end can also move _nextUpdateTime.
					if (patch.timings.Count == 1)
					{
						var timing = patch.timings[0];
						TimeRange range = timing.GetCloseRange(time);
						if (range != null && range.Contains(time))
						{
							_ongoingPatches.Add(new OngoingPatch(patch.patchContent, range));
						}
						if (range != null)
						{
							TimeSpan toStart = range.start - time;
							TimeSpan toEnd = range.end - time;
							if (toStart < timeToNextUpdate && toStart > TimeSpan.Zero)
							{
								timeToNextUpdate = toStart;
								_nextUpdateTime = range.start;
							}
							else if (toEnd < timeToNextUpdate && toEnd > TimeSpan.Zero)
							{
								timeToNextUpdate = toEnd;
								_nextUpdateTime = range.end;
							}
						}
					}
					else
					{
						List<TimeRange> ranges = new List<TimeRange>();
						foreach (var timing in patch.timings)
						{
							TimeRange range = timing.GetCloseRange(time);
							if (range != null)
							{
								ranges.Add(range);

								TimeSpan toStart = range.start - time;
								TimeSpan toEnd = range.end - time;
								if (toStart < timeToNextUpdate && toStart > TimeSpan.Zero)
								{
									timeToNextUpdate = toStart;
									_nextUpdateTime = range.start;
								}
								else if (toEnd < timeToNextUpdate && toEnd > TimeSpan.Zero)
								{
									timeToNextUpdate = toEnd;
									_nextUpdateTime = range.end;
								}
							}
						}

						// Sorting by start lets a single forward pass merge chains of ranges.
						// Example with time 10:00: the probe meets 9–11 and becomes 9–11, which
						// then meets 10:30–13 and becomes 9–13.
						ranges.Sort((TimeRange x, TimeRange y) =>
						{
							if (x.start < y.start)
								return -1;
							else if (x.start > y.start)
								return 1;
							else
								return 0;
						});

						// A zero-length probe at time; only ranges linked to time through overlaps
						// are merged into it.
						TimeRange current = new TimeRange(time, TimeSpan.Zero);
						foreach (var range in ranges)
						{
							if (range.Intersects(current))
								current.Expand(range);
						}

						// The span stays zero when no range touched time, so this patch is not
						// listed as ongoing.
						if (current.span > TimeSpan.Zero)
						{
							_ongoingPatches.Add(new OngoingPatch(patch.patchContent, current));
						}
					}
				}
			}

			return _ongoingPatches;
		}

		private DateTime _nextUpdateTime = DateTime.MinValue;

		private List<OngoingPatch> _ongoingPatches;

	}
	#endregion Schedule
}
