/*
 * Scrolls a row of transforms along x or y and wraps them to form an endless strip. A queue holds
 * the objects in strip order. Each frame the front one moves by moveSpeed times deltaTime, and the
 * rest are placed at the front's coordinate plus spacing times their index. Once the front falls
 * below minimumValue, it is moved a full strip length ahead and re-queued at the back. Setup runs
 * on the first Update. Events report each wrap, the last allowed wrap and completion, and the
 * component disables itself at completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectRepeator : MonoBehaviour
{
	public delegate void ObjectRepeatorDelegate(ObjectRepeator sender);
	/// <summary>
	/// Raised after every wrap, before the final-repeat check.
	/// </summary>
	public event ObjectRepeatorDelegate Repeated;
	/// <summary>
	/// Raised once, on the wrap that pushes the count above numberOfSingleRepeats; no wrap follows
	/// it.
	/// </summary>
	public event ObjectRepeatorDelegate ReachedFinalRepeat;
	/// <summary>
	/// Raised when, after the final repeat, the last object in the queue has also fallen below
	/// minimumValue; the component is disabled at the same moment.
	/// </summary>
	public event ObjectRepeatorDelegate RepeatorCompleted;

	public enum RepeatAxis
	{
		X,
		Y
	}

	private Transform m_Transform;

	public RepeatAxis repeatAxis;
	/// <summary>
	/// Gap between neighbours along the axis; zero disables the component at setup, and with
	/// randomizeDistance a new value is drawn at each wrap.
	/// </summary>
	public float distanceBetweenObjects;
	/// <summary>
	/// Units per second added to the front's coordinate; wrapping only happens when this carries
	/// the front below minimumValue.
	/// </summary>
	public float moveSpeed;
	/// <summary>
	/// Threshold on the axis: a front whose coordinate is below it gets wrapped.
	/// </summary>
	public float minimumValue;
	public Transform[] objectsToTile;
	public bool useGlobalPosition;
	public bool randomizeDistance;
	public bool randomizeOrder;
	/// <summary>
	/// Front coordinate below which the objects behind the front are reshuffled, at most once per
	/// wrap.
	/// </summary>
	public float randomizeMinValue;
	/// <summary>
	/// Base spacing saved at setup; random spacing is drawn between it and twice it.
	/// </summary>
	private float m_MinDistanceBetweenObjects;
	/// <summary>
	/// Cleared on every wrap and set by the shuffle, so at most one shuffle follows each wrap.
	/// </summary>
	private bool m_WasRandomized;
	/// <summary>
	/// Speed gain per second, applied each frame as increaseSpeedBy × deltaTime.
	/// </summary>
	public float increaseSpeedBy;
	/// <summary>
	/// Wraps are allowed while the count is at most this value, and -1 repeats forever. Example: 2
	/// allows wraps at counts 0, 1 and 2, so there are three wraps in all.
	/// </summary>
	public int numberOfSingleRepeats = -1;

	private bool m_IsSetup;

	private Vector3[] m_StartLocations;
	/// <summary>
	/// Strip order: the head is the anchor that every other object is placed from.
	/// </summary>
	private Queue m_ObjectQueue;
	/// <summary>
	/// Wraps made so far.
	/// </summary>
	private int m_NumRepeats;
	private bool m_IsPaused;

	/// <summary>
	/// Runs once, from the first Update. Reading the cached properties builds the start-location
	/// array and the queue. Each object after the first is then placed at the first's coordinate
	/// plus spacing × its index, keeping its other coordinates; for example, a first object at 5
	/// with spacing 10 puts the others at 15, 25 and so on.
	/// </summary>
	private void SetupRepeater()
	{
		m_IsSetup = true;

		// Sanity Check!
		if (cachedStartLocations == null)
		{
			Debug.LogError("Error! No cached start locations, code it broken.");
		}

		if (cachedObjectQueue == null)
		{
			Debug.LogError("Error! No cached object queue, code it broken.");
		}

		if (randomizeDistance)
		{
			// Saved before any wrap changes it, so the random range is based on the inspector
			// spacing.
			m_MinDistanceBetweenObjects = distanceBetweenObjects;
		}

		IEnumerator queueEnumerator = cachedObjectQueue.GetEnumerator();
		// The first element is the anchor and is not moved.
		queueEnumerator.MoveNext();
		Transform firstElem = (Transform)queueEnumerator.Current;
		int index = 1;

		while(queueEnumerator.MoveNext() == true)
		{
			if (repeatAxis == RepeatAxis.X)
			{
				if(!useGlobalPosition)
				{
					((Transform)queueEnumerator.Current).localPosition = new Vector3(firstElem.localPosition.x + (distanceBetweenObjects * index), ((Transform)queueEnumerator.Current).localPosition.y, ((Transform)queueEnumerator.Current).localPosition.z);
				}
				else
				{
					((Transform)queueEnumerator.Current).position = new Vector3(firstElem.position.x + (distanceBetweenObjects * index), ((Transform)queueEnumerator.Current).position.y, ((Transform)queueEnumerator.Current).position.z);
				}
			}
			else
			{
				if (!useGlobalPosition)
				{
					((Transform)queueEnumerator.Current).localPosition = new Vector3(((Transform)queueEnumerator.Current).localPosition.x, firstElem.localPosition.y + (distanceBetweenObjects * index), ((Transform)queueEnumerator.Current).localPosition.z);
				}
				else
				{
					((Transform)queueEnumerator.Current).position = new Vector3(((Transform)queueEnumerator.Current).position.x, firstElem.position.y + (distanceBetweenObjects * index), ((Transform)queueEnumerator.Current).position.z);
				}
			}

			index++;
		}

		if (enabled == true)
		{
			// Zero spacing would place every object at one spot, so the component turns itself
			// off; this only ever turns it off, never on.
			enabled = (distanceBetweenObjects == 0) ? false : true;
		}
	}

	private void Update()
	{
		if (m_IsSetup == false)
		{
			SetupRepeater();
		}

		// Equal to increaseSpeedBy × deltaTime; at a deltaTime of zero, dividing by infinity adds
		// nothing. This runs before the pause check, so the speed keeps growing while paused.
		moveSpeed += (increaseSpeedBy / (1/Time.deltaTime));

		IEnumerator queueEnumerator = null;
		Transform firstElem = null;
		if (m_IsPaused == false)
		{
			// Each pass moves the current front by one frame's step and tests it. A pass that does
			// not wrap breaks out, so a frame without a wrap runs one pass. After a wrap, the new
			// front gets its own step in the next pass.
			for (int i = 0; i < objectsToTile.Length; ++i)
			{
				queueEnumerator = cachedObjectQueue.GetEnumerator();
				queueEnumerator.MoveNext();
				firstElem = (Transform)queueEnumerator.Current;

				if (repeatAxis == RepeatAxis.X)
				{
					if (!useGlobalPosition)
					{
						firstElem.localPosition += new Vector3(moveSpeed / (1/Time.deltaTime), 0, 0);
					}
					else
					{
						firstElem.position += new Vector3(moveSpeed / (1/Time.deltaTime), 0, 0);
					}

					// Wraps only while repeats remain and the front is below minimumValue.
					// Example: three objects, spacing 10, minimumValue 0, front at -0.5: it moves
					// by 30 to 29.5 and goes to the back, the old second at 9.5 becomes the front,
					// and the relayout keeps the wrapped one at 9.5 + 20 = 29.5.
					if ((numberOfSingleRepeats == -1 || m_NumRepeats <= numberOfSingleRepeats) && (minimumValue - ((useGlobalPosition) ? firstElem.position.x : firstElem.localPosition.x) > 0))
					{
						if (randomizeDistance)
						{
							// The new spacing applies to this wrap's offset and to the whole
							// relayout below, so every gap changes at once.
							distanceBetweenObjects = Random.Range(m_MinDistanceBetweenObjects, m_MinDistanceBetweenObjects * 2);
						}

						if (randomizeOrder)
						{
							// Allows one reshuffle after this wrap.
							m_WasRandomized = false;
						}

						// The front is moved a full strip length, spacing × object count, ahead
						// and re-queued at the back.
						Transform wrapped = (Transform)cachedObjectQueue.Dequeue();

						if (!useGlobalPosition)
						{
							wrapped.localPosition += new Vector3(distanceBetweenObjects * objectsToTile.Length, 0, 0);
						}
						else
						{
							wrapped.position += new Vector3(distanceBetweenObjects * objectsToTile.Length, 0, 0);
						}

						cachedObjectQueue.Enqueue(wrapped);
						m_NumRepeats++;
						if (Repeated != null)
						{
							Repeated.Invoke(this);
						}

						// Repeating forever (-1) has no final repeat.
						if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats)
						{
							if (ReachedFinalRepeat != null)
							{
								ReachedFinalRepeat.Invoke(this);
							}
						}
					}
					else
					{
						break;
					}
				}
				else
				{
					// Same steps as the X branch, applied to the y coordinate.
					if (!useGlobalPosition)
					{
						firstElem.localPosition += new Vector3(0, moveSpeed / (1/Time.deltaTime), 0);
					}
					else
					{
						firstElem.position += new Vector3(0, moveSpeed / (1/Time.deltaTime), 0);
					}

					if ((numberOfSingleRepeats == -1 || m_NumRepeats <= numberOfSingleRepeats) && (minimumValue - ((useGlobalPosition) ? firstElem.position.y : firstElem.localPosition.y) > 0))
					{
						if (randomizeDistance)
						{
							distanceBetweenObjects = Random.Range(m_MinDistanceBetweenObjects, m_MinDistanceBetweenObjects * 2);
						}

						if (randomizeOrder)
						{
							m_WasRandomized = false;
						}

						Transform wrapped = (Transform)cachedObjectQueue.Dequeue();

						if (!useGlobalPosition)
						{
							wrapped.localPosition += new Vector3(0, distanceBetweenObjects * objectsToTile.Length, 0);
						}
						else
						{
							wrapped.position += new Vector3(0, distanceBetweenObjects * objectsToTile.Length, 0);
						}

						cachedObjectQueue.Enqueue(wrapped);
						m_NumRepeats++;
						if (Repeated != null)
						{
							Repeated.Invoke(this);
						}

						if (numberOfSingleRepeats != -1 && m_NumRepeats > numberOfSingleRepeats)
						{
							if (ReachedFinalRepeat != null)
							{
								ReachedFinalRepeat.Invoke(this);
							}
						}
					}
					else
					{
						break;
					}
				}
			}

			// A wrap in the loop's last pass changes the queue, so the front is read again.
			queueEnumerator = cachedObjectQueue.GetEnumerator();
			queueEnumerator.MoveNext();
			firstElem = (Transform)queueEnumerator.Current;

			// This relies on objectsToTile not being empty.
			if (randomizeOrder)
			{
				if (!m_WasRandomized)
				{
					if (repeatAxis == RepeatAxis.X)
					{
						// The reshuffle happens once the front passes below randomizeMinValue
						// after a wrap.
						float frontPosition = (useGlobalPosition) ? firstElem.position.x : firstElem.localPosition.x;
						if (frontPosition < randomizeMinValue)
						{
							m_WasRandomized = true;

							// The front is set aside so it keeps its place and position; only the
							// objects behind it are shuffled.
							Transform tempToSkip = (Transform)cachedObjectQueue.Dequeue();
							Transform[] tempArray = new Transform[cachedObjectQueue.Count];

							for (int i = 0; i < tempArray.Length; ++i)
							{
								tempArray[i] = (Transform)cachedObjectQueue.Dequeue();
							}

							// Shuffle temp array.
							for (int i = tempArray.Length; i > 1; i--) 
							{
								// Random.Range with int arguments excludes the upper bound, so
								// each step swaps position i-1 with a random one from 0 to i-1, a
								// Fisher–Yates shuffle.
								int rnd = Random.Range(0, i);
								Transform temp = tempArray[rnd];
								tempArray[rnd] = tempArray[i - 1];
								tempArray[i - 1] = temp;
							}

							// The front is queued first so it stays the anchor.
							cachedObjectQueue.Enqueue(tempToSkip);
							for (int i = 0; i < tempArray.Length; ++i)
							{
								cachedObjectQueue.Enqueue(tempArray[i]);
							}

							if (!useGlobalPosition)
							{
								tempArray[0].localPosition = new Vector3(frontPosition + distanceBetweenObjects, tempArray[0].localPosition.y, tempArray[0].localPosition.z);
							}
							else
							{
								tempArray[0].position = new Vector3(frontPosition + distanceBetweenObjects, tempArray[0].position.y, tempArray[0].position.z);
							}

							queueEnumerator = cachedObjectQueue.GetEnumerator();
							queueEnumerator.MoveNext();
							firstElem = (Transform)queueEnumerator.Current;
						}
					}
					else
					{
						// Same reshuffle as the X branch, on the y coordinate.
						float frontPosition = (useGlobalPosition) ? firstElem.position.y : firstElem.localPosition.y;
						if (frontPosition < randomizeMinValue)
						{
							m_WasRandomized = true;

							Transform tempToSkip = (Transform)cachedObjectQueue.Dequeue();
							Transform[] tempArray = new Transform[cachedObjectQueue.Count];

							for (int i = 0; i < tempArray.Length; ++i)
							{
								tempArray[i] = (Transform)cachedObjectQueue.Dequeue();
							}

							// Shuffle temp array.
							for (int i = tempArray.Length; i > 1; i--) 
							{
								int rnd = Random.Range(0, i);
								Transform temp = tempArray[rnd];
								tempArray[rnd] = tempArray[i - 1];
								tempArray[i - 1] = temp;
							}

							cachedObjectQueue.Enqueue(tempToSkip);
							for (int i = 0; i < tempArray.Length; ++i)
							{
								cachedObjectQueue.Enqueue(tempArray[i]);
							}

							if (!useGlobalPosition)
							{
								tempArray[0].localPosition = new Vector3(tempArray[0].localPosition.x, frontPosition + distanceBetweenObjects, tempArray[0].localPosition.z);
							}
							else
							{
								tempArray[0].position = new Vector3(tempArray[0].position.x, frontPosition + distanceBetweenObjects, tempArray[0].position.z);
							}

							queueEnumerator = cachedObjectQueue.GetEnumerator();
							queueEnumerator.MoveNext();
							firstElem = (Transform)queueEnumerator.Current;
						}
					}
				}
			}

			// Places every object after the front at the front's coordinate plus spacing × index,
			// so only the front's movement is accumulated and the rest follow it.
			int tempIndex = 1;
			while (queueEnumerator.MoveNext() == true)
			{
				Transform TransformToUse = (Transform)queueEnumerator.Current;
				if (repeatAxis == RepeatAxis.X)
				{
					if (!useGlobalPosition)
					{
						TransformToUse.localPosition = new Vector3(firstElem.localPosition.x + (distanceBetweenObjects * tempIndex), TransformToUse.localPosition.y, TransformToUse.localPosition.z);
					}
					else
					{
						TransformToUse.position = new Vector3(firstElem.position.x + (distanceBetweenObjects * tempIndex), TransformToUse.position.y, TransformToUse.position.z);
					}
				}
				else
				{
					if (!useGlobalPosition)
					{
						TransformToUse.localPosition = new Vector3(TransformToUse.localPosition.x, firstElem.localPosition.y + (distanceBetweenObjects * tempIndex), TransformToUse.localPosition.z);
					}
					else
					{
						TransformToUse.position = new Vector3(TransformToUse.position.x, firstElem.position.y + (distanceBetweenObjects * tempIndex), TransformToUse.position.z);
					}
				}

				tempIndex++;

				// This completion check runs for limited repeats only. tempIndex equals the object
				// count just after the last object is placed, so the test looks at the back of the
				// queue.
				if (numberOfSingleRepeats != -1)
				{
					if (tempIndex == objectsToTile.Length)
					{
						// Once no wraps remain, the strip is finished when even its last object
						// has fallen below minimumValue.
						if (m_NumRepeats > numberOfSingleRepeats)
						{
							if (!useGlobalPosition)
							{
								if (((repeatAxis == RepeatAxis.X) && (minimumValue - TransformToUse.localPosition.x > 0)) || ((repeatAxis == RepeatAxis.Y) && (minimumValue - TransformToUse.localPosition.y > 0)))
								{
									enabled = false;
									if (RepeatorCompleted != null)
									{
										RepeatorCompleted.Invoke(this);
									}
								}
							}
							else
							{
								if (((repeatAxis == RepeatAxis.X) && (minimumValue - TransformToUse.position.x > 0)) || ((repeatAxis == RepeatAxis.Y) && (minimumValue - TransformToUse.position.y > 0)))
								{
									enabled = false;
									if (RepeatorCompleted != null)
									{
										RepeatorCompleted.Invoke(this);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stops movement, wrapping and relayout; the speed increase in Update still accumulates.
	/// </summary>
	public void Pause()
	{
		m_IsPaused = true;
	}

	public void Resume()
	{
		m_IsPaused = false;
	}

	#region Properties
	public Transform cachedTransform
	{
		get
		{
			if(m_Transform == null)
			{
				m_Transform = transform;
			}
			return m_Transform;
		}
	}

	/// <summary>
	/// Current anchor at the head of the queue.
	/// </summary>
	public Transform firstTransform
	{
		get
		{
			return (Transform)cachedObjectQueue.Peek();
		}
	}

	public Transform secondTransform
	{
		get
		{
			IEnumerator queueEnumerator = cachedObjectQueue.GetEnumerator();
			queueEnumerator.MoveNext();
			queueEnumerator.MoveNext();
			return (Transform)queueEnumerator.Current;
		}
	}

	/// <summary>
	/// Walks the whole queue to its tail; the result is null if the queue is empty.
	/// </summary>
	public Transform lastTransform
	{
		get
		{
			IEnumerator queueEnumerator = cachedObjectQueue.GetEnumerator();
			Transform lastObject = null;
			while (queueEnumerator.MoveNext() == true)
			{
				lastObject = (Transform)queueEnumerator.Current;
			}

			return lastObject;
		}
	}

	/// <summary>
	/// Built on first access in objectsToTile order; later changes to objectsToTile are not picked
	/// up.
	/// </summary>
	public Queue cachedObjectQueue
	{
		get 
		{
			if (m_ObjectQueue == null)
			{
				m_ObjectQueue = new Queue();
				for (int i = 0; i < objectsToTile.Length; ++i)
				{
					m_ObjectQueue.Enqueue(objectsToTile[i]);
				}
			}
			return m_ObjectQueue;
		}
	}

	/// <summary>
	/// Local positions at first access; nothing reads them except the check in SetupRepeater.
	/// </summary>
	public Vector3[] cachedStartLocations
	{
		get
		{
			if (m_StartLocations == null)
			{
				m_StartLocations = new Vector3[objectsToTile.Length];
				for (int i = 0; i < objectsToTile.Length; ++i)
				{
					m_StartLocations[i] = objectsToTile[i].localPosition;
				}
			}
			return m_StartLocations;
		}
	}
	#endregion
}
