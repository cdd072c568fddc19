/*
 * Measures elapsed milliseconds between Start and Elapsed using Environment.TickCount; Start must
 * be called before Elapsed gives a meaningful result.
 */
using System;

namespace WebUti
{
    public class StopWatch
    {
        private int millisecond;

        /// <summary>启动时钟</summary>
        public void Start()
        {
            this.millisecond=Environment.TickCount;
        }
        /// <summary>结束时钟</summary>
        /// <returns>时钟周期的毫秒数</returns>
        public long Elapsed()
        {
            return Environment.TickCount-millisecond;
        }
    }
}
