/*
 * Spawns objects on randomized timers, recycling them from a pool. Each Update scans the entries
 * from the first RegisterObject overload and calls SpawnObject for those whose wait has elapsed,
 * then draws a new wait. SpawnObject reuses an available pooled entity with matching type and
 * clone name, or instantiates one under the parent world. It then retries placement until its
 * spawn bounds clear every non-overlapping entity. m_EntitiesPool is shared by spawning, bounds
 * checks, fading and the active count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectSpawner
{
    //<summary>
    //A list to store all the generated objects
    //to avoid instantiating and destroying
    //</summary>
    private List<GameObject> m_ObjectPool    = new List<GameObject>();
    /// <summary>
    /// SpawnObject adds to this in step with m_ObjectPool, one entity per instantiated object.
    /// </summary>
    public List<BaseEntity> m_EntitiesPool   = new List<BaseEntity>();
    private List<SpawnEntryNew> m_SpawnEntriesNew = new List<SpawnEntryNew>();
    private List<SpawnEntry> m_SpawnEntries  = new List<SpawnEntry>();
    private SpawnEntryComparer   m_Comparer  = new SpawnEntryComparer();
    private SpawnEntryComparerNew m_ComparerNew = new SpawnEntryComparerNew();

    //disable all spawning
    private bool m_Disabled = false;

    //hold the parent object
    private GameObject m_ParentWorld = null;

    //spawning timer
    private float time                = 0f;

    //<summary>
    //Changing this affects the spawn time
    //</summary>
    [HideInInspector]
    public float spawnScaleFactor  = 1f;

    /// <summary>
    /// Not read anywhere; only spawnScaleFactor changes spawn timing.
    /// </summary>
    public float spawnScale        = 1f;

    public ObjectSpawner(GameObject parentWorld)
    {
        m_ParentWorld = parentWorld;
    }

    /// <summary>
    /// Covers every pooled entity, including idle or available ones.
    /// </summary>
    public void FadeAllOut(float duration)
    {
        foreach (BaseEntity entity in m_EntitiesPool)
        {
            entity.FadeOutOver(duration);
        }
    }

    public void Update()
    {
        //for handler pausing and resuming
        if (m_Disabled)
        {
            return;
        }

        for (int i = 0; i < m_SpawnEntries.Count; i++)
        {
            SpawnEntry entry = m_SpawnEntries[i];

            // An entry fires once its wait has passed since its last spawn. For example,
            // lastObjectSpawnTime 10 and nextSpawnTime 3.2 fire once Time.time reaches 13.2.
            if (Time.time - entry.lastObjectSpawnTime >= entry.nextSpawnTime)
            {
                SpawnEntry newEntry = entry;
                // The result is not checked, and the timer restarts whether or not placement
                // succeeded.
                SpawnObject(newEntry);
                newEntry.lastObjectSpawnTime = Time.time;
                // Float Random.Range includes both ends, so frequencyMin 2, frequencyMax 4 and
                // factor 1 give a wait in [2, 5]. The first wait, drawn at registration, has no +1
                // and falls in [2, 4].
                newEntry.nextSpawnTime = UnityEngine.Random.Range(entry.frequencyMin * spawnScaleFactor, entry.frequencyMax * spawnScaleFactor + 1f);

                //write it back manually otherwise it will not update
                m_SpawnEntries[i] = newEntry;
            }
        }
    }

    /// <summary>
    /// A value type, so reading it from the list yields a copy; Update must store the changed copy
    /// back.
    /// </summary>
    public struct SpawnEntry
    {
        public UnityEngine.Object resource;
        public float frequencyMin;
        public float frequencyMax;
        public float lastObjectSpawnTime;
        public float nextSpawnTime;
        /// <summary>
        /// Number of placement attempts. With zero, a non-overlapping entity never gets TrySpawn,
        /// and a new instance is set idle.
        /// </summary>
        public int   retryCount;
        public Type type;
    }

    public struct SpawnEntryNew
    {
        public UnityEngine.Object   resource;
        public float                frequencyMin;
        public float                frequencyMax;
        public float                lastObjectSpawnTime;
        public float                nextSpawnTime;
        public int                  retryCount;
        public float                timer;
        public Type                 type;
        public BaseEntity           entity;
    }

    public void RegisterObject(UnityEngine.Object resource, float frequencyMin, float frequencyMax, int retryCount, Type type)
    {
        SpawnEntry entry;

        entry.resource = resource;
        entry.frequencyMin = frequencyMin;
        entry.frequencyMax = frequencyMax;
        // The first wait is measured from registration time.
        entry.lastObjectSpawnTime = Time.time;
        entry.nextSpawnTime = UnityEngine.Random.Range(frequencyMin * spawnScaleFactor, frequencyMax * spawnScaleFactor);
        entry.retryCount = retryCount;
        entry.type = type;

        m_SpawnEntries.Add(entry);
        // Keeps entries ordered by ascending retryCount, so Update checks those with fewer retries
        // first in each frame.
        m_SpawnEntries.Sort(m_Comparer);
    }

    public void RegisterObject(UnityEngine.Object resource, float frequencyMin, float frequencyMax, int retryCount, float timer, Type type, BaseEntity entity)
    {
        SpawnEntryNew entry;

        entry.resource = resource;
        entry.frequencyMin = frequencyMin;
        entry.frequencyMax = frequencyMax;
        entry.lastObjectSpawnTime = Time.time;
        entry.nextSpawnTime = UnityEngine.Random.Range(frequencyMin * spawnScaleFactor, frequencyMax * spawnScaleFactor);
        entry.retryCount = retryCount;
        entry.timer = timer;
        entry.type = type;
        entry.entity = entity;

        m_SpawnEntriesNew.Add(entry);
        m_SpawnEntriesNew.Sort(m_ComparerNew);
    }

    /// <summary>
    /// Returns false at the first other pooled entity that does not allow overlap and whose current
    /// bounds intersect this entity's spawn bounds. Entities allowing overlap are never obstacles,
    /// and an empty pool gives true.
    /// </summary>
    private bool ValidateSpawnBounds(BaseEntity entity)
    {
        bool success = true;

        foreach (BaseEntity item in m_EntitiesPool)
        {
            if (entity != item)
            {
                if (!item.ShouldOverlap())
                {
                    if (entity.GetSpawnBounds().Intersects(item.GetBounds()))
                    {
                        success = false;
                        break;
                    }
                }
            }
        }

        return success;
    }

    private bool SpawnObject(SpawnEntry entry)
    {
        GameObject obj = null;

        foreach (BaseEntity item in m_EntitiesPool)
        {
            // Instantiate appends "(Clone)" to names, so a resource named Fish matches only items
            // named Fish(Clone). This keeps prefabs that share a component type apart.
            if (item.ObjectType() == entry.type && item.name == string.Format("{0}(Clone)", entry.resource.name))
            {
                if (item.Available())
                {
                    obj = item.gameObject;

                    if (!item.ShouldOverlap())
                    {
                        // If every try fails, the item keeps its last tried position without
                        // Reset. Because obj is already set, no new instance is made for this
                        // entry.
                        for (int i = 0; i < entry.retryCount; i++)
                        {
                            item.TrySpawn();

                            if (ValidateSpawnBounds(item))
                            {
                                item.Reset();
                                break;
                            }
                        }
                    }
                    else
                    {
                        item.TrySpawn();
                        item.Reset();
                    }

                    // Only the first available match is used.
                    break;
                }
                else
                {
                    // A busy PenguinSymbol clone still fills obj, so once one exists no further
                    // instance is created for it.
                    if (item.name == "PenguinSymbol(Clone)")
                    {
                        if (obj == null)
                        {
                            obj = item.gameObject;
                        }
                    }
                }
            }
        }

        // Unity's bool conversion treats a null or destroyed object as false.
        if (!obj)
        {
            // The resource must be a GameObject prefab for this cast to succeed. It must also
            // carry a BaseEntity, which is used without a null check.
            obj = (GameObject)UnityEngine.MonoBehaviour.Instantiate(entry.resource);
            obj.transform.parent = m_ParentWorld.transform;

            BaseEntity entity = obj.GetComponent<BaseEntity>();

            bool spawned = false;

            if (!entity.ShouldOverlap())
            {
                for (int i = 0; i < entry.retryCount; i++)
                {
                    entity.TrySpawn();

                    if (ValidateSpawnBounds(entity))
                    {
                        entity.Reset();
                        spawned = true;
                        entity.spawnedSuccessfully = true;
                        break;
                    }
                }

            }
            else
            {
                entity.TrySpawn();
                entity.Reset();
                spawned = true;
                entity.spawnedSuccessfully = true;
            }

            // A failed new instance is moved off screen by SetIdle, yet is still pooled below and
            // can be reused later.
            if (!spawned)
            {
                entity.SetIdle();
            }

            m_ObjectPool.Add(obj);
            m_EntitiesPool.Add(entity);
        }

        // Always true; failures show only through spawnedSuccessfully and position.
        return true;
    }

    #region Properties

    //<summary>
    //For pausing and resuming emission
    //</summary>
    public bool spawningDisabled
    {
        get { return m_Disabled; }
        set { m_Disabled = value; }
    }

    /// <summary>
    /// Counts the pooled entities that are not available for recycling.
    /// </summary>
    public int activeEntities
    {
        get
        {
            int count = 0;
            
            foreach (BaseEntity item in m_EntitiesPool)
            {
                if (!item.Available())
                {
                    count++;
                }
            }
            
            return count;
        }
    }

    #endregion
}
