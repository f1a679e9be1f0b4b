/*
 * A base trigger holds a Timer value and a Monster and has an empty Execute; UpkeepTrigger's
 * Execute passes that Monster to a delegate given at construction.
 */
using UnityEngine;

public class AbstractUpkeepTrigger {

    public float Timer { get; set; }
    public Monster Monster { get; set; }

    public virtual void Execute() {

    }
}

public class UpkeepTrigger : AbstractUpkeepTrigger {

    public delegate void UpkeepTriggerFunction(Monster monster);
    public UpkeepTriggerFunction Function { get; protected set; }

    public UpkeepTrigger(UpkeepTriggerFunction function) {
        this.Function = function;
    }

    public override void Execute() {
        base.Execute();
        // The delegate receives whatever Monster holds at call time, so Monster should be set
        // first.
        Function.Invoke(this.Monster);
    }
}
