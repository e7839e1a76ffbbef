using System;
using UnityEngine;

public abstract class OscillatingState<T> : State<T> where T : BaseEntity
{
    //restart the oscillation
    public void RestartOscillation(T objectType)
    {
        //set up the oscillating movement
        objectType.oscillatingMoveUp = UnityEngine.Random.Range(0, 2) == 0 ? true : false;
        objectType.oscillatingVelocity = 2f;
        objectType.oscillatingMoveSpeed = 0.5f;
        // The sign of the max speed follows the direction (see Oscillation).
        objectType.oscillatingMaxMoveSpeed = objectType.oscillatingMoveUp ? 1f : -1f;
        objectType.oscillatingHeightPercentage = 0.5f;
        // Cleared so Oscillation caches the transform again on its next call.
        objectType.oscillatingTransform = null;
    }

    public void Oscillation(T objectType)
    {
        //cache the transform if not already available
        if (!objectType.oscillatingTransform)
        {
            objectType.oscillatingTransform = objectType.transform;
        }

        //calculate the movement speed
        if (objectType.oscillatingMoveUp)
        {
            objectType.oscillatingMoveSpeed += objectType.oscillatingVelocity * Time.deltaTime;
            objectType.oscillatingMoveSpeed = objectType.oscillatingMoveSpeed > objectType.oscillatingMaxMoveSpeed ? objectType.oscillatingMaxMoveSpeed : objectType.oscillatingMoveSpeed;
        }
        else
        {
            objectType.oscillatingMoveSpeed -= objectType.oscillatingVelocity * Time.deltaTime;
            // When moving down the max is negative, so this keeps speed from dropping below it; at
            // -1 a speed of -1.2 becomes -1.
            objectType.oscillatingMoveSpeed = objectType.oscillatingMoveSpeed < objectType.oscillatingMaxMoveSpeed ? objectType.oscillatingMaxMoveSpeed : objectType.oscillatingMoveSpeed;
        }

        //adjust the height of the lerp
        float previousOffset = Mathf.Lerp(-1f, 1f, objectType.oscillatingHeightPercentage);
        objectType.oscillatingHeightPercentage += objectType.oscillatingMoveSpeed * Time.deltaTime;

        //set the position: moved by the change of offset, so it keeps to the offset from its middle height
        objectType.oscillatingTransform.position += new Vector3(0f, Mathf.Lerp(-1f, 1f, objectType.oscillatingHeightPercentage) - previousOffset);

        //switch directions
        if (objectType.oscillatingMoveUp && objectType.oscillatingHeightPercentage >= 1f)
        {
            objectType.oscillatingMoveUp = false;
            // The sign of the max speed follows the direction so both clamps above use one field.
            objectType.oscillatingMaxMoveSpeed = -objectType.oscillatingMaxMoveSpeed;
        }
        else if (!objectType.oscillatingMoveUp && objectType.oscillatingHeightPercentage <= 0f)
        {
            objectType.oscillatingMoveUp = true;
            objectType.oscillatingMaxMoveSpeed = -objectType.oscillatingMaxMoveSpeed;
        }
    }
}
