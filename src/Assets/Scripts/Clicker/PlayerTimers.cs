/*
 * Serializable timing state: fixed timestamps, VIP reward days, booster timer ids and a list of
 * countdown timers. A PlayerTimer counts tSeconds down from tTargetSeconds, either in fixed steps
 * or by recomputing from a start tick against server time. tMinusSeconds is kept apart and
 * subtracted in SecondsLeft. Each change calls Core.Player.CallOnChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Clicker
{

    [Serializable]
    public class PlayerTimers
    {
        /// <summary>
        /// Named wrappers over t0, t1 and t2, which are the fields actually stored.
        /// </summary>
        public long registrationTime
        {
            get { return t0; }
            set { t0 = value; }
        }

        public long lastActionTime
        {
            get { return t1; }
            set { t1 = value; }
        }

        public long starterPackTime
        {
            get { return t2; }
            set { t2 = value; }
        }

        public int nextTimerId;

        public long t0;
        public long t1;
        /// <summary>
        /// starterPackTime reads 0 until PlanetSave.AddCreature sets it.
        /// </summary>
        public long t2;

        /// <summary>
        /// Day ids on which the VIP reward was taken; null until the first OnVipTaken.
        /// </summary>
        public List<long> vipDailyRewards;
        public long vipActivationTime;

        public int incomeBoosterTimerId;
        public int discountBoosterTimerId;
        public int bubbleBoosterTimerId;

        public List<PlayerTimer> timers;

        public void OnVipTaken()
        {
            if (vipDailyRewards == null)
            {
                vipDailyRewards = new List<long>();
            }
            vipDailyRewards.Add(Core.Time.DayUniqId);
            Core.Player.CallOnChanged();
        }

        public bool IsVipTakenToday()
        {
            if (vipDailyRewards == null)
            {
                return false;
            }
            if (!Core.Time.Initialized)
            {
                return false;
            }
            int vipTakenDayNumber = Core.Time.TicksToDayId(vipActivationTime);

            // True only when server time is initialized and today's day id is recorded.
            return vipDailyRewards.Contains(Core.Time.DayUniqId);
        }


        public PlayerTimer AddTimer(long seconds)
        {
            PlayerTimer timer = new PlayerTimer();
            // The pre-increment makes timer ids start at 1.
            timer.tId = ++nextTimerId;
            timer.tTargetSeconds = timer.tSeconds = seconds;
            timers.Add(timer);

            Core.Player.CallOnChanged();
            return timer;
        }

        public PlayerTimer GetTimerById(int id)
        {
            foreach (var item in timers)
            {
                if (item.tId == id)
                {
                    return item;
                }
            }
            return null;
        }
    }


    [Serializable]
    public class PlayerTimer
    {
        private const long ticksInSecond = TimeSpan.TicksPerSecond;

        public int tId;
        public long tTargetSeconds;
        public long tSeconds;

        public long tStart;
        public long lastTUpdate;

        public long tMinusSeconds;

        public bool IsFinished => SecondsLeft <= 0;
        /// <summary>
        /// Each part is cast to int before subtracting, so 100 seconds with 30 taken off leaves 70;
        /// zero or less counts as finished.
        /// </summary>
        public int SecondsLeft => (int)tSeconds - (int)tMinusSeconds;

        public void AddSeconds(long seconds)
        {
            // Raises the target and the remaining time together, so time already elapsed is kept.
            tTargetSeconds += seconds;
            tSeconds += seconds;

            Core.Player.CallOnChanged();
        }

        public void MinusSeconds(int seconds)
        {
            tMinusSeconds += seconds;
            Core.Player.CallOnChanged();
        }

        public void InitializeStartTime(long tStart)
        {
            if (this.tStart == 0)
            {
                Debug.Log("InitializeStartTime " + tStart);
                lastTUpdate = tStart;
                // Backdates the start by the seconds already elapsed: a target of 600 with 400
                // left puts tStart 200 × TicksPerSecond before now.
                tStart -= (tTargetSeconds - tSeconds) * ticksInSecond;
                this.tStart = tStart;

                Debug.Log("InitializeStartTime " + this.tStart + " " + lastTUpdate);
            }
            // Fires even when the start was already set.
            Core.Player.CallOnChanged();
        }

        public void StepServerTime(long currTicks)
        {
            lastTUpdate = currTicks;
            // Counts whole elapsed seconds by integer division; continuing the example, 50 s later
            // gives 600 − 250 = 350 left.
            tSeconds = tTargetSeconds - (currTicks - tStart) / ticksInSecond;
            Core.Player.CallOnChanged();
        }

        public void Step(long tStep)
        {
            tSeconds -= tStep;

            Core.Player.CallOnChanged();
        }
    }
}
