using System;
using System.Globalization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One time window of a reference override, as the override file gives it: start and end as
	/// UTC date text, happening once, or again every "every" periods after the first window. An
	/// empty start or end leaves that side open.
	/// </summary>
	public class Timing
	{
		public enum Period
		{
			once,
			day,
			week,
			month
		}

		public string strStart;
		public string strEnd;
		public Period period = Period.once;
		public string every = "1";

		/// <summary>
		/// The window nearest to time: for a repeating timing the one that contains it or else the
		/// next one to come; a one-off window as it is. Null when the start or end text can't be
		/// read.
		/// </summary>
		public TimeRange GetCloseRange(DateTime time)
		{
			DateTime start;
			DateTime end;
			if (!TryParseDate(strStart, DateTime.MinValue, out start) || !TryParseDate(strEnd, DateTime.MaxValue, out end))
			{
				return null;
			}

			int step;
			if (period == Period.once || start == DateTime.MinValue || end == DateTime.MaxValue
				|| !int.TryParse(every, NumberStyles.Integer, CultureInfo.InvariantCulture, out step) || step < 1)
			{
				return new TimeRange(start, end);
			}

			TimeSpan length = end - start;
			int n = 0;
			if (period == Period.month)
			{
				n = Math.Max(0, ((time.Year - start.Year) * 12 + time.Month - start.Month) / step - 1);
			}
			else if (time > start)
			{
				long stepTicks = (period == Period.day ? TimeSpan.TicksPerDay : TimeSpan.TicksPerDay * 7) * step;
				n = (int)((time - start).Ticks / stepTicks);
			}

			TimeRange range = new TimeRange(Shift(start, n * step), length);
			while (range.end < time)
			{
				n++;
				range = new TimeRange(Shift(start, n * step), length);
			}
			return range;
		}

		private DateTime Shift(DateTime start, int periods)
		{
			switch (period)
			{
				case Period.day:
					return start.AddDays(periods);
				case Period.week:
					return start.AddDays(periods * 7);
				default:
					return start.AddMonths(periods);
			}
		}

		private static bool TryParseDate(string text, DateTime openValue, out DateTime date)
		{
			if (string.IsNullOrEmpty(text))
			{
				date = openValue;
				return true;
			}
			return DateTime.TryParse(text, CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date);
		}
	}
}
