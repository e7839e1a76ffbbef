/*
 * Draws a flat quad whose four vertices carry colours, giving either one colour or a vertical
 * blend with color1 on the top edge and color2 on the bottom, and can fade those colours over
 * time. Setup, run once from Awake or OnEnable, creates the mesh and calls Build, which fills
 * positions, colours, UVs and triangles and applies a shared material that draws vertex colours
 * with alpha blending. Changing color, color1 or color2 refreshes the colours through
 * UpdateColors, and changing scale moves the vertices through UpdateVertices. The coColour
 * coroutines step color1 and color2 each frame through those same setters, and m_ColourAnimation
 * lets only the newest run go on.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class FourVertexGradient : tk2dGuiElement
{
	/// <summary>
	/// Created on first use by cachedWhiteMaterial and shared by every instance of the class.
	/// </summary>
	static Material s_WhiteMaterial = null;
	
    Mesh mesh = null;
    Vector3[] meshVertices = null;
    Color[] meshColors = null;
	/// <summary>
	/// Holds the per-vertex colours the mesh ends up with after UpdateColorsImpl, one entry for
	/// each of the four vertices.
	/// </summary>
	Color[] colors = null;
	
	/// <summary>
	/// Set by PlayColourAnimation before a run starts and cleared only when the latest run
	/// finishes; a run overtaken by a newer one leaves it set for that newer run.
	/// </summary>
	[HideInInspector]public bool isAnimatingColour = false;
	
    [HideInInspector][SerializeField] protected Color _color1 = Color.white;
    [HideInInspector][SerializeField] protected Color _color2 = Color.white;
	/// <summary>
	/// Half the quad's width, height and depth before transform scaling: SetPositions puts vertices
	/// at plus and minus x and y, and GetBounds doubles it.
	/// </summary>
	[HideInInspector][SerializeField] protected Vector3 _scale = new Vector3(1.0f, 1.0f, 1.0f);
	/// <summary>
	/// When false, every vertex takes color1, and color2 is neither shown nor animated.
	/// </summary>
	[HideInInspector]public bool useGradient = true;
	[HideInInspector]public bool premultipliedAlpha = true;
	
	/// <summary>
	/// Guards Setup so that Awake and OnEnable together create the mesh only once.
	/// </summary>
	bool m_IsSetup = false;
	// Counts the coColour runs started; a run that is no longer the latest ends itself.
	int m_ColourAnimation = 0;

    // Properties
	public static Material cachedWhiteMaterial {
		get {
			if (s_WhiteMaterial == null) {
				// The shader source is compiled at runtime; it binds vertex position and colour,
				// blends with SrcAlpha OneMinusSrcAlpha and turns culling off, so the quad shows
				// from both sides whatever its winding or a negative scale.
				string shaderCode = "Shader \"Premul White Mat\" {SubShader {	Tags {\"Queue\"=\"Transparent\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\" }	LOD 100	Blend SrcAlpha OneMinusSrcAlpha 	Cull Off	BindChannels {		Bind \"Vertex\", vertex		Bind \"Color\", color	}	Pass  { }}}";
				s_WhiteMaterial = new Material(shaderCode);
			}
			return s_WhiteMaterial;
		}
	}
	
    /// <summary>
    /// color is a second name for color1. Each setter returns early when the value is unchanged, so
    /// writing the same colour every frame doesn't rewrite the mesh.
    /// </summary>
    public Color color { get { return _color1; } set { if (value != _color1) { _color1 = value; UpdateColors(); } } }
    public Color color1 { get { return _color1; } set { if (value != _color1) { _color1 = value; UpdateColors(); } } }
    public Color color2 { get { return _color2; } set { if (value != _color2) { _color2 = value; UpdateColors(); } } }
	public Vector3 scale { get { return _scale; } set { if (value != _scale) { _scale = value; UpdateVertices(); } } }
	
	
    void Awake() {
        // A component disabled in the scene skips this, and OnEnable sets it up when it is first
        // enabled.
        if (enabled && !m_IsSetup) Setup();
    }

    void OnEnable() {
        if (!m_IsSetup) Setup();
    }
	
    /// <summary>
    /// The mesh must exist and be assigned before Build, which writes into it.
    /// </summary>
    void Setup() {
        mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;
        m_IsSetup = true;
        Build();
    }
	
    protected void OnDestroy() {
        if (mesh) {
            // The mesh is created in Setup, so it is destroyed here (at once outside play mode,
            // where Destroy isn't allowed).
            if (Application.isPlaying) Destroy(mesh);
            else DestroyImmediate(mesh);
        }
    }
	
    /// <summary>
    /// The triangles 0,1,2 and 1,2,3 split the quad along the diagonal from vertex 1 to vertex 2.
    /// Every UV is the same point, so texture coordinates play no part. UpdateColors runs last and
    /// replaces the colours written just above.
    /// </summary>
    public void Build() {
		meshVertices = new Vector3[4];
		meshColors = new Color[4];
		
        SetPositions(meshVertices);
        SetColors(meshColors);
		
        if (mesh != null) {
            mesh.Clear();
            mesh.vertices = meshVertices;
            mesh.colors = meshColors;
            mesh.uv = new Vector2[]{new Vector2(0,1), new Vector2(0,1), new Vector2(0,1), new Vector2(0,1)};
            mesh.triangles = new int[]{0,1,2,1,2,3};
        }

        UpdateMaterial();    
        UpdateColors();
    }
	
    protected void UpdateGeometry() {
        UpdateGeometryImpl();
    }
	
    protected void UpdateColors() {
        UpdateColorsImpl();
    }

    protected void UpdateVertices() {
        UpdateVerticesImpl();
    }

    protected void UpdateColorsImpl() {

        SetColors(meshColors);
        mesh.colors = meshColors;
		
		Color colour1 = _color1;
		Color colour2 = _color2;
		
		if (colors == null) colors = new Color[4];
		
		// meshColors was assigned above, but the colors array assigned at the end is what the mesh
		// keeps. In gradient mode vertices 0 and 1, which SetPositions puts on the bottom edge,
		// get color2, and 2 and 3 on the top edge get color1.
		if (useGradient)
		{
			if (colors.Length < 4) colors = new Color[4];
			colors[0] = colors[1] = colour2;
			colors[2] = colors[3] = colour1;
		} else {
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = _color1;
			}
		}
		
		mesh.colors = colors;
    }

    /// <summary>
    /// Runs when scale changes; the triangles stay as Build set them, and the bounds are recomputed
    /// for the new size.
    /// </summary>
    protected void UpdateVerticesImpl() {
        SetPositions(meshVertices);
        mesh.vertices = meshVertices;
		
        mesh.uv = new Vector2[]{new Vector2(0,1), new Vector2(0,1), new Vector2(0,1), new Vector2(0,1)};
        mesh.bounds = GetBounds();
    }
	
    protected void UpdateGeometryImpl() {
        // Rebuilds the whole mesh only when it doesn't hold four vertices; an intact quad reaches
        // the else branch, which only logs.
        if (mesh.vertexCount != 4) {
			meshVertices = new Vector3[4];
            meshColors = new Color[4];
            SetPositions(meshVertices);
            SetColors(meshColors);
            mesh.Clear();
            mesh.vertices = meshVertices;
            mesh.colors = meshColors;

            mesh.uv = new Vector2[]{new Vector2(0,1), new Vector2(0,1), new Vector2(0,1), new Vector2(0,1)};
            mesh.bounds = GetBounds();
            mesh.triangles = new int[]{0,1,2,1,2,3};
        } else {
            Debug.LogError("Should never get here");
        }
    }

    protected void UpdateMaterial() {
        // Assigns only when the renderer doesn't already use the shared material.
        if (renderer.sharedMaterial != cachedWhiteMaterial) {
            renderer.material = cachedWhiteMaterial;
        }
    }
	
    protected int GetCurrentVertexCount() {
        return meshVertices.Length;
    }
	
    /// <summary>
    /// With scale (1, 1, 1) and a transform localScale of (3, 2, 1), the box is (6, 4, 2) in size,
    /// with extents (3, 2, 1).
    /// </summary>
    public Bounds GetBounds()
	{
		// Without a transform it returns an empty box at the origin.
		if (cachedTransform == null) {
            return new Bounds(Vector3.zero, Vector3.zero);	
		}
        // The box is centred at the origin, as the quad is, and its size is twice the scaled extent.
        return new Bounds(Vector3.zero,
						  new Vector3( (_scale.x * cachedTransform.localScale.x * 2), 
									   (_scale.y * cachedTransform.localScale.y * 2), 
								       (_scale.z * cachedTransform.localScale.z * 2)));
    }
	
    protected int GetNumVertices() {
		return 3;
    }
	
    protected int GetNumIndices() {
		return 3;
    }

    protected void SetColors(Color[] dest)
	{
        // With premultipliedAlpha, c = (1, 0.5, 0, 0.5) becomes (0.5, 0.25, 0, 0.5).
        Color c = _color1;
	    if (premultipliedAlpha)
	    {	
			c.r *= c.a;
			c.g *= c.a;
			c.b *= c.a;
	    }
        // Only the first GetNumVertices() entries, three, are written; the fourth keeps what it
        // held.
        int numVertices = GetNumVertices();
        for (int i = 0; i < numVertices; ++i) {
            dest[i] = c;
        }
		

    }
	
    /// <summary>
    /// Vertices 0 and 1 form the bottom edge and 2 and 3 the top; even indices are on the +x side.
    /// All four share the transform's local z.
    /// </summary>
    protected void SetPositions(Vector3[] positions) {		
        positions[0] = new Vector3(_scale.x, _scale.y * -1.0f, cachedTransform.localPosition.z);
        positions[1] = new Vector3(-_scale.x, _scale.y * -1.0f, cachedTransform.localPosition.z);
        positions[2] = new Vector3(_scale.x, _scale.y, cachedTransform.localPosition.z);
        positions[3] = new Vector3(-_scale.x, _scale.y, cachedTransform.localPosition.z);
    }
	
    // tk2dGuiElement
    public override bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection) { return false; }
    /// <summary>
    /// Does nothing; the mesh is rebuilt only through Build and the update methods.
    /// </summary>
    public override void ForceBuild() { }
	
	/// <summary>
	/// A hidden renderer makes the call do nothing. This overload fades both colours to the same
	/// target.
	/// </summary>
	public void PlayColourAnimation(float r, float g, float b, float a, float duration)
	{
		if (renderer.enabled == false) return;
		// StopCoroutine by name only stops coroutines started by name; a previous coColour ends
		// itself on its next frame once this one has started.
		if (isAnimatingColour) StopCoroutine("coColour");
		isAnimatingColour = true;
		StartCoroutine(coColour(r,g,b,a,r,g,b,a,duration));	
	}
	
	public void PlayColourAnimation(float r1, float g1, float b1, float a1, float r2, float g2, float b2, float a2, float duration)
	{
		if (renderer.enabled == false) return;
		if (isAnimatingColour) StopCoroutine("coColour");
		isAnimatingColour = true;
		StartCoroutine(coColour(r1,g1,b1,a1,r2,g2,b2,a2,duration));	
	}
	
	/// <summary>
	/// Same as the overload above, but the run hides the renderer once it completes.
	/// </summary>
	public void PlayColourAnimation(float r1, float g1, float b1, float a1, float r2, float g2, float b2, float a2, float duration, bool disableRendererAfter)
	{
		if (renderer.enabled == false) return;
		if (isAnimatingColour) StopCoroutine("coColour");
		isAnimatingColour = true;
		StartCoroutine(coColour(r1,g1,b1,a1,r2,g2,b2,a2,duration,disableRendererAfter));	
	}	
	
	/// <summary>
	/// The renderer check happens only after the delay, inside PlayColourAnimation. The wait isn't
	/// tied to m_ColourAnimation, so a later call doesn't cancel it.
	/// </summary>
	public void PlayColourAnimationAfter(float r1, float g1, float b1, float a1, float r2, float g2, float b2, float a2, float duration, float delay)
	{
		StartCoroutine(coColourAnimDelayed(r1,g1,b1,a1,r2,g2,b2,a2,duration,delay));	

	}
	
	public IEnumerator coColourAnimDelayed(float r1, float g1, float b1, float a1, float r2, float g2, float b2, float a2, float duration, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		PlayColourAnimation(r1,g1,b1,a1,r2,g2,b2,a2,duration);
		
	}	
	
	public IEnumerator coColour(float r, float g, float b, float a, float duration)
	{
		// Runs the two-colour version with one target for both and waits for it to end.
		yield return StartCoroutine(coColour(r,g,b,a,r,g,b,a,duration));			
	}
	
	public IEnumerator coColour(float r1, float g1, float b1, float a1, float r2, float g2, float b2, float a2, float duration)
	{
		// Fading starts from the colours shown now, which may be partway through an overtaken run.
		Color startColour1 = color1;
		Color startColour2 = color2;
		Color endColour1 = new Color(r1,g1,b1,a1);
		Color endColour2 = new Color(r2,g2,b2,a2);
		float t = 0f;
		// Taking a new number here marks every older run as stale, and each stops at its next
		// check after yielding.
		int animation = ++m_ColourAnimation;
		
		while (t < duration) 
		{
			// With duration 0.5 and frames of 0.2 seconds, t goes 0.2, 0.4, then 0.6 clamped to
			// 0.5, so the fractions are 0.4, 0.8 and 1.0 and the last frame lands on the target.
			t += Time.deltaTime;
			
			if (t > duration) t = duration;
			
			// A channel that already equals its target is copied, and tk2dEasing.Ease is called
			// only for channels that change.
			Color tmpColour1 = new Color((startColour1.r == endColour1.r) ? startColour1.r : tk2dEasing.Ease(startColour1.r, endColour1.r, t/duration), 
									    (startColour1.g == endColour1.g) ? startColour1.g : tk2dEasing.Ease(startColour1.g, endColour1.g, t/duration), 
								        (startColour1.b == endColour1.b) ? startColour1.b : tk2dEasing.Ease(startColour1.b, endColour1.b, t/duration),
                						(startColour1.a == endColour1.a) ? startColour1.a : tk2dEasing.Ease(startColour1.a, endColour1.a, t/duration));
			Color tmpColour2 = Color.white;
			
			if (useGradient)
			{
				tmpColour2 = new Color((startColour2.r == endColour2.r) ? startColour2.r : tk2dEasing.Ease(startColour2.r, endColour2.r, t/duration), 
									   (startColour2.g == endColour2.g) ? startColour2.g : tk2dEasing.Ease(startColour2.g, endColour2.g, t/duration), 
								       (startColour2.b == endColour2.b) ? startColour2.b : tk2dEasing.Ease(startColour2.b, endColour2.b, t/duration),
                						(startColour2.a == endColour2.a) ? startColour2.a : tk2dEasing.Ease(startColour2.a, endColour2.a, t/duration));
			}

			// Setting through the properties calls UpdateColors, so each frame rewrites the mesh
			// colours.
			color1 = tmpColour1;
			if (useGradient)
			color2 = tmpColour2;
			
			// This yields once per frame. A zero or negative duration skips the loop, so the
			// colours stay put. A newer coColour takes over the colours, the flag and the renderer.
			yield return 0;
			if (animation != m_ColourAnimation) yield break;
		}
		
		// Only reached by a run that finished without being overtaken.
		isAnimatingColour = false;
	}
	
	/// <summary>
	/// Same fade as the overload above; the extra flag decides whether the renderer is hidden at
	/// the end.
	/// </summary>
	public IEnumerator coColour(float r1, float g1, float b1, float a1, float r2, float g2, float b2, float a2, float duration, bool disableRendererAfter)
	{
		Color startColour1 = color1;
		Color startColour2 = color2;
		Color endColour1 = new Color(r1,g1,b1,a1);
		Color endColour2 = new Color(r2,g2,b2,a2);
		float t = 0f;
		int animation = ++m_ColourAnimation;

		while (t < duration) 
		{
			t += Time.deltaTime;
			if (t > duration) t = duration;
			
			Color tmpColour1 = new Color((startColour1.r == endColour1.r) ? startColour1.r : tk2dEasing.Ease(startColour1.r, endColour1.r, t/duration), 
									    (startColour1.g == endColour1.g) ? startColour1.g : tk2dEasing.Ease(startColour1.g, endColour1.g, t/duration), 
								        (startColour1.b == endColour1.b) ? startColour1.b : tk2dEasing.Ease(startColour1.b, endColour1.b, t/duration),
                						(startColour1.a == endColour1.a) ? startColour1.a : tk2dEasing.Ease(startColour1.a, endColour1.a, t/duration));
			Color tmpColour2 = Color.white;
			if (useGradient)
			{
				tmpColour2 = new Color((startColour2.r == endColour2.r) ? startColour2.r : tk2dEasing.Ease(startColour2.r, endColour2.r, t/duration), 
									   (startColour2.g == endColour2.g) ? startColour2.g : tk2dEasing.Ease(startColour2.g, endColour2.g, t/duration), 
								       (startColour2.b == endColour2.b) ? startColour2.b : tk2dEasing.Ease(startColour2.b, endColour2.b, t/duration),
                						(startColour2.a == endColour2.a) ? startColour2.a : tk2dEasing.Ease(startColour2.a, endColour2.a, t/duration));
			}
			
			color1 = tmpColour1;
			if (useGradient)
			color2 = tmpColour2;
			
			yield return 0;	
			if (animation != m_ColourAnimation) yield break;
		}

		isAnimatingColour = false;
		// The renderer is only hidden after the fade completes. A stopped or overtaken coroutine
		// never hides it.
		if (disableRendererAfter) renderer.enabled = false;
	}

}
