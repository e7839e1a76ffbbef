using System;
using UnityEngine;

public abstract class OscillatingState<T> : State<T> where T : BaseEntity
{
    //restart the oscillation
    public void RestartOscillation(T owner)
    {
        //set up the oscillating movement
        owner.oscillatingMoveUp = UnityEngine.Random.Range(0, 2) == 0 ? true : false;
        owner.oscillatingVelocity = 2f;
        owner.oscillatingMoveSpeed = 0.5f;
        // The sign of the max speed follows the direction (see Oscillation).
        owner.oscillatingMaxMoveSpeed = owner.oscillatingMoveUp ? 1f : -1f;
        owner.oscillatingHeightPercentage = 0.5f;
        // Cleared so Oscillation caches the transform again on its next call.
        owner.oscillatingTransform = null;
    }

    public void Oscillation(T owner)
    {
        //cache the transform if not already available
        if (!owner.oscillatingTransform)
        {
            owner.oscillatingTransform = owner.transform;
        }

        //calculate the movement speed
        if (owner.oscillatingMoveUp)
        {
            owner.oscillatingMoveSpeed += owner.oscillatingVelocity * Time.deltaTime;
            owner.oscillatingMoveSpeed = owner.oscillatingMoveSpeed > owner.oscillatingMaxMoveSpeed ? owner.oscillatingMaxMoveSpeed : owner.oscillatingMoveSpeed;
        }
        else
        {
            owner.oscillatingMoveSpeed -= owner.oscillatingVelocity * Time.deltaTime;
            // When moving down the max is negative, so this keeps speed from dropping below it; at
            // -1 a speed of -1.2 becomes -1.
            owner.oscillatingMoveSpeed = owner.oscillatingMoveSpeed < owner.oscillatingMaxMoveSpeed ? owner.oscillatingMaxMoveSpeed : owner.oscillatingMoveSpeed;
        }

        //adjust the height of the lerp
        float previousOffset = Mathf.Lerp(-1f, 1f, owner.oscillatingHeightPercentage);
        owner.oscillatingHeightPercentage += owner.oscillatingMoveSpeed * Time.deltaTime;

        //set the position: moved by the change of offset, so it keeps to the offset from its middle height
        owner.oscillatingTransform.position += new Vector3(0f, Mathf.Lerp(-1f, 1f, owner.oscillatingHeightPercentage) - previousOffset);

        //switch directions
        if (owner.oscillatingMoveUp && owner.oscillatingHeightPercentage >= 1f)
        {
            owner.oscillatingMoveUp = false;
            // The sign of the max speed follows the direction so both clamps above use one field.
            owner.oscillatingMaxMoveSpeed = -owner.oscillatingMaxMoveSpeed;
        }
        else if (!owner.oscillatingMoveUp && owner.oscillatingHeightPercentage <= 0f)
        {
            owner.oscillatingMoveUp = true;
            owner.oscillatingMaxMoveSpeed = -owner.oscillatingMaxMoveSpeed;
        }
    }
}
