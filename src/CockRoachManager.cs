/*
 * Times the creature's appearances: RoachRunningOut starts a countdown scaled by the scarecrow
 * factor, and Update activates the creature when it runs out. The creature's Disactivate calls
 * RoachRunningOut, so each exit starts a new wait.
 */
using UnityEngine;

public class CockRoachManager : Singleton<CockRoachManager>
{
    public CockroachScript CockRoach;

    public float defaultWaitTimer;
    public float currentWaitTimer;
    private bool isStartTime;
    public bool IsScarecrow;
    private float scarecrowValue = 1f;

    public void ActivateCockRoach()
    {
        CockRoach.Activate();
    }

    public void RoachRunningOut(float waitTime)
    {
        defaultWaitTimer = waitTime;
        // E.g. 80 s with the scarecrow on waits 40 s.
        currentWaitTimer = defaultWaitTimer * scarecrowValue;
        isStartTime = true;
    }

    /// <summary>
    /// A value above 1 multiplies the running timer by that value. Otherwise the timer is
    /// multiplied by the new factor, which halves it with the scarecrow on and leaves it unchanged
    /// with it off.
    /// </summary>
    public void ChangeTime(bool isScarecrow, float value = 1)
    {
        IsScarecrow = isScarecrow;
        scarecrowValue = isScarecrow ? 0.5f : 1f;

        if (value > 1)
        {
            currentWaitTimer *= value;
        }
        else
        {
            currentWaitTimer *= scarecrowValue;
        }
    }

    private void Update()
    {
        if (isStartTime)
        {
            if (currentWaitTimer > 0)
            {
                currentWaitTimer -= Time.deltaTime;
            }
            else
            {
                // The countdown stops here and resumes only at the next RoachRunningOut; the reset
                // uses the unscaled default.
                isStartTime = false;
                currentWaitTimer = defaultWaitTimer;
                ActivateCockRoach();
            }
        }
    }

    private void Start()
    {
        CockRoach.Disactivate();
    }
}
