/*
 * Holds a list of time windows read from XML and answers whether a given local time falls inside
 * any of them. Load parses each timings/timing node into a Timing and tracks the latest end date
 * for TimeLeft. IsInTimingRange asks every Timing for its nearest window via GetCloseRange, sorts
 * the windows by start, and merges those that touch the moment into one TimeRange. Timing supports
 * one-off, daily, weekly and monthly periods; the repeating ones use only the time of day from
 * start and end.
 */
using System;

using System.Globalization;

using System.Collections.Generic;

using System.Xml.Serialization;

public class BaseTimingInfo {

    [XmlArray("timings"), XmlArrayItem("timing")]
    public List<Timing> timings;

    DateTime? timeEnd;
    public BaseTimingInfo() {
    }

    public virtual void Print() {
        for (int i = 0; i < timings.Count; i++) {
        }
    }
    public virtual void Load(System.Xml.XmlNode node) {

        // Giving timeEnd a value lets the loop below track the latest End. A timing with no end
        // keeps MinValue and never raises it.
        timeEnd = DateTime.MinValue;

        timings = new List<Timing>();
        System.Xml.XmlNodeList nodeTimings = node.SelectNodes("timings/timing");
        foreach (System.Xml.XmlNode nodeTiming in nodeTimings) {
            Timing timing = new Timing();
            if (nodeTiming.Attributes["start"] != null) {
                timing.strStart = nodeTiming.Attributes["start"].Value;
            }

            if (nodeTiming.Attributes["end"] != null) {
                timing.strEnd = nodeTiming.Attributes["end"].Value;
            }

            if (nodeTiming.Attributes["period"] != null) {
                // An unknown period value leaves the default, once.
                switch (nodeTiming.Attributes["period"].Value) {
                case "once": timing.period = Timing.Period.once; break;
                case "daily": timing.period = Timing.Period.daily; break;
                case "weekly": timing.period = Timing.Period.weekly; break;
                case "monthly": timing.period = Timing.Period.monthly; break;
                }
            }

            if (nodeTiming.Attributes["every"] != null) {
                timing.every = nodeTiming.Attributes["every"].Value;
            }

            timings.Add(timing);

            if (timeEnd.HasValue && timeEnd.Value < timing.End) {
                timeEnd = timing.End;
            }
        }
    }

    public bool InTiming() {
        DateTime localTime = DateTime.UtcNow.ToLocalTime();
        return IsInTimingRange(localTime);
    }

    public bool IsInTimingRange(DateTime localTime) {
        List<TimeRange> sortedRanges = new List<TimeRange>();
        foreach (Timing timing in timings) {
            TimeRange range = timing.GetCloseRange(localTime);
            if (range != null) {
                sortedRanges.Add(range);
            }
        }
        // Sorting by start lets merging from the left chain overlapping windows together.
        sortedRanges.Sort((TimeRange x, TimeRange y) => { return x.start < y.start ? -1 : x.start > y.start ? 1 : 0; });

        // The range starts at zero length on the moment itself, and only windows that touch it, or
        // touch the growing union, expand it. For example, at 11:00 with windows 10:00-12:00 and
        // 12:00-13:00, the union grows to 10:00-13:00.
        TimeRange intersect = new TimeRange(localTime, TimeSpan.Zero);
        foreach (TimeRange range in sortedRanges) {
            if (range.Intersects(intersect)) {
                intersect.Expand(range);
            }
        }

        // A non-zero span means at least one window covered the moment. Bounds are inclusive, so
        // the exact end time still counts.
        if (intersect.span > TimeSpan.Zero) {
            return true;
        }

        return false;
    }

    public TimeSpan TimeLeft {
        get {
            if (timeEnd.HasValue) {
                // Taken against server UTC time, the time GameEventsManager picks events by.
                return timeEnd.Value - ServerTime.GetCurrentUTCTime();
            }
            return TimeSpan.Zero;
        }
    }


    public class TimeRange {
        public DateTime start;
        public TimeSpan span;

        public TimeRange(DateTime start, TimeSpan span) {
            this.start = start;
            this.span = span;
        }

        /// <summary>
        /// Accepts the two ends in either order.
        /// </summary>
        public TimeRange(DateTime start, DateTime end) {
            this.start = start <= end ? start : end;
            this.span = start <= end ? end - start : start - end;
        }

        public bool Contains(DateTime time) {
            if (start <= time && (start + span) >= time) {
                return true;
            }
            return false;
        }

        public bool Intersects(TimeRange range) {
            // Inclusive on both ends, so ranges that only touch count as intersecting.
            if ((start + span) >= range.start && start <= (range.start + range.span)) {
                return true;
            }
            return false;
        }

        public void Expand(TimeRange range) {
            // Forms the union of both ranges: the earlier start and the later end.
            DateTime end = (start + span) > (range.start + range.span) ? (start + span) : (range.start + range.span);
            start = start < range.start ? start : range.start;
            span = end - start;
        }
    }

    public class Timing {
        private DateTimeFormatInfo _dateTimeFormatInfo;

        [XmlAttribute("period")]
        public Period period;

        [XmlAttribute("every")]
        public string every;

        DateTime _start = DateTime.MinValue;
        DateTime _end = DateTime.MinValue;

        public Timing() {
            // Dates are parsed with en-US rules, regardless of the device culture.
            _dateTimeFormatInfo = new CultureInfo("en-US", false).DateTimeFormat;
            period = Period.once;
            every = string.Empty;
        }

        private static string[] _weekDays = new string[] { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday" };

        [XmlAttribute("start")]
        public string strStart {
            get {
                return _strStart;
            }
            set {
                _strStart = value;
                // A missing or unparseable value stores MinValue, which GetCloseRange treats as
                // "not set".
                if (!DateTime.TryParse(_strStart, _dateTimeFormatInfo, DateTimeStyles.None, out _start)) {
                    _start = DateTime.MinValue;
                }
            }
        }

        private string _strStart;

        [XmlAttribute("end")]
        public string strEnd {
            get {
                return _strEnd;
            }
            set {
                _strEnd = value;
                if (!DateTime.TryParse(_strEnd, _dateTimeFormatInfo, DateTimeStyles.None, out _end)) {
                    _end = DateTime.MinValue;
                }
            }
        }

        static DayOfWeek GetDay(string day) {
            int dayNumber = 0;
            foreach (string curDay in _weekDays) {
                if (curDay == day) {
                    return (DayOfWeek)dayNumber;
                }
                dayNumber++;
            }
            // An unrecognised day name falls back to Saturday.
            return DayOfWeek.Saturday;
        }

        string _strEnd;

        public DateTime Start {
            get {
                return _start;
            }
        }

        public DateTime End {
            get {
                return _end;
            }
        }
        public TimeRange GetCloseRange(DateTime time) {
            // Midnight of the given day; windows are built on it from the time of day alone.
            DateTime normtime = new DateTime(time.Year, time.Month, time.Day);

            TimeSpan timestart = Start != DateTime.MinValue ? new TimeSpan(0, Start.Hour, Start.Minute, Start.Second, Start.Millisecond) : new TimeSpan(0, 0, 0, 0);
            DateTime timeStart = normtime.Add(timestart);

            // A missing end makes the window run to the end of the day. An end earlier than the
            // start rolls into the next day, so 22:00-02:00 becomes 22:00 to 26:00 after midnight.
            TimeSpan timeend = End != DateTime.MinValue ? new TimeSpan(0, End.Hour, End.Minute, End.Second, End.Millisecond) : new TimeSpan(1, 0, 0, 0);
            if (timeend < timestart) {
                timeend += new TimeSpan(1, 0, 0, 0);
            }
            DateTime timeEnd = normtime.Add(timeend);

            switch (period) {
            case Period.once:
                // The once period uses the full dates. Without an end it lasts one day from Start,
                // and nothing is returned after it ends.
                DateTime end = End != DateTime.MinValue ? End : Start + new TimeSpan(1, 0, 0, 0);
                if (time <= end) {
                    return new TimeRange(Start, end);
                }
                break;

            case Period.daily:
                // For an overnight window, the early hours still belong to yesterday's window. At
                // 01:00 with 22:00-02:00, the range is yesterday 22:00 to today 02:00.
                if (timeend > new TimeSpan(1, 0, 0, 0) && time <= timeEnd.AddDays(-1)) {
                    return new TimeRange(timeStart.AddDays(-1), timeEnd.AddDays(-1));
                }
                if (time <= timeEnd) {
                    return new TimeRange(timeStart, timeEnd);
                }

                break;

            case Period.weekly:
                DayOfWeek weeklyVal = GetDay(every);
                // If today is not the day, or today's window has ended, the next matching day
                // after today is used.
                if (normtime.DayOfWeek == weeklyVal && time <= timeEnd) {
                    return new TimeRange(timeStart, timeEnd);
                }

                TimeSpan weekDay = new TimeSpan(1, 0, 0, 0);
                do {
                    normtime += weekDay;
                } while (normtime.DayOfWeek != weeklyVal);
                return new TimeRange(normtime + timestart, normtime + timeend);

            case Period.monthly:
                // every must be an integer day of the month and is clamped to 1..31. For 31, the
                // search skips months that are shorter.
                int monthlyVal = int.Parse(every);
                if (monthlyVal < 1) {
                    monthlyVal = 1;
                }
                if (monthlyVal > 31) {
                    monthlyVal = 31;
                }

                if (normtime.Day == monthlyVal && time <= timeEnd) {
                    return new TimeRange(timeStart, timeEnd);
                }

                TimeSpan day = new TimeSpan(1, 0, 0, 0);
                do {
                    normtime += day;
                } while (normtime.Day != monthlyVal);
                // The returned range may lie in the future; IsInTimingRange then counts it only if
                // it touches the moment.
                return new TimeRange(normtime + timestart, normtime + timeend);
            }
            return null;
        }

        public enum Period {
            once,
            daily,
            weekly,
            monthly
        }
    }
}
