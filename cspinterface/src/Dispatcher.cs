/*
 * Runs a caller's check on a thread-pool timer. The first run comes 5 to 59 minutes after
 * construction, a failed run retries hourly, and a successful run reschedules past the next local
 * midnight plus a random spread.
 */
using System;
using System.Threading;
using cspinterface.Base;

namespace cspinterface
{
    /// <summary>
    /// 定期以异步线程的方式执行回调
    /// </summary>
    public class Dispatcher
    {

        private Timer _timer;

        private Func<bool> _callback;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="callback"></param>
        public Dispatcher(Func<bool> callback)
        {
            _callback = callback;
            Random rd = new Random();
            //第一次间隔5-60分钟
            int firstPeriod = rd.Next(5, 60) * 60 * 1000;
            // Next(5, 60) excludes 60, so the delay is 5 to 59 whole minutes, e.g. 12 gives 720000
            // ms.
            _timer = new Timer(TimerCallback, null, firstPeriod, firstPeriod);
        }

        private long GetRandomPeriod()
        {
            DateTime tomorrow = DateTime.Now.AddDays(1);
            tomorrow = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);
            // The difference is under one day, so its time-of-day parts add up to the time left
            // until midnight, e.g. 5400000 ms at 22:30.
            DateTime untilTomorrow = DateTime.FromBinary(tomorrow.Ticks - DateTime.Now.Ticks);
            int milliseconds = untilTomorrow.Hour * 60 * 60 * 1000 + untilTomorrow.Minute * 60 * 1000 + untilTomorrow.Second * 1000 + untilTomorrow.Millisecond;
            //加入随机的时间分布数,随机，最大24小时，60分钟
            milliseconds += new Random().Next(24) * 60 * 60 * 1000 + new Random().Next(60) * 60 * 1000;
            return milliseconds;
        }


        /// <summary>
        /// 当定时器到时时，触发该方法
        /// </summary>
        /// <param name="state"></param>
        private void TimerCallback(object state)
        {
            try
            {
                if (!_callback.Invoke())
                {                    
                    //如果更新有异常，在后续每间隔一小时请求一次
                    long period = 1 * 60 * 60 * 1000;
                    _timer.Change(period, period);
                }
                else
                {
                    #region 获取下一天的秒数

                    long period = GetRandomPeriod();
                    _timer.Change(period, period);

                    #endregion
                }


            }
            catch (Exception ex)
            {
                // An exception from the callback skips Change, so the previous period stays in
                // effect.
                LoggerAdapter.Info("计时器发生异常:" + ex.Message, ex);
            }
        }
    }
}
