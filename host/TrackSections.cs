// The track-section prefabs the editor (TrackCreator) and the race's track builder (TrackSaver) load from
// Resources ("Prefabs/TrackSections/<name>"), as blank placeholders. Shared by the LevelEditor and MainGame scenes.
using UnityEngine;

public static partial class Scenes
{
	// One piece per track shape, named after it: a saved track names its pieces so.
	public static readonly string[] TrackSectionPieces = System.Enum.GetNames(typeof(TrackType));

	// Fills Resources.assets with every track section; a second call keeps the first prefabs.
	public static void RegisterTrackSections()
	{
		PlayerLoop.Load(RegisterTrackSectionPrefabs);
	}

	static void RegisterTrackSectionPrefabs()
	{
		// A piece: the root and its "Track" sprite both say its shape (TrackSaver reads the root's, the start line
		// and the waypoints the sprite's), switched on once the track is placed; the sprite's box is the ground.
		foreach (string name in TrackSectionPieces)
			RegisterTrackSection(name, go =>
			{
				TrackType type = (TrackType)System.Enum.Parse(typeof(TrackType), name);
				TrackPositioning pos = go.AddComponent<TrackPositioning>();
				pos.trackType = type;
				pos.enabled = false;
				tk2dSprite track = Scene.Add<tk2dSprite>(go.transform, "Track");
				track.size = new Vector2(900f, 900f);
				TrackBox(track.gameObject, "Track", 900f, 900f, false);
				pos = track.gameObject.AddComponent<TrackPositioning>();
				pos.trackType = type;
				pos.enabled = false;
			});
		RegisterTrackSection("DefaultWaypoint", go =>
		{
			TrackBox(go, "Waypoint", 10f, 1000f, true);
			WaypointCreator creator = go.AddComponent<WaypointCreator>();
			creator.waypointSprite = Scene.Add<tk2dSprite>(go.transform, "WaypointSprite");
			creator.waypointSprite.gameObject.AddComponent<BoxCollider>();
			creator.waypointNumber = Scene.Add<tk2dTextMesh>(go.transform, "WaypointNumber");
			creator.enabled = false;
		});
		RegisterTrackSection("OnTrackAsset", go =>
		{
			Scene.Add<tk2dSprite>(go.transform, "Asset").size = new Vector2(200f, 200f);
			go.AddComponent<OnTrackAssetManager>();
		});
		RegisterTrackSection("ZTrackCollectible", go =>
		{
			tk2dSprite asset = Scene.Add<tk2dSprite>(go.transform, "Asset");
			asset.size = new Vector2(150f, 150f);
			TrackBox(asset.gameObject, "Collectible", 150f, 150f, true);
			go.AddComponent<TrackCollectibleManager>();
		});
		RegisterTrackSection("StartingBacking", go => TrackStartLine(go));
	}

	// The start line: the backing sprite with the lap trigger (its long side across the track), and an arrow.
	public static StartCreator TrackStartLine(GameObject go)
	{
		StartCreator start = go.AddComponent<StartCreator>();
		start.startBackingSprite = Scene.Add<tk2dSprite>(go.transform, "StartBacking");
		start.startBackingSprite.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
		TrackBox(start.startBackingSprite.gameObject, "LapEnd", 1000f, 126f, true);
		start.arrowSprite = Scene.Add<tk2dSprite>(go.transform, "Arrow");
		return start;
	}

	static void TrackBox(GameObject go, string tag, float w, float h, bool trigger)
	{
		BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 10f);
		box.isTrigger = trigger;
		go.tag = tag;
	}

	// The race's track builder: TrackSaver with its templates under "TrackPieces" (kept out of play, as prefabs
	// are) and the holders it fills.
	public static TrackSaver MakeTrackSaver(Transform parent, string path)
	{
		RegisterTrackSections();
		TrackSaver saver = Scene.Add<TrackSaver>(parent, path);
		Transform pieces = Scene.Make(saver.transform, "TrackPieces").transform;
		PlayerLoop.Load(() =>
		{
			foreach (string key in new System.Collections.Generic.List<string>(Resources.assets.Keys))
			{
				if (!key.StartsWith("Prefabs/TrackSections/")) continue;
				GameObject piece = (GameObject)Object.Instantiate(Resources.assets[key]);
				piece.name = piece.name.Replace("(Clone)", string.Empty);
				piece.transform.parent = pieces;
				PlayerLoop.MakeAsset(piece);
			}
		});
		Scene.Make(saver.transform, "_OnTrackCollectibleParent");
		Scene.Make(saver.transform, "TrackMakerMiniMap");
		return saver;
	}

	public static GameObject TrackSection(string name) { return (GameObject)Resources.Load("Prefabs/TrackSections/" + name); }

	static void RegisterTrackSection(string name, System.Action<GameObject> build)
	{
		string path = "Prefabs/TrackSections/" + name;
		if (!Resources.assets.ContainsKey(path)) Resources.assets[path] = Scene.Prefab(name, build);
	}
}
