using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Description: Allows the start of a timer and when it finishes
///                  to run an UnityEvent
/// </summary>

public class EventOnTimer : MonoBehaviour
{
    public bool startTimerOnAwake = false;
    public float timerLengthInSeconds = 30f;
    public UnityEvent OnTimerFinish;
    float currentCountDown;
    bool timerRunning;

    /// <summary>
    /// A zero or negative length fires on the first Update after starting.
    /// </summary>
    private void Awake()
    {
        if (startTimerOnAwake)
            StartTimer();
    }

    private void Update()
    {
        if(timerRunning)
        {
            currentCountDown -= Time.deltaTime;
            if(currentCountDown <=0)
            {
                OnTimerFinish?.Invoke();
                timerRunning = false;
            }
        }
    }

    public void StartTimer()
    {
        // Calling again restarts from the full length, even while running; the event fires once
        // per start.
        currentCountDown = timerLengthInSeconds;
        timerRunning = true;
    }
}
