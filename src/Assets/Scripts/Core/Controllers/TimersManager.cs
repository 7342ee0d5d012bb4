/*
 * Advances every player timer once per second from the per-frame Update, using one of two clocks.
 * While Core.Time is initialized, timers sync to server ticks; otherwise each unfinished timer
 * steps by one second of local time. Both paths share the timeFromLastUpdate accumulator, and they
 * check Initialized in opposite ways, so while that flag holds steady only one of them runs in a
 * frame. A second accumulator stamps the player's lastActionTime with server ticks once per
 * second. Init subscribes to onTimeLoaded so that loading server time forces an immediate resync.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Clicker
{
    public class TimersManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds accumulated toward the next one-second tick, shared by the server and local
        /// paths.
        /// </summary>
        private float timeFromLastUpdate = 0f;

        private float timeFromLastActionUpdate = 0f;

        public void Init()
        {
            Core.Time.onTimeLoaded += onTimeLoaded;
            // Forcing skips the one-second wait so timers sync right away. It still does nothing
            // until server time is initialized.
            serverTimeUpdate(true);
        }

        private void onTimeLoaded()
        {
            serverTimeUpdate(true);
        }

        private void serverTimeUpdate(bool force = false)
        {
            if (!Core.Time.Initialized)
            {
                return;
            }

            timeFromLastUpdate += UnityEngine.Time.deltaTime;
            if (force || timeFromLastUpdate > 1.0f)
            {
                DateTime serverTime = Core.Time.serverTime;

                foreach (PlayerTimer playerTimer in Core.Player.Timers.timers)
                {
                    // A tStart of 0 means the timer has no start yet, so it is anchored to the
                    // current server ticks instead of being stepped.
                    if (playerTimer.tStart == 0)
                    {
                        playerTimer.InitializeStartTime(serverTime.Ticks);
                    }
                    else if (!playerTimer.IsFinished)
                    {
                        playerTimer.StepServerTime(serverTime.Ticks);
                    }
                }

                timeFromLastUpdate = 0;
            }
        }

        private void localTimeUpdate()
        {
            if (Core.Time.Initialized)
            {
                return;
            }

            timeFromLastUpdate += UnityEngine.Time.deltaTime;
            if (timeFromLastUpdate > 1.0f)
            {
                foreach (PlayerTimer playerTimer in Core.Player.Timers.timers)
                {
                    if (!playerTimer.IsFinished)
                    {
                        playerTimer.Step(1);
                    }
                }

                // Subtracting one instead of resetting keeps the overshoot, so local steps don't
                // drift: 1.25 s accumulated leaves 0.25 s toward the next step.
                timeFromLastUpdate--;
            }
        }

        private void Update()
        {
            if (!Core.Initialized)
            {
                return;
            }

            serverTimeUpdate();
            localTimeUpdate();
            
            updateMoneyBox();
        }

        private void updateMoneyBox()
        {
            if (Core.Time.Initialized)
            {
                timeFromLastActionUpdate += UnityEngine.Time.deltaTime;
                if (timeFromLastActionUpdate > 1.0f)
                {
                    Core.Player.Timers.lastActionTime = Core.Time.serverTime.Ticks;

                    timeFromLastActionUpdate = 0f;
                }
            }
            
        }
    }
}
