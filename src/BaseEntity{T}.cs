using System;
using UnityEngine;

//<summary>
//the generic type is there so that we can have a reference to the child class
//declaration uses an F-bounded type
//</summary>
public abstract class BaseEntity<T> : BaseEntity where T : class
{
    private tk2dSprite m_CachedSprite;
    private tk2dSprite m_ShotEffect;
    private Transform m_CachedTransform;
    private Renderer m_CachedRenderer;
    private Collider m_CachedCollider;
    private StateMachine<T> m_StateMachine;
    private float m_Speed;
    private Vector3 m_SpawnPosition = Vector3.zero;

    #region Properties

    public tk2dSprite cachedSprite
    {
        get { return m_CachedSprite; }
    }

    public tk2dSprite cachedEffectSprite
    {
        get
        { 
            // Unlike the other cached properties, this searches the scene on every get, so avoid
            // calling it each frame.
            m_ShotEffect = GameObject.Find("PenguinCharacter/ShotEffect").GetComponent<tk2dSprite>();
            return m_ShotEffect; 
        }
    }

    public Transform cachedTransform 
    {
        get
        {
            // Lets this getter work before Setup has run, since SetupComponents is the only other
            // place that fills the field.
            if(m_CachedTransform == null)
            {
                m_CachedTransform = transform;
            }

            return m_CachedTransform; 
        } 
    }

    public StateMachine<T> stateMachine
    {
        get { return m_StateMachine; }
    }

    public Renderer cachedRenderer 
    {
        get { return m_CachedRenderer; }
    }

    public Collider cachedCollider 
    {
        get { return m_CachedCollider; }
    }

    public Vector3 spawnPosition
    {
        get { return m_SpawnPosition; }
        set { m_SpawnPosition = value; }
    }

    public float speed
    {
        get { return m_Speed; }
        set { m_Speed = value; }
    }

    #endregion

    //set up the components and the state machine for the first time
    protected void Setup(T child)
    {
        // Components must be cached before Reset, because subclass Reset code may use the sprite,
        // renderer or transform.
        SetupComponents();

        //instantiate the State Machine
        m_StateMachine = new StateMachine<T>(child);

        // Reset runs after the state machine exists so it can pick an initial state.
        Reset();
    }

    //set up the commonly used components
    private void SetupComponents()
    {
        m_CachedSprite = GetComponent<tk2dSprite>();
        m_CachedTransform = transform;
        m_CachedRenderer = GetComponent<Renderer>();
        m_CachedCollider = GetComponent<Collider>();
    }

    private void Update()
    {
        // Throws if Setup was never called, because the state machine is only created there.
        m_StateMachine.Update();
    }

    private void FixedUpdate()
    {
        m_StateMachine.FixedUpdate();
    }

    public override Type ObjectType()
    {
        return typeof(T);
    }

    public override Bounds GetBounds()
    {
        // Box is twice the sprite size on each axis, so a 1x1 sprite gets a 2x2 box; Z size is
        // zero, so overlap is tested in X and Y only.
        return new Bounds(m_CachedTransform.position, new Vector3(m_CachedSprite.size.x * 2f, m_CachedSprite.size.y * 2f, 0f));
    }

    public override Bounds GetSpawnBounds()
    {
        // Same size as GetBounds but centred on the candidate spawn position, so a placement can
        // be tested before the object moves.
        return new Bounds(m_SpawnPosition, new Vector3(m_CachedSprite.size.x * 2f, m_CachedSprite.size.y * 2f, 0f));
    }

    //<summary>
    //Put the object of of the way
    //</summary>
    public override void SetIdle()
    {
        //do not set this Z to zero since the spawned objects have a 3D component to them
        //thus setting it to zero would interfere with the objects' movement and
        //sending it back into view would increase the Z and the object will appear larger
        m_CachedTransform.position = new Vector3(-Screen.width * 2f, 0f, m_CachedTransform.position.z);
    }

    /// <summary>
    /// Default is to avoid overlap; subclasses override to allow it.
    /// </summary>
    public override bool ShouldOverlap()
    {
        return false;
    }
}
