/*
 * Turns dates into display strings for Chinese-language pages: a month/day label cut from a stored
 * text timestamp, long date strings with a Chinese weekday and time-of-day period, relative labels
 * such as today/yesterday or "N天前", the day/hour/minute/second gap between two times, and a check
 * whether a given moment has passed. The object-taking methods convert through Convert.ToDateTime,
 * and most compare against DateTime.Now, so their output depends on the server clock and the
 * current culture. ToMoreToDay falls back to ToLocaleDateString for dates outside the last two
 * days. No state is kept between calls.
 */
using System;
namespace WebUti
{
    /// <summary>
    /// 日期工具类
    /// </summary>
    public class DateTimeUtil
    {
        /// <summary>
        /// 根据CMS数据库存储格式来完成"Month Day"格式转换输出
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string FormatToMonth( string s )
        {
            // Keeps the text before the first space, then splits it on '-'. For text shaped like
            // "yyyy-MM-dd HH:mm:ss", v holds year, month and day, and the result is MM月dd日 with
            // any leading zeros kept. Input with fewer than two dashes throws
            // IndexOutOfRangeException, and null input throws NullReferenceException.
            string[] v = s.Split( ' ' )[0].Split( '-' );
            return v[1] + "月" + v[2] + "日";
        }

        /// <summary>
        /// 根据日期智能转化日期格式
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string ToIntelligentDateString( object o )
        {
            // A null argument means the current moment. Any other value must be convertible by
            // Convert.ToDateTime, or the call throws.
            DateTime dt = DateTime.Now;
            if (o != null)
            {
                dt = Convert.ToDateTime( o );
            }

            // DayOfWeek.ToString always gives the English enum name whatever the culture, so this
            // pair of index-aligned tables maps it to the Chinese weekday. The two arrays must
            // keep the same order.
            string[] e = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
            string[] c = { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };

            string cdate = dt.DayOfWeek.ToString();
            for (int i = 0; i < e.Length; i++)
            {
                if (e[i] == cdate)
                {
                    cdate = c[i];
                    break;
                }
            }

            // The buckets are hours 0–3, 4–7, 8–12, 13–16, 17–18 and 19–22, and hour 23 falls to
            // the final else. For example, 12:30 still counts as 上午 because that bucket includes
            // 12.
            int nowhour = dt.Hour;
            string nts;
            if (nowhour >= 0 && nowhour <= 3)
            {
                nts = "凌晨";
            }
            else if (nowhour > 3 && nowhour < 8)
            {
                nts = "早上";
            }
            else if (nowhour >= 8 && nowhour <= 12)
            {
                nts = "上午";
            }
            else if (nowhour > 12 && nowhour < 17)
            {
                nts = "下午";
            }
            else if (nowhour >= 17 && nowhour < 19)
            {
                nts = "傍晚";
            }
            else if (nowhour >= 19 && nowhour <= 22)
            {
                nts = "夜晚";
            }
            else
            {
                nts = "深夜";
            }

            // ToLongDateString follows the current culture. TimeOfDay prints as hh:mm:ss and adds
            // a .fffffff fraction when one is present.
            string ds = dt.ToLongDateString() + " " + cdate + " " + nts + " " + dt.TimeOfDay;

            // Only the text before the first '.' is returned, which removes TimeOfDay's fractional
            // seconds. For example, ...14:05:09.1234567 ends as ...14:05:09.
            return ds.Split( '.' )[0];
        }

        /// <summary>
        /// 根据日期返回直观可识别的日期格式
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string ToLocaleDateString( object o )
        {
            DateTime dt = System.DateTime.Now;
            if (o != null)
            {
                dt = System.Convert.ToDateTime( o );
            }

            string[] e = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
            string[] c = { "星期一", "星期二", "星期三", "星期四", "星期五", "星期六", "星期日" };

            string cdate = dt.DayOfWeek.ToString();
            for (int i = 0; i < e.Length; i++)
            {
                if (e[i] == cdate)
                {
                    cdate = c[i];
                    break;
                }
            }

            // Here the fraction is cut from the time alone before concatenation, and the weekday
            // comes last instead of before the time.
            string ds = dt.ToLongDateString() + " " + dt.TimeOfDay.ToString().Split( '.' )[0] + " " + cdate;

            return ds;
        }

        /// <summary>
        /// 判断时间，并转换时间格式
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToMoreToDay( object obj )
        {
            DateTime dt = System.Convert.ToDateTime( obj );
            DateTime now = System.DateTime.Now;
            string s;
            // Comparing year, month and day one by one is the same as comparing the Date parts. A
            // later time on today's date also counts as 今天.
            if (now.Year.Equals( dt.Year ) && now.Month.Equals( dt.Month ) && now.Day.Equals( dt.Day ))
            {
                // TimeOfDay is printed untrimmed in these three branches, so fractional seconds
                // show when present.
                s = "今天" + " " + dt.TimeOfDay.ToString();
            }
            else
            {
                // Only dates exactly one or two calendar days before today get a relative label.
                // Future days and anything older fall through to ToLocaleDateString, which
                // receives the original object.
                if (now.Date.AddDays( -1 ) == dt.Date)
                {
                    s = "昨天" + " " + dt.TimeOfDay.ToString();
                }
                else if (now.Date.AddDays( -2 ) == dt.Date)
                {
                    s = "前天" + "  " + dt.TimeOfDay.ToString();
                }
                else
                {
                    s = ToLocaleDateString( obj );
                }
            }

            return s;
        }

        /// <summary>
        /// 计算日期相隔式
        /// </summary>
        /// <param name="DateTime1"></param>
        /// <param name="DateTime2"></param>
        /// <returns></returns>
        public static string DateDiff( DateTime DateTime1, DateTime DateTime2 )
        {
            string dateDiff = null;

            // Wrapping both tick counts in TimeSpans and taking Duration makes the result the
            // absolute gap, so the order of the arguments does not matter.
            TimeSpan ts1 = new TimeSpan( DateTime1.Ticks );
            TimeSpan ts2 = new TimeSpan( DateTime2.Ticks );

            TimeSpan ts = ts1.Subtract( ts2 ).Duration();
            // Days is the whole-day count, so long gaps stay in days rather than months. For
            // example, 1 day 2 h 3 min 4.9 s prints as 1天2小时3分钟4秒, and the milliseconds are
            // dropped.
            dateDiff = ts.Days.ToString() + "天" + ts.Hours.ToString() + "小时" + ts.Minutes.ToString() + "分钟" + ts.Seconds.ToString() + "秒";

            return dateDiff;
        }

        /// <summary>
        /// Tests run from the largest span down, and each threshold is strict. A 10.5-day span
        /// matches &gt;7 and gives 1周前. A 3.9-day span is floored to 3天前. Exactly 24 hours fails
        /// TotalDays &gt; 1 and gives 24小时前. Spans over 60 days return the culture's short date. A
        /// dt in the future gives a negative span that fails every test and lands on 1秒前.
        /// </summary>
        public static string DateStringFromNow( DateTime dt )
        {
            TimeSpan ts = DateTime.Now - dt;

            if (ts.TotalDays > 60)
            {
                return dt.ToShortDateString();
            }
            else if (ts.TotalDays > 30)
            {
                return "1个月前";
            }
            else if (ts.TotalDays > 14)
            {
                return "2周前";
            }
            else if (ts.TotalDays > 7)
            {
                return "1周前";
            }
            else if (ts.TotalDays > 1)
            {
                return string.Format( "{0}天前", (int)Math.Floor( ts.TotalDays ) );
            }
            else if (ts.TotalHours > 1)
            {
                return string.Format( "{0}小时前", (int)Math.Floor( ts.TotalHours ) );
            }
            else if (ts.TotalMinutes > 1)
            {
                return string.Format( "{0}分钟前", (int)Math.Floor( ts.TotalMinutes ) );
            }
            else if (ts.TotalSeconds >= 1)
            {
                return string.Format( "{0}秒前", (int)Math.Floor( ts.TotalSeconds ) );
            }
            else
            {
                return "1秒前";
            }
        }

        /// <summary>
        /// 判断日期是否已经大于某一天
        /// </summary>
        /// <param name="year">年</param>
        /// <param name="month">月</param>
        /// <param name="day">日</param>
        /// <param name="minute">时</param>
        /// <returns></returns>
        public static bool IsExpired( int year, int month, int day, int minute )
        {
            // The fourth argument becomes the hour component, with minutes fixed at 10 and seconds
            // at 0. Out-of-range parts throw ArgumentOutOfRangeException. The result is true only
            // when that moment lies strictly before now.
            DateTime dtOld = new DateTime( year, month, day, minute, 10, 0 );
            DateTime dtNow = DateTime.Now;
            if (DateTime.Compare( dtOld, dtNow ) < 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static void LeaseExpire()
        {
        }
    }
}
