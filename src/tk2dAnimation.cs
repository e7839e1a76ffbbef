using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the tk2d property animations (see tk2dAnimColour). An animation runs m_Time from 0 to
/// m_Duration (and back, when bouncing), every frame from Update or, with m_FixedAnimate, every
/// physics step from FixedUpdate. Subclasses do the stepping in Animate/FixedAnimate and call the
/// base first; the base keeps the shared state and the hooks.
/// </summary>
public class tk2dAnimation : MonoBehaviour
{
	// Settings
	[SerializeField] protected bool m_Enabled = true;
	[SerializeField] protected bool m_FixedAnimate = false;
	[SerializeField] protected float m_Duration = 1f;
	[SerializeField] protected EasingType m_EasingType = EasingType.Lerp;
	[SerializeField] protected EasingDirection m_EasingDirection = EasingDirection.InOut;
	[SerializeField] protected LoopType m_LoopType = LoopType.Once;
	[SerializeField] protected List<tk2dPause> m_Pauses = new List<tk2dPause>();

	// State
	protected float m_Time = 0f;
	protected float m_PauseTime = 0f;
	protected bool m_AnimateForward = true;
	protected tk2dBaseSprite m_CachedSprite = null;

	void Awake()
	{
		if (m_CachedSprite == null) m_CachedSprite = GetComponent<tk2dBaseSprite>();
	}

	void Start()
	{
		Reset();
	}

	void Update()
	{
		Animate();
	}

	void FixedUpdate()
	{
		FixedAnimate();
	}

	/// <summary>
	/// Makes this animation, on parent, a copy of other: same settings and the same point in time.
	/// Subclasses copy their own values after calling this; it does nothing across types.
	/// </summary>
	public virtual void CopyState(GameObject parent, tk2dAnimation other)
	{
		if (other == null || other.GetType() != GetType())
			return;

		m_CachedSprite = parent.GetComponent<tk2dBaseSprite>();
		if (other.m_CachedSprite == null) other.m_CachedSprite = other.GetComponent<tk2dBaseSprite>();

		m_Enabled = other.m_Enabled;
		m_FixedAnimate = other.m_FixedAnimate;
		m_Duration = other.m_Duration;
		m_EasingType = other.m_EasingType;
		m_EasingDirection = other.m_EasingDirection;
		m_LoopType = other.m_LoopType;
		m_Pauses = new List<tk2dPause>(other.m_Pauses);

		m_Time = other.m_Time;
		m_PauseTime = other.m_PauseTime;
		m_AnimateForward = other.m_AnimateForward;
	}

	/// <summary>
	/// Rewinds to the start: time 0, running forward, no pause pending. Subclasses reset their
	/// own values and set any start pauses after calling this.
	/// </summary>
	public virtual void Reset()
	{
		m_Time = 0f;
		m_PauseTime = 0f;
		m_AnimateForward = true;
	}

	/// <summary>
	/// Jumps to a point of the animation: 0 is the start, 1 the end (values outside are clamped).
	/// Subclasses apply the state for the new time after calling this.
	/// </summary>
	public virtual void SetAnimationPercentage(float percentage)
	{
		m_Time = Mathf.Clamp01(percentage) * m_Duration;
	}

	/// <summary>
	/// One frame of the animation, from Update. Subclasses advance m_Time and apply it.
	/// </summary>
	public virtual void Animate() { }

	/// <summary>
	/// One physics step of the animation, from FixedUpdate, for animations with m_FixedAnimate set.
	/// </summary>
	public virtual void FixedAnimate() { }

	/// <summary>
	/// Called each time a looping animation wraps round or turns back.
	/// </summary>
	public virtual void OnLoop() { }

	/// <summary>
	/// Called once when an animation that doesn't loop reaches its end.
	/// </summary>
	public virtual void OnComplete() { }
}
