/*
 * Keeps one session's health, mana, score, streak and grade counts, and turns hits into points.
 * AddScore grades the precision, scales 100 base points by precision and the current multiplier,
 * then extends the streak, which may raise the multiplier. Full mana lets ActivateSpecial switch
 * scoring to the fixed special multiplier and keep the streak multiplier unchanged until the
 * EndSpecial coroutine clears the flag ten seconds later. Events report multiplier changes, added
 * points and the special's start and end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BeldaFen.Music.Core
{
    public class GameLevelStats
    {
        public float healthPoint = 100f;
        public float maxHealthPoint = 100f;
        /// <summary>
        /// Starts empty; ChargeMana adds 2 per call outside the special, so 50 charges reach the
        /// 100 maximum.
        /// </summary>
        public float manaPoint;
        public float maxManaPoint = 100f;

        public int multipler = 1;
        public int specialMultipler = 8;

        public int streak;
        public int score;
        public int excellent;
        public int good;
        public int fair;
        public int missed;

        public bool isActivatedSpecial;

        #region Events
        public delegate void MultiplerChangeEventHandler(int newMultipler);
        public event MultiplerChangeEventHandler MultiplerChangeEvent;

        public delegate void AddScoreEventHandler(int addedScore);
        public event AddScoreEventHandler AddScoreEvent;

        public delegate void EndSpecialEventHandler();
        public event EndSpecialEventHandler EndSpecialEvent;

        public delegate void ActivateSpecialEventHandler();
        public event ActivateSpecialEventHandler ActivateSpecialEvent;
        #endregion

        public GameLevelStats()
        {
            TrackManager.Instance.NoteMissedEvent += IncrementMissedNote;
        }

        ~GameLevelStats()
        {
            TrackManager.Instance.NoteMissedEvent -= IncrementMissedNote;
        }

        /// <summary>
        /// Smaller precision values score more. At 2x, precision 1 gives 100 × 1/1.1547 × 2 ≈
        /// 173.2, which rounds to 173 and is graded Fair; precision 0 gives 200 and is graded
        /// Excellent.
        /// </summary>
        public void AddScore(float precision)
        {
            CategorizePrecision(precision);

            int currentMultipler = this.multipler;

            if (isActivatedSpecial)
            {
                currentMultipler = specialMultipler;
            }
            else
            {
                currentMultipler = this.multipler;
            }

            int scoreToAdd = Mathf.RoundToInt(100 * GetPrecisionMultiplier(precision) * currentMultipler);

            score += scoreToAdd; // base score is 100
            // The streak grows after the points are computed, so a hit that crosses a threshold
            // gets the new multiplier only from the next hit.
            AddStreak();
            AddScoreEvent(scoreToAdd);
        }

        public void AddStreak()
        {

            if (!isActivatedSpecial)
            {
                streak++;

                int currentMultipler = multipler;

                // Streak 8 gives 2x, 16 gives 3x and 64 gives 4x. The event fires only on an
                // actual change, such as the hit that takes the streak from 7 to 8.
                if (streak >= 64)
                {
                    multipler = 4;
                }
                else if (streak >= 16)
                {
                    multipler = 3;
                }
                else if (streak >= 8)
                {
                    multipler = 2;
                }
                else
                {
                    multipler = 1;
                }

                if (currentMultipler != multipler)
                {
                    MultiplerChangeEvent(multipler);
                }
            }
            else
            {
                // Add streak but do not set multipler
                streak++;
            }
        }

        public void ResetStreak()
        {
            if (!isActivatedSpecial)
            {
                streak = 0;

                int currentMultipler = multipler;
                multipler = 1;

                // Silent when already at 1x, so repeated misses raise no events.
                if (currentMultipler != 1)
                {
                    MultiplerChangeEvent(multipler);
                }
            }
            // Do not reset streak if special, or set multipler
        }

        public void Damage()
        {
            healthPoint -= 5f;
        }

        public void ChargeMana() {
            if (!isActivatedSpecial)
            {
                manaPoint += 2f;
            }
        }

        public bool IsHPDepleted()
        {
            if (healthPoint <= 0)
            {
                return true;
            }

            return false;
        }

        public bool IsFullyCharged()
        {
            if (manaPoint >= maxManaPoint)
            {
                return true;
            }

            return false;
        }

        public void IncrementMissedNote()
        {
            missed++;
            SFXManager.Instance.Play("missed");
        }

        /// <summary>
        /// Falls off geometrically: 1 at difference 0, about 0.866 at 1, and 0.75 at 2.
        /// </summary>
        private float GetPrecisionMultiplier(float difference)
        {
            return 1f / (Mathf.Pow(1.1547f, difference));

        }

        /// <summary>
        /// Shares its thresholds with GetPrecisionText; both must change together or the counts and
        /// the on-screen labels will disagree.
        /// </summary>
        private void CategorizePrecision(float precision)
        {
            if (precision < 0.5f)
            {
                excellent++;
            }
            else if (precision < 1f)
            {
                good++;
            }
            else
            {
                fair++;
            }
        }

        public string GetPrecisionText(float precision)
        {
            if (precision < 0.5f)
            {
                return "Excellent";
            }
            else if (precision < 1f)
            {
                return "Good";
            }
            else
            {
                return "Fair";
            }
        }

        /// <summary>
        /// Does nothing unless mana is full. Listeners receive the special multiplier and mana
        /// restarts at zero; only EndSpecial clears the flag again.
        /// </summary>
        public void ActivateSpecial()
        {
            if (manaPoint >= maxManaPoint)
            {
                isActivatedSpecial = true;
                MultiplerChangeEvent(specialMultipler);
                manaPoint = 0;
                SFXManager.Instance.Play("powerup");
                if (ActivateSpecialEvent != null)
                {
                    ActivateSpecialEvent();
                }
            }
        }

        /// <summary>
        /// Runs only when started as a Unity coroutine. After ten seconds it reports the streak
        /// multiplier, which stayed unchanged during the special.
        /// </summary>
        public IEnumerator EndSpecial()
        {
            yield return new WaitForSeconds(10f);

            isActivatedSpecial = false;
            MultiplerChangeEvent(multipler);
            if (EndSpecialEvent != null)
            {
                EndSpecialEvent();
            }
        }

        public float GetAccuracy()
        {
            // Every graded hit and every miss counts as spawned. Example: 3 Excellent, 1 Good and
            // 1 missed give 4 / 5 × 100 = 80; with no notes it returns 0.
            int numberOfNotesSpawned = excellent + good + fair + missed;
            int numberOfNotesPressed = excellent + good + fair;

            if (numberOfNotesSpawned == 0)
            {
                return 0;
            }

            return ((float)numberOfNotesPressed / (float)numberOfNotesSpawned) * 100f;
        }
    }
}
