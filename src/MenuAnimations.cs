/*
 * Animates a tk2d GUI element's position or alpha with coroutines picked by name. The
 * MenuAnimationType value's ToString result is passed to StartCoroutine and StopCoroutine, so each
 * enum member in use must match one of the coroutine method names below. Animation starts when the
 * renderer becomes visible and stops when it becomes invisible, unless ManualStart has set
 * isManual; after that only ManualStart and ManualStop drive it. Every coroutine loops while
 * animate is true, and both stop paths restore the position captured at start and set alpha back
 * to colToStart.
 */
using UnityEngine;
using System.Collections;

public class MenuAnimations : MonoBehaviour
{
	private Transform m_Transform;
	private tk2dGuiElement m_TK2DGUIElement;
	/// <summary>
	/// Length in seconds of one easing leg; the plain movement coroutines run two legs per cycle.
	/// At zero or less, every coroutine except FineFlicker skips its animation loop.
	/// </summary>
	public float totalAnimationDuration = 1f;
	/// <summary>
	/// Axis value, y or x depending on the coroutine, that movement starts from and returns to; it
	/// is read once when a movement coroutine starts.
	/// </summary>
	public float startPos;
	public float valToMoveTo;
	/// <summary>
	/// Alpha at the start of each fade leg and the alpha restored on stop. Fade, FineFlicker and
	/// the WithFade coroutines overwrite it with the sprite's current alpha when they start.
	/// </summary>
	public float colToStart = 1f;
	public float colToEnd;
	public MenuAnimationType animationType;
	public bool animate;
	/// <summary>
	/// Once ManualStart sets this it stays true, so the visibility callbacks ignore this component
	/// from then on.
	/// </summary>
	public bool isManual;
	/// <summary>
	/// When set, the sprite renderer's material is replaced by overlayEffect before animating;
	/// neither stop path puts the old material back.
	/// </summary>
	public bool changeToOverlay;
	public Material overlayEffect;

	/// <summary>
	/// Local position captured when animation starts and written back when it stops.
	/// </summary>
	private Vector3 originalPos;

	public void ManualStart()
	{
		if (changeToOverlay)
		{
			cachedTK2DGUIElement.cachedSprite.cachedRenderer.material = overlayEffect;
		}

		isManual = true;
		// The renderer is enabled so a manually started element shows even if it was hidden; the
		// visibility callbacks are bypassed because isManual is set.
		cachedTK2DGUIElement.cachedRenderer.enabled = true;

		// Captured before the coroutine starts so ManualStop can put the element back.
		originalPos = cachedTransform.localPosition;
		animate = true;
		// StartCoroutine with a string finds the method by name, which is also what lets
		// StopCoroutine with the same string end it.
		StartCoroutine(animationType.ToString());
	}

	public void ManualStop()
	{
		// The coroutine is stopped before position and alpha are reset, so no later frame of it
		// overwrites them.
		StopCoroutine(animationType.ToString());
		animate = false;
		cachedTransform.localPosition = originalPos;
		// Only alpha is reset; red, green and blue keep the sprite's current values.
		cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, colToStart);
	}

	/// <summary>
	/// Unity calls this when the renderer becomes visible to a camera; in manual mode it does
	/// nothing.
	/// </summary>
	private void OnBecameVisible()
	{
		if (!isManual)
		{
			if (changeToOverlay)
			{
				cachedTK2DGUIElement.cachedSprite.cachedRenderer.material = overlayEffect;
			}

			animate = true;
			originalPos = cachedTransform.localPosition;
			StartCoroutine(animationType.ToString());
		}
	}

	private void OnBecameInvisible()
	{
		if (!isManual)
		{
			// Mirrors ManualStop for the automatic mode.
			StopCoroutine(animationType.ToString());
			animate = false;
			cachedTransform.localPosition = originalPos;
			cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, colToStart);
		}
	}

	/// <summary>
	/// Repeats a single fade leg from colToStart to colToEnd, so alpha restarts near the start
	/// value at each cycle. Example: a duration of 1 and a deltaTime of 0.4 give fractions 0.4, 0.8
	/// and then 1.0 after clamping, three frames per leg.
	/// </summary>
	IEnumerator ContinuousFlicker()
	{
		float t = 0;

		while(animate == true && totalAnimationDuration > 0)
		{
			t = 0;
			while (t < totalAnimationDuration)
			{
				// t is clamped to the duration so the last frame lands exactly on the end value; with a
				// duration of zero or less the outer loop does not run, so nothing animates.
				t += Time.deltaTime;
				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}
				var val = tk2dEasing.Ease(colToStart, colToEnd, t / totalAnimationDuration);
				cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, val);
				// Yielding 0 waits one frame, so t advances by each frame's deltaTime.
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Ping-pongs localPosition.y from startPos to valToMoveTo and back in each cycle, leaving x
	/// and z as they are.
	/// </summary>
	IEnumerator VerticalMovement()
	{
		float t = 0;
		var valToStart = startPos;

		while (animate == true && totalAnimationDuration > 0)
		{
			t = 0;
			while (t < totalAnimationDuration)
			{
				t += Time.deltaTime;
				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}
				var val = tk2dEasing.Ease(valToStart, valToMoveTo, t / totalAnimationDuration);
				cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, val, cachedTransform.localPosition.z);
				yield return 0;
			}

			// The second leg runs the same easing with the ends swapped, returning to startPos.
			t = 0;
			while (t < totalAnimationDuration)
			{
				t += Time.deltaTime;
				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}
				var val = tk2dEasing.Ease(valToMoveTo, valToStart, t / totalAnimationDuration);
				cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, val, cachedTransform.localPosition.z);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Same two-leg cycle as VerticalMovement, applied to localPosition.x.
	/// </summary>
	IEnumerator HorizontalMovement()
	{
		float t = 0;
		var valToStart = startPos;

		while (animate == true && totalAnimationDuration > 0)
		{
			t = 0;
			while (t < totalAnimationDuration)
			{
				t += Time.deltaTime;
				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}
				var val = tk2dEasing.Ease(valToStart, valToMoveTo, t / totalAnimationDuration);
				cachedTransform.localPosition = new Vector3(val, cachedTransform.localPosition.y, cachedTransform.localPosition.z);
				yield return 0;
			}

			t = 0;
			while (t < totalAnimationDuration)
			{
				t += Time.deltaTime;
				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}
				var val = tk2dEasing.Ease(valToMoveTo, valToStart, t / totalAnimationDuration);
				cachedTransform.localPosition = new Vector3(val, cachedTransform.localPosition.y, cachedTransform.localPosition.z);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Moves y and fades alpha together in a single leg per cycle, so both restart from their start
	/// values each cycle instead of travelling back.
	/// </summary>
	IEnumerator VerticalMovementWithFade()
	{
		float t = 0;
		var valToStart = startPos;
		// Captured from the sprite so the fade begins at its current alpha; the stop handlers then
		// restore this value.
		colToStart = cachedTK2DGUIElement.cachedSprite.color.a;

		while (animate == true && totalAnimationDuration > 0)
		{
			t = 0;
			while (t < totalAnimationDuration)
			{
				t += Time.deltaTime;
				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}
				var val = tk2dEasing.Ease(valToStart, valToMoveTo, t / totalAnimationDuration);
				var alpha = tk2dEasing.Ease(colToStart, colToEnd, t / totalAnimationDuration);
				cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, val, cachedTransform.localPosition.z);
				cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, alpha);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Horizontal counterpart of VerticalMovementWithFade, changing x instead of y.
	/// </summary>
	IEnumerator HorizontalMovementWithFade()
	{
		float t = 0;
		var valToStart = startPos;
		colToStart = cachedTK2DGUIElement.cachedSprite.color.a;

		while (animate == true && totalAnimationDuration > 0)
		{
			t = 0;
			while (t < totalAnimationDuration)
			{
				t += Time.deltaTime;
				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}
				var val = tk2dEasing.Ease(valToStart, valToMoveTo, t / totalAnimationDuration);
				var alpha = tk2dEasing.Ease(colToStart, colToEnd, t / totalAnimationDuration);
				cachedTransform.localPosition = new Vector3(val, cachedTransform.localPosition.y, cachedTransform.localPosition.z);
				cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, alpha);
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Runs two fade legs, waits one second, and repeats while animate stays true.
	/// </summary>
	IEnumerator FineFlicker()
	{
		float t = 0;
		originalPos = cachedTransform.localPosition;
		colToStart = cachedTK2DGUIElement.cachedSprite.color.a;
	
		int index = 0;
		// There is no duration check here: at zero or less the inner loop is skipped, index still
		// reaches 2, and the one-second wait keeps the loop from spinning within one frame.
		while (animate == true)
		{
			if (index < 2)
			{
				t = 0;
				while (t < totalAnimationDuration)
				{
					t += Time.deltaTime;
					if (t >= totalAnimationDuration)
					{
						t = totalAnimationDuration;
					}
					var alpha = tk2dEasing.Ease(colToStart, colToEnd, t / totalAnimationDuration);
					cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, alpha);
					yield return 0;
				}
				index++;
			}
			else
			{
				yield return new WaitForSeconds(1f);
				index = 0;
			}
		}

		// Reached only if the loop ends; it puts the starting alpha back.
		cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, colToStart);
	}

	/// <summary>
	/// Works on either a sprite or a text mesh, preferring the sprite when both exist; for text,
	/// colToStart keeps its inspector value because only a sprite's alpha is captured.
	/// </summary>
	IEnumerator Fade()
	{
		float t = 0;

		// A Unity object tested as a bool is false when it is missing or destroyed.
		if (cachedTK2DGUIElement.cachedSprite)
		{
			colToStart = cachedTK2DGUIElement.cachedSprite.color.a;
		}

		while (animate == true && totalAnimationDuration > 0)
		{
			t = 0;
			while (t < totalAnimationDuration)
			{
				t += Time.deltaTime;

				if (t >= totalAnimationDuration)
				{
					t = totalAnimationDuration;
				}

				var val = tk2dEasing.Ease(colToStart, colToEnd, t / totalAnimationDuration);

				if (cachedTK2DGUIElement.cachedSprite)
				{
					cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, val);
				}
				else if (cachedTK2DGUIElement.cachedText)
				{
					cachedTK2DGUIElement.cachedText.color = new Color(cachedTK2DGUIElement.cachedText.color.r, cachedTK2DGUIElement.cachedText.color.g, cachedTK2DGUIElement.cachedText.color.b, val);
					cachedTK2DGUIElement.cachedText.Commit();
				}
				
				yield return 0;
			}
		}

		// Runs after the loop ends, including when the duration is zero or less, setting alpha
		// back to colToStart.
		if (cachedTK2DGUIElement.cachedSprite)
		{
			cachedTK2DGUIElement.cachedSprite.color = new Color(cachedTK2DGUIElement.cachedSprite.color.r, cachedTK2DGUIElement.cachedSprite.color.g, cachedTK2DGUIElement.cachedSprite.color.b, colToStart);
		}
		else if (cachedTK2DGUIElement.cachedText)
		{
			cachedTK2DGUIElement.cachedText.color = new Color(cachedTK2DGUIElement.cachedText.color.r, cachedTK2DGUIElement.cachedText.color.g, cachedTK2DGUIElement.cachedText.color.b, colToStart);
		}
	}

	#region Properties
	/// <summary>
	/// Caches the Transform on first access.
	/// </summary>
	public Transform cachedTransform
	{
		get
		{
			if (m_Transform == null)
			{
				m_Transform = transform;
			}
			return m_Transform;
		}
	}

	/// <summary>
	/// Looked up on the same GameObject on first access; if none is found, the cache stays null and
	/// the lookup repeats on every access.
	/// </summary>
	public tk2dGuiElement cachedTK2DGUIElement
	{
		get
		{
			if (m_TK2DGUIElement == null)
			{
				m_TK2DGUIElement = cachedTransform.GetComponent<tk2dGuiElement>();
			}
			return m_TK2DGUIElement;
		}
	}
	#endregion
}
