/*
 * Scrolls a set of transforms along one axis like a conveyor. Update moves only the object at the
 * front of a queue, then places every other object behind it at a fixed spacing. When the front
 * drops below minimumValue it is dequeued and re-enqueued at the back. The objects cycle without
 * end, or until numberOfSingleRepeats wraps have passed, and events fire on each wrap, on the
 * final wrap and on completion. Setup runs lazily on the first Update, and optional randomization
 * changes the spacing on each wrap and reshuffles the order behind the front.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloudTiler : MonoBehaviour 
{	
	#region Delegates
	/// <summary>
	/// Signature shared by all three events; the sender is the tiler that raised it.
	/// </summary>
	public delegate void ObjectRepeatorDelegate(CloudTiler sender);
	#endregion Delegates
	
	#region Events
	public event ObjectRepeatorDelegate Repeated; 					// Occurs whenever an object is repeated.
	public event ObjectRepeatorDelegate ReachedFinalRepeat; 		// Occurs whenever the final (in the count) object is repeated.
	public event ObjectRepeatorDelegate RepeatorCompleted; 			// Occurs whenever the object repeater is complete.
	#endregion Events
	
	#region Enums
	public enum RepeatAxis
	{
		X, // Repeat object on the X axis
		Y, // Repeat the object on the Y axis
		Z, // Repeat the object on the Z axis
	}
	#endregion Enums
	
	#region Variables
	private Transform m_Transform;
	/// <summary>
	/// Update compares the wrap count with &gt; against this limit, so a limit of 3 stops wrapping
	/// after the fourth wrap.
	/// </summary>
	public int numberOfSingleRepeats = -1; // Number of repeats before stopping. A value of -1 will tile infinitely.
	public RepeatAxis repeatAxis;
	/// <summary>
	/// Spacing along the axis between consecutive queued objects. A zero value disables the
	/// component during setup, and with randomizeDistance this field is overwritten on every wrap.
	/// </summary>
	public float distanceBetweenObjects;
	/// <summary>
	/// Units per second along repeatAxis. Update multiplies it by the frame time and changes it
	/// every frame by increaseSpeedBy.
	/// </summary>
	public float moveSpeed;
	/// <summary>
	/// A wrap happens only when the front's coordinate is strictly below this value, so tiling
	/// needs motion toward lower coordinates.
	/// </summary>
	public float minimumValue; // Minimum value in which the object will repeat itself.
	public Transform[] objectsToTile;
	/// <summary>
	/// Selects world position instead of local position for every read and write along the axis.
	/// </summary>
	public bool useGlobalPosition;
	public bool randomizeDistance; // Randomize the distance between the objects.
	public bool randomizeOrder; // NOTE: Works best if the RepeatAxis is on 'X'.
	/// <summary>
	/// Threshold for the reshuffle: once the front's coordinate falls below it, the objects behind
	/// the front are shuffled.
	/// </summary>
	public float randomizeMinValue;
	/// <summary>
	/// Base spacing saved at setup. Each random spacing is drawn between it and twice it, so 4
	/// gives values from 4 to 8.
	/// </summary>
	float		m_MinDistanceBetweenObjects;
	/// <summary>
	/// Set when a shuffle runs and cleared on each wrap, so at most one shuffle happens between
	/// wraps.
	/// </summary>
	bool 		m_WasRandomized = false;
	/// <summary>
	/// Added to moveSpeed as a per-second rate, scaled by the frame time.
	/// </summary>
	public float increaseSpeedBy; // NOTE: Can be negative for decrease.

	/// <summary>
	/// Makes Update call SetupRepeater once, on its first call.
	/// </summary>
	bool 		m_IsSetup = false;
	#endregion Variables
	
	#region Hiden Variables
	/// <summary>
	/// Local positions of objectsToTile, captured on first read, in array order.
	/// </summary>
	Vector3[]	m_StartLocations;
	/// <summary>
	/// Objects in travel order. The front is the one Update moves directly; the rest are placed
	/// behind it.
	/// </summary>
	Queue 		m_ObjectQueue;
	/// <summary>
	/// Wraps performed so far, compared against numberOfSingleRepeats.
	/// </summary>
	int			m_NumRepeats;
	#endregion Hiden Variables	
	
	#region Properites
	public Transform cachedTransform
	{
		get
		{
			if (m_Transform == null)
				m_Transform = base.transform;
			return m_Transform;
		}
	}
	
	/// <summary>
	/// Queue front: the object Update moves and tests against minimumValue.
	/// </summary>
	public Transform firstTransform
	{
		get
		{
			return ((Transform)cachedObjectQueue.Peek());
		}
	}
	
	/// <summary>
	/// Advances a fresh enumerator twice to reach the object directly behind the front.
	/// </summary>
	public Transform secondTransform
	{
		get
		{
			Transform t=null;
			IEnumerator ie = cachedObjectQueue.GetEnumerator();
			ie.MoveNext();
			ie.MoveNext();		
			t = (Transform)ie.Current;
			return (t);
		}
	}
	
	/// <summary>
	/// Walks the whole queue to return its back element, which is the most recently wrapped object
	/// once wrapping has begun.
	/// </summary>
	public Transform lastTransform 
	{
		get
		{
			IEnumerator ie = cachedObjectQueue.GetEnumerator();
			Transform t=null;
			while(ie.MoveNext())
			{
				t = (Transform)ie.Current;
			}
			return (t);
		}
	}
	
	/// <summary>
	/// Built lazily from objectsToTile on first access, so the inspector order becomes the initial
	/// travel order. Later wraps and shuffles reorder this queue in place.
	/// </summary>
	public Queue cachedObjectQueue
	{
		get 
		{
			if (m_ObjectQueue == null)
			{
				m_ObjectQueue = new Queue();
				for (int i = 0; i < objectsToTile.Length; i++)
				{
					m_ObjectQueue.Enqueue(objectsToTile[i]);
				}
			}
			return (m_ObjectQueue);
		}
	}
	
	/// <summary>
	/// Filled on first access only; later movement does not update the array.
	/// </summary>
	public Vector3[] cachedStartLocations
	{
		get
		{
			if (m_StartLocations == null)
			{
				m_StartLocations = new Vector3[objectsToTile.Length];
				for (int i = 0; i < objectsToTile.Length; i++)
					m_StartLocations[i] = objectsToTile[i].localPosition;
			}
			return (m_StartLocations);
		}
	}
	#endregion Properites
	
	#region Unity Methods
	
	/// <summary>
	/// Places each object behind the first at the first's coordinate plus spacing times its queue
	/// position. For example, spacing 5 with the first at x 0 puts the others at 5, 10 and 15 and
	/// leaves their other coordinates unchanged.
	/// </summary>
	void SetupRepeater()
	{
		// Set the setup to true. Used for methods outside of this function
		// that have not been setup.
		m_IsSetup = true;
		// Reading both properties builds their caches; each check logs if its cache is still null.
		if (cachedStartLocations == null)
		{
			Debug.LogError("Error! No cached start locations, code it broken.");
		}
		
		if (cachedObjectQueue == null)
		{
			Debug.LogError("Error! No cached object queue, code it broken.");
		}
		
		// Saves the configured spacing before Update starts replacing it with random values.
		if (randomizeDistance)
		{
			m_MinDistanceBetweenObjects = distanceBetweenObjects;
		}
		
		// The enumerator's first element is the front, which stays where it is; only the objects
		// after it are moved.
		IEnumerator ie = cachedObjectQueue.GetEnumerator();
		ie.MoveNext();
		Transform firstObj = (Transform)ie.Current;
		int index=1;
		while(ie.MoveNext())
		{
			Transform follower = (Transform)ie.Current;
			if (repeatAxis == RepeatAxis.X)
			{
				if (useGlobalPosition) follower.position = new Vector3(firstObj.position.x + (distanceBetweenObjects*index), follower.position.y, follower.position.z);
				else follower.localPosition = new Vector3(firstObj.localPosition.x + (distanceBetweenObjects*index), follower.localPosition.y, follower.localPosition.z);
			}
			else if (repeatAxis == RepeatAxis.Y)
			{
				if (useGlobalPosition) follower.position = new Vector3(follower.position.x, firstObj.position.y + (distanceBetweenObjects*index), follower.position.z);
				else follower.localPosition = new Vector3(follower.localPosition.x, firstObj.localPosition.y + (distanceBetweenObjects*index), follower.localPosition.z);
			}
			else
			{
				if (useGlobalPosition) follower.position = new Vector3(follower.position.x, follower.position.y, firstObj.position.z + (distanceBetweenObjects*index));
				else follower.localPosition = new Vector3(follower.localPosition.x, follower.localPosition.y, firstObj.localPosition.z + (distanceBetweenObjects*index));
			}
			index++;
		}

		// Turns the component off when the spacing is zero. It never re-enables a component that
		// is already disabled.
		if (enabled)
		{
			enabled = (distanceBetweenObjects == 0f) ? false : true;
		}
	}
	
	/// <summary>
	/// Each frame this moves the front, wraps any front that passed minimumValue, optionally
	/// reshuffles, then re-places all followers relative to the front.
	/// </summary>
	void Update()
	{
		if (!m_IsSetup)
			SetupRepeater();
		// Dividing by 1/deltaTime is the same as multiplying by deltaTime. For example,
		// increaseSpeedBy -0.6 at 60 fps lowers moveSpeed by 0.01 per frame.
		moveSpeed += (increaseSpeedBy / (1/Time.deltaTime));

		IEnumerator ie=null;
		Transform front = null;
		// Runs at most one pass per object, so one frame can wrap each object once. Each pass
		// moves whichever object is currently at the front.
		for (int i = 0; i < objectsToTile.Length; i++)
		{
			// Takes a fresh enumerator on each pass, because a Dequeue or Enqueue in the previous
			// pass invalidates the old one on a non-generic Queue.
			ie = cachedObjectQueue.GetEnumerator();
			ie.MoveNext();
			front = (Transform)ie.Current;
			if (repeatAxis == RepeatAxis.X)
			{
				// Only the front moves here; the followers get their positions from the loop at
				// the end of Update.
				if (useGlobalPosition) front.position += new Vector3(moveSpeed / (1/Time.deltaTime), 0f, 0f);
				else front.localPosition += new Vector3(moveSpeed / (1/Time.deltaTime), 0f, 0f);

				// Once the count is past the limit, the front still moves but no further wraps
				// happen.
				if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats)
					break;

				// Wraps once the front is strictly below minimumValue. For example, minimumValue
				// -10 with the front at -10.2 gives 0.2, which is greater than 0.
				if (minimumValue - ((useGlobalPosition) ? front.position.x : front.localPosition.x) > 0f)
				{
					// The new spacing applies both to this wrap's offset and to this frame's
					// follower layout.
					if (randomizeDistance) 
						distanceBetweenObjects = Random.Range(m_MinDistanceBetweenObjects, m_MinDistanceBetweenObjects*2f);
					
					// Allows one more shuffle now that the order has cycled.
					if(randomizeOrder) m_WasRandomized = false;
					
					
					// Sends the front to the back, shifted by one full row length, so 4 objects
					// with spacing 5 move it 20 units. When there is more than one object, the
					// follower pass below replaces this position.
					Transform wrapped = (Transform)cachedObjectQueue.Dequeue();
					if (useGlobalPosition) wrapped.position += new Vector3(distanceBetweenObjects * objectsToTile.Length, 0f, 0f);
					else wrapped.localPosition += new Vector3(distanceBetweenObjects * objectsToTile.Length, 0f, 0f);
					cachedObjectQueue.Enqueue(wrapped);
				
					m_NumRepeats += 1;
					
				
					// Fires on every wrap.
					if (Repeated != null)
						Repeated(this);
					
					// Fires on the wrap that first pushes the count past the limit; after that,
					// later passes break before wrapping.
					if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats && ReachedFinalRepeat != null)
						ReachedFinalRepeat(this);
				}
				else 
				{
					// As they are all in a queue, if we hit one that is greater than our
					// minimum value, we can break out. If not, we'd have to sift through every
					// single one and repeat.
					break;
				}
			}
			else if (repeatAxis == RepeatAxis.Y)
			{
				// Same steps as the X branch, applied to the Y axis.
				if (useGlobalPosition) front.position += new Vector3(0f, moveSpeed / (1/Time.deltaTime), 0f);
				else front.localPosition += new Vector3(0f, moveSpeed / (1/Time.deltaTime), 0f);
				
				if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats)
					break;

				if (minimumValue - ((useGlobalPosition) ? front.position.y : front.localPosition.y) > 0f)
				{
					if (randomizeDistance) 
						distanceBetweenObjects = Random.Range(m_MinDistanceBetweenObjects, m_MinDistanceBetweenObjects*2f);
					
					if(randomizeOrder) m_WasRandomized = false;
					
					Transform wrapped = (Transform)cachedObjectQueue.Dequeue();
					if (useGlobalPosition) wrapped.position += new Vector3(0f, distanceBetweenObjects * objectsToTile.Length, 0f);
					else wrapped.localPosition += new Vector3(0f, distanceBetweenObjects * objectsToTile.Length, 0f);
					cachedObjectQueue.Enqueue(wrapped);
					
					m_NumRepeats += 1;
					
					if (Repeated != null)
						Repeated(this);
					
					if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats && ReachedFinalRepeat != null)
						ReachedFinalRepeat(this);
				}
				else 
				{
					// As they are all in a queue, if we hit one that is greater than our
					// minimum value, we can break out. If not, we'd have to sift through every
					// single one and repeat.
					break;
				}
			}
			else
			{
				// Same steps as the X branch, applied to the Z axis.
				if (useGlobalPosition) front.position += new Vector3(0f, 0f, moveSpeed / (1/Time.deltaTime));
				else front.localPosition += new Vector3(0f, 0f, moveSpeed / (1/Time.deltaTime));
				
				if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats)
					break;

				if (minimumValue - ((useGlobalPosition) ? front.position.z : front.localPosition.z) > 0f)
				{
					if (randomizeDistance) 
						distanceBetweenObjects = Random.Range(m_MinDistanceBetweenObjects, m_MinDistanceBetweenObjects*2f);
					
					if(randomizeOrder) m_WasRandomized = false;

					Transform wrapped = (Transform)cachedObjectQueue.Dequeue();
					if (useGlobalPosition) wrapped.position += new Vector3(0f, 0f, distanceBetweenObjects * objectsToTile.Length);
					else wrapped.localPosition += new Vector3(0f, 0f, distanceBetweenObjects * objectsToTile.Length);
					cachedObjectQueue.Enqueue(wrapped);
					
					m_NumRepeats += 1;
					
					if (Repeated != null)
						Repeated(this);
					
					if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats && ReachedFinalRepeat != null)
						ReachedFinalRepeat(this);
				}
				else 
				{
					// As they are all in a queue, if we hit one that is greater than our
					// minimum value, we can break out. If not, we'd have to sift through every
					// single one and repeat.
					break;
				}
			}
		}
		// A wrap in the loop's last pass changes the queue, so the front is read again.
		ie = cachedObjectQueue.GetEnumerator();
		ie.MoveNext();
		front = (Transform)ie.Current;
		// Shuffles when the front's coordinate drops below randomizeMinValue; the front itself
		// keeps its place.
		if(randomizeOrder && !m_WasRandomized)
		{	
			if(repeatAxis == RepeatAxis.X)
			{
				float pos = (useGlobalPosition) ? front.position.x : front.localPosition.x;
				if(pos < randomizeMinValue)
				{
					m_WasRandomized = true;
					// Removes the front, drains the rest into an array, shuffles the array, then
					// rebuilds the queue with the front first.
					Transform keptFront = (Transform)cachedObjectQueue.Dequeue();
					Transform[] arr = new Transform[cachedObjectQueue.Count];
					for(int i = 0; i < arr.Length; ++i)
					{
						arr[i] = (Transform)cachedObjectQueue.Dequeue();
					}
					// Fisher–Yates shuffle: each step swaps the last unshuffled slot with a random
					// index from 0 to i-1, because the integer Random.Range excludes its upper
					// bound.
					for (int i = arr.Length; i > 1; i--) {
				        int j = Random.Range(0, i);
				        Transform tmp = arr[j];
				        arr[j] = arr[i - 1];
				        arr[i - 1] = tmp;
				    }
					cachedObjectQueue.Enqueue(keptFront);
					for(int i = 0; i < arr.Length; ++i)
					{
						cachedObjectQueue.Enqueue(arr[i]);
					}
					// Puts the new second object one spacing past the front, the same place the
					// follower pass gives it.
					if (useGlobalPosition) arr[0].position = new Vector3(pos + distanceBetweenObjects, arr[0].position.y, arr[0].position.z);
					else arr[0].localPosition = new Vector3(pos + distanceBetweenObjects, arr[0].localPosition.y, arr[0].localPosition.z);

					// The rebuild invalidates the earlier enumerator. The new one is left on the
					// front, so the follower pass continues from the second element.
					ie = cachedObjectQueue.GetEnumerator();
					ie.MoveNext();
					front = (Transform)ie.Current;
				}
			}
			else if(repeatAxis == RepeatAxis.Y)
			{
				// Same shuffle as the X branch, on the Y axis.
				float pos = (useGlobalPosition) ? front.position.y : front.localPosition.y;
				if(pos < randomizeMinValue)
				{
					m_WasRandomized = true;
					Transform keptFront = (Transform)cachedObjectQueue.Dequeue();
					Transform[] arr = new Transform[cachedObjectQueue.Count];
					for(int i = 0; i < arr.Length; ++i)
					{
						arr[i] = (Transform)cachedObjectQueue.Dequeue();
					}
					for (int i = arr.Length; i > 1; i--) {
				        int j = Random.Range(0, i);
				        Transform tmp = arr[j];
				        arr[j] = arr[i - 1];
				        arr[i - 1] = tmp;
				    }
					cachedObjectQueue.Enqueue(keptFront);
					for(int i = 0; i < arr.Length; ++i)
					{
						cachedObjectQueue.Enqueue(arr[i]);
					}
					if (useGlobalPosition) arr[0].position = new Vector3(arr[0].position.x, pos + distanceBetweenObjects, arr[0].position.z);
					else arr[0].localPosition = new Vector3(arr[0].localPosition.x, pos + distanceBetweenObjects, arr[0].localPosition.z);

					ie = cachedObjectQueue.GetEnumerator();
					ie.MoveNext();
					front = (Transform)ie.Current;
				}
			}
			else
			{
				// Same shuffle as the X branch, on the Z axis.
				float pos = (useGlobalPosition) ? front.position.z : front.localPosition.z;
				if(pos < randomizeMinValue)
				{
					m_WasRandomized = true;
					Transform keptFront = (Transform)cachedObjectQueue.Dequeue();
					Transform[] arr = new Transform[cachedObjectQueue.Count];
					for(int i = 0; i < arr.Length; ++i)
					{
						arr[i] = (Transform)cachedObjectQueue.Dequeue();
					}
					for (int i = arr.Length; i > 1; i--) {
				        int j = Random.Range(0, i);
				        Transform tmp = arr[j];
				        arr[j] = arr[i - 1];
				        arr[i - 1] = tmp;
				    }
					cachedObjectQueue.Enqueue(keptFront);
					for(int i = 0; i < arr.Length; ++i)
					{
						cachedObjectQueue.Enqueue(arr[i]);
					}
					if (useGlobalPosition) arr[0].position = new Vector3(arr[0].position.x, arr[0].position.y, pos + distanceBetweenObjects);
					else arr[0].localPosition = new Vector3(arr[0].localPosition.x, arr[0].localPosition.y, pos + distanceBetweenObjects);

					ie = cachedObjectQueue.GetEnumerator();
					ie.MoveNext();
					front = (Transform)ie.Current;
				}
			}
		}
		// Continues the enumerator left on the front, so index 1 is the object right behind it.
		// With the front at x 2 and spacing 5, the followers land at 7, 12 and 17.
		int index=1;
		while(ie.MoveNext())
		{
			Transform follower = (Transform)ie.Current;
			if (repeatAxis == RepeatAxis.X)
			{
				if (useGlobalPosition) follower.position = new Vector3(front.position.x + (distanceBetweenObjects*index), follower.position.y, follower.position.z);
				else follower.localPosition = new Vector3(front.localPosition.x + (distanceBetweenObjects*index), follower.localPosition.y, follower.localPosition.z);
			}
			else if (repeatAxis == RepeatAxis.Y)
			{
				if (useGlobalPosition) follower.position = new Vector3(follower.position.x, front.position.y + (distanceBetweenObjects*index), follower.position.z);
				else follower.localPosition = new Vector3(follower.localPosition.x, front.localPosition.y + (distanceBetweenObjects*index), follower.localPosition.z);
			}
			else
			{
				if (useGlobalPosition) follower.position = new Vector3(follower.position.x, follower.position.y, front.position.z + (distanceBetweenObjects*index));
				else follower.localPosition = new Vector3(follower.localPosition.x, follower.localPosition.y, front.localPosition.z + (distanceBetweenObjects*index));
			}
			index++;
			
			// If this is the last object of our queue, check whether we should
			// be done. Three factors for the condition:
			// 1. The number of single repeates is not -1 (infinite).
			// 2. The number of repeats is greater than the number of single repeats.
			// 3. We've hit the minimum value
			if (numberOfSingleRepeats != -1 && index == objectsToTile.Length && m_NumRepeats > numberOfSingleRepeats)
			{
				// Because index was just incremented, it equals the count only for the last
				// follower. Once that back object is also below minimumValue past the limit, the
				// whole row has passed, so the component disables itself and fires
				// RepeatorCompleted.
				if (!useGlobalPosition)
				{
					if ((repeatAxis == RepeatAxis.X && minimumValue - follower.localPosition.x > 0f) ||
						(repeatAxis == RepeatAxis.Y && minimumValue - follower.localPosition.y > 0f) ||
						(repeatAxis == RepeatAxis.Z && minimumValue - follower.localPosition.z > 0f))
					{
						enabled = false;
						if (RepeatorCompleted != null)
							RepeatorCompleted(this);
					}
				}
				else
				{
					if ((repeatAxis == RepeatAxis.X && minimumValue - follower.position.x > 0f) ||
						(repeatAxis == RepeatAxis.Y && minimumValue - follower.position.y > 0f) ||
						(repeatAxis == RepeatAxis.Z && minimumValue - follower.position.z > 0f))
					{
						enabled = false;
						if (RepeatorCompleted != null)
							RepeatorCompleted(this);
					}
				}
			}
		}
	}
	
	public void Pause()
	{
		
	}
	
	public void Resume()
	{
		
	}
	#endregion Unity Methods
}
