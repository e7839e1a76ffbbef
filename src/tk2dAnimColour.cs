using UnityEngine;

public class tk2dAnimColour : tk2dAnimation
{
    protected Color m_FromColour = Color.white;
    protected Color m_ToColour   = Color.white;

    public override void CopyState(GameObject parent, tk2dAnimation other)
    {
        // Check the types of the two animations are the same
        if (other.GetType() != GetType())
            return;

        base.CopyState(parent, other);

        // Copy the animation state
        tk2dAnimColour anim = (tk2dAnimColour)other;

        m_FromColour = anim.m_FromColour;
        m_ToColour = anim.m_ToColour;

        // Copy the object state
        m_CachedSprite.color = anim.m_CachedSprite.color;
    }

    public override void Reset()
    {
        // Reset the base object data
        base.Reset();

        // Set the properties to the from values
        m_CachedSprite.color = m_FromColour;

        // Check for any start pauses
        foreach (tk2dPause pause in m_Pauses)
            if (pause.triggerEvent == TriggerEvent.Start)
                m_PauseTime = pause.pauseDuration;
    }

    public override void SetAnimationPercentage(float percentage)
    {
        // Call the base class first
        base.SetAnimationPercentage(percentage);

        // Equal channels skip easing, which also avoids a 0/0 when m_Duration is zero and that
        // channel is constant.
        float r = m_FromColour.r == m_ToColour.r ? m_FromColour.r : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.r, m_ToColour.r, m_Time / m_Duration);
        float g = m_FromColour.g == m_ToColour.g ? m_FromColour.g : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.g, m_ToColour.g, m_Time / m_Duration);
        float b = m_FromColour.b == m_ToColour.b ? m_FromColour.b : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.b, m_ToColour.b, m_Time / m_Duration);
        float a = m_FromColour.a == m_ToColour.a ? m_FromColour.a : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.a, m_ToColour.a, m_Time / m_Duration);

        m_CachedSprite.color = new Color(r, g, b, a);
    }

    public override void Animate()
    {
        // See if all conditions are valid
        if (!m_Enabled || m_FixedAnimate)
            return;

        // Pause the animation if it has a pause
        if (m_PauseTime > 0f)
        {
            // The pause counts down on its own; time resumes advancing on the frame after it
            // reaches zero or below.
            m_PauseTime -= Time.deltaTime;
            return;
        }

        // Call the base class first
        base.Animate();

        // Increment the time
        m_Time = Mathf.Clamp((m_AnimateForward) ? m_Time + Time.deltaTime : m_Time - Time.deltaTime, 0f, m_Duration);

        float r = m_FromColour.r == m_ToColour.r ? m_FromColour.r : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.r, m_ToColour.r, m_Time / m_Duration);
        float g = m_FromColour.g == m_ToColour.g ? m_FromColour.g : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.g, m_ToColour.g, m_Time / m_Duration);
        float b = m_FromColour.b == m_ToColour.b ? m_FromColour.b : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.b, m_ToColour.b, m_Time / m_Duration);
        float a = m_FromColour.a == m_ToColour.a ? m_FromColour.a : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.a, m_ToColour.a, m_Time / m_Duration);

        m_CachedSprite.color = new Color(r, g, b, a);

        // See if the animation has completed
        switch (m_LoopType)
        {
            case LoopType.Reset:

                if (m_Time == m_Duration)
                {
                    // Reset the time
                    m_Time = 0f;

                    // Call the on loop method
                    OnLoop();

                    // Call the reset method
                    Reset();

                    // Check for any on loop pauses
                    foreach (tk2dPause pause in m_Pauses)
                        if (pause.triggerEvent == TriggerEvent.OnLoop)
                            m_PauseTime = pause.pauseDuration;
                }

                break;
            case LoopType.Bounce:

                if ((m_AnimateForward && m_Time == m_Duration) || (!m_AnimateForward && m_Time == 0f))
                {
                    // Switch direction
                    m_AnimateForward = !m_AnimateForward;

                    // Call the on loop method
                    OnLoop();

                    // Check for any on loop pauses
                    foreach (tk2dPause pause in m_Pauses)
                        if (pause.triggerEvent == TriggerEvent.OnLoop)
                            m_PauseTime = pause.pauseDuration;
                }

                break;
            default:

                if (m_Time == m_Duration)
                {
                    // Deactivate
                    m_Enabled = false;

                    // Call the on complete method
                    OnComplete();
                }

                break;
        }

        // Check for any continuous pauses
        foreach (tk2dPause pause in m_Pauses)
            if (pause.triggerEvent == TriggerEvent.Update)
                m_PauseTime = pause.pauseDuration;
    }

    public override void FixedAnimate()
    {
        // See if all conditions are valid
        if (!m_Enabled || !m_FixedAnimate)
            return;

        // Pause the animation if it has a pause
        if (m_PauseTime > 0f)
        {
            // Time.deltaTime inside FixedUpdate returns the fixed step, so the pause counts in
            // fixed steps here.
            m_PauseTime -= Time.deltaTime;
            return;
        }

        // Call the base class first
        base.FixedAnimate();

        // Increment the time
        m_Time = Mathf.Clamp((m_AnimateForward) ? m_Time + Time.deltaTime : m_Time - Time.deltaTime, 0f, m_Duration);

        float r = m_FromColour.r == m_ToColour.r ? m_FromColour.r : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.r, m_ToColour.r, m_Time / m_Duration);
        float g = m_FromColour.g == m_ToColour.g ? m_FromColour.g : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.g, m_ToColour.g, m_Time / m_Duration);
        float b = m_FromColour.b == m_ToColour.b ? m_FromColour.b : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.b, m_ToColour.b, m_Time / m_Duration);
        float a = m_FromColour.a == m_ToColour.a ? m_FromColour.a : tk2dEasing.Ease(m_EasingDirection, m_EasingType, m_FromColour.a, m_ToColour.a, m_Time / m_Duration);

        m_CachedSprite.color = new Color(r, g, b, a);

        // See if the animation has completed
        switch (m_LoopType)
        {
            case LoopType.Reset:

                if (m_Time == m_Duration)
                {
                    // Reset the time
                    m_Time = 0f;

                    // Call the on loop method
                    OnLoop();

                    // Check for any on loop pauses
                    foreach (tk2dPause pause in m_Pauses)
                        if (pause.triggerEvent == TriggerEvent.OnLoop)
                            m_PauseTime = pause.pauseDuration;
                }

                break;
            case LoopType.Bounce:

                if ((m_AnimateForward && m_Time == m_Duration) || (!m_AnimateForward && m_Time == 0f))
                {
                    // Switch direction
                    m_AnimateForward = !m_AnimateForward;

                    // Call the on loop method
                    OnLoop();

                    // Check for any on loop pauses
                    foreach (tk2dPause pause in m_Pauses)
                        if (pause.triggerEvent == TriggerEvent.OnLoop)
                            m_PauseTime = pause.pauseDuration;
                }

                break;
            default:

                if (m_Time == m_Duration)
                {
                    // Deactivate
                    m_Enabled = false;

                    // Call the on complete method
                    OnComplete();
                }

                break;
        }

        // Check for any continuous pauses
        foreach (tk2dPause pause in m_Pauses)
            if (pause.triggerEvent == TriggerEvent.FixedUpdate)
                m_PauseTime = pause.pauseDuration;
    }
}
