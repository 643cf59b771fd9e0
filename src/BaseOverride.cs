/*
 * Decides whether the current local time falls inside any of a list of scheduled windows read from
 * XML. Load builds one Timing per timings/timing node from its start, end, period and every
 * attributes. For a given moment, each Timing's GetCloseRange yields a window for that day or for
 * the next matching day, or null. IsInTimingRange gathers those windows, sorts them by start, and
 * grows a zero-length range at the moment over each window it touches; any growth means the moment
 * is covered. CanOverride runs that check for the present local time.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class BaseOverride
{
    #region public
    /// <summary>
    /// Filled by Load; IsInTimingRange iterates it, so Load must run before any range check.
    /// </summary>
    [XmlArray("timings")]
    [XmlArrayItem("timing")]
    public List<Timing> timings;

    /// <summary>
    /// One schedule entry: a time-of-day window given by start and end, repeated per period, with
    /// every naming the weekday or the day of month.
    /// </summary>
    public class Timing
    {
        public enum Period
        {
            once,
            daily,
            weekly,
            monthly
        }

        [XmlAttribute("period")]
        public Period period;

        [XmlAttribute("every")]
        public string every;

        private System.Globalization.DateTimeFormatInfo _dateTimeFormatInfo;

        public Timing()
        {
            // Parsing start and end with fixed en-US date rules makes the same XML string give the
            // same DateTime whatever the device culture is.
            _dateTimeFormatInfo = new System.Globalization.CultureInfo("en-US", false).DateTimeFormat;
            period = Period.once;
            every = string.Empty;
        }

        private string _strStart;
        private DateTime _start = DateTime.MinValue;
        private static string[] _weekDays = new string[7] { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday" };

        [XmlAttribute("start")]
        public string strStart
        {
            get { return _strStart; }
            set
            {
                _strStart = value;
                // An unparsable or null string leaves _start at DateTime.MinValue, which
                // GetCloseRange reads as no start given and replaces with midnight.
                if (!DateTime.TryParse(_strStart, _dateTimeFormatInfo, System.Globalization.DateTimeStyles.None, out _start))
                {
                    _start = DateTime.MinValue;
                }
            }
        }

        private string _strEnd;
        private DateTime _end = DateTime.MinValue;

        [XmlAttribute("end")]
        public string strEnd
        {
            get { return _strEnd; }
            set
            {
                _strEnd = value;
                // Same fallback as start; GetCloseRange turns a MinValue end into the end of the
                // day, 24 hours after midnight.
                if (!DateTime.TryParse(_strEnd, _dateTimeFormatInfo, System.Globalization.DateTimeStyles.None, out _end))
                {
                    _end = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Maps a lowercase English weekday name to DayOfWeek by its index in _weekDays, which
        /// follows the enum's Sunday-first order; matching is case-sensitive and any other string,
        /// including empty, yields Saturday.
        /// </summary>
        private static DayOfWeek GetDay(string day)
        {
            int i = 0;
            foreach (string item in _weekDays)
            {
                if(item == day) return (DayOfWeek)i;
                ++i;
            }

            return DayOfWeek.Saturday;
        }
        #endregion

        public DateTime Start
        {
            get { return _start; }
        }

        public DateTime End
        {
            get { return _end; }
        }

        /// <summary>
        /// For repeating periods only the time of day of Start and End is used, added to the
        /// midnight of the day being tested.
        /// </summary>
        public TimeRange GetCloseRange(DateTime time)
        {
            DateTime day = new DateTime(time.Year, time.Month, time.Day);
            TimeSpan start = Start != DateTime.MinValue ? new TimeSpan(0, Start.Hour, Start.Minute, Start.Second, Start.Millisecond) : new TimeSpan(0, 0, 0, 0);
            DateTime startDay = day.Add(start);

            // With no end the window runs to the next midnight: a start of 22:00 gives 22:00 to
            // 24:00 of the same day.
            TimeSpan end = End != DateTime.MinValue ? new TimeSpan(0, End.Hour, End.Minute, End.Second, End.Millisecond) : new TimeSpan(1, 0, 0, 0);
            DateTime endDay = day.Add(end);

            switch (period)
            {
                case Period.once:
                    // A once window uses the full Start date and, without an end, lasts one day;
                    // it is returned for any time up to its finish, including times before Start.
                    DateTime finish = End != DateTime.MinValue ? End : Start + new TimeSpan(1, 0, 0, 0);
                    if (time <= finish)
                        return new TimeRange(Start, finish);
                    break;

                case Period.daily:
                    // Past today's end no daily window is returned, and the next day's is not
                    // offered, so the result is null.
                    if (time <= endDay)
                    {
                        return new TimeRange(startDay, endDay);
                    }
                    break;

                case Period.weekly:
                    DayOfWeek dayOfWeek = GetDay(every);
                    // When today is not the weekday, or today's window has ended, the loop below
                    // steps at least one day ahead. Example: every="monday" on a Wednesday steps
                    // to the following Monday and returns that day's window, which does not
                    // contain the present moment.
                    if (day.DayOfWeek == dayOfWeek && time <= endDay)
                    {
                        return new TimeRange(startDay, endDay);
                    }

                    TimeSpan spanDay = new TimeSpan(1, 0, 0, 0);
                    do
                    {
                        day += spanDay;
                    } while (day.DayOfWeek != dayOfWeek);

                    return new TimeRange(day + start, day + end);

                case Period.monthly:
                    // int.Parse throws unless every holds an integer; parsed values are clamped to
                    // 1..31.
                    int dayOfMonth = int.Parse(every);
                    if (dayOfMonth < 1) dayOfMonth = 1;
                    if (dayOfMonth > 31) dayOfMonth = 31;
                    if (day.Day == dayOfMonth && time <= endDay)
                    {
                        return new TimeRange(startDay, endDay);
                    }

                    spanDay = new TimeSpan(1, 0, 0, 0);
                    // Steps day by day until the day of month matches, so with 31 the search
                    // passes over shorter months. Example: every="15" on the 20th lands on the
                    // 15th of the next month.
                    do
                    {
                        day += spanDay;
                    } while (day.Day != dayOfMonth);

                    return new TimeRange(day + start, day + end);
            }

            // Reached only after a once window has finished or after today's daily window has
            // ended.
            return null;
        }
    }

    /// <summary>
    /// A start plus a span that is non-negative when built from two dates; both ends count as
    /// inside for Contains and Intersects.
    /// </summary>
    public class TimeRange
    {
        public DateTime start;
        public TimeSpan span;

        public TimeRange(DateTime start, TimeSpan span)
        {
            this.start = start;
            this.span = span;
        }

        public TimeRange(DateTime start, DateTime end)
        {
            // Dates given in either order give the same range: (17:00, 9:00) becomes start 9:00
            // with span 8 hours.
            this.start = start <= end ? start : end;
            this.span = start <= end ? end - start : start - end;
        }

        public bool Contains(DateTime time)
        {
            if (start <= time && start + span >= time)
                return true;
            return false;
        }

        public bool Intersects(TimeRange range)
        {
            // Touching counts: a zero-length range at 17:00 intersects 9:00 to 17:00.
            if (start + span >= range.start && start <= range.start + range.span)
                return true;
            return false;
        }

        public void Expand(TimeRange range)
        {
            // Keeps the later end and the earlier start, so the result covers both ranges and any
            // gap between them.
            DateTime end = (start + span > range.start + range.span) ? start + span : range.start + range.span;
            start = start < range.start ? start : range.start;
            span = end - start;
        }
    }

    public virtual void Print()
    {
        for(int t = 0; t < timings.Count; t++)
        {
        }
    }

    /// <summary>
    /// Rebuilds timings from scratch; missing attributes keep the Timing constructor defaults of
    /// once, an empty every, and no start or end.
    /// </summary>
    public virtual void Load(XmlNode node)
    {
        timings = new List<Timing>();
        XmlNodeList children = node.SelectNodes("timings/timing");
        foreach (XmlNode child in children)
        {
            Timing timing = new Timing();

            if (child.Attributes["start"] != null)
            {
                timing.strStart = child.Attributes["start"].Value;
            }

            if (child.Attributes["end"] != null)
            {
                timing.strEnd = child.Attributes["end"].Value;
            }

            if (child.Attributes["period"] != null)
            {
                switch (child.Attributes["period"].Value)
                {
                    // default shares the once branch, so an unknown period string counts as once.
                    default:
                    case "once":
                        timing.period = Timing.Period.once;
                        break;

                    case "daily":
                        timing.period = Timing.Period.daily;
                        break;

                    case "weekly":
                        timing.period = Timing.Period.weekly;
                        break;

                    case "monthly":
                        timing.period = Timing.Period.monthly;
                        break;
                }
            }

            if (child.Attributes["every"] != null)
            {
                timing.every = child.Attributes["every"].Value;
            }

            timings.Add(timing);
        }
    }

    public bool CanOverride()
    {
        return IsInTimingRange(DateTime.UtcNow.ToLocalTime());
    }

    public bool IsInTimingRange(DateTime localTime)
    {
        List<TimeRange> list = new List<TimeRange>();
        foreach (Timing timing in timings)
        {
            TimeRange range = timing.GetCloseRange(localTime);
            if (range != null)
                list.Add(range);
        }

        // Sorting by start lets the growing range take up chained overlapping windows in order: at
        // 10:00, a 9 to 11 window expands the range first, and a 10:30 to 13 window then extends
        // it to 9 to 13.
        list.Sort((x, y) =>
        {
            if (x.start < y.start) return -1;
            if (x.start > y.start) return 1;
            return 0;
        });

        // A zero-length range at the moment, which gains a span only if some window intersects it.
        TimeRange item = new TimeRange(localTime, TimeSpan.Zero);
        foreach (TimeRange i in list)
        {
            if (item.Intersects(i))
                item.Expand(i);
        }

        // Example: at 10:00 with a daily 9:00 to 17:00 timing the range expands to an 8-hour span,
        // so the result is true; with no touching window the span stays zero and the result is
        // false.
        if (item.span > TimeSpan.Zero)
            return true;

        return false;
    }
}
