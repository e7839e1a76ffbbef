/// <summary>
/// StateMachine calls Enter and Exit on changes, and Execute and FixedExecute every frame.
/// </summary>
public abstract class State<T> where T : class
{
    public abstract void Enter(T owner);
    public abstract void Execute(T owner);
    public abstract void FixedExecute(T owner);
    public abstract void Exit(T owner);
}
