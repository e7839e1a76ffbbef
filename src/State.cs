public abstract class State<T> where T : class
{
    /// <summary>
    /// Enter and Exit are called only by StateMachine.ChangeState.
    /// </summary>
    public abstract void Enter(T objectType);
    public abstract void Execute(T objectType);
    public abstract void FixedExecute(T objectType);
    public abstract void Exit(T objectType);
}
