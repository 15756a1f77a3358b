namespace Rentetor.Tools.FSM
{
    /// <summary>
    /// A test that the state machine's activators and transitions ask.
    /// </summary>
    public abstract class FsmCondition : RentetorScriptableObject
    {
        public abstract bool IsValid();
    }
}
