/*
 * Rebuilds a saved race track in the scene from packed text, in stages that share the
 * trackPartsInfo buffer. GenerateLevel clones and places the track pieces, then runs
 * GenerateWaypoints, GenerateOnTrackAssets and GenerateTrackCollectibleAssets one after another.
 * GenerateMiniMap builds a second, recoloured copy of the pieces. Built-in tracks read four
 * consecutive text assets from GameManager.Current.defaultTracksArray; other names read
 * PlayerPrefs keys, or OUYA game data for the minimap. The later stages find their parent pieces
 * with GameObject.Find by name, so they depend on GenerateLevel having created and named those
 * pieces first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Expects these children under this object: TrackPieces, holding one template per piece name plus
/// DefaultWaypoint, OnTrackAsset and ZTrackCollectible; TrackMakerMiniMap; and
/// _OnTrackCollectibleParent. FindChild returns null for any child that is absent, and the calls
/// made on its result then throw.
/// </summary>
public class TrackSaver : MonoBehaviour
{
    public List<GameObject> trackPrefabs = new List<GameObject>();
    public List<Transform> trackParts = new List<Transform>();
    /// <summary>
    /// Flat list of every comma-separated field of the data currently loaded. Each stage clears and
    /// refills it, so field k of record j sits at j*11+k for pieces and waypoints, and at j*12+k
    /// for on-track assets and collectibles.
    /// </summary>
    public List<string> trackPartsInfo = new List<string>();
    /// <summary>
    /// Record count, taken as the number of '*' separators. For example "A*B*" splits into three
    /// strings, giving 2. Each stage overwrites it.
    /// </summary>
    public int trackPartCount = 0;

    /// <summary>
    /// Pieces in the order GenerateLevel created them. This class never clears the list, so index 0
    /// is the first piece added since it was last emptied. That piece becomes the start piece and
    /// the colour source for the minimap.
    /// </summary>
    public List<Transform> generatedTrack = new List<Transform>();
    /// <summary>
    /// Like generatedTrack, the waypoints, onTrackAssets and trackCollectibles lists only grow in
    /// this class; each stage appends what it creates.
    /// </summary>
    public List<GameObject> waypoints = new List<GameObject>();
    public List<GameObject> onTrackAssets = new List<GameObject>();
    public List<GameObject> trackCollectibles = new List<GameObject>();

    /// <summary>
    /// StartingBacking instance that GenerateLevel attaches under the start piece's Track child.
    /// </summary>
    public GameObject startingSprite = null;

    /// <summary>
    /// Cleared at the start of GenerateLevel, filled by CheckThePart with each collectible that
    /// carries a SpecialObjectsManager, and read by CorrectAllParts.
    /// </summary>
    public List<SpecialObjectsManager> specialItems = new List<SpecialObjectsManager>();

    public bool developingNewTrack = false;

    /// <summary>
    /// Set by GenerateLevel and GenerateMiniMap. GenerateLevel passes it to the three later stages
    /// and to the failure log event.
    /// </summary>
    public string trackName = string.Empty;

    /// <summary>
    /// When true, GenerateLevel moves each piece under the scene object whose name is the piece's
    /// parent id.
    /// </summary>
    public bool trackEdit = false;


    /// <summary>
    /// Returns the piece data of built-in track number index. Each track owns four consecutive
    /// entries (pieces, waypoints, on-track assets, collectibles), so index 2 reads entry 8.
    /// levelName is not consulted, and callers only reach these helpers when the name is in
    /// defaultTracks, so index is never -1 here.
    /// </summary>
    private string GetLevelData(string levelName, int index)
    {
        return GameManager.Current.defaultTracksArray[(index*4)].text;
    }

    /// <summary>
    /// Second of the track's four entries: index 2 reads entry 9.
    /// </summary>
    private string GetLevelWaypointsData(string levelName, int index)
    {
        return GameManager.Current.defaultTracksArray[(index * 4)+1].text;
    }

    /// <summary>
    /// Third of the four entries: index 2 reads entry 10.
    /// </summary>
    private string GetLevelOTAData(string levelName, int index)
    {
        return GameManager.Current.defaultTracksArray[(index * 4)+2].text;
    }

    /// <summary>
    /// Fourth of the four entries: index 2 reads entry 11. Each call also writes a debug log line.
    /// </summary>
    private string GetLevelTCData(string levelName, int index)
    {
        Debug.Log("Getting Track Collectibles");

        return GameManager.Current.defaultTracksArray[(index * 4)+3].text;
    }

    /// <summary>
    /// Coroutine that rebuilds the minimap under TrackMakerMiniMap from the same piece data
    /// GenerateLevel reads, yielding one frame per piece. It takes the colour from
    /// generatedTrack[0], so GenerateLevel must already have produced at least one piece or that
    /// read throws. It adds nothing to generatedTrack.
    /// </summary>
    public IEnumerator GenerateMiniMap(string levelName)
    {
        // GetComponentsInChildren also returns the TrackMakerMiniMap root itself, which the name
        // check spares. Unity's Destroy only takes effect at the end of the frame, so the old
        // pieces still exist while the first new one is added.
        Transform[] miniMapPieces = transform.FindChild("TrackMakerMiniMap").GetComponentsInChildren<Transform>();
        foreach (Transform trans in miniMapPieces)
        {
            if(trans.name != "TrackMakerMiniMap") Destroy(trans.gameObject);
        }

        trackName = levelName;
        // Returns -1 when the name is not a built-in track; the value is only used on the built-in
        // branch.
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);

        string levelPacked = PlayerPrefs.GetString(levelName);
        trackPartsInfo.Clear();
        levelPacked = string.Empty;

        // Sources are tried in order: the built-in text asset, then OUYA game data when running on
        // OUYA hardware, then PlayerPrefs with an empty default.
        if (GameManager.Current.defaultTracks.Exists(element => element == levelName))
        {
            levelPacked = GetLevelData(levelName, index);
        }
        else if (OuyaSDK.IsOUYA())
        {
            levelPacked = OuyaSDK.getGameData(levelName);
        }
        else
        {
            levelPacked = PlayerPrefs.GetString(levelName, string.Empty);
        }

        // Data of length 0 or 1 counts as no track; the method then goes straight to the layer
        // pass at the end.
        if (levelPacked.Length > 1)
        {
            // Records end with '*', so "A*B*" gives ["A","B",""] and a count of 2. Without a
            // trailing '*', the last record would not be counted.
            string[] tempArray = levelPacked.Split('*');
            trackPartCount = tempArray.Length - 1;

            // Empty segments, such as the one after the final '*', add no fields, so the fields of
            // all records line up in one flat list.
            for (int k = 0; k < tempArray.Length; k++)
            {
                if (tempArray[k].Length > 0)
                {
                    // ","[0] is the char ','. Splitting on commas breaks Vector3 text such as
                    // "(1.0, 2.0, 3.0)" into "(1.0", " 2.0" and " 3.0)", which is why each number
                    // is stripped of brackets below.
                    string[] lines = tempArray[k].Split(","[0]);
                    for (int j = 0; j < lines.Length; j++)
                    {
                        trackPartsInfo.Add(lines[j]);
                    }
                }
            }

            // Every minimap piece takes the tint of the first generated track piece, so it matches
            // the random colour GenerateLevel chose.
            Color trackColor = generatedTrack[0].transform.FindChild("Track").GetComponent<tk2dSprite>().color;

            for (int j = 0; j < trackPartCount; j++)
            {
                // Field 0 is a Transform's ToString text, e.g. "PieceA (UnityEngine.Transform)".
                // It is cut down to "PieceA", the name of the template under TrackPieces that is
                // cloned.
                string resourceName = trackPartsInfo[(j * 11) + 0].Replace(" (UnityEngine.Transform)", string.Empty);
                GameObject trackPart = Instantiate(transform.FindChild("TrackPieces/" + resourceName).gameObject) as GameObject;
                tk2dSprite trackSprite = trackPart.transform.FindChild("Track").GetComponent<tk2dSprite>();
                TrackPositioning trackPos = trackPart.GetComponent<TrackPositioning>();

                trackSprite.color = trackColor;
                // The saved values below are local, so they are placed relative to
                // TrackMakerMiniMap, not to this root.
                trackPart.transform.parent = transform.FindChild("TrackMakerMiniMap").transform;

                // Empty holders named OnTrackAssetParent and OnTrackCollectibleParent give the
                // minimap piece the same child layout as a GenerateLevel piece. No WaypointParent
                // is made here.
                GameObject onTrackAssetParent = new GameObject();
                onTrackAssetParent.transform.parent = trackSprite.cachedTransform;
                onTrackAssetParent.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

                onTrackAssetParent.transform.name = "OnTrackAssetParent";

                GameObject trackCollectibleParent = new GameObject();
                trackCollectibleParent.transform.parent = trackSprite.cachedTransform;
                trackCollectibleParent.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

                trackCollectibleParent.transform.name = "OnTrackCollectibleParent";

                // Fields 1–3 hold position, 4–6 Euler rotation, 7–9 scale and 10 the parent id.
                string xPosString = trackPartsInfo[(j * 11) + 1];
                string yPosString = trackPartsInfo[(j * 11) + 2];
                string zPosString = trackPartsInfo[(j * 11) + 3];
                string xRotString = trackPartsInfo[(j * 11) + 4];
                string yRotString = trackPartsInfo[(j * 11) + 5];
                string zRotString = trackPartsInfo[(j * 11) + 6];
                string xScaleString = trackPartsInfo[(j * 11) + 7];
                string yScaleString = trackPartsInfo[(j * 11) + 8];
                string zScaleString = trackPartsInfo[(j * 11) + 9];

                // Trace for "(12.0": removing "(" gives "12.0", then removing ".0" gives "12". For
                // " 3.5)", removing ")" gives " 3.5", whose leading space NumberStyles.Float
                // accepts.
                xPosString = xPosString.Replace("(", string.Empty);
                xPosString = xPosString.Replace(")", string.Empty);
                xPosString = xPosString.Replace(".0", string.Empty);
                xPosString = xPosString.Replace(",", string.Empty);

                yPosString = yPosString.Replace("(", string.Empty);
                yPosString = yPosString.Replace(")", string.Empty);
                yPosString = yPosString.Replace(".0", string.Empty);
                yPosString = yPosString.Replace(",", string.Empty);

                zPosString = zPosString.Replace("(", string.Empty);
                zPosString = zPosString.Replace(")", string.Empty);
                zPosString = zPosString.Replace(".0", string.Empty);
                zPosString = zPosString.Replace(",", string.Empty);

                xRotString = xRotString.Replace("(", string.Empty);
                xRotString = xRotString.Replace(")", string.Empty);
                xRotString = xRotString.Replace(".0", string.Empty);
                xRotString = xRotString.Replace(",", string.Empty);

                yRotString = yRotString.Replace("(", string.Empty);
                yRotString = yRotString.Replace(")", string.Empty);
                yRotString = yRotString.Replace(".0", string.Empty);
                yRotString = yRotString.Replace(",", string.Empty);

                zRotString = zRotString.Replace("(", string.Empty);
                zRotString = zRotString.Replace(")", string.Empty);
                zRotString = zRotString.Replace(".0", string.Empty);
                zRotString = zRotString.Replace(",", string.Empty);

                xScaleString = xScaleString.Replace("(", string.Empty);
                xScaleString = xScaleString.Replace(")", string.Empty);
                xScaleString = xScaleString.Replace(".0", string.Empty);
                xScaleString = xScaleString.Replace(",", string.Empty);

                yScaleString = yScaleString.Replace("(", string.Empty);
                yScaleString = yScaleString.Replace(")", string.Empty);
                yScaleString = yScaleString.Replace(".0", string.Empty);
                yScaleString = yScaleString.Replace(",", string.Empty);

                zScaleString = zScaleString.Replace("(", string.Empty);
                zScaleString = zScaleString.Replace(")", string.Empty);
                zScaleString = zScaleString.Replace(".0", string.Empty);
                zScaleString = zScaleString.Replace(",", string.Empty);

                string parentId = trackPartsInfo[(j * 11) + 10];

                float xPosition;
                // When a field cannot be read, TryParse returns false and sets the value to 0, so
                // that axis gets 0 (or zero scale) instead of an exception. InvariantCulture keeps
                // '.' as the decimal mark on every device locale.
                float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPosition);

                float yPosition;
                float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPosition);

                float zPosition;
                float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPosition);

                float xRot;
                float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);

                float yRot;
                float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);

                float zRot;
                float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);

                float xScale;
                float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xScale);

                float yScale;
                float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out yScale);

                float zScale;
                float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zScale);

                trackPart.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
                trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
                trackPart.transform.localScale = new Vector3(xScale, yScale, zScale);

                // The "MINIMAP" suffix keeps these names distinct from the main pieces' names
                // (e.g. "PieceA12"), which the later stages look up with GameObject.Find.
                trackPart.transform.name = resourceName + parentId + "MINIMAP";

                // A template may lack TrackPositioning; Unity's bool conversion of the component
                // then skips the call.
                if(trackPos) trackPos.TurnOffBorders();
                // One frame per piece spreads the cost of a long track over several frames.
                yield return 0;
            }
        }

        // Runs even when no data was found. Layer 31 is then set on the TrackMakerMiniMap root, on
        // every new piece and on all their descendants.
        foreach (Transform trans in transform.FindChild("TrackMakerMiniMap").GetComponentsInChildren<Transform>())
        {
            trans.gameObject.layer = 31;
        }
    }

    /// <summary>
    /// Main entry point. It scales this root, clones and places every piece, marks the start piece,
    /// and then runs the three dependent stages one after another, waiting for each.
    /// GenerateMiniMap needs it to have run first.
    /// </summary>
    public IEnumerator GenerateLevel(string levelName)
    {
        // The root is shrunk to 80% in x and y, and every piece is its child. A saved x of 100
        // therefore lies 80 units along the root's x axis when the root has no scaled parent.
        transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);

        // Only the collectible stage refills this list, so items from an earlier load are dropped
        // here.
        specialItems.Clear();

        trackName = levelName;
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);

        string levelPacked = PlayerPrefs.GetString(levelName);
        trackPartsInfo.Clear();
        levelPacked = string.Empty;

        // There is no OUYA branch here. A match leaves the built-in data; otherwise the
        // PlayerPrefs string is read. With an empty defaultTracks list, levelPacked stays empty
        // and the failure branch runs.
        foreach (string track in GameManager.Current.defaultTracks)
        {
            if (track.Equals(levelName))
            {
                levelPacked = GetLevelData(levelName, index);
                break;
            }
            else
            {
                levelPacked = PlayerPrefs.GetString(levelName);
            }
        }

        // Data of length 0 or 1 goes to the else branch, which only logs; no later stage runs.
        if (levelPacked.Length > 1)
        {
            string[] tempArray = levelPacked.Split('*');
            trackPartCount = tempArray.Length - 1;

            for (int k = 0; k < tempArray.Length; k++)
            {
                if (tempArray[k].Length > 0)
                {
                    string[] lines = tempArray[k].Split(","[0]);
                    for (int j = 0; j < lines.Length; j++)
                    {
                        trackPartsInfo.Add(lines[j]);
                    }
                }
            }

            // Random.Range with ints excludes the maximum, so any of the Length colours can be
            // chosen. An empty array makes the indexing throw.
            Color trackColor = GameManager.Current.choiceOfTrackColours[Random.Range(0, GameManager.Current.choiceOfTrackColours.Length)];

            for (int j = 0; j < trackPartCount; j++)
            {
                string resourceName = trackPartsInfo[(j * 11) + 0].Replace(" (UnityEngine.Transform)", string.Empty);
                GameObject trackPart = Instantiate(transform.FindChild("TrackPieces/" + resourceName).gameObject) as GameObject;
                tk2dSprite trackSprite = trackPart.transform.FindChild("Track").GetComponent<tk2dSprite>();
                trackSprite.color = trackColor;
                // All pieces hang under this 0.8-scaled root, so their saved local values are
                // interpreted in its space.
                trackPart.transform.parent = transform;

                // Empty holders on the sprite's transform. Later stages reach them through the
                // paths Track/OnTrackAssetParent and Track/WaypointParent. Their zero local offset
                // makes child positions relative to the sprite.
                GameObject onTrackAssetParent = new GameObject();
                onTrackAssetParent.transform.parent = trackSprite.cachedTransform;
                onTrackAssetParent.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

                onTrackAssetParent.transform.name = "OnTrackAssetParent";

                GameObject trackCollectibleParent = new GameObject();
                trackCollectibleParent.transform.parent = trackSprite.cachedTransform; 
                trackCollectibleParent.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

                trackCollectibleParent.transform.name = "OnTrackCollectibleParent";

                // The waypoint holder also gets zero rotation, so waypoint rotations apply
                // directly in the sprite's space.
                GameObject waypointParent = new GameObject();
                waypointParent.transform.parent = trackSprite.cachedTransform;
                waypointParent.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                waypointParent.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

                waypointParent.transform.name = "WaypointParent";

                // Same record layout and cleaning as in GenerateMiniMap: fields 1–9 are position,
                // rotation and scale, and field 10 is the parent id.
                string xPosString = trackPartsInfo[(j * 11) + 1];
                string yPosString = trackPartsInfo[(j * 11) + 2];
                string zPosString = trackPartsInfo[(j * 11) + 3];
                string xRotString = trackPartsInfo[(j * 11) + 4];
                string yRotString = trackPartsInfo[(j * 11) + 5];
                string zRotString = trackPartsInfo[(j * 11) + 6];
                string xScaleString = trackPartsInfo[(j * 11) + 7];
                string yScaleString = trackPartsInfo[(j * 11) + 8];
                string zScaleString = trackPartsInfo[(j * 11) + 9];

                xPosString = xPosString.Replace("(", string.Empty);
                xPosString = xPosString.Replace(")", string.Empty);
                xPosString = xPosString.Replace(".0", string.Empty);
                xPosString = xPosString.Replace(",", string.Empty);

                yPosString = yPosString.Replace("(", string.Empty);
                yPosString = yPosString.Replace(")", string.Empty);
                yPosString = yPosString.Replace(".0", string.Empty);
                yPosString = yPosString.Replace(",", string.Empty);

                zPosString = zPosString.Replace("(", string.Empty);
                zPosString = zPosString.Replace(")", string.Empty);
                zPosString = zPosString.Replace(".0", string.Empty);
                zPosString = zPosString.Replace(",", string.Empty);

                xRotString = xRotString.Replace("(", string.Empty);
                xRotString = xRotString.Replace(")", string.Empty);
                xRotString = xRotString.Replace(".0", string.Empty);
                xRotString = xRotString.Replace(",", string.Empty);

                yRotString = yRotString.Replace("(", string.Empty);
                yRotString = yRotString.Replace(")", string.Empty);
                yRotString = yRotString.Replace(".0", string.Empty);
                yRotString = yRotString.Replace(",", string.Empty);

                zRotString = zRotString.Replace("(", string.Empty);
                zRotString = zRotString.Replace(")", string.Empty);
                zRotString = zRotString.Replace(".0", string.Empty);
                zRotString = zRotString.Replace(",", string.Empty);

                xScaleString = xScaleString.Replace("(", string.Empty);
                xScaleString = xScaleString.Replace(")", string.Empty);
                xScaleString = xScaleString.Replace(".0", string.Empty);
                xScaleString = xScaleString.Replace(",", string.Empty);

                yScaleString = yScaleString.Replace("(", string.Empty);
                yScaleString = yScaleString.Replace(")", string.Empty);
                yScaleString = yScaleString.Replace(".0", string.Empty);
                yScaleString = yScaleString.Replace(",", string.Empty);

                zScaleString = zScaleString.Replace("(", string.Empty);
                zScaleString = zScaleString.Replace(")", string.Empty);
                zScaleString = zScaleString.Replace(".0", string.Empty);
                zScaleString = zScaleString.Replace(",", string.Empty);

                string parentId = trackPartsInfo[(j * 11) + 10];

                float xPosition;
                // When a field cannot be read, the value becomes 0; no exception is raised.
                float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPosition);

                float yPosition;
                float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPosition);

                float zPosition;
                float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPosition);

                float xRot;
                float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);

                float yRot;
                float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);

                float zRot;
                float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);

                float xScale;
                float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xScale);

                float yScale;
                float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out yScale);

                float zScale;
                float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zScale);

                // These local values are relative to this root. The trackEdit step below may move
                // the piece afterwards.
                trackPart.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
                trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
                trackPart.transform.localScale = new Vector3(xScale, yScale, zScale);

                // For example, template "PieceA" with parent id "12" becomes "PieceA12". Field 10
                // of the waypoint, asset and collectible records must equal this full name for
                // their GameObject.Find to succeed.
                trackPart.transform.name = resourceName + parentId;

                // GameObject.Find only finds active objects and returns null on a miss, which
                // makes the reparent throw. Unity's parent setter keeps the world pose, so the
                // piece stays where it was just placed.
                if (trackEdit)
                {
                    GameObject gridParent = GameObject.Find(parentId);
                    trackPart.transform.parent = gridParent.transform;
                }

                // The order of addition decides which piece becomes the start piece below.
                generatedTrack.Add(trackPart.transform);

                // Colliders are made triggers, so pieces report overlaps without blocking physics.
                if (trackSprite.cachedCollider) trackSprite.cachedCollider.isTrigger = true;
            }

            // The first piece in generatedTrack becomes the start piece. A StartingBacking prefab
            // from Resources goes under its Track child with identity rotation, unit scale and
            // local z of -12, and is then told to set the start point.
            if (GameManager.Current)
            {
                GameManager.Current.startPiece = generatedTrack[0].gameObject;

                startingSprite = Instantiate(Resources.Load("Prefabs/TrackSections/StartingBacking")) as GameObject;
                startingSprite.transform.parent = GameManager.Current.startPiece.transform.FindChild("Track");
                startingSprite.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                startingSprite.transform.localPosition = new Vector3(0.0f, 0.0f, -12.0f);
                startingSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                startingSprite.GetComponent<StartCreator>().SetStartPoint(true);
            }

            // Runs after every piece is placed and parented. GetComponent must find a
            // TrackPositioning on each piece, or this loop throws.
            foreach (Transform trans in generatedTrack)
            {
                TrackPositioning trackPos = trans.GetComponent<TrackPositioning>();
                trackPos.enabled = true;
            }

            // Each yield return StartCoroutine waits for that stage to end, so waypoints, assets
            // and collectibles load in that order. All three overwrite trackPartsInfo and
            // trackPartCount, so the piece data is gone once they start.
            yield return StartCoroutine(GenerateWaypoints(trackName));
            yield return StartCoroutine(GenerateOnTrackAssets(trackName));
            yield return StartCoroutine(GenerateTrackCollectibleAssets(trackName));
        }
        else
        {
            // When no track data is found, a Flurry analytics event is logged. The event name
            // includes the track name and carries a Platform parameter.
            Dictionary<string, string> flurryParams = new Dictionary<string, string>();
            flurryParams.Add("Platform", "OUYA");

            FlurryAndroid.logEvent("Could Not Find Track => " + trackName, flurryParams, false);
        }
    }

    /// <summary>
    /// Loads the waypoint records, which have 11 fields like pieces, and clones DefaultWaypoint
    /// under the WaypointParent of the piece named in field 10. GenerateLevel must already have
    /// created that piece; it must be active for GameObject.Find. Everything runs in a single
    /// frame.
    /// </summary>
    public IEnumerator GenerateWaypoints(string levelName)
    {
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);

        string levelPacked = PlayerPrefs.GetString(levelName + "Waypoints");
        levelPacked = string.Empty;

        foreach (string track in GameManager.Current.defaultTracks)
        {
            if (track.Equals(levelName))
            {
                levelPacked = GetLevelWaypointsData(levelName, index);
                break;
            }
            else
            {
                levelPacked = PlayerPrefs.GetString(levelName + "Waypoints");
            }
        }

        // There is no length check here. Empty data splits into one empty string, so
        // trackPartCount is 0 and no waypoint is made.
        string[] tempArray = levelPacked.Split('*');
        trackPartCount = tempArray.Length - 1;

        // Cleared only now, after the split, which discards the piece data GenerateLevel loaded.
        trackPartsInfo.Clear();

        for (int k = 0; k < tempArray.Length; k++)
        {
            if (tempArray[k].Length > 0)
            {
                string[] lines = tempArray[k].Split(","[0]);
                for (int j = 0; j < lines.Length; j++)
                {
                    trackPartsInfo.Add(lines[j]);
                }
            }
        }

        for (int j = 0; j < trackPartCount; j++)
        {
            string resourceName = trackPartsInfo[(j * 11) + 0].Replace(" (UnityEngine.Transform)", string.Empty);
            // Field 10 holds the piece's full scene name, such as "PieceA12", not just its parent
            // id.
            string parentPieceName = trackPartsInfo[(j * 11) + 10];

            GameObject trackPart = Instantiate(transform.FindChild("TrackPieces/DefaultWaypoint").gameObject) as GameObject;

            GameObject parentPiece = GameObject.Find(parentPieceName);
            // If no piece has that name, parentPiece is null and this line throws. A piece without
            // a Track/WaypointParent child throws the same way.
            trackPart.transform.parent = parentPiece.transform.FindChild("Track/WaypointParent").transform;

            // Same cleaning and parsing as for pieces; an unreadable field becomes 0.
            string xPosString = trackPartsInfo[(j * 11) + 1];
            string yPosString = trackPartsInfo[(j * 11) + 2];
            string zPosString = trackPartsInfo[(j * 11) + 3];
            string xRotString = trackPartsInfo[(j * 11) + 4];
            string yRotString = trackPartsInfo[(j * 11) + 5];
            string zRotString = trackPartsInfo[(j * 11) + 6];
            string xScaleString = trackPartsInfo[(j * 11) + 7];
            string yScaleString = trackPartsInfo[(j * 11) + 8];
            string zScaleString = trackPartsInfo[(j * 11) + 9];

            xPosString = xPosString.Replace("(", string.Empty);
            xPosString = xPosString.Replace(")", string.Empty);
            xPosString = xPosString.Replace(".0", string.Empty);
            xPosString = xPosString.Replace(",", string.Empty);

            yPosString = yPosString.Replace("(", string.Empty);
            yPosString = yPosString.Replace(")", string.Empty);
            yPosString = yPosString.Replace(".0", string.Empty);
            yPosString = yPosString.Replace(",", string.Empty);

            zPosString = zPosString.Replace("(", string.Empty);
            zPosString = zPosString.Replace(")", string.Empty);
            zPosString = zPosString.Replace(".0", string.Empty);
            zPosString = zPosString.Replace(",", string.Empty);

            xRotString = xRotString.Replace("(", string.Empty);
            xRotString = xRotString.Replace(")", string.Empty);
            xRotString = xRotString.Replace(".0", string.Empty);
            xRotString = xRotString.Replace(",", string.Empty);

            yRotString = yRotString.Replace("(", string.Empty);
            yRotString = yRotString.Replace(")", string.Empty);
            yRotString = yRotString.Replace(".0", string.Empty);
            yRotString = yRotString.Replace(",", string.Empty);

            zRotString = zRotString.Replace("(", string.Empty);
            zRotString = zRotString.Replace(")", string.Empty);
            zRotString = zRotString.Replace(".0", string.Empty);
            zRotString = zRotString.Replace(",", string.Empty);

            xScaleString = xScaleString.Replace("(", string.Empty);
            xScaleString = xScaleString.Replace(")", string.Empty);
            xScaleString = xScaleString.Replace(".0", string.Empty);
            xScaleString = xScaleString.Replace(",", string.Empty);

            yScaleString = yScaleString.Replace("(", string.Empty);
            yScaleString = yScaleString.Replace(")", string.Empty);
            yScaleString = yScaleString.Replace(".0", string.Empty);
            yScaleString = yScaleString.Replace(",", string.Empty);

            zScaleString = zScaleString.Replace("(", string.Empty);
            zScaleString = zScaleString.Replace(")", string.Empty);
            zScaleString = zScaleString.Replace(".0", string.Empty);
            zScaleString = zScaleString.Replace(",", string.Empty);

            float xPosition;
            float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPosition);

            float yPosition;
            float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPosition);

            float zPosition;
            float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPosition);

            float xRot;
            float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);

            float yRot;
            float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);

            float zRot;
            float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);

            float xScale;
            float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xScale);

            float yScale;
            float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out yScale);

            float zScale;
            float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zScale);

            // The values are local to WaypointParent, which sits at zero offset and zero rotation
            // on the sprite, so they act in the sprite's space.
            trackPart.transform.localPosition = new Vector3(xPosition, yPosition, zPosition);
            trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
            trackPart.transform.localScale = new Vector3(xScale, yScale, zScale);

            trackPart.transform.name = resourceName;
            waypoints.Add(trackPart);
        }

        // Enables WaypointCreator on every waypoint in the list, including ones from earlier
        // calls, since the list is never cleared. Every DefaultWaypoint clone must carry one, or
        // this loop throws.
        foreach (GameObject g in waypoints)
        {
            g.GetComponent<WaypointCreator>().enabled = true;
        }

        // The only yield comes at the end, so every waypoint is built within one frame.
        yield return 0;
    }

    /// <summary>
    /// Loads on-track asset records of 12 fields each; field 11 names the asset type. Each asset is
    /// cloned from the OnTrackAsset template and attached under the OnTrackAssetParent of the piece
    /// named in field 10.
    /// </summary>
    public IEnumerator GenerateOnTrackAssets(string levelName)
    {
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);

        string levelPacked = PlayerPrefs.GetString(levelName + "OnTrackAssets");
        levelPacked = string.Empty;

        foreach (string track in GameManager.Current.defaultTracks)
        {
            if (track.Equals(levelName))
            {
                levelPacked = GetLevelOTAData(levelName, index);
                break;
            }
            else
            {
                levelPacked = PlayerPrefs.GetString(levelName + "OnTrackAssets");
            }
        }

        // Empty data again yields a count of 0 and no assets.
        string[] tempArray = levelPacked.Split('*');
        trackPartCount = tempArray.Length - 1;

        trackPartsInfo.Clear();

        for (int k = 0; k < tempArray.Length; k++)
        {
            if (tempArray[k].Length > 0)
            {
                string[] lines = tempArray[k].Split(","[0]);
                for (int j = 0; j < lines.Length; j++)
                {
                    trackPartsInfo.Add(lines[j]);
                }
            }
        }

        for (int j = 0; j < trackPartCount; j++)
        {
            // The stride is 12 here, so record 1's name is at index 12 and its type at index 23.
            string resourceName = trackPartsInfo[(j * 12) + 0].Replace(" (UnityEngine.Transform)", string.Empty);
            string parentPieceName = trackPartsInfo[(j * 12) + 10];
            GameObject trackPart = Instantiate(transform.FindChild("TrackPieces/OnTrackAsset").gameObject) as GameObject;

            GameObject parentPiece = GameObject.Find(parentPieceName);

            // The piece's own local scale and Euler angles are copied onto its OnTrackAssetParent.
            // Because the holder sits below the piece, these values combine with the piece's
            // transform for every asset attached to it.
            parentPiece.transform.FindChild("Track/OnTrackAssetParent").transform.localScale = parentPiece.transform.localScale;
            parentPiece.transform.FindChild("Track/OnTrackAssetParent").transform.localEulerAngles = parentPiece.transform.localEulerAngles;

            trackPart.transform.parent = parentPiece.transform.FindChild("Track/OnTrackAssetParent").transform;
    

            // Fields 1–9 are cleaned and parsed as in the other stages.
            string xPosString = trackPartsInfo[(j * 12) + 1];
            string yPosString = trackPartsInfo[(j * 12) + 2];
            string zPosString = trackPartsInfo[(j * 12) + 3];
            string xRotString = trackPartsInfo[(j * 12) + 4];
            string yRotString = trackPartsInfo[(j * 12) + 5];
            string zRotString = trackPartsInfo[(j * 12) + 6];
            string xScaleString = trackPartsInfo[(j * 12) + 7];
            string yScaleString = trackPartsInfo[(j * 12) + 8];
            string zScaleString = trackPartsInfo[(j * 12) + 9];

            xPosString = xPosString.Replace("(", string.Empty);
            xPosString = xPosString.Replace(")", string.Empty);
            xPosString = xPosString.Replace(".0", string.Empty);
            xPosString = xPosString.Replace(",", string.Empty);

            yPosString = yPosString.Replace("(", string.Empty);
            yPosString = yPosString.Replace(")", string.Empty);
            yPosString = yPosString.Replace(".0", string.Empty);
            yPosString = yPosString.Replace(",", string.Empty);

            zPosString = zPosString.Replace("(", string.Empty);
            zPosString = zPosString.Replace(")", string.Empty);
            zPosString = zPosString.Replace(".0", string.Empty);
            zPosString = zPosString.Replace(",", string.Empty);

            xRotString = xRotString.Replace("(", string.Empty);
            xRotString = xRotString.Replace(")", string.Empty);
            xRotString = xRotString.Replace(".0", string.Empty);
            xRotString = xRotString.Replace(",", string.Empty);

            yRotString = yRotString.Replace("(", string.Empty);
            yRotString = yRotString.Replace(")", string.Empty);
            yRotString = yRotString.Replace(".0", string.Empty);
            yRotString = yRotString.Replace(",", string.Empty);

            zRotString = zRotString.Replace("(", string.Empty);
            zRotString = zRotString.Replace(")", string.Empty);
            zRotString = zRotString.Replace(".0", string.Empty);
            zRotString = zRotString.Replace(",", string.Empty);

            xScaleString = xScaleString.Replace("(", string.Empty);
            xScaleString = xScaleString.Replace(")", string.Empty);
            xScaleString = xScaleString.Replace(".0", string.Empty);
            xScaleString = xScaleString.Replace(",", string.Empty);

            yScaleString = yScaleString.Replace("(", string.Empty);
            yScaleString = yScaleString.Replace(")", string.Empty);
            yScaleString = yScaleString.Replace(".0", string.Empty);
            yScaleString = yScaleString.Replace(",", string.Empty);

            zScaleString = zScaleString.Replace("(", string.Empty);
            zScaleString = zScaleString.Replace(")", string.Empty);
            zScaleString = zScaleString.Replace(".0", string.Empty);
            zScaleString = zScaleString.Replace(",", string.Empty);

            float xPosition;
            float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPosition);

            float yPosition;
            float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPosition);

            float zPosition;
            float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPosition);

            float xRot;
            float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);

            float yRot;
            float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);

            float zRot;
            float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);

            float xScale;
            float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xScale);

            float yScale;
            float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out yScale);

            float zScale;
            float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zScale);

            // Depth is fixed at local z -13 rather than taken from the record; x and y come from
            // the record.
            trackPart.transform.localPosition = new Vector3(xPosition, yPosition, -13.0f);
            trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
            trackPart.transform.localScale = new Vector3(xScale, yScale, zScale);

            string assetTypeString = trackPartsInfo[(j * 12) + 11];

            OnTrackAssetManager onTrackAssetMan = trackPart.GetComponent<OnTrackAssetManager>();

            // An entry is matched when its enum ToString equals the saved text. With no match,
            // trackAssetType keeps the value the template clone already has; with several matches,
            // the last one wins.
            foreach (OnTrackAssets assetType in GameManager.Current.onTrackAssetList)
            {
                if (assetType.ToString() == assetTypeString)
                {
                    onTrackAssetMan.trackAssetType = assetType;
                }
            }

            // Called after the type is chosen, so the asset is set up for the loaded type.
            onTrackAssetMan.SetAsset();

            trackPart.transform.name = resourceName;

            // Layer 10 is set on the asset and its direct children only; deeper descendants keep
            // their own layer.
            trackPart.gameObject.layer = 10;

            for (int i = 0; i < trackPart.transform.GetChildCount(); i++)
            {
                trackPart.transform.GetChild(i).gameObject.layer = 10;
            }

            onTrackAssets.Add(trackPart);
        }

        // A single yield at the end, so every asset is built within one frame.
        yield return 0;
    }

    /// <summary>
    /// Loads collectible records of 12 fields each, creates the enabled kinds through
    /// InstantiateCollectible, then finishes loading. It links special objects, asks RaceMaster to
    /// spawn a weapon and disables this component.
    /// </summary>
    public IEnumerator GenerateTrackCollectibleAssets(string levelName)
    {
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);

        string levelPacked = PlayerPrefs.GetString(levelName + "TrackCollectible");
        levelPacked = string.Empty;

        foreach (string track in GameManager.Current.defaultTracks)
        {
            if (track.Equals(levelName))
            {
                levelPacked = GetLevelTCData(levelName, index);
                break;
            }
            else
            {
                levelPacked = PlayerPrefs.GetString(levelName + "TrackCollectible");
            }
        }

        string[] tempArray = levelPacked.Split('*');
        trackPartCount = tempArray.Length - 1;

        trackPartsInfo.Clear();

        for (int k = 0; k < tempArray.Length; k++)
        {
            if (tempArray[k].Length > 0)
            {
                string[] lines = tempArray[k].Split(","[0]);
                for (int j = 0; j < lines.Length; j++)
                {
                    trackPartsInfo.Add(lines[j]);
                }
            }
        }

        // When generateTrackCollectibles is off, no collectible is created, but the data is still
        // loaded and the rest of the method still runs.
        if (GameManager.Current.generateTrackCollectibles)
        {
            for (int j = 0; j < trackPartCount; j++)
            {
                string resourceName = trackPartsInfo[(j * 12) + 0].Replace(" (UnityEngine.Transform)", string.Empty);
                string parentPieceName = trackPartsInfo[(j * 12) + 10];

                // Six known names are created only when their GameManager switch is on; for
                // example, a "Mine" record is skipped while mines is false. Any other name is
                // always created.
                if (resourceName == "Boost")
                {
                    if (GameManager.Current.boosts)
                    {
                        InstantiateCollectible(resourceName, parentPieceName, j);
                    }
                }
                else if (resourceName == "EMP")
                {
                    if (GameManager.Current.emps)
                    {
                        InstantiateCollectible(resourceName, parentPieceName, j);
                    }
                }
                else if (resourceName == "Shield")
                {
                    if (GameManager.Current.shields)
                    {
                        InstantiateCollectible(resourceName, parentPieceName, j);
                    }
                }
                else if (resourceName == "Mine")
                {
                    if (GameManager.Current.mines)
                    {
                        InstantiateCollectible(resourceName, parentPieceName, j);
                    }
                }
                else if (resourceName == "Slw")
                {
                    if (GameManager.Current.slows)
                    {
                        InstantiateCollectible(resourceName, parentPieceName, j);
                    }
                }
                else if (resourceName == "Bump")
                {
                    if (GameManager.Current.bumps)
                    {
                        InstantiateCollectible(resourceName, parentPieceName, j);
                    }
                }
                else
                {
                    InstantiateCollectible(resourceName, parentPieceName, j);
                }
            }
        }

        // Waits one frame before linking special objects and finishing.
        yield return 0;

        // Runs even when nothing was created; the list then holds no entries and nothing happens.
        CorrectAllParts();

        // Unity's null check on RaceMaster.Current skips the weapon spawn when there is no
        // RaceMaster.
        if (RaceMaster.Current)
        {
            RaceMaster.Current.SpawnWeapon();
        }
        
        // Turns this component off as the last step of the load chain that GenerateLevel started.
        enabled = false;
    }

    /// <summary>
    /// Records the part in specialItems if it has a SpecialObjectsManager; other parts are ignored.
    /// </summary>
    void CheckThePart(Transform transformToCheck)
    {
        if (transformToCheck.GetComponent<SpecialObjectsManager>() != null)
        {
            SpecialObjectsManager thisSOM = transformToCheck.GetComponent<SpecialObjectsManager>();
            specialItems.Add(thisSOM);
        }
    }

    /// <summary>
    /// Hands each special object its position in specialItems. Every entry is a distinct new clone,
    /// so IndexOf returns its own slot: 0, 1, 2 and so on in creation order.
    /// </summary>
    void CorrectAllParts()
    {
        foreach (SpecialObjectsManager som in specialItems)
        {
            som.FindPortals(specialItems.IndexOf(som));
        }
    }


    /// <summary>
    /// Clones ZTrackCollectible for record j of the collectible data currently in trackPartsInfo,
    /// so it is only valid while that data is loaded, as in GenerateTrackCollectibleAssets. Every
    /// collectible goes under the shared _OnTrackCollectibleParent of this root, not under its
    /// piece.
    /// </summary>
    void InstantiateCollectible(string resourceName, string parentPieceName, int j)
    {
        GameObject trackPart = Instantiate(transform.FindChild("TrackPieces/ZTrackCollectible").gameObject) as GameObject;

        trackPart.transform.parent = transform.FindChild("_OnTrackCollectibleParent").transform;

        // Fields 1–9 are read with the 12-field stride; record 2's x position, for instance, is at
        // index 25.
        string xPosString = trackPartsInfo[(j * 12) + 1];
        string yPosString = trackPartsInfo[(j * 12) + 2];
        string zPosString = trackPartsInfo[(j * 12) + 3];
        string xRotString = trackPartsInfo[(j * 12) + 4];
        string yRotString = trackPartsInfo[(j * 12) + 5];
        string zRotString = trackPartsInfo[(j * 12) + 6];
        string xScaleString = trackPartsInfo[(j * 12) + 7];
        string yScaleString = trackPartsInfo[(j * 12) + 8];
        string zScaleString = trackPartsInfo[(j * 12) + 9];

        xPosString = xPosString.Replace("(", string.Empty);
        xPosString = xPosString.Replace(")", string.Empty);
        xPosString = xPosString.Replace(".0", string.Empty);
        xPosString = xPosString.Replace(",", string.Empty);

        yPosString = yPosString.Replace("(", string.Empty);
        yPosString = yPosString.Replace(")", string.Empty);
        yPosString = yPosString.Replace(".0", string.Empty);
        yPosString = yPosString.Replace(",", string.Empty);

        zPosString = zPosString.Replace("(", string.Empty);
        zPosString = zPosString.Replace(")", string.Empty);
        zPosString = zPosString.Replace(".0", string.Empty);
        zPosString = zPosString.Replace(",", string.Empty);

        xRotString = xRotString.Replace("(", string.Empty);
        xRotString = xRotString.Replace(")", string.Empty);
        xRotString = xRotString.Replace(".0", string.Empty);
        xRotString = xRotString.Replace(",", string.Empty);

        yRotString = yRotString.Replace("(", string.Empty);
        yRotString = yRotString.Replace(")", string.Empty);
        yRotString = yRotString.Replace(".0", string.Empty);
        yRotString = yRotString.Replace(",", string.Empty);

        zRotString = zRotString.Replace("(", string.Empty);
        zRotString = zRotString.Replace(")", string.Empty);
        zRotString = zRotString.Replace(".0", string.Empty);
        zRotString = zRotString.Replace(",", string.Empty);

        xScaleString = xScaleString.Replace("(", string.Empty);
        xScaleString = xScaleString.Replace(")", string.Empty);
        xScaleString = xScaleString.Replace(".0", string.Empty);
        xScaleString = xScaleString.Replace(",", string.Empty);

        yScaleString = yScaleString.Replace("(", string.Empty);
        yScaleString = yScaleString.Replace(")", string.Empty);
        yScaleString = yScaleString.Replace(".0", string.Empty);
        yScaleString = yScaleString.Replace(",", string.Empty);

        zScaleString = zScaleString.Replace("(", string.Empty);
        zScaleString = zScaleString.Replace(")", string.Empty);
        zScaleString = zScaleString.Replace(".0", string.Empty);
        zScaleString = zScaleString.Replace(",", string.Empty);

        float xPosition;
        // An unreadable field becomes 0 instead of throwing.
        float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPosition);

        float yPosition;
        float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPosition);

        float zPosition;
        float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPosition);

        float xRot;
        float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);

        float yRot;
        float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);

        float zRot;
        float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);

        float xScale;
        float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xScale);

        float yScale;
        float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out yScale);

        float zScale;
        float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zScale);

        // As in the other stages, the saved x and y are a local position under the 0.8-scaled
        // root. The z value is fixed at -13.
        trackPart.transform.localPosition = new Vector3(xPosition, yPosition, -13.0f);
        // Rotation and scale are taken from the record unchanged.
        trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
        trackPart.transform.localScale = new Vector3(xScale, yScale, zScale);

        string collectibleTypeString = trackPartsInfo[(j * 12) + 11];

        TrackCollectibleManager tcMan = trackPart.GetComponent<TrackCollectibleManager>();

        // Matched by enum ToString, as for on-track assets. With no match, the clone keeps its
        // template value; with several matches, the last one wins.
        foreach (TrackCollectibles collectibleType in GameManager.Current.trackCollectiblesList)
        {
            if (collectibleType.ToString() == collectibleTypeString)
            {
                tcMan.trackCollectibleType = collectibleType;
            }
        }

        // The collectible is named after field 0, e.g. "Mine".
        trackPart.transform.name = resourceName;

        // Layer 10 is set on the root and its direct children only.
        trackPart.gameObject.layer = 10;

        for (int i = 0; i < trackPart.transform.GetChildCount(); i++)
        {
            trackPart.transform.GetChild(i).gameObject.layer = 10;
        }

        // Called after the type and layers are set, with the type chosen above.
        tcMan.SetAsset(tcMan.trackCollectibleType);

        // Every created collectible is kept, whether or not it is special.
        trackCollectibles.Add(trackPart);

        // Collectibles carrying a SpecialObjectsManager are recorded here for CorrectAllParts.
        CheckThePart(trackPart.transform);
    }
}
