/*
 * Serializable record of the single mission slot and the tutorial flag. Its helpers create, finish
 * and shorten the running mission through a PlayerTimer found by timerId, and each change calls
 * Core.Player.CallOnChanged.
 */
using System;

namespace Clicker
{
    [Serializable]
    public class MissionsSave
    {
        public MissionSave missionInProgress;
        public int nextMissionSavedId;
        public int tutorialMissionComplete;

        public bool IsTutorial()
        {
            // The flag starts at 0, so the tutorial lasts until the first FinishMission sets it to
            // 1.
            return tutorialMissionComplete == 0;
        }

        public bool HasActiveMission()
        {
            // Created missions get a missionSaveId of at least 1, so 0 marks an empty slot.
            return missionInProgress != null && missionInProgress.missionSaveId != 0;
        }

        public bool IsInProgress()
        {
            if (!HasActiveMission())
            {
                return false;
            }

            PlayerTimer timer = Core.Player.Timers.GetTimerById(missionInProgress.timerId);
            // A missing timer counts as not running, just like a finished one.
            if (timer == null || timer.IsFinished)
            {
                return false;
            }

            return true;
        }

        public void CreateMission(int missionId)
        {
            MissionData missionData = Core.GameData.Missions.GetMission(missionId);

            MissionSave missionSave = new MissionSave();
            // The pre-increment makes the first id 1, which keeps 0 free to mean no mission.
            missionSave.missionSaveId = ++nextMissionSavedId;
            missionSave.missionId = missionId;
            missionSave.timerId = Core.Player.Timers.AddTimer(missionData.durationSeconds).tId;

            missionInProgress = missionSave;
            Core.Player.CallOnChanged();
        }

        public void FinishMission()
        {
            missionInProgress = null;
            tutorialMissionComplete = 1;
            Core.Player.CallOnChanged();
        }

        public void MinusTime(int seconds)
        {
            if (HasActiveMission())
            {
                PlayerTimer timer = Core.Player.Timers.GetTimerById(missionInProgress.timerId);
                if (timer != null)
                {
                    // Shortens the mission through the timer's tMinusSeconds, so SecondsLeft drops
                    // at once.
                    timer.MinusSeconds(seconds);
                    Core.Player.CallOnChanged();
                }
            }
        }
    }


    [Serializable]
    public class MissionSave
    {
        public int missionSaveId;
        public int missionId;
        public int timerId;
    }
}
