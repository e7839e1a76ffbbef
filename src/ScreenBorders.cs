/*
 * Sizes and places four coloured bars, found as children named BorderLeft, BorderRight,
 * BorderBottom and BorderTop, so that they fill the view of the parent's orthographic camera
 * outside a central width of twice maxScreenWidth, with the top and bottom bars along the view's
 * upper and lower edges. Widths come from orthographicSize, which is half the view height. Start
 * lays the bars out once, in the editor too, and in play hides them and disables this component
 * when the aspect is below 1.5. Update repeats the layout each frame in play and shows or hides
 * the bars as the aspect crosses 1.5.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenBorders : MonoBehaviour {

	private Transform m_Transform;
	private Camera m_Camera;

	private FourVertexGradient m_BorderLeft;
	private FourVertexGradient m_BorderRight;
	private FourVertexGradient m_BorderBottom;
	private FourVertexGradient m_BorderTop;

	/// <summary>
	/// Half the width left clear between the side bars. Zero means it is set on first layout to
	/// floor(1.5 × orthographicSize), which is about half the view width at an aspect of 1.5, so by
	/// default the side bars shrink to nothing there.
	/// </summary>
	public int maxScreenWidth = 0;
	
	private float m_CamHeight = 0f;
	
	/// <summary>
	/// Takes the maxScreenWidth of the first instance to lay out, and this class never changes it
	/// again.
	/// </summary>
	public static int s_MaxScreenWidth = 0;
	
	void Start ()
	{
		if (cachedCamera != null && cachedCamera.enabled)
		{
			m_CamHeight = cachedCamera.orthographicSize;
			
			if (maxScreenWidth == 0)
				maxScreenWidth = Mathf.FloorToInt(m_CamHeight * 1.5f);
			
			if (s_MaxScreenWidth == 0)
			{
				s_MaxScreenWidth = maxScreenWidth;	
			}
			
			// Below 1.5 in play, the bars are hidden and the component disabled so Update stops;
			// in the editor the renderers are left as they are and layout goes on.
			if (cachedCamera.aspect < 1.5f)
			{
				if (Application.isPlaying)
				{
					cachedBorderLeft.cachedRenderer.enabled = false;
					cachedBorderRight.cachedRenderer.enabled = false;
					cachedBorderBottom.cachedRenderer.enabled = false;
					cachedBorderTop.cachedRenderer.enabled = false;
					
					enabled = false;
					return;
				}
				
			} else {
				cachedBorderLeft.cachedRenderer.enabled = true;
				cachedBorderRight.cachedRenderer.enabled = true;
				cachedBorderBottom.cachedRenderer.enabled = true;
				cachedBorderTop.cachedRenderer.enabled = true;
				
				enabled = true;
			}
			
			// Example: orthographicSize 10, aspect 2, maxScreenWidth 15. Half the view width is
			// 20, so the left x scale is -(20 - 15) = -5 and the right 5, both 10 high. Positions
			// are -5 - 15 = -20 and 5 + 15 = 20; with the quad's default scale of 1 its vertices
			// sit at ±1, so the left bar spans -25 to -15 and the right 15 to 25 in the parent's
			// units.
			cachedBorderLeft.cachedTransform.localScale = new Vector3((m_CamHeight * cachedCamera.aspect - maxScreenWidth) * -1f, m_CamHeight, 1f);
			cachedBorderRight.cachedTransform.localScale = new Vector3(cachedBorderLeft.cachedTransform.localScale.x * -1f , m_CamHeight, 1f);
			
			cachedBorderLeft.cachedTransform.localPosition = new Vector3(cachedBorderLeft.cachedTransform.localScale.x - maxScreenWidth, cachedTransform.localPosition.y ,10f);
			cachedBorderRight.cachedTransform.localPosition = new Vector3(cachedBorderRight.cachedTransform.localScale.x + maxScreenWidth, cachedTransform.localPosition.y ,10f);
			
			// In the same example, the top and bottom bars get x scale -5 - 15 = -20 and y scale
			// -5, and are centred at y -10 and 10.
			cachedBorderBottom.cachedTransform.localScale = new Vector3(cachedBorderLeft.cachedTransform.localScale.x - maxScreenWidth, (m_CamHeight * cachedCamera.aspect - maxScreenWidth) * -1f, 1f);
			cachedBorderTop.cachedTransform.localScale = new Vector3(cachedBorderLeft.cachedTransform.localScale.x - maxScreenWidth, (m_CamHeight * cachedCamera.aspect - maxScreenWidth) * -1f, 1f);
			
			cachedBorderBottom.cachedTransform.localPosition = new Vector3(0f, -m_CamHeight, 10f);
			cachedBorderTop.cachedTransform.localPosition = new Vector3(0f, m_CamHeight, 10f);
		}
	}
	
	/// <summary>
	/// Only acts in play; in the editor the layout from Start stands.
	/// </summary>
	void Update ()
	{	

		
		// A disabled camera leaves the borders as they are.
		if (cachedCamera != null && !cachedCamera.enabled) return;
		
		if (cachedCamera.enabled && Application.isPlaying)
		{
			// orthographicSize is read once, so later changes to it aren't picked up while
			// m_CamHeight is nonzero.
			if (m_CamHeight == 0f) 
			{
				m_CamHeight = cachedCamera.orthographicSize;
			}
			if (maxScreenWidth == 0)
				maxScreenWidth = Mathf.FloorToInt(m_CamHeight * 1.5f);
			
			if (s_MaxScreenWidth == 0)
			{
				s_MaxScreenWidth = maxScreenWidth;	
			}
			
			// The layout matches Start's. Renderers are shown above 1.5 and hidden below it; an
			// aspect of exactly 1.5 changes neither.
			cachedBorderLeft.cachedTransform.localScale = new Vector3((m_CamHeight * cachedCamera.aspect - maxScreenWidth) * -1f, m_CamHeight, 1f);
			cachedBorderRight.cachedTransform.localScale = new Vector3(cachedBorderLeft.cachedTransform.localScale.x * -1f , m_CamHeight, 1f);
			
			cachedBorderLeft.cachedTransform.localPosition = new Vector3(cachedBorderLeft.cachedTransform.localScale.x - maxScreenWidth, cachedTransform.localPosition.y ,10f);
			cachedBorderRight.cachedTransform.localPosition = new Vector3(cachedBorderRight.cachedTransform.localScale.x + maxScreenWidth, cachedTransform.localPosition.y ,10f);
			
			// Start has already disabled this component in play when the aspect was below 1.5; a
			// window resized below it later hides the bars here, as Start does, until it widens again.
			if (cachedCamera.aspect > 1.5f)
			{
				cachedBorderLeft.cachedRenderer.enabled = true;
				cachedBorderRight.cachedRenderer.enabled = true;		
				cachedBorderBottom.cachedRenderer.enabled = true;
				cachedBorderTop.cachedRenderer.enabled = true;
			}
			else if (cachedCamera.aspect < 1.5f)
			{
				cachedBorderLeft.cachedRenderer.enabled = false;
				cachedBorderRight.cachedRenderer.enabled = false;
				cachedBorderBottom.cachedRenderer.enabled = false;
				cachedBorderTop.cachedRenderer.enabled = false;
			}
			
			cachedBorderBottom.cachedTransform.localScale = new Vector3(cachedBorderLeft.cachedTransform.localScale.x - maxScreenWidth, (m_CamHeight * cachedCamera.aspect - maxScreenWidth) * -1f, 1f);
			cachedBorderTop.cachedTransform.localScale = new Vector3(cachedBorderLeft.cachedTransform.localScale.x - maxScreenWidth, (m_CamHeight * cachedCamera.aspect - maxScreenWidth) * -1f, 1f);
			
			cachedBorderBottom.cachedTransform.localPosition = new Vector3(0f, -m_CamHeight, 10f);
			cachedBorderTop.cachedTransform.localPosition = new Vector3(0f, m_CamHeight, 10f);
		}
	}
	
    public Transform cachedTransform{
		get{
			if(m_Transform == null){
				m_Transform = transform;	
			}
			return m_Transform;
		}
    }
	
    /// <summary>
    /// Uses the Camera component on the parent, so this object needs a parent; a lookup that finds
    /// nothing leaves the field null and is retried on the next access.
    /// </summary>
    public Camera cachedCamera{
		get{
			if(m_Camera == null){
				m_Camera = cachedTransform.parent.camera;	
			}
			return m_Camera;
		}
    }
	
    /// <summary>
    /// Each border getter finds its child by name once and caches the component, so each named
    /// child must exist under this object.
    /// </summary>
    public FourVertexGradient cachedBorderLeft{
		get{
			if(m_BorderLeft == null){
				m_BorderLeft = cachedTransform.FindChild("BorderLeft").GetComponent<FourVertexGradient>();	
			}
			return m_BorderLeft;
		}
    }
	
    public FourVertexGradient cachedBorderRight{
		get{
			if(m_BorderRight == null){
				m_BorderRight = cachedTransform.FindChild("BorderRight").GetComponent<FourVertexGradient>();	
			}
			return m_BorderRight;
		}
    }
	
    public FourVertexGradient cachedBorderBottom{
		get{
			if(m_BorderBottom == null){
				m_BorderBottom = cachedTransform.FindChild("BorderBottom").GetComponent<FourVertexGradient>();	
			}
			return m_BorderBottom;
		}
    }
	
    public FourVertexGradient cachedBorderTop{
		get{
			if(m_BorderTop == null){
				m_BorderTop = cachedTransform.FindChild("BorderTop").GetComponent<FourVertexGradient>();	
			}
			return m_BorderTop;
		}
    }
}
