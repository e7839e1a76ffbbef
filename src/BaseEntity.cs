/*
 * Abstract base for spawnable scene objects. It holds per-entity oscillation values that
 * OscillatingState reads and rewrites each frame, and a sound component found lazily by name. Its
 * abstract hooks are what ObjectSpawner calls to place, check, recycle, idle and fade an entity.
 */
using System;
using UnityEngine;

public abstract class BaseEntity : MonoBehaviour
{
    //oscillating movements
    private bool m_OscillatingMoveUp = true;
    /// <summary>
    /// These defaults match what RestartOscillation resets them to; a height percentage of 0.5 is
    /// the middle of the -1 to 1 offset range.
    /// </summary>
    private float m_OscillatingVelocity = 2f;
    private float m_OscillatingMoveSpeed = 0.5f;
    private float m_OscillatingMaxMoveSpeed = 1f;
    private float m_OscillatingHeightPercentage = 0.5f;
    private Transform m_OscillatingTransform = null;

    public float timer;
    public bool spawnedSuccessfully;

    private SoundBox m_SoundBox = null;
    public SoundBox cachedSoundBox
    {
        get
        {
            // The lookup runs on first access and again whenever the cached component compares
            // equal to null. If no object with that name exists, Find returns null and
            // GetComponent throws.
            if (m_SoundBox == null)
            {
                m_SoundBox = GameObject.Find("SoundManager").GetComponent<SoundBox>();
            }

            return m_SoundBox;
        }
    }

    #region Oscillating Movement

    public bool oscillatingMoveUp
    {
        get { return m_OscillatingMoveUp; }
        set { m_OscillatingMoveUp = value; }
    }

    public float oscillatingVelocity
    {
        get { return m_OscillatingVelocity; }
        set { m_OscillatingVelocity = value; }
    }

    public float oscillatingMoveSpeed
    {
        get { return m_OscillatingMoveSpeed; }
        set { m_OscillatingMoveSpeed = value; }
    }

    public float oscillatingMaxMoveSpeed
    {
        get { return m_OscillatingMaxMoveSpeed; }
        set { m_OscillatingMaxMoveSpeed = value; }
    }

    public float oscillatingHeightPercentage
    {
        get { return m_OscillatingHeightPercentage; }
        set { m_OscillatingHeightPercentage = value; }
    }

    public Transform oscillatingTransform
    {
        get { return m_OscillatingTransform; }
        set { m_OscillatingTransform = value; }
    }

    #endregion

    public abstract void Reset();
    /// <summary>
    /// ObjectSpawner calls TrySpawn up to retryCount times and ignores its return value. After each
    /// try it checks GetSpawnBounds against the GetBounds of the other entities.
    /// </summary>
    public abstract Vector3 TrySpawn();
    public abstract Bounds GetBounds();
    public abstract Bounds GetSpawnBounds();
    public abstract void SetIdle();
    /// <summary>
    /// ObjectSpawner reuses an entity only when this returns true, and activeEntities counts those
    /// returning false.
    /// </summary>
    public abstract bool Available(); //can the object be recycled?
    public abstract bool ShouldOverlap(); //can the object overlap with other objects?
    public abstract Type ObjectType();
    public abstract void SetShot();
    public abstract void FadeOutOver(float duration);
    public float respawnWait;
}
