/*
 * Scrolls three parallax layers of tk2d sprite tiles and wraps each tile to the far side once it
 * leaves the bounds, so the layers repeat endlessly. Setup, run from Start, saves the configured
 * per-layer speeds and clones tiles into every layer. It then lays the tiles out, caches them as
 * Tile records and zeroes the live speeds. Update eases those speeds toward zero or back toward
 * the saved values once BeginSlowdown or BeginSpeedup is called, and moves each layer by its
 * speed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Orders tiles by ascending local y of their transforms.
/// </summary>
public class TileComparerY : IComparer<TiledLevelControllerY.Tile> {
	#region IComparer<Tile> Members

	public TileComparerY() { }

	public int Compare(TiledLevelControllerY.Tile a, TiledLevelControllerY.Tile b) {
		return a.cachedTransform.localPosition.y < b.cachedTransform.localPosition.y ? -1 : 1;
	}

	#endregion
}


public class TiledLevelControllerY : MonoBehaviour {
#region Structs
	/// <summary>
	/// Caches a tile's transform and sprite so per-frame code skips component lookups. Transform is
	/// a reference type, so moving cachedTransform through a copied Tile still moves the real
	/// object.
	/// </summary>
	public struct Tile {
		public GameObject gameObject;
		public Transform cachedTransform;
		public tk2dSprite cachedSprite;
	}
#endregion

#region Members

	public ParticleEmitter m_Emitter;

	/// <summary>
	/// Setup appends clones to these lists, and AddPartToLayer reads their first and last entries,
	/// so each list must start non-empty.
	/// </summary>
	public List<GameObject> m_Background;
	public List<GameObject> m_Middleground;
	public List<GameObject> m_Foreground;

	public float m_TransitionSpeed;

	public CloudTiler m_TopClouds;
	public CloudTiler m_BottomClouds;

	public string levelName;

	/// <summary>
	/// BeginSlowdown and BeginSpeedup set these flags, and nothing in this class clears them.
	/// Update checks slowdown first, so slowdown wins when both are set.
	/// </summary>
	protected bool m_BeginSlowdown;
	protected bool m_BeginSpeedup;
	/// <summary>
	/// Scales frame time to form the SmoothStep fraction in Update, so larger values change speed
	/// faster.
	/// </summary>
	protected float m_SpeedReductionFactor;

	protected TileComparerY m_Comparer;
	public ShipController shipController;
	public Camera mainCamera;
#endregion

	#region PublicProperty
	/// <summary>
	/// Live speeds, with index 0 for background, 1 for middleground and 2 for foreground. Setup
	/// saves them and then zeroes them, so the layers start still.
	/// </summary>
	public float[] m_LayerSpeeds = new float[3];
	public float[] m_LayerSpeedsY = new float[3];
	public float m_TileWidth = 512.0f;
	/// <summary>
	/// Count of consecutive sprite ids a layer cycles through, starting at the layer's lowest id.
	/// </summary>
	public int m_TilesInSet = 8;
	public float m_ReducedSpeed = 1;

	public float cameraOrtho = 540.0f;
	/// <summary>
	/// Tile bounds in local space; a tile wraps once it passes one of them by more than 512.
	/// </summary>
	public float xMinPos = -1536.0f;
	public float xMaxPos = 1536.0f;
	public float yMinPos = -540.0f;
	public float yMaxPos = 540.0f;
	public float valToMove = 2048.0f; // 2048.0f
	#endregion

	protected List<Tile> m_BackgroundTransforms = new List<Tile>();
	protected List<Tile> m_MiddlegroundTransforms = new List<Tile>();
	protected List<Tile> m_ForegroundTransforms = new List<Tile>();
	protected float[] m_InitialLayerSpeeds = new float[3];
	protected float[] m_InitialLayerSpeedsY = new float[3];

	private void Start () {
		Setup();
	}

	public void Setup() {
		Debug.Log ("Deleting Old up Backgrounds");
		m_BackgroundTransforms.Clear();
		m_MiddlegroundTransforms.Clear();
		m_ForegroundTransforms.Clear();
		// Stops Update from moving tiles while the lists are rebuilt; AtStartingPositions turns
		// the component back on.
		this.enabled = false;

		Debug.Log ("Setting up new Backgrounds");
		m_InitialLayerSpeeds[0] = this.m_LayerSpeeds[0];
		m_InitialLayerSpeeds[1] = this.m_LayerSpeeds[1];
		m_InitialLayerSpeeds[2] = this.m_LayerSpeeds[2];
		
		m_InitialLayerSpeedsY[0] = this.m_LayerSpeedsY[0];
		m_InitialLayerSpeedsY[1] = this.m_LayerSpeedsY[1];
		m_InitialLayerSpeedsY[2] = this.m_LayerSpeedsY[2];

		// With cameraOrtho 540 this is 5, so the loop grows the background to 10 tiles. Only the
		// background count is tested, and each pass adds one tile to every layer.
		int partsNeededForCamera = this.CalculateNeededParts();

		//fulfill the duplication condition!
		while (this.m_Background.Count < partsNeededForCamera * 2) {
			this.AddPartToLayer(this.m_Background);
			this.AddPartToLayer(this.m_Middleground);
			this.AddPartToLayer(this.m_Foreground);
		}

		AtStartingPositions();

		foreach (GameObject o in m_Background) {
			Tile tile = new Tile();
			tile.gameObject = o;
			tile.cachedTransform = o.transform;
			tile.cachedSprite = o.GetComponent<tk2dSprite>();
			m_BackgroundTransforms.Add(tile);
		}

		foreach (GameObject o in m_Middleground) {
			Tile tile = new Tile();
			tile.gameObject = o;
			tile.cachedTransform = o.transform;
			tile.cachedSprite = o.GetComponent<tk2dSprite>();
			m_MiddlegroundTransforms.Add(tile);
		}

		foreach (GameObject o in m_Foreground) {
			Tile tile = new Tile();
			tile.gameObject = o;
			tile.cachedTransform = o.transform;
			tile.cachedSprite = o.GetComponent<tk2dSprite>();
			m_ForegroundTransforms.Add(tile);
		}
		
		m_LayerSpeeds[0] = 0;
		m_LayerSpeeds[1] = 0;
		m_LayerSpeeds[2] = 0;
		
		m_LayerSpeedsY[0] = 0;
		m_LayerSpeedsY[1] = 0;
		m_LayerSpeedsY[2] = 0;
		
		m_Comparer = new TileComparerY();
	}

	/// <summary>
	/// Clones the layer's last tile, parents it beside the first and gives it the next sprite id in
	/// the set. An empty layer makes the List indexer throw ArgumentOutOfRangeException.
	/// </summary>
	protected void AddPartToLayer(List<GameObject> layer) {
		GameObject part = (GameObject)Instantiate(layer[layer.Count - 1]);
		// The name keeps the first tile's name up to its first 'n', then appends "nd" and the new
		// count.
		part.name = layer[0].name.Split('n')[0] + "nd" + (layer.Count + 1);

		Transform cachedTransform = part.transform;

		cachedTransform.parent = layer[0].transform.parent;
		// This offset is temporary, because AtStartingPositions later overwrites x and y.
		cachedTransform.localPosition = Vector3.zero; 
		cachedTransform.localPosition += new Vector3(1024, 0, 0);
		part.renderer.sharedMaterial = layer[0].renderer.sharedMaterial;
		
		tk2dSprite sprite = part.GetComponent<tk2dSprite>();
		tk2dSprite currentTile = layer[layer.Count - 1].GetComponent<tk2dSprite>();
		sprite.collection = currentTile.collection;
		
		// Ids wrap within startIndex to startIndex + m_TilesInSet - 1. For example, lowest id 16
		// and a set of 8 with last id 23 give 24, which wraps to 16.
		int startIndex = this.GetStartIndex(layer);
		int nextIndex = currentTile.spriteId + 1;
		if (nextIndex == startIndex + m_TilesInSet) {
			nextIndex = startIndex;
		}
		sprite.spriteId = nextIndex;
		
		layer.Add(part);
	}

	/// <summary>
	/// Puts the first half of each layer in a row 1024 apart and the second half at y 1024 under
	/// the matching x. For example, 10 background tiles give n = 5 and half = 2, so i = 0 gets x =
	/// -2 * 1024 + 512 = -1536. The other two layers need at least 2n tiles.
	/// </summary>
	protected void FixLayerPositioning() {
		int numberOfTilesPerLayer = m_Background.Count / 2;
		
		int offsetByHalf = Mathf.FloorToInt(numberOfTilesPerLayer / 2.0f);
		float tileWidth = 512.0f;
		for (int i = 0; i < numberOfTilesPerLayer + numberOfTilesPerLayer; i++) {
			float offset = ((i - offsetByHalf) * tileWidth * 2) + tileWidth;
			
			Transform t = m_Background[i].transform;
			if (i < numberOfTilesPerLayer) {
				t.localPosition = new Vector3(offset, t.localPosition.y, t.localPosition.z);
			} else if (i < numberOfTilesPerLayer * 2) {
				t.localPosition = new Vector3(m_Background[i - numberOfTilesPerLayer].transform.localPosition.x, 1024, t.localPosition.z);
			} else if (i < numberOfTilesPerLayer * 3) {
				t.localPosition = new Vector3(m_Background[i - (numberOfTilesPerLayer * 2)].transform.localPosition.x, 1024 * 2, t.localPosition.z);
			} else {
				t.localPosition = new Vector3(m_Background[i - (numberOfTilesPerLayer * 2)].transform.localPosition.x, 1024 * 3, t.localPosition.z);
			}
			
			
			t = m_Middleground[i].transform;
			if (i < numberOfTilesPerLayer) {
				t.localPosition = new Vector3(offset, t.localPosition.y, t.localPosition.z);
			} else if (i < numberOfTilesPerLayer * 2) {
				t.localPosition = new Vector3(m_Middleground[i - numberOfTilesPerLayer].transform.localPosition.x, 1024, t.localPosition.z);
			} else if (i < numberOfTilesPerLayer * 3) {
				t.localPosition = new Vector3(m_Middleground[i - (numberOfTilesPerLayer * 2)].transform.localPosition.x, 1024 * 2, t.localPosition.z);
			} else {
				t.localPosition = new Vector3(m_Middleground[i - (numberOfTilesPerLayer * 3)].transform.localPosition.x, 1024 * 3, t.localPosition.z);
			}
			
			t = m_Foreground[i].transform;
			if (i < numberOfTilesPerLayer) {
				t.localPosition = new Vector3(offset, t.localPosition.y, t.localPosition.z);
			} else if (i < numberOfTilesPerLayer * 2) {
				t.localPosition = new Vector3(m_Foreground[i - numberOfTilesPerLayer].transform.localPosition.x, 1024, t.localPosition.z);
			} else if (i < numberOfTilesPerLayer * 3) {
				t.localPosition = new Vector3(m_Foreground[i - (numberOfTilesPerLayer * 2)].transform.localPosition.x, 1024 * 2, t.localPosition.z);
			} else {
				t.localPosition = new Vector3(m_Foreground[i - (numberOfTilesPerLayer * 3)].transform.localPosition.x, 1024 * 3, t.localPosition.z);
			}
		}
	}
	
	/// <summary>
	/// Converts the camera half-height to 512-unit tiles and adds four; cameraOrtho 540 rounds 1.05
	/// to 1, which gives 5.
	/// </summary>
	protected int CalculateNeededParts() {
		int cameraWidth = Mathf.RoundToInt(this.cameraOrtho / 512.0f);
		
		return cameraWidth + 4;
	}
			
	/// <summary>
	/// Returns the lowest spriteId in the layer, or int.MaxValue when the layer is empty.
	/// </summary>
	protected int GetStartIndex(List<GameObject> layer) {
		int startIndex = int.MaxValue;
		foreach (GameObject o in layer) {
			tk2dSprite sprite = o.GetComponent<tk2dSprite>();
			
			if (sprite.spriteId < startIndex) {
				startIndex = sprite.spriteId;
			}
		}
		return startIndex;
	}

	protected int GetTileStartIndex(List<Tile> layer) {
		int startIndex = int.MaxValue;
		foreach (Tile tile in layer) {
			tk2dSprite sprite = tile.cachedSprite;
			
			if (sprite.spriteId < startIndex) {
				startIndex = sprite.spriteId;
			}
		}
		return startIndex;
	}
	
	/// <summary>
	/// Moves every tile of one layer against its speed, then wraps tiles that left the bounds. An
	/// index past the speed arrays does nothing.
	/// </summary>
	protected void AdjustLayerItemPositions(List<Tile> layer, int layerIndex) {
		if (layerIndex > (m_LayerSpeeds.Length - 1)) {
			return;
		}
		float xSpeed = m_LayerSpeeds[layerIndex];
		float ySpeed = m_LayerSpeedsY[layerIndex];
		
		// Scaling by 20 and frame time makes motion per second. For example, speed 5 at 0.02 s per
		// frame with m_ReducedSpeed 1 moves 2 units. Because the translation is subtracted,
		// positive speeds move tiles toward negative x or y.
		Vector3 translation = new Vector3(xSpeed * 20 * Time.deltaTime * m_ReducedSpeed, ySpeed * 20 * Time.deltaTime * m_ReducedSpeed, 0);
		foreach (Tile tile in layer) {
			tile.cachedTransform.localPosition -= translation;
		}
		
		foreach (Tile tile in layer) {	
			int i = layer.IndexOf(tile);
			// A tile more than half a tile (512) past the vertical bounds moves valToMove to the
			// opposite side. Its z is reset to 0 here and in the x wrap below.
			if (layer[i].cachedTransform.localPosition.y > yMaxPos + 512.0f) {
				layer[i].cachedTransform.localPosition = new Vector3(layer[i].cachedTransform.localPosition.x, layer[i].cachedTransform.localPosition.y - valToMove, 0);
			}
			else if (layer[i].cachedTransform.localPosition.y < yMinPos - 512.0f)
			{
				layer[i].cachedTransform.localPosition = new Vector3(layer[i].cachedTransform.localPosition.x, layer[i].cachedTransform.localPosition.y + valToMove, 0);
			}
			
			// Likewise past the x bounds a tile moves one row length, four tiles 1024 apart, so it
			// lands 1024 beyond the tile at the other end.
			if (layer[i].cachedTransform.localPosition.x > xMaxPos + 512.0f) {
				layer[i].cachedTransform.localPosition = new Vector3(layer[i].cachedTransform.localPosition.x - 4 * 1024.0f, layer[i].cachedTransform.localPosition.y, 0);
			}
			else if (layer[i].cachedTransform.localPosition.x < xMinPos - 512.0f)
			{
				layer[i].cachedTransform.localPosition = new Vector3(layer[i].cachedTransform.localPosition.x + 4 * 1024.0f, layer[i].cachedTransform.localPosition.y, 0);
			}
		}
	}
	
	//get out of starting pinned positions
	void AtStartingPositions() {

		// The first four tiles form a row at y 0, at x -1536, -512, 512 and 1536. Every later tile
		// copies the x of the tile four before it and sits at y -900, keeping its z.
		for (int i = 0; i < m_Background.Count; i++) {
			if (i < 4) {
				m_Background[i].transform.localPosition = new Vector3(-1536.0f + (i * 512.0f + (i * 512.0f)), 0, m_Background[i].transform.localPosition.z);
			} else {
				m_Background[i].transform.localPosition = new Vector3(m_Background[i-4].transform.localPosition.x, -900, m_Background[i].transform.localPosition.z);
			}
		}

		for (int i = 0; i < m_Middleground.Count; i++) {
			if (i < 4) {
				m_Middleground[i].transform.localPosition = new Vector3(-1536.0f + (i * 512.0f + (i * 512.0f)), 0, m_Middleground[i].transform.localPosition.z);
			} else {
				m_Middleground[i].transform.localPosition = new Vector3(m_Middleground[i-4].transform.localPosition.x, -900, m_Middleground[i].transform.localPosition.z);			
			}
		}

		for (int i = 0; i < m_Foreground.Count; i++) {
			if (i < 4) {
				m_Foreground[i].transform.localPosition = new Vector3(-1536.0f + (i * 512.0f + (i * 512.0f)), 0, m_Foreground[i].transform.localPosition.z);
			} else {
				m_Foreground[i].transform.localPosition = new Vector3(m_Foreground[i-4].transform.localPosition.x, -900, m_Foreground[i].transform.localPosition.z);
			}
		}

		this.enabled = true;
	}
	
	private void Update() {
		// Speeds ease only while the background x speed is not negative; the tiles still move
		// below in any case.
		if (m_LayerSpeeds[0] >= 0) {
			if (m_BeginSlowdown) {
				for (int i = 0; i < m_LayerSpeeds.Length; i++) {
					// SmoothStep clamps t to 0..1 and weights it by 3t² - 2t³, so each frame
					// closes that share of the remaining gap. For example, factor 2 at 0.016 s
					// gives t = 0.032, about 0.3 percent per frame.
					m_LayerSpeeds[i] = Mathf.SmoothStep(m_LayerSpeeds[i], 0.0f, Time.deltaTime * m_SpeedReductionFactor);
					m_LayerSpeedsY[i] = Mathf.SmoothStep(m_LayerSpeedsY[i], 0.0f, Time.deltaTime * m_SpeedReductionFactor);
				}
			}
			else if (m_BeginSpeedup) {
				for (int i = 0; i < m_LayerSpeeds.Length; i++) {
					m_LayerSpeeds[i] = Mathf.SmoothStep(m_LayerSpeeds[i], m_InitialLayerSpeeds[i], Time.deltaTime * m_SpeedReductionFactor);
					m_LayerSpeedsY[i] = Mathf.SmoothStep(m_LayerSpeedsY[i], m_InitialLayerSpeedsY[i], Time.deltaTime * m_SpeedReductionFactor);
				}
			}
		}
		
		this.AdjustLayerItemPositions(m_BackgroundTransforms, 0);
		this.AdjustLayerItemPositions(m_MiddlegroundTransforms, 1);
		this.AdjustLayerItemPositions(m_ForegroundTransforms, 2);
		
	}
	
	/// <summary>
	/// Eases the speeds back toward the values Setup saved, but does nothing while slowdown is also
	/// set.
	/// </summary>
	public void BeginSpeedup(float speedFactor) {
		m_BeginSpeedup = true;
		m_SpeedReductionFactor = speedFactor;
	}
    
	/// <summary>
	/// Eases all live speeds toward zero at a rate set by speedFactor.
	/// </summary>
	public void BeginSlowdown(float speedFactor) {
		m_BeginSlowdown = true;
		m_SpeedReductionFactor = speedFactor;
	}
}
