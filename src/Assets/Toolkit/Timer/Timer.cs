/*
 * Runs a one-shot delayed callback as a component added to a GameObject. A static StartTimer
 * overload adds a fresh Timer and stores the delay, one callback and its arguments through the
 * matching instance overload. Update then counts the delay down each frame. When it reaches zero,
 * ExecuteTimer fires the stored callback, drops the stored object references and destroys the
 * component, so each Timer fires at most once through Update. Several Timers can sit on one
 * object, and EndTimers and ExecuteTimers act on all of them at once, either cancelling them or
 * firing them early.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
    /// <summary>
    /// One delegate type per callback shape; each StartTimer overload fills only the callback field
    /// and arguments that belong to its shape.
    /// </summary>
    public delegate void TimeoutFunction();

    public delegate void TimeoutFunctionInt(int param);

    public delegate void TimeoutFunctionMonster(Monster monster);

    public delegate void TimeoutFunctionMonsterInt(Monster monster, int param);

    public delegate void TimeoutFunctionMonster2(Monster monster, Monster monster2);

    public delegate void TimeoutFunctionAction(BaseAction action);

    /// <summary>
    /// Seconds left before firing; Update subtracts the frame time from it.
    /// </summary>
    private float time;
    private TimeoutFunction function;
    private TimeoutFunctionInt functionInt;
    private TimeoutFunctionMonster functionMonster;
    private TimeoutFunctionMonster2 functionMonster2;
    private TimeoutFunctionMonsterInt functionMonsterInt;
    private TimeoutFunctionAction functionAction;
    private int param;
    private Monster monster;
    private Monster monster2;
    private BaseAction action;
    /// <summary>
    /// When true, the countdown pauses whenever the game state manager reports that the game is not
    /// exploring.
    /// </summary>
    public bool OnlyUpdateWhileExploring { get; set; }

    /// <summary>
    /// Instance overloads only store state and never touch enabled, so the countdown depends on the
    /// component being active. Calling a different overload on the same instance resets the time
    /// but leaves the earlier callback field set, so ExecuteTimer then invokes both.
    /// </summary>
    public void StartTimer(float time, TimeoutFunction function)
    {
        this.time = time;
        this.function = function;
    }

    public void StartTimer(float time, TimeoutFunctionInt function, int param)
    {
        this.time = time;
        this.functionInt = function;
        this.param = param;
    }

    public void StartTimer(float time, TimeoutFunctionMonster function, Monster monster)
    {
        this.time = time;
        this.functionMonster = function;
        this.monster = monster;
    }

    public void StartTimer(float time, TimeoutFunctionMonster2 function, Monster monster, Monster monster2)
    {
        this.time = time;
        this.functionMonster2 = function;
        this.monster = monster;
        this.monster2 = monster2;
    }

    public void StartTimer(float time, TimeoutFunctionMonsterInt function, Monster monster, int param)
    {
        this.time = time;
        this.functionMonsterInt = function;
        this.monster = monster;
        this.param = param;
    }

    public void StartTimer(float time, TimeoutFunctionAction function, BaseAction action)
    {
        this.time = time;
        this.functionAction = function;
        this.action = action;
    }

    private void Update()
    {
        // Paused frames are skipped entirely, so the remaining time is kept rather than lost.
        if (!OnlyUpdateWhileExploring || GameStateManager.Instance.IsExploring())
        {
            time -= Time.deltaTime;
            // Uses <= so that a zero or negative start time fires on the first frame that counts
            // down.
            if (time <= 0)
            {
                ExecuteTimer();
            }
        }        
    }

    /// <summary>
    /// Invokes every non-null callback field in a fixed order: plain, int, monster, monster with
    /// int, two monsters, action. This also lets ExecuteTimers and EndTimers fire a timer early.
    /// </summary>
    public void ExecuteTimer()
    {
        if (function != null)
            function.Invoke();
        if (functionInt != null)
            functionInt.Invoke(param);
        if (functionMonster != null)
            functionMonster.Invoke(monster);
        if (functionMonsterInt != null)
            functionMonsterInt.Invoke(monster, param);
        if (functionMonster2 != null)
            functionMonster2.Invoke(monster, monster2);
        if (functionAction != null)
            functionAction.Invoke(action);

        // Drops the stored references so the destroyed component no longer holds the monsters or
        // the action.
        monster = null;
        monster2 = null;
        action = null;

        // Disabling stops further Update calls straight away, because Unity defers Destroy until
        // after the current Update loop.
        enabled = false;
        Destroy(this);
    }

    /// <summary>
    /// Each call adds a new Timer, so timers never replace one another. Only this plain-callback
    /// overload exposes the exploring-only pause.
    /// </summary>
    static public Timer StartTimer(GameObject gameObject, float time, TimeoutFunction function, bool onlyUpdateWhileExploring = false)
    {
        Timer timer = gameObject.AddComponent<Timer>();
        timer.StartTimer(time, function);
        timer.OnlyUpdateWhileExploring = onlyUpdateWhileExploring;
        return timer;
    }

    static public Timer StartTimer(GameObject gameObject, float time, TimeoutFunctionInt function, int param)
    {
        Timer timer = gameObject.AddComponent<Timer>();
        timer.StartTimer(time, function, param);
        return timer;
    }
    
    static public Timer StartTimer(GameObject gameObject, float time, TimeoutFunctionMonster function, Monster monster)
    {
        Timer timer = gameObject.AddComponent<Timer>();
        timer.StartTimer(time, function, monster);
        return timer;
    }
    
    static public Timer StartTimer(GameObject gameObject, float time, TimeoutFunctionMonsterInt function, Monster monster, int param)
    {
        Timer timer = gameObject.AddComponent<Timer>();
        timer.StartTimer(time, function, monster, param);
        return timer;
    }
    
    static public Timer StartTimer(GameObject gameObject, float time, TimeoutFunctionMonster2 function, Monster monster, Monster monster2)
    {
        Timer timer = gameObject.AddComponent<Timer>();
        timer.StartTimer(time, function, monster, monster2);
        return timer;
    }
    
    static public Timer StartTimer(GameObject gameObject, float time, TimeoutFunctionAction function, BaseAction action)
    {
        Timer timer = gameObject.AddComponent<Timer>();
        timer.StartTimer(time, function, action);
        return timer;
    }

    /// <summary>
    /// Cancels every Timer on the object, or fires each one first when executeTimers is true.
    /// </summary>
    static public void EndTimers(GameObject gameObject, bool executeTimers = false)
    {
        Timer[] timers = gameObject.GetComponents<Timer>();

        foreach (Timer t in timers)
        {
            if (executeTimers)
                t.ExecuteTimer();
            Destroy(t);
        }
    }

    /// <summary>
    /// Fires all Timers on the object immediately; each one removes itself through ExecuteTimer.
    /// </summary>
    static public void ExecuteTimers(GameObject gameObject)
    {
        Timer[] timers = gameObject.GetComponents<Timer>();

        foreach (Timer t in timers)
        {
            t.ExecuteTimer();
        }
    }
}
