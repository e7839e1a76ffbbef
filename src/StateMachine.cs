/*
 * Runs one State at a time, passing the owner into every hook. ChangeState records the outgoing
 * state as previous, exits it, then enters the new one. Update and FixedUpdate forward to the
 * current state and do nothing until a state is set.
 */
using UnityEngine;

public class StateMachine<T> where T : class
{
    private State<T> m_CurrentState  = null;
    private State<T> m_PreviousState = null;
    private T m_Owner = null;

    public State<T> currentState
    {
        get { return m_CurrentState; }
    }

    public State<T> previousState
    {
        get { return m_PreviousState; }
    }

    public StateMachine(T owner)
    {
        m_Owner = owner;
    }

    public void ChangeState(State<T> state)
    {
        m_PreviousState = m_CurrentState;

        if (m_CurrentState != null)
        {
            m_CurrentState.Exit(m_Owner);
        }

        m_CurrentState = state;
        m_CurrentState.Enter(m_Owner);
    }

    public void RevertState()
    {
        // Since ChangeState records the current state as previous, calling this twice returns to
        // the starting state.
        ChangeState(m_PreviousState);
    }

    public void Update()
    {
        if (m_CurrentState != null)
        {
            m_CurrentState.Execute(m_Owner);
        }
    }

    public void FixedUpdate()
    {
        if (m_CurrentState != null)
        {
            m_CurrentState.FixedExecute(m_Owner);
        }

    }
}
