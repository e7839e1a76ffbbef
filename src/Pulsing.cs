/*
 * Fades the alpha of the sibling tk2dGuiElement's gradient up and then down, one second each way,
 * while keeping its RGB. The element is looked up once through cachedGUIElement and then reused.
 * The renderer's enabled flag is checked only between full cycles, so a cycle that has started
 * runs to its end.
 */
using UnityEngine;
using System.Collections;

public class Pulsing : MonoBehaviour
{
	tk2dGuiElement m_GUIElement;
	
    void Start()
    {
        StartCoroutine(coPulse());
    }

    IEnumerator coPulse()
    {
        float t = 0.0f;
        float duration = 1.0f;

        while(cachedGUIElement.cachedRenderer.enabled)
        {
            t = 0.0f;
            while(t < duration)
            {
                t += Time.deltaTime;

                // Clamping makes each phase's last frame pass exactly 1 to Ease. For example, t
                // 0.98 plus a delta of 0.05 becomes 1.0, so the phase lands on its end value.
                if( t >= duration)
                {
                    t = duration;
                }

                float val = tk2dEasing.Ease(0.0f, 0.3f, t/duration);
                if(cachedGUIElement.cachedGradient)
                {
                    cachedGUIElement.cachedGradient.color = new Color(cachedGUIElement.cachedGradient.color.r, cachedGUIElement.cachedGradient.color.g, cachedGUIElement.cachedGradient.color.b,  val);
                }
                // Waits one frame so t advances by frame time.
                yield return 0;
            }

            t = 0.0f;
            while(t < duration)
            {
                t += Time.deltaTime;

                if( t >= duration)
                {
                    t = duration;
                }

                float val = tk2dEasing.Ease(0.3f, 0.0f, t/duration);
                if(cachedGUIElement.cachedGradient)
                {
                    cachedGUIElement.cachedGradient.color = new Color(cachedGUIElement.cachedGradient.color.r, cachedGUIElement.cachedGradient.color.g, cachedGUIElement.cachedGradient.color.b,  val);
                }
                yield return 0;
            }
        }
    }

	public tk2dGuiElement cachedGUIElement
	{
		get
		{
			if (m_GUIElement == null)
			{
				m_GUIElement = transform.GetComponent<tk2dGuiElement>();
			}
			return m_GUIElement;
		}
	}
}
