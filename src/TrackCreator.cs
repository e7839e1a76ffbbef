/*
 * Runs an in-game track editor driven by one gamepad. A pre-build menu either lists saved tracks
 * or asks for a new name. After that, a state machine held in builderStatus walks the user through
 * stages: laying track pieces on a square grid, placing ordered waypoints, decorating pieces with
 * on-track assets, and placing collectibles and portal pairs. Each stage saves its layer to
 * PlayerPrefs as '*'-terminated records of comma-split Vector3 text. GenerateLevel and its three
 * follow-up coroutines rebuild a track from those records or from built-in text assets. Update
 * sends input by begin, preBuildStatus and builderStatus, and most actions also refresh the help
 * text and button labels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// One instance per editor scene, and Start registers it as Current. Grid slots, list entries and
/// pieces are all created as its children at runtime. Pieces are found again later by name, so the
/// way slots and pieces are named is part of the saved format.
/// </summary>
public class TrackCreator : MonoBehaviour
{
    /// <summary>
    /// Every OuyaInput query in this class reads this one player's controller.
    /// </summary>
    public OuyaPlayer observedPlayer;

    private static TrackCreator s_Inst = null;

    /// <summary>
    /// Returns the instance registered in Start. Before Start runs it logs an error and still
    /// returns null, so callers must check the result.
    /// </summary>
    public static TrackCreator Current
    {
        get
        {
            if (s_Inst == null)
            {
                Debug.Log("Error! No Existing Track Creator!");
            }
            return s_Inst;
        }
    }
	
	private TouchScreenKeyboard m_Keyboard;
    /// <summary>
    /// Editor state read by CheckForInput: 1 grid navigation, 2 choosing a piece, 3 confirming the
    /// track, 4 waypoints, 5 and 6 choosing and moving an on-track asset, 7 and 8 the same for
    /// collectibles, 9 and 10 placing a portal's exit, 13 and 14 removal, 100 finished, 101 and 102
    /// quit confirmation. The values 0 and -1 fall to the default case, so they block input while a
    /// step runs or while the scene unloads.
    /// </summary>
    public int builderStatus;
    /// <summary>
    /// Grid slots in row-major order: slot (x, y) sits at index x + xCount * y, the formula every
    /// cursor move uses. With xCount 5, x 2 and y 3 give index 17.
    /// </summary>
    public List<tk2dSprite> allSlots = new List<tk2dSprite>();
    /// <summary>
    /// Spacing between slot centres in the creator's local units. GetAllDetailsForTrackPiece also
    /// uses half of it as the catch radius of a slot.
    /// </summary>
    public float gridSize = 900f;
    /// <summary>
    /// The side menu spaces its entries by 2.5 times this value, which is 2267.5 at the default
    /// 907.
    /// </summary>
    public float gapBetweenPrefabs = 907f;
    public tk2dSprite empty;
    /// <summary>
    /// Grid side length. The grid is xCount by xCount, so both cursor indices are clamped to
    /// 0..xCount-1.
    /// </summary>
    public int xCount;
    /// <summary>
    /// Track-piece prefabs copied into allPrefabs in Start. Their order is the side-menu order and
    /// the index that GenerateAsset takes.
    /// </summary>
    public GameObject[] allObjects;
    public List<GameObject> allPrefabs = new List<GameObject>();
    public List<Transform> allPrefabsTrans = new List<Transform>();
    public tk2dSprite prefabsBackground;
    public tk2dSprite currentSprite;
    /// <summary>
    /// Name of the grid slot that holds the start piece. AddWaypoint refuses this slot. State 2
    /// does not add this slot's piece to trackParts again, because PutStartSpriteInObject already
    /// put it at index 0.
    /// </summary>
    public string startPieceParentName;
    public GameObject startPiece;
    public GameObject selectedTrackPiece;
    public Transform prefabParent;
    /// <summary>
    /// Count shown on waypointCounter. It is also appended to each new waypoint's name, so the
    /// names run in placement order.
    /// </summary>
    public int waypointsAdded = 0;
    public tk2dTextMesh waypointCounter;
    public tk2dTextMesh greenButtonText;
    public tk2dTextMesh blueButtonText;
    public tk2dTextMesh yellowButtonText;
    public tk2dTextMesh redButtonText;
    public tk2dTextMesh sidewaysArrowText;
    public tk2dTextMesh greenButtonTextMini;
    public tk2dTextMesh blueButtonTextMini;
    public tk2dTextMesh yellowButtonTextMini;
    public tk2dTextMesh redButtonTextMini;
    public tk2dTextMesh sidewaysArrowTextMini;
    public tk2dTextMesh r1L1ButtonTextMini;
    public GameObject waypoint;
    public GameObject startSprite;
    /// <summary>
    /// Placed pieces in save order. Index 0 holds the start piece, because PutStartSpriteInObject
    /// inserts there and SaveTrackPartInfoToPlayerPrefs re-seats the start sprite on index 0.
    /// </summary>
    public List<Transform> trackParts = new List<Transform>();
    /// <summary>
    /// Waypoints in the order they were placed or loaded; this order is the route order that gets
    /// saved.
    /// </summary>
    public List<Transform> waypoints = new List<Transform>();
    public GameObject onTrackAssetPrefab;
    public GameObject currentOnTrackAsset;
    public OnTrackAssets currentOnTrackAssetType;
    /// <summary>
    /// Every finalised on-track asset across all pieces. The asset saves write this whole list.
    /// </summary>
    public List<Transform> onTrackAssets = new List<Transform>();
    /// <summary>
    /// Every finalised collectible, including both halves of each portal. Ordinary collectibles and
    /// portal entrances are parented under the creator's own OnTrackAssetParent rather than under a
    /// piece, so a piece's share is found by position.
    /// </summary>
    public List<Transform> trackCollectibleAssets = new List<Transform>();
    public GameObject trackCollectibleAssetPrefab;
    public GameObject currentTrackCollectibleAsset;
    /// <summary>
    /// Scratch list holding the comma-split fields of the layer being loaded. Pieces and waypoints
    /// use 11 fields per record; assets and collectibles use 12.
    /// </summary>
    public List<string> trackPartsInfo = new List<string>();
    /// <summary>
    /// Scratch lists that GetAllDetailsForTrackPiece fills for a single piece. They are cleared
    /// before each fill, so they only ever describe the last piece analysed.
    /// </summary>
    public List<Transform> currentTrackPieceCollectibles = new List<Transform>();
    public List<Transform> currentTrackPieceAssets = new List<Transform>();
    public List<Transform> currentWaypoints = new List<Transform>();
    [HideInInspector]
    public int xIndex;
    [HideInInspector]
    public int yIndex;
    [HideInInspector]
    public int scaleCount = 0;
    [HideInInspector]
    public tk2dTextMesh helpText;
    public float animDuration = 0.25f;
	
	/// <summary>
	/// Stick deflection that counts as a press. A stick move fires once when it passes this value
	/// in either direction. It re-arms only when that axis reads exactly 0, tracked through
	/// canScrollX and canScrollY.
	/// </summary>
	public float analogueRegister = 0.5f;
	private bool canScrollY = true;
	private bool canScrollX = true;
    /// <summary>
    /// Collectibles carrying a SpecialObjectsManager, gathered while loading. CorrectAllParts
    /// passes each one its index in this list.
    /// </summary>
    public List<SpecialObjectsManager> specialItems = new List<SpecialObjectsManager>();
    [HideInInspector]
    public int currentItem;
    /// <summary>
    /// Per-piece cap on on-track assets, checked in AddOnTrackAsset. Collectibles have no such cap.
    /// </summary>
    public int maxCountForAssets = 100;
    public string userTrackName;
    [HideInInspector]
    private int portalsCount = 0;
    [HideInInspector]
    public TrackCollectibles currentTrackCollectibleType;
    public Transform currentOnTrackAssetPiece;
    /// <summary>
    /// Index into the removal list browsed in state 13 or 14. Both states share it, and it resets
    /// to 0 on entering either state and after each deletion.
    /// </summary>
    public int currentOnTrackAssetIndex = 0;
    /// <summary>
    /// Rate used for stick placement in states 6, 8 and 10. Full deflection moves 150 units and
    /// turns 150 degrees per second, which is 2.5 per frame at 60 frames per second.
    /// </summary>
    public float moveSpeed = 150f;
    /// <summary>
    /// Record count of the layer being loaded: the '*'-split length minus one. Every record ends
    /// with '*', which leaves an empty last element.
    /// </summary>
    private int trackPartCount;
    /// <summary>
    /// Saved track names read from the "CustomTracks" key, with empty entries and duplicates
    /// dropped. List positions match customTracksTextMesh one to one.
    /// </summary>
    public List<string> customTrackNames = new List<string>();
    private List<tk2dTextMesh> customTracksTextMesh = new List<tk2dTextMesh>();
    public string trackName;
    /// <summary>
    /// False while the pre-build menu runs. Once it is true, Update hands all input to
    /// CheckForInput.
    /// </summary>
    public bool begin = false;
    private FourVertexGradient m_StartingTextBacking;
    private tk2dTextMesh m_StarterText;
    /// <summary>
    /// Found on first use under the creator's parent, so the creator must sit under an object that
    /// has a "StartText" child.
    /// </summary>
    public tk2dTextMesh cachedStartText
    {
        get
        {
            if (m_StarterText == null)
            {
                m_StarterText = transform.parent.FindChild("StartText").GetComponent<tk2dTextMesh>();
            }
            return m_StarterText;
        }
    }

    /// <summary>
    /// Found under the start text. It is the backing that CreateListView shows and that
    /// coShowAllCustomTracks scales up as the saved-track list.
    /// </summary>
    public FourVertexGradient cachedStartingBackground
    {
        get
        {
            if (m_StartingTextBacking == null)
            {
                m_StartingTextBacking = cachedStartText.cachedTransform.FindChild("StartTextBackground").GetComponent<FourVertexGradient>();
            }
            return m_StartingTextBacking;
        }
    }

    /// <summary>
    /// Single parameter set, built in Start, attached to every analytics event this class logs.
    /// </summary>
    Dictionary<string, string> flurryParams;
    private tk2dTextMesh m_TrackTitleText;
    /// <summary>
    /// Found on first use as the creator's "TrackTitle" child. It shows the accepted or loaded
    /// track name.
    /// </summary>
    public tk2dTextMesh cachedTrackTitleText
    {
        get
        {
            if (m_TrackTitleText == null)
            {
                m_TrackTitleText = transform.FindChild("TrackTitle").GetComponent<tk2dTextMesh>();
            }
            return m_TrackTitleText;
        }
    }

    public tk2dFontData fontData;
    /// <summary>
    /// Pre-build menu state. 0 waits for R1 (new track) or L1 (saved list); -1 blocks input while
    /// the list animates in; 1 lets the user browse the list.
    /// </summary>
    private int preBuildStatus = 0;
    /// <summary>
    /// Highlighted list entry. Names are laid out ten to a column, so a step of 1 moves along a
    /// column and a step of 10 jumps a whole column.
    /// </summary>
    private int currentTrackNameIndex = 0;
	public Transform controlsHelp;

    /// <summary>
    /// Registers the singleton, builds the grid and side menu, and reads the saved track names. The
    /// HUD alpha halved here is doubled back in coBackToMainMenu, so the two must stay paired.
    /// </summary>
    void Start()
    {
        s_Inst = this;
        foreach (GameObject item in allObjects)
        {
            allPrefabs.Add(item);
        }
        GameManager.Current.inEditor = true;
        SetGrid();
        PopulatePartsToSideMenu();
        flurryParams = new Dictionary<string, string>();
        flurryParams.Add("Platform", "OUYA");

        // Names are stored as one '*'-separated string with a trailing '*', such as "Alpha*Beta*".
        // The default "*" splits into two empty strings, which the length check drops, so a device
        // with no saves gets an empty list.
        string trackNamesString = PlayerPrefs.GetString("CustomTracks", "*");
        string[] namesStringArray = trackNamesString.Split('*');
        if (namesStringArray.Length > 0)
        {
            foreach (string item in namesStringArray)
            {
				string entry = item;
                // Skips empty pieces and any name already listed, so a name repeated in the stored
                // string appears only once.
                if (entry.Length > 0 && !customTrackNames.Exists(delegate(string element)
				{
					return element == entry;
				}))
				{
					customTrackNames.Add(entry);
				}
            }
        }

        // Dims each element of the running timer HUD to half its alpha while the editor is open;
        // for example, 0.8 becomes 0.4. Text meshes need Commit before the new colour shows, while
        // sprites do not.
        if (TimeKeeper.Current)
        {
            foreach (tk2dGuiElement element in TimeKeeper.Current.cachedElements)
            {
                if (element.cachedSprite)
                {
                    element.cachedSprite.color = new Color(element.cachedSprite.color.r, element.cachedSprite.color.g, element.cachedSprite.color.b, element.cachedSprite.color.a / 2);
                }
                else if (element.cachedText)
                {
                    element.cachedText.color = new Color(element.cachedText.color.r, element.cachedText.color.g, element.cachedText.color.b, element.cachedText.color.a / 2);
                    element.cachedText.Commit();
                }
            }
        }
        // The main camera is on at start. Placement and removal states swap to secondaryCamera,
        // and cancelling or finishing swaps back.
        originalCamera.enabled = true;
    }

    /// <summary>
    /// Builds xCount by xCount slots row by row, so list order matches the x + xCount * y index.
    /// Slot (x, y) sits at (gridSize * x, gridSize * y, -1); with gridSize 900, slot (2, 3) is at
    /// (1800, 2700). Names join row then column, giving "Grid Slot 32" for y 3 and x 2, and saved
    /// records and GameObject.Find depend on these names.
    /// </summary>
    public void SetGrid()
    {
        for (int y = 0; y < xCount; ++y)
        {
            for (int x = 0; x < xCount; ++x)
            {
                tk2dSprite slot = Instantiate(empty) as tk2dSprite;
                slot.cachedTransform.parent = transform;
                slot.cachedTransform.localPosition = new Vector3((gridSize * x), (gridSize * y), -1);
                slot.cachedTransform.localScale = Vector3.one;
                slot.cachedTransform.name = "Grid Slot " + y + x;
                allSlots.Add(slot);
            }
        }
        // Slot 0 starts as the cursor. Throughout the cursor code, "Empty 3" is the highlighted
        // look and "Empty" is the plain one.
        allSlots[0].spriteId = allSlots[0].GetSpriteIdByName("Empty 3");
        currentSprite = allSlots[0];
    }

    /// <summary>
    /// Instantiates one copy of each prefab into the side menu at y = -(2.5 * gap * index), which
    /// is 0, -2267.5 and -4535 for the first three at the default gap. All copies are dimmed to
    /// half alpha except entry 0, the selection that currentItem starts on.
    /// </summary>
    public void PopulatePartsToSideMenu()
    {
        for (int y = 0; y < allPrefabs.Count; ++y)
        {
            GameObject track = Instantiate(allPrefabs[y]) as GameObject;
            // Strips Unity's "(Clone)" suffix so the menu entry carries the bare prefab name.
            track.transform.name = track.transform.name.Replace("(Clone)", string.Empty);
            track.transform.parent = prefabParent;
            track.transform.localPosition = new Vector3(0, -(gapBetweenPrefabs * 2.5f * y), -1);
            // Each prefab must have a child named "Track" that carries a tk2dSprite; most of this
            // class reaches pieces through that child.
            tk2dSprite trackSprite = track.transform.FindChild("Track").GetComponent<tk2dSprite>();
            trackSprite.color = new Color(trackSprite.color.r, trackSprite.color.g, trackSprite.color.b, 0.5f);
            allPrefabsTrans.Add(track.transform);
        }
        tk2dSprite firstTrackSprite = allPrefabsTrans[0].transform.FindChild("Track").GetComponent<tk2dSprite>();
        firstTrackSprite.color = new Color(firstTrackSprite.color.r, firstTrackSprite.color.g, firstTrackSprite.color.b, 1f);
    }

    /// <summary>
    /// Leaves the editor. builderStatus -1 stops input, the HUD alpha is restored, and the main
    /// menu loads additively. Once it has loaded, the creator's parent is destroyed and unused
    /// assets are freed. gameStatus reads 1 during the load and 0 after it. Nothing is saved on
    /// this path.
    /// </summary>
    private IEnumerator coBackToMainMenu()
    {
        builderStatus = -1;
        GameManager.Current.gameStatus = 1;
        if (TimeKeeper.Current)
        {
            foreach (tk2dGuiElement element in TimeKeeper.Current.cachedElements)
            {
                if (element.cachedSprite)
                {
                    // Doubles the alpha that Start halved; for example, 0.4 returns to 0.8.
                    element.cachedSprite.color = new Color(element.cachedSprite.color.r, element.cachedSprite.color.g, element.cachedSprite.color.b, element.cachedSprite.color.a * 2);
                }
                else if (element.cachedText)
                {
                    element.cachedText.color = new Color(element.cachedText.color.r, element.cachedText.color.g, element.cachedText.color.b, element.cachedText.color.a * 2);
                    element.cachedText.Commit();
                }
            }
        }
        // Waits for the additive load to finish, so the main menu exists before the editor's root
        // is destroyed.
        yield return Application.LoadLevelAdditiveAsync("MainMenu");
        GameManager.Current.UpdateCustomTracks();
        CustomMessages.Current.messageBoxParent.localPosition = new Vector3(0f, -700f, 0f);
        GameManager.Current.gameStatus = 0;
        GameManager.Current.inEditor = false;
        // Destroying the parent removes the grid, every piece and this creator together.
        Destroy(transform.parent.gameObject);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Builds one hidden, transparent text mesh per saved name under the list background, then
    /// starts coShowAllCustomTracks to reveal them. Entries fill columns of ten at x -0.9, -0.3 and
    /// 0.3, with rows 0.15 apart starting at y 0.8; for i 13 that is column 1, row 3, at (-0.3,
    /// 0.35). With no saved names it shows a prompt and sets preBuildStatus back to 0, so R1 still
    /// works.
    /// </summary>
    private void CreateListView()
    {
        // Blocks pre-build input until the reveal coroutine sets preBuildStatus to 1.
        preBuildStatus = -1;
        cachedStartingBackground.cachedRenderer.enabled = true;
        if (customTrackNames.Count > 0)
        {
            for (int i = 0; i < customTrackNames.Count; i++)
            {
                GameObject nameObject = new GameObject();
                nameObject.transform.localScale = Vector3.one;
                nameObject.transform.parent = cachedStartingBackground.cachedTransform;
                if (i < 10)
                {
                    nameObject.transform.localPosition = new Vector3(-0.9f, 0.8f + (i * -0.15f), -1f);
                }
                else if (i < 20)
                {
                    nameObject.transform.localPosition = new Vector3(-0.29999995f, 0.8f + ((i - 10) * -0.15f), -1f);
                }
                else if (i < 30)
                {
                    nameObject.transform.localPosition = new Vector3(0.30000007f, 0.8f + ((i - 20) * -0.15f), -1f);
                }
                nameObject.AddComponent<tk2dTextMesh>();
                nameObject.name = customTrackNames[i];
                tk2dTextMesh text = nameObject.GetComponent<tk2dTextMesh>();
                text.cachedRenderer.enabled = false;
                text.font = fontData;
                // Starts fully transparent; the second phase of coShowAllCustomTracks fades alpha
                // up to 1.
                text.color = new Color(1f,1f,1f,0f);
                text.Commit();
                text.scale = new Vector3(2.5f, 2.5f, 2.5f);
                text.anchor = TextAnchor.LowerLeft;
                text.text = customTrackNames[i];
                text.Commit();
                customTracksTextMesh.Add(text);
            }
            StartCoroutine(coShowAllCustomTracks());
        }
        else
        {
            cachedStartText.text = "You have no\nSaved Tracks,\npress R1 to\ncreate a new\ntrack.";
            cachedStartText.Commit();
            cachedStartText.cachedRenderer.enabled = true;
            preBuildStatus = 0;
        }
    }

    /// <summary>
    /// Grows the background from (3000, 2000) to (6000, 4000) over 0.5 s, then enables the names
    /// and fades them in over 0.25 s. Clamping t to the duration makes the last frame land exactly
    /// on the end values. Only after both phases is the current entry tinted orange and
    /// preBuildStatus set to 1, so list input never indexes text meshes before they are visible.
    /// </summary>
    private IEnumerator coShowAllCustomTracks()
    {
        float t = 0f;
        float duration = 0.5f;
        while (t < duration)
        {
            t += Time.deltaTime;
            if (t >= duration)
            {
                t = duration;
            }
            float xval = tk2dEasing.Ease(3000f, 6000f, t / duration);
            float yVal = tk2dEasing.Ease(2000f, 4000f, t / duration);
            cachedStartingBackground.cachedTransform.localScale = new Vector3(xval, yVal, 1f);
            yield return 0;
        }
        t = 0f;
        // Halved, so the fade takes 0.25 s.
        duration /= 2;
        foreach (tk2dTextMesh textMesh in customTracksTextMesh)
        {
            textMesh.cachedRenderer.enabled = true;
        }
        while (t < duration)
        {
            t += Time.deltaTime;
            if (t >= duration)
            {
                t = duration;
            }
            float val = tk2dEasing.Ease(0f, 1f, t / duration);
            foreach (tk2dTextMesh textMesh in customTracksTextMesh)
            {
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, val);
                textMesh.Commit();
            }
            yield return 0;
        }
        // (1, 0.65, 0) is the orange used as the highlight colour by every list move.
        customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
        customTracksTextMesh[currentTrackNameIndex].Commit();
        preBuildStatus = 1;
    }

    /// <summary>
    /// Before begin is set, handles the pre-build menu according to preBuildStatus; afterwards,
    /// everything goes to CheckForInput. Buttons use GetButtonDown, so each press acts once per
    /// press rather than once per frame.
    /// </summary>
    private void Update()
    {
        if (begin)
        {
            CheckForInput();
        }
        else
        {
            switch (preBuildStatus)
            {
                case 0:
                    // R1 starts naming a new track and L1 opens the saved list; both hide the
                    // start prompt first.
                    if (OuyaInput.GetButtonDown(OuyaButton.R1, observedPlayer))
                    {
                        TurnOffStartText();
                        // Started by name so that CheckTheName can stop it with
                        // StopCoroutine("EnterNameOfTrack") and start it again. That call only
                        // finds coroutines started from a string.
                        StartCoroutine("EnterNameOfTrack");
                    }
                    else if (OuyaInput.GetButtonDown(OuyaButton.L1, observedPlayer))
                    {
                        TurnOffStartText();
                        CreateListView();
                    }
                    break;
                case 1:
                    if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                    {
                        MoveUpTheList();
                    }
                    else if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                    {
                        MoveDownTheList();
                    }
                    if (OuyaInput.GetButtonDown(OuyaButton.DpadRight, observedPlayer))
                    {
                        MoveRightOnTheList();
                    }
                    else if (OuyaInput.GetButtonDown(OuyaButton.DpadLeft, observedPlayer))
                    {
                        MoveLeftOnTheList();
                    }
                    // O loads the highlighted track, U deletes it, and R1 hides the list and names
                    // a new track instead.
                    if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                    {
                        SelectTrackToLoad();
                    }
                    if(OuyaInput.GetButtonDown(OuyaButton.U, observedPlayer))
                    {
                        DeleteSelectedTrack();
                    }
                    if(OuyaInput.GetButtonDown(OuyaButton.R1, observedPlayer))
                    {
                        TurnOffStartText();
                        cachedStartingBackground.cachedRenderer.enabled = false;
                        foreach (tk2dTextMesh text in customTracksTextMesh)
                        {
                            text.cachedRenderer.enabled = false;
                        }
                        StartCoroutine("EnterNameOfTrack");
                    }
					
					
                    // Pushing the stick past analogueRegister moves once. The latch clears only
                    // when the axis reads exactly 0, so a stick held between 0 and the threshold
                    // neither moves nor re-arms. Positive Y moves up the list, toward lower
                    // indices.
                    if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) >= analogueRegister)
                    {
                        if (canScrollY)
                        {
                            canScrollY = false;
                            MoveUpTheList();
                        }
                    }else if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) <= -analogueRegister)
                    {
                        if (canScrollY)
                        {
                            canScrollY = false;
                            MoveDownTheList();
                        }
                    }
                    else if(OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) == 0)
                    {
                        canScrollY = true;
                    }
					
                    // Same latch on the X axis: right jumps a column forward and left a column
                    // back.
                    if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) >= analogueRegister)
                    {
                        if (canScrollX)
                        {
                            canScrollX = false;
                            MoveRightOnTheList();
                        }
                    }else if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) <= -analogueRegister)
                    {
                        if (canScrollX)
                        {
                            canScrollX = false;
                            MoveLeftOnTheList();
                        }
                    }
                    else if(OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) == 0)
                    {
                        canScrollX = true;
                    }
                    break;
            }
            
        }
    }

    /// <summary>
    /// Unhighlights the current entry, steps to the previous index and wraps from 0 to the last
    /// entry; with 14 names, index 0 goes to 13. The new entry is then tinted orange.
    /// </summary>
    private void MoveUpTheList()
    {
        customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 1f, 1f, 1f);
        customTracksTextMesh[currentTrackNameIndex].Commit();
        currentTrackNameIndex--;
        if (currentTrackNameIndex < 0)
        {
            currentTrackNameIndex = customTracksTextMesh.Count - 1;
            customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
            customTracksTextMesh[currentTrackNameIndex].Commit();
        }
        else
        {
            customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
            customTracksTextMesh[currentTrackNameIndex].Commit();
        }
    }

    /// <summary>
    /// Steps forward and wraps from the last entry back to 0; with 14 names, index 13 goes to 0.
    /// </summary>
    private void MoveDownTheList()
    {
        customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 1f, 1f, 1f);
        customTracksTextMesh[currentTrackNameIndex].Commit();
        currentTrackNameIndex++;
        if (currentTrackNameIndex > customTracksTextMesh.Count - 1)
        {
            currentTrackNameIndex = 0;
            customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
            customTracksTextMesh[currentTrackNameIndex].Commit();
        }
        else
        {
            customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
            customTracksTextMesh[currentTrackNameIndex].Commit();
        }
    }

    /// <summary>
    /// Jumps one column right (index + 10) only if that entry exists; otherwise the index is put
    /// back and nothing changes. With 14 names, index 3 moves to 13, while index 5 stays because 15
    /// is past the end. The old entry, at index - 10, is unhighlighted.
    /// </summary>
    private void MoveRightOnTheList()
    {
        currentTrackNameIndex += 10;
        if (currentTrackNameIndex < customTracksTextMesh.Count)
        {
            customTracksTextMesh[currentTrackNameIndex - 10].color = new Color(1f, 1f, 1f, 1f);
            customTracksTextMesh[currentTrackNameIndex - 10].Commit();
            if (currentTrackNameIndex < 0)
            {
                currentTrackNameIndex = customTracksTextMesh.Count - 1;
                customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
                customTracksTextMesh[currentTrackNameIndex].Commit();
            }
            else
            {
                customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
                customTracksTextMesh[currentTrackNameIndex].Commit();
            }
        }
        else
        {
            currentTrackNameIndex -= 10;
        }
    }

    /// <summary>
    /// Jumps one column left (index - 10) only when the result is 0 or more. Index 13 goes to 3,
    /// while index 4 stays where it is.
    /// </summary>
    private void MoveLeftOnTheList()
    {
        currentTrackNameIndex -= 10;
        if (currentTrackNameIndex > -1)
        {
            customTracksTextMesh[currentTrackNameIndex + 10].color = new Color(1f, 1f, 1f, 1f);
            customTracksTextMesh[currentTrackNameIndex + 10].Commit();
            if (currentTrackNameIndex < 0)
            {
                currentTrackNameIndex = customTracksTextMesh.Count - 1;
                customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
                customTracksTextMesh[currentTrackNameIndex].Commit();
            }
            else
            {
                customTracksTextMesh[currentTrackNameIndex].color = new Color(1f, 0.65f, 0f, 1f);
                customTracksTextMesh[currentTrackNameIndex].Commit();
            }
        }
        else
        {
            currentTrackNameIndex += 10;
        }
    }

    /// <summary>
    /// Loads the highlighted track. GenerateLevel runs as a coroutine while begin switches Update
    /// to CheckForInput, and GenerateLevel sets builderStatus to 1, or 100 on failure, once loading
    /// ends. The list is hidden and the controls help is shown.
    /// </summary>
    private void SelectTrackToLoad()
    {
        // The entry's text equals the saved name, so it is also the PlayerPrefs key for the track.
        trackName = customTracksTextMesh[currentTrackNameIndex].text;
        StartCoroutine(GenerateLevel(trackName));
        cachedTrackTitleText.text = trackName;
        cachedTrackTitleText.Commit();
        begin = true;
        FlurryAndroid.logEvent("Loading Existing Track => " + trackName, flurryParams, false);
        FlurryAndroid.logEvent("In Track Creator", flurryParams, true);
		
        // Re-arms both stick latches, so the first deflection on the grid registers even if a
        // latch was left closed in the list.
        canScrollY = true;
        canScrollX = true;
        cachedStartingBackground.cachedRenderer.enabled = false;
        foreach (tk2dTextMesh text in customTracksTextMesh)
        {
            text.cachedRenderer.enabled = false;
        }
		foreach (tk2dGuiElement element in controlsHelp.GetComponentsInChildren<tk2dGuiElement>())
        {
            element.cachedRenderer.enabled = true;
        }
    }

    /// <summary>
    /// Deletes the four PlayerPrefs keys of the highlighted track (the name itself plus the name
    /// followed by "Waypoints", "OnTrackAssets" and "TrackCollectible"). It then rewrites
    /// "CustomTracks" from the remaining names and rebuilds the list with the same layout and
    /// reveal as CreateListView. The highlight returns to index 0. Deleting the last name shows the
    /// no-tracks prompt and sets preBuildStatus to 0.
    /// </summary>
    private void DeleteSelectedTrack()
    {
        builderStatus = -1;
        trackName = customTracksTextMesh[currentTrackNameIndex].text;
        Debug.Log(trackName);
        PlayerPrefs.DeleteKey(trackName);
        PlayerPrefs.DeleteKey(trackName + "Waypoints");
        PlayerPrefs.DeleteKey(trackName + "OnTrackAssets");
        PlayerPrefs.DeleteKey(trackName + "TrackCollectible");
        PlayerPrefs.Save();
        customTrackNames.Remove(trackName);
        // Rebuilt as each name followed by '*', such as "Alpha*Gamma*", the same shape that Start
        // and SaveTrackPartInfoToPlayerPrefs read.
        string trackNames = string.Empty;
        foreach (string item in customTrackNames)
        {
            trackNames += item + "*";
        }
        PlayerPrefs.SetString("CustomTracks", trackNames);
        PlayerPrefs.Save();
        foreach (tk2dTextMesh text in customTracksTextMesh)
        {
            Destroy(text.gameObject);
        }
        customTracksTextMesh.Clear();
        currentTrackNameIndex = 0;
        if (customTrackNames.Count > 0)
        {
            for (int i = 0; i < customTrackNames.Count; i++)
            {
                GameObject nameObject = new GameObject();
                nameObject.transform.localScale = Vector3.one;
                nameObject.transform.parent = cachedStartingBackground.cachedTransform;
                // Ten names a column, as CreateListView lays them out
                nameObject.transform.localPosition = new Vector3(-0.9f + (i / 10) * 0.6f, 0.8f + ((i % 10) * -0.15f), -1f);
                nameObject.AddComponent<tk2dTextMesh>();
                nameObject.name = customTrackNames[i];
                tk2dTextMesh text = nameObject.GetComponent<tk2dTextMesh>();
                text.cachedRenderer.enabled = false;
                text.font = fontData;
                text.color = new Color(1f, 1f, 1f, 0f);
                text.Commit();
                text.scale = new Vector3(2.5f, 2.5f, 2.5f);
                text.anchor = TextAnchor.LowerLeft;
                text.text = customTrackNames[i];
                text.Commit();
                customTracksTextMesh.Add(text);
            }
            StartCoroutine(coShowAllCustomTracks());
        }
        else
        {
            cachedStartText.text = "You have no\nSaved Tracks,\npress R1 to\ncreate a new\ntrack.";
            cachedStartText.Commit();
            cachedStartText.cachedRenderer.enabled = true;
            preBuildStatus = 0;
        }
        GameManager.Current.UpdateCustomTracks();
    }

    /// <summary>
    /// Opens the on-screen keyboard and blocks editor input with builderStatus 0 while it is up. On
    /// the console it waits for the keyboard to close. A confirmed non-empty text becomes the name,
    /// a confirmed empty text keeps the previous trackName, and a cancelled keyboard leaves
    /// userTrackName unchanged. CheckTheName then accepts the name or reopens the keyboard.
    /// Elsewhere the name is fixed to "My Track" and editing starts without a duplicate check.
    /// </summary>
    private IEnumerator EnterNameOfTrack()
    {
        // The state to restore once the name is accepted or rejected.
        int oldStatus = builderStatus;
        builderStatus = 0;
        m_Keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, "Please Enter Track Name");
        if (OuyaSDK.IsOUYA())
        {
            while (m_Keyboard.active)
            {
                yield return 0;
            }

            if (m_Keyboard.done)
            {
                if (m_Keyboard.text != string.Empty)
                {
                    userTrackName = m_Keyboard.text;
                }
                else
                {
                    userTrackName = trackName;
                }
            }

            // Whatever userTrackName now holds becomes the working name, and every save key is
            // built from it.
            trackName = userTrackName;
            CheckTheName(oldStatus);
        }
        else
        {
            userTrackName = "My Track";
            trackName = userTrackName;
            cachedTrackTitleText.text = trackName;
            cachedTrackTitleText.Commit();
            builderStatus = oldStatus;
            begin = true;
            FlurryAndroid.logEvent("In Track Creator", flurryParams, true);
            foreach (tk2dGuiElement element in controlsHelp.GetComponentsInChildren<tk2dGuiElement>())
            {
                element.cachedRenderer.enabled = true;
            }
            HelperText("Choose a block for\nthe track " + trackName);
            AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");

            builderStatus = 1;
        }
    }

    /// <summary>
    /// Accepts trackName only if it is neither a saved custom track nor a built-in default track.
    /// On acceptance it titles the editor, logs the start, shows the controls help and sets
    /// builderStatus to 1. On a clash it shows a warning, stops the naming coroutine that called it
    /// and starts a new one, so the keyboard reopens until a free name is given.
    /// </summary>
    private void CheckTheName(int oldStatus)
    {
        if (!customTrackNames.Contains(trackName))
        {
            if (!GameManager.Current.defaultTracks.Contains(trackName))
            {
                Debug.Log(trackName);
                cachedTrackTitleText.text = trackName;
                cachedTrackTitleText.Commit();
                builderStatus = oldStatus;
                begin = true;
                FlurryAndroid.logEvent("Creating New Track => " + trackName, flurryParams, false);
                FlurryAndroid.logEvent("In Track Creator", flurryParams, true);
                canScrollY = true;
                canScrollX = true;
                foreach (tk2dGuiElement element in controlsHelp.GetComponentsInChildren<tk2dGuiElement>())
                {
                    element.cachedRenderer.enabled = true;
                }
                builderStatus = 1;
                HelperText("Choose a block for\nthe track " + trackName);
                AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");
            }
            else
            {
                StopCoroutine("EnterNameOfTrack");
                m_Keyboard = null;
                HelperText(trackName + " already exists\nchoose another name");
                builderStatus = oldStatus;
                StartCoroutine("EnterNameOfTrack");
            }
        }
        else
        {
            StopCoroutine("EnterNameOfTrack");
            m_Keyboard = null;
            HelperText(trackName + " already exists\nchoose another name");
            builderStatus = oldStatus;
            StartCoroutine("EnterNameOfTrack");
        }
    }

    /// <summary>
    /// Sets the help message and slides its panel in again, so every new message is animated even
    /// when the text has not changed.
    /// </summary>
    private void HelperText(string message)
    {
        helpText.text = message;
        helpText.Commit();
        StartCoroutine(AnimateHelperText());
    }

    /// <summary>
    /// Moves the help panel's x from 10000 to 5500 over animDuration (0.25 s by default), then from
    /// 5500 to 6300 over half that time. Only x changes; the current y and z are kept every frame.
    /// </summary>
    private IEnumerator AnimateHelperText()
    {
        float t = 0f;
        float duration = animDuration;
        while (t < duration)
        {
            t += Time.deltaTime;
            if (t > duration)
            {
                t = duration;
            }
            float val = tk2dEasing.Ease(10000f, 5500f, t / duration);
            helpText.cachedTransform.parent.localPosition = new Vector3(val, helpText.cachedTransform.parent.localPosition.y, helpText.cachedTransform.parent.localPosition.z);
            yield return 0;
        }
        t = 0f;
        duration /= 2;
        while (t < duration)
        {
            t += Time.deltaTime;
            if (t > duration)
            {
                t = duration;
            }
            float val = tk2dEasing.Ease(5500f, 6300f, t / duration);
            helpText.cachedTransform.parent.localPosition = new Vector3(val, helpText.cachedTransform.parent.localPosition.y, helpText.cachedTransform.parent.localPosition.z);
            yield return 0;
        }
    }

    /// <summary>
    /// Sets the full-size labels, which run d-pad, green, blue, yellow, red, sideways arrows, where
    /// "-" marks an unused button. The labels match the handlers: green for O, blue for U, yellow
    /// for Y, red for A. It also hides every mini label, its icon, the L1 icon and the collectible
    /// tooltip, which belong to the close-up view.
    /// </summary>
    private void AllButtonsText(string dPadText, string greenText, string blueText, string yellowText, string redText, string sidewaysArrowsText)
    {
        cachedArrows.text = dPadText;
        cachedArrows.Commit();
        greenButtonText.text = greenText;
        greenButtonText.Commit();
        blueButtonText.text = blueText;
        blueButtonText.Commit();
        yellowButtonText.text = yellowText;
        yellowButtonText.Commit();
        redButtonText.text = redText;
        redButtonText.Commit();
        sidewaysArrowText.text = sidewaysArrowsText;
        sidewaysArrowText.Commit();

        cachedArrowsMini.cachedRenderer.enabled = false;
        cachedArrowsMini.cachedTransform.parent.renderer.enabled = false;
        greenButtonTextMini.cachedRenderer.enabled = false;
        greenButtonTextMini.cachedTransform.parent.renderer.enabled = false;
        blueButtonTextMini.cachedRenderer.enabled = false;
        blueButtonTextMini.cachedTransform.parent.renderer.enabled = false;
        yellowButtonTextMini.cachedRenderer.enabled = false;
        yellowButtonTextMini.cachedTransform.parent.renderer.enabled = false;
        redButtonTextMini.cachedRenderer.enabled = false;
        redButtonTextMini.cachedTransform.parent.renderer.enabled = false;
        sidewaysArrowTextMini.cachedRenderer.enabled = false;
        sidewaysArrowTextMini.cachedTransform.parent.renderer.enabled = false;
        cachedTooltipText.cachedRenderer.enabled = false;
        cachedTooltipBackground.cachedRenderer.enabled = false;

        r1L1ButtonTextMini.cachedRenderer.enabled = false;
        r1L1ButtonTextMini.cachedTransform.parent.FindChild("ButtonL1").renderer.enabled = false;
        r1L1ButtonTextMini.cachedTransform.parent.renderer.enabled = false;
    }

    /// <summary>
    /// Counterpart used while the secondary camera view is on. It shows every mini label and its
    /// icon, including the R1/L1 pair, then sets their text. The seventh argument labels R1/L1.
    /// </summary>
    private void AllButtonsTextMini(string dPadText, string greenText, string blueText, string yellowText, string redText, string sidewaysArrowsText, string r1L1ButtonText)
    {
        cachedArrowsMini.cachedRenderer.enabled = true;
        cachedArrowsMini.cachedTransform.parent.renderer.enabled = true;
        greenButtonTextMini.cachedRenderer.enabled = true;
        greenButtonTextMini.cachedTransform.parent.renderer.enabled = true;
        blueButtonTextMini.cachedRenderer.enabled = true;
        blueButtonTextMini.cachedTransform.parent.renderer.enabled = true;
        yellowButtonTextMini.cachedRenderer.enabled = true;
        yellowButtonTextMini.cachedTransform.parent.renderer.enabled = true;
        redButtonTextMini.cachedRenderer.enabled = true;
        redButtonTextMini.cachedTransform.parent.renderer.enabled = true;
        sidewaysArrowTextMini.cachedRenderer.enabled = true;
        sidewaysArrowTextMini.cachedTransform.parent.renderer.enabled = true;
        r1L1ButtonTextMini.cachedRenderer.enabled = true;
        r1L1ButtonTextMini.cachedTransform.parent.FindChild("ButtonL1").renderer.enabled = true;
        r1L1ButtonTextMini.cachedTransform.parent.renderer.enabled = true;

        cachedArrowsMini.text = dPadText;
        cachedArrowsMini.Commit();
        greenButtonTextMini.text = greenText;
        greenButtonTextMini.Commit();
        blueButtonTextMini.text = blueText;
        blueButtonTextMini.Commit();
        yellowButtonTextMini.text = yellowText;
        yellowButtonTextMini.Commit();
        redButtonTextMini.text = redText;
        redButtonTextMini.Commit();
        sidewaysArrowTextMini.text = sidewaysArrowsText;
        sidewaysArrowTextMini.Commit();
        r1L1ButtonTextMini.text = r1L1ButtonText;
        r1L1ButtonTextMini.Commit();
    }

    /// <summary>
    /// Shows the piece menu: its background turns on and the list's parent slides x from -9000 to
    /// -3500 over 0.5 s. The labels switch to the state-2 controls, where the sideways arrows
    /// rotate the piece.
    /// </summary>
    private IEnumerator coShowSubMenu()
    {
        prefabsBackground.cachedRenderer.enabled = true;
        HelperText("Choose a\nTrack Piece");
        AllButtonsText("Navigate", "Select", "-", "-", "Cancel", "Rotate");
        float t = 0f;
        float duration = 0.5f;
        while (t < duration)
        {
            t += Time.deltaTime;
            if (t >= duration)
            {
                t = duration;
            }
            float val = tk2dEasing.Ease(-9000f, -3500f, t / duration);
            prefabParent.parent.localPosition = new Vector3(val, 0f, 0f);
            yield return 0;
        }
    }

    /// <summary>
    /// Slides the piece menu back to x -9000 over 0.5 s and restores the state-1 help and labels.
    /// </summary>
    private IEnumerator coHideSubMenu()
    {
        HelperText("Choose a Block");
        AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");
        float t = 0f;
        float duration = 0.5f;
        while (t < duration)
        {
            t += Time.deltaTime;
            if (t >= duration)
            {
                t = duration;
            }
            float val = tk2dEasing.Ease(-3500f, -9000f, t / duration);
            prefabParent.parent.localPosition = new Vector3(val, 0f, 0f);
            yield return 0;
        }
    }

    /// <summary>
    /// Hides the prompt text and the list background in one chained assignment.
    /// </summary>
    private void TurnOffStartText()
    {
        cachedStartText.cachedRenderer.enabled = cachedStartingBackground.cachedRenderer.enabled = false;
    }

    /// <summary>
    /// Per-frame handler for the editor state machine. Each case reads only the buttons its state
    /// uses, and most transitions also update the help text and labels. States 1, 4, 5 and 7 share
    /// the same grid cursor code: d-pad steps and latched stick moves through the MoveGrid methods,
    /// which stop at the grid edges.
    /// </summary>
    private void CheckForInput()
    {
        switch (builderStatus)
        {
            case 1://Switching Between Track Parts
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    MoveGridDown();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    MoveGridUp();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.DpadRight, observedPlayer))
                {
                    MoveGridRight();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadLeft, observedPlayer))
                {
                    MoveGridLeft();
                }
                if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) >= analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridUp();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridDown();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) == 0)
                {
                    canScrollY = true;
                }
                if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) >= analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridRight();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridLeft();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) == 0)
                {
                    canScrollX = true;
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    // O on a slot opens the piece menu for that slot, which keeps its highlight
                    // while the menu is up.
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                    builderStatus = 2;//Select the type of track piece
                    selectedTrackPiece = null;
                    StartCoroutine(coShowSubMenu());
                }
                if (OuyaInput.GetButtonDown(OuyaButton.Y, observedPlayer))
                {
                    // A track needs at least two pieces before it can be finalised in state 3.
                    if (trackParts.Count > 1)
                    {
                            builderStatus = 3;//track done
                            HelperText("Press 'O' to Finalise\nand move onto\nplacing waypoints.");
                            AllButtonsText("-", "Save", "-", "-", "Cancel", "-");
                    }
                    else
                    {
                        HelperText("Not a proper Track!");
                    }
                }
                // A asks for confirmation in state 101 before quitting.
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    builderStatus = 101;
                    HelperText("Are you sure you want\nto Quit?");
                    AllButtonsText("-", "Yes", "-", "-", "No", "-");
                }
                break;
            case 2://Select Prefab
                // Picking a piece builds it in the slot at once, since GenerateAsset replaces any
                // piece already there. Down picks the next prefab and wraps to 0 past the last.
                // The menu then scrolls up so the pick sits at y 0.
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    if ((currentItem + 1) < allPrefabs.Count)
                    {
                        GenerateAsset(currentItem + 1);
                    }
                    else
                    {
                        GenerateAsset(0);
                    }
                    MovePrefabsUp();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    if ((currentItem - 1) >= 0)
                    {
                        GenerateAsset(currentItem - 1);
                    }
                    else
                    {
                        // Up from entry 0 wraps to the last prefab. currentItem is set first
                        // because GenerateAsset is then called with it.
                        currentItem = allPrefabs.Count - 1;
                        GenerateAsset(currentItem);
                    }
                    MovePrefabsDown();
                }
				
				
                // The stick repeats the d-pad actions through the analogue latch; up means the
                // previous prefab and down the next.
                if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) >= analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        if ((currentItem - 1) >= 0)
                        {
                            GenerateAsset(currentItem - 1);
                        }
                        else
                        {
                            currentItem = allPrefabs.Count - 1;
                            GenerateAsset(currentItem);
                        }
                        MovePrefabsDown();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        if ((currentItem + 1) < allPrefabs.Count)
                        {
                            GenerateAsset(currentItem + 1);
                        }
                        else
                        {
                            GenerateAsset(0);
                        }
                        MovePrefabsUp();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) == 0)
                {
                    canScrollY = true;
                }


                if (OuyaInput.GetButtonDown(OuyaButton.DpadRight, observedPlayer))
                {
                    if (selectedTrackPiece != null)
                    {
                        // Each press turns the piece a quarter turn: +270 degrees about z equals
                        // -90, and the left press turns it the other way.
                        selectedTrackPiece.transform.localEulerAngles += new Vector3(0f, 0f, 270f);
                    }
                    
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadLeft, observedPlayer))
                {
                    if (selectedTrackPiece != null)
                    {
                        selectedTrackPiece.transform.localEulerAngles -= new Vector3(0f, 0f, 270f);
                    }
                    
                }
                if (OuyaInput.GetButtonDown(OuyaButton.R1, observedPlayer))
                {
                    if (selectedTrackPiece != null)
                    {
                        // R1 moves the piece to the next mirror state in ChangeScale's cycle.
                        ChangeScale();
                    }
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    if (selectedTrackPiece != null)
                    {
                        // trackParts is non-empty once a start piece exists, which GenerateAsset
                        // arranges for the first non-Thin piece; until then O does nothing. The
                        // start slot's piece is already at index 0, so only pieces in other slots
                        // are added, each only once.
                        if (trackParts.Count > 0)
                        {
                            currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
                            if (currentSprite.cachedTransform.name == startPieceParentName)
                            {
                                
                            }
                            else
                            {
                                if (!trackParts.Exists(delegate(Transform element)
                                {
                                    return element == selectedTrackPiece.transform;
                                }))
                                {
                                    trackParts.Add(selectedTrackPiece.transform);
                                }
                            }
                            builderStatus = 1;
                            StartCoroutine(coHideSubMenu());
                        }
                    }
                    else
                    {
                        HelperText("Select a piece!");
                    }
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    // A cancels: the piece just built in this slot is destroyed. If the start
                    // sprite sat on that piece, the sprite is first parked on the creator and
                    // hidden.
                    builderStatus = 1;
                    StartCoroutine(coHideSubMenu());
                    if(selectedTrackPiece != null)
                    {
                        if (startSprite.transform.parent.parent == selectedTrackPiece.transform)
                        {
                            startSprite.transform.parent = transform;
                            startSprite.GetComponent<StartCreator>().ToggleRenderers(false);
                        }
                        DestroyPiece(selectedTrackPiece.gameObject);
                    }
                }
                break;
            case 3://Track Done
                // O saves the pieces and moves on to waypoints, because
                // SaveTrackPartInfoToPlayerPrefs sets state 4. A returns to editing in state 1.
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    SaveTrackPartInfoToPlayerPrefs(trackName);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    builderStatus = 1;
                    HelperText("Choose a Block");
                    AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");
                }
                break;
            // Waypoints: the cursor moves as in state 1, O adds a waypoint to the slot's piece, Y
            // finishes once there are at least two, and A goes back to state 1.
            case 4://Place Waypoints
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    MoveGridDown();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    MoveGridUp();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.DpadRight, observedPlayer))
                {
                    MoveGridRight();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadLeft, observedPlayer))
                {
                    MoveGridLeft();
                }
                if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) >= analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridUp();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridDown();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) == 0)
                {
                    canScrollY = true;
                }
                if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) >= analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridRight();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridLeft();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) == 0)
                {
                    canScrollX = true;
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    AddWaypoint();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.Y, observedPlayer))
                {
                    WaypointsDone();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    GoBackToPreviousState(builderStatus);
                }
                break;
            // Choosing a piece for on-track assets. O starts placing one on the slot's piece
            // (state 6) and U opens removal (state 13). Y saves and moves on to collectibles
            // (state 7), R3 saves without moving on, and A returns to waypoints.
            case 5:
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    MoveGridDown();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    MoveGridUp();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.DpadRight, observedPlayer))
                {
                    MoveGridRight();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadLeft, observedPlayer))
                {
                    MoveGridLeft();
                }
                if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) >= analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridUp();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridDown();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) == 0)
                {
                    canScrollY = true;
                }
                if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) >= analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridRight();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridLeft();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) == 0)
                {
                    canScrollX = true;
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                    // GetChildCount counts the slot's children, so any child means a piece is
                    // present. AddOnTrackAsset relies on this check having been made.
                    if (currentSprite.transform.GetChildCount() > 0)
                    {
                        AddOnTrackAsset();
                    }
                    else
                    {
                        HelperText("There is no\npiece here!");
                    }
                }
                if (OuyaInput.GetButtonDown(OuyaButton.U, observedPlayer))
                {
                    RemovingItems();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.Y, observedPlayer))
                {
                    SaveOnTrackAssetsInfoToPlayerPrefs(trackName);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.R3, observedPlayer))
                {
                    SaveOnTrackAssetsInfoToPlayerPrefsAndStay(trackName);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))//Go Back
                {
                    GoBackToPreviousState(builderStatus);
                }
                break;
            // Free placement of the pending asset: stick X and Y move it and Z turns it, scaled by
            // moveSpeed and frame time so the rate does not depend on frame rate. O fixes it and
            // starts another, A discards it, and R1 and L1 cycle the asset type.
            case 6:
                float x = OuyaInput.GetAxis(OuyaAxis.X, observedPlayer);
                float y = OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer);
                float z = OuyaInput.GetAxis(OuyaAxis.Z, observedPlayer);
                if (currentOnTrackAsset)
                {
                    currentOnTrackAsset.transform.localPosition += new Vector3(x * moveSpeed * Time.deltaTime, y * moveSpeed * Time.deltaTime, 0f);
                    currentOnTrackAsset.transform.localEulerAngles += new Vector3(0f, 0f, z * moveSpeed * Time.deltaTime);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                    TrackAssetFinalised();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    CancelPuttingTrackAssetOn();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.R1, observedPlayer))
                {
                    // The asset's sprite lives on its child named "Asset".
                    ScrollThroughTrackAssets(currentOnTrackAsset.transform.FindChild("Asset").GetComponent<tk2dSprite>());
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.L1, observedPlayer))
                {
                    ScrollThroughTrackAssetsBack(currentOnTrackAsset.transform.FindChild("Asset").GetComponent<tk2dSprite>());
                }
                break;
            // Collectibles, mirroring state 5. O starts placing one (state 8) and U opens removal
            // (state 14). Y saves and finishes (state 100), R3 saves and stays, and A returns to
            // state 5.
            case 7:
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    MoveGridDown();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    MoveGridUp();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.DpadRight, observedPlayer))
                {
                    MoveGridRight();
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadLeft, observedPlayer))
                {
                    MoveGridLeft();
                }
                if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) >= analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridUp();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollY)
                    {
                        canScrollY = false;
                        MoveGridDown();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer) == 0)
                {
                    canScrollY = true;
                }
                if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) >= analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridRight();
                    }
                }else if (OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) <= -analogueRegister)
                {
                    if (canScrollX)
                    {
                        canScrollX = false;
                        MoveGridLeft();
                    }
                }
                else if(OuyaInput.GetAxis(OuyaAxis.X, observedPlayer) == 0)
                {
                    canScrollX = true;
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                    if (currentSprite.transform.GetChildCount() > 0)
                    {
                        AddOnTrackCollectible();
                    }
                    else
                    {
                        HelperText("There is no\npiece here!");
                    }
                }
                if (OuyaInput.GetButtonDown(OuyaButton.U, observedPlayer))
                {
                    RemovingItemsTC();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.Y, observedPlayer))
                {
                    SaveTrackCollectiblesInfoToPlayerPrefs(trackName);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.R3, observedPlayer))
                {
                    SaveTrackCollectiblesInfoToPlayerPrefsAndStay(trackName);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))//Go Back
                {
                    GoBackToPreviousState(builderStatus);
                }
                break;
            case 8:
                // Reuses the x, y and z locals declared in case 6, since all cases of a switch
                // share one scope.
                x = OuyaInput.GetAxis(OuyaAxis.X, observedPlayer);
                y = OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer);
                z = OuyaInput.GetAxis(OuyaAxis.Z, observedPlayer);
                if (currentTrackCollectibleAsset)
                {
                    currentTrackCollectibleAsset.transform.localPosition += new Vector3(x * moveSpeed * Time.deltaTime, y * moveSpeed * Time.deltaTime, 0f);
                    currentTrackCollectibleAsset.transform.localEulerAngles += new Vector3(0f, 0f, z * moveSpeed * Time.deltaTime);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                    TrackCollectibleFinalised();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    CancelPuttingTrackCollectibleOn();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.R1, observedPlayer))
                {
                    ScrollThroughTrackCollectibles(currentTrackCollectibleAsset.transform.FindChild("Asset").GetComponent<tk2dSprite>());
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.L1, observedPlayer))
                {
                    ScrollThroughTrackCollectiblesBack(currentTrackCollectibleAsset.transform.FindChild("Asset").GetComponent<tk2dSprite>());
                }
                break;
            // Choosing the block for a portal's exit. The cursor moves as in the MoveGrid methods
            // but does not retint pieces, and O places the exit through AddSecondPartToPortal.
            case 9:
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
                    if (yIndex > 0)
                    {
                        yIndex--;
                    }
                    currentSprite = allSlots[xIndex + xCount * yIndex];
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
                    if (yIndex < xCount - 1)
                    {
                        yIndex++;
                    }
                    currentSprite = allSlots[xIndex + xCount * yIndex];
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                }
                if (OuyaInput.GetButtonDown(OuyaButton.DpadRight, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
                    if (xIndex < xCount - 1)
                    {
                        xIndex++;
                    }
                    currentSprite = allSlots[xIndex + xCount * yIndex];
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                }
                else if (OuyaInput.GetButtonDown(OuyaButton.DpadLeft, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
                    if (xIndex > 0)
                    {
                        xIndex--;
                    }
                    currentSprite = allSlots[xIndex + xCount * yIndex];
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                    AddSecondPartToPortal();
                }
                break;
            // Placing the portal exit: the stick moves and turns it, and O fixes it. O is the only
            // way out of this state.
            case 10://Portal Out
                x = OuyaInput.GetAxis(OuyaAxis.X, observedPlayer);
                y = OuyaInput.GetAxis(OuyaAxis.Y, observedPlayer);
                z = OuyaInput.GetAxis(OuyaAxis.Z, observedPlayer);
                if (currentTrackCollectibleAsset)
                {
                    currentTrackCollectibleAsset.transform.localPosition += new Vector3(x * moveSpeed * Time.deltaTime, y * moveSpeed * Time.deltaTime, 0f);
                    currentTrackCollectibleAsset.transform.localEulerAngles += new Vector3(0f, 0f, z * moveSpeed * Time.deltaTime);
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
                    PortalOutAdded();
                }
                break;
            // Removal of on-track assets on the selected piece: the d-pad cycles the enlarged
            // selection, O deletes it, and A returns to state 5.
            case 13:
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    ScrollThroughCurrentOnTrackListDown();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    ScrollThroughCurrentOnTrackListUp();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    RemoveItem();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    DoneRemoving();
                }
                break;
            // The same for collectibles, returning to state 7. Deleting either half of a portal
            // deletes both halves.
            case 14:
                if (OuyaInput.GetButtonDown(OuyaButton.DpadDown, observedPlayer))
                {
                    ScrollThroughCurrentOnTrackListDownTC();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.DpadUp, observedPlayer))
                {
                    ScrollThroughCurrentOnTrackListUpTC();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    RemoveItemTC();
                }
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    DoneRemovingTC();
                }
                break;
            // After the final save only A works, and it asks for confirmation to quit.
            case 100:
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    //Return To Main Menu
                    builderStatus = 101;//Wait for Player Input
                    HelperText("Are you sure you want\nto Quit?");
                    AllButtonsText("-", "Yes", "-", "-", "No", "-");
                }
                break;
            // Quit confirmation: A returns to grid editing with the state-1 labels, and O leaves
            // through coBackToMainMenu.
            case 101:
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    builderStatus = 1;
                    HelperText("Choose A Block.");
                    AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    //yes
                    builderStatus = -1;
                    StartCoroutine(coBackToMainMenu());
                }
                break;
            // Handled exactly like state 101.
            case 102:
                if (OuyaInput.GetButtonDown(OuyaButton.A, observedPlayer))
                {
                    builderStatus = 1;
                    HelperText("Choose A Block.");
                    AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");
                }
                if (OuyaInput.GetButtonDown(OuyaButton.O, observedPlayer))
                {
                    builderStatus = -1;
                    StartCoroutine(coBackToMainMenu());
                }
                break;
            default://Waiting for input from player
                break;
        }
    }

    /// <summary>
    /// Steps back one stage for the states that allow it: 4 to 1, 5 to 4 and 7 to 5. Any other
    /// value changes nothing.
    /// </summary>
    private void GoBackToPreviousState(int status)
    {
        switch (status)
        {
            case 4:
                builderStatus = 1;
                HelperText("Choose a block");
                AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");
                break;
            case 5:
                builderStatus = 4;
                HelperText("Add Waypoints in Order");
                AllButtonsText("Navigate", "Place Waypoint", "-", "Save Progress", "Back", "Navigate");
                break;
            case 7:
                builderStatus = 5;
                HelperText("Choose a block to add\ntrack assets to");
                AllButtonsText("Navigate", "Select", "Remove", "Save Progress", "Back", "Navigate");
                break;
        }
    }

    /// <summary>
    /// Clears the old cursor (plain "Empty" sprite, piece tinted white), moves up a row unless
    /// already at xCount - 1, then highlights the new slot ("Empty 3", piece tinted yellow). At the
    /// edge the same slot is highlighted again, so nothing visible changes. A slot's first child is
    /// taken as its piece, and that piece must have a "Track" child.
    /// </summary>
    private void MoveGridUp()
    {
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.white;
        }

        if (yIndex < xCount - 1)
        {
            yIndex++;
        }
        currentSprite = allSlots[xIndex + xCount * yIndex];
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.yellow;
        }
    }

    /// <summary>
    /// Same steps as MoveGridUp, with the row index decreasing and stopping at 0.
    /// </summary>
    private void MoveGridDown()
    {
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.white;
        }
        if (yIndex > 0)
        {
            yIndex--;
        }

        currentSprite = allSlots[xIndex + xCount * yIndex];
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.yellow;
        }
    }

    /// <summary>
    /// Column version, with the column index stopping at 0.
    /// </summary>
    private void MoveGridLeft()
    {
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.white;
        }
        if (xIndex > 0)
        {
            xIndex--;
        }

        currentSprite = allSlots[xIndex + xCount * yIndex];
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.yellow;
        }
    }

    /// <summary>
    /// Column version, with the column index stopping at xCount - 1.
    /// </summary>
    private void MoveGridRight()
    {
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.white;
        }
        if (xIndex < xCount - 1)
        {
            xIndex++;
        }

        currentSprite = allSlots[xIndex + xCount * yIndex];
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
        if (currentSprite.cachedTransform.GetChildCount() > 0)
        {
            tk2dSprite back = currentSprite.cachedTransform.GetChild(0).FindChild("Track").GetComponent<tk2dSprite>();
            back.color = Color.yellow;
        }
    }

    /// <summary>
    /// Scrolls the side menu after the previous prefab is picked. Every entry drops by 2.5 * gap
    /// (2267.5 by default) and is dimmed. The new selection is then snapped to y 0 and lit; it
    /// comes from just above, or from the far bottom after a wrap. The entries turn like a
    /// carousel.
    /// </summary>
    private void MovePrefabsDown()
    {
        foreach (Transform trans in allPrefabsTrans)
        {
            trans.localPosition -= new Vector3(0f, gapBetweenPrefabs * 2.5f, 0f);
            tk2dSprite trackSprite = trans.FindChild("Track").GetComponent<tk2dSprite>();
            trackSprite.color = new Color(trackSprite.color.r, trackSprite.color.g, trackSprite.color.b, 0.5f);
        }
        allPrefabsTrans[currentItem].localPosition = new Vector3(allPrefabsTrans[currentItem].localPosition.x, 0f, allPrefabsTrans[currentItem].localPosition.z);
        tk2dSprite firstTrackSprite = allPrefabsTrans[currentItem].FindChild("Track").GetComponent<tk2dSprite>();
        firstTrackSprite.color = new Color(firstTrackSprite.color.r, firstTrackSprite.color.g, firstTrackSprite.color.b, 1f);
    }

    /// <summary>
    /// Scrolls after the next prefab is picked. Every entry rises by 2.5 * gap and is dimmed. The
    /// entry that was selected (currentItem - 1, or the last entry when currentItem wrapped to 0)
    /// is sent to the bottom. At the default gap of 907 that bottom is y -(907 * 50 + 2267.5 -
    /// 2267.5) = -45350 on either branch.
    /// </summary>
    private void MovePrefabsUp()
    {
        foreach (Transform trans in allPrefabsTrans)
        {
            trans.localPosition += new Vector3(0f, gapBetweenPrefabs * 2.5f, 0f);
            tk2dSprite trackSprite = trans.FindChild("Track").GetComponent<tk2dSprite>();
            trackSprite.color = new Color(trackSprite.color.r, trackSprite.color.g, trackSprite.color.b, 0.5f);
        }
        if ((currentItem - 1) >= 0)
        {
            allPrefabsTrans[(currentItem - 1)].localPosition = new Vector3(allPrefabsTrans[(currentItem - 1)].localPosition.x, -(gapBetweenPrefabs * 50f + gapBetweenPrefabs * 2.5f - 2267.5f), allPrefabsTrans[(currentItem - 1)].localPosition.z);
        }
        else
        {
            allPrefabsTrans[(allPrefabsTrans.Count - 1)].localPosition = new Vector3(allPrefabsTrans[(allPrefabsTrans.Count - 1)].localPosition.x, -(gapBetweenPrefabs * 50f), allPrefabsTrans[(allPrefabsTrans.Count - 1)].localPosition.z);

        }
        tk2dSprite firstTrackSprite = allPrefabsTrans[currentItem].FindChild("Track").GetComponent<tk2dSprite>();
        firstTrackSprite.color = new Color(firstTrackSprite.color.r, firstTrackSprite.color.g, firstTrackSprite.color.b, 1f);
    }

    /// <summary>
    /// Builds prefab i in the cursor slot, replacing whatever is there. An existing piece is taken
    /// out of trackParts, stripped of its assets, collectibles and waypoints, which also rewrites
    /// the saved layers, and destroyed. The new piece sits at local (0, 0, -2) and gets three empty
    /// holders under its "Track" child, which the rest of the class finds by name. The first piece,
    /// or any piece built while the start sprite is parked on the creator, becomes the start piece.
    /// </summary>
    private void GenerateAsset(int i)
    {
        if (currentSprite.transform.GetChildCount() > 0)//There is a prefab already here
        {
            int ind = trackParts.IndexOf(currentSprite.transform.GetChild(0).transform);
            // Index 0, the start piece, is skipped here. DestroyPiece below removes the piece from
            // the list whatever its index.
            if (ind > 0)
            {                
                trackParts.Remove(trackParts[ind]);
            }
            selectedTrackPiece = currentSprite.cachedTransform.GetChild(0).gameObject;
            DeleteAllAssetsFromPiece(selectedTrackPiece);
            DestroyPiece(currentSprite.transform.GetChild(0).gameObject);
        }

        GameObject toTrack = Instantiate(allPrefabs[i]) as GameObject;
        toTrack.transform.parent = currentSprite.cachedTransform;
        currentSprite.spriteId = currentSprite.GetSpriteIdByName("Empty 3");
        toTrack.transform.localPosition = new Vector3(0f, 0f, -2f);
        toTrack.transform.localScale = Vector3.one;
        toTrack.transform.name = toTrack.transform.name.Replace("(Clone)", string.Empty);
        // For example, prefab "Piece" in slot "Grid Slot 32" is named "PieceGrid Slot 32"; saving
        // strips the slot name back off.
        toTrack.transform.name = toTrack.transform.name + toTrack.transform.parent.name;

        GameObject OnTrackAssetParent = new GameObject();
        OnTrackAssetParent.transform.name = "OnTrackAssetParent";
        OnTrackAssetParent.transform.parent = toTrack.transform.FindChild("Track").transform;
        OnTrackAssetParent.transform.localPosition = Vector3.zero;
        OnTrackAssetParent.transform.localEulerAngles = Vector3.zero;
        
        GameObject CollectiblesParent = new GameObject();
        CollectiblesParent.transform.name = "OnTrackCollectibleParent";
        CollectiblesParent.transform.parent = toTrack.transform.FindChild("Track").transform;
        CollectiblesParent.transform.localPosition = Vector3.zero;
        CollectiblesParent.transform.localEulerAngles = Vector3.zero;
        
        GameObject WaypointParent = new GameObject();
        WaypointParent.transform.name = "WaypointParent";
        WaypointParent.transform.parent = toTrack.transform.FindChild("Track").transform;
        WaypointParent.transform.localPosition = Vector3.zero;
        WaypointParent.transform.localEulerAngles = Vector3.zero;
        
        selectedTrackPiece = toTrack;
        currentItem = i;
        // Runs on the new piece as well. It has no assets yet, but the call still clears every
        // waypoint on the track and saves the waypoint, asset and collectible layers again.
        DeleteAllAssetsFromPiece(toTrack);
        if (trackParts.Count == 0)
        {
            PutStartSpriteInObject(toTrack, false);
        }
        else
        {
            if (startSprite.transform.parent == transform)
            {
                PutStartSpriteInObject(toTrack, false);
            }
        }

    }

    /// <summary>
    /// The start sprite sits under a piece's "Track" child, so its parent's parent is the piece. If
    /// that is this piece, the sprite is parked on the creator and hidden first, so it is not
    /// destroyed along with the piece.
    /// </summary>
    void DestroyPiece(GameObject pieceToDestroy)
    {
        if (startSprite.transform.parent.parent == pieceToDestroy.transform)
        {
            startSprite.transform.parent = transform;
            startSprite.GetComponent<StartCreator>().ToggleRenderers(false);
        }
        trackParts.Remove(pieceToDestroy.transform);
        Destroy(pieceToDestroy.gameObject);       
    }

    /// <summary>
    /// Cycles the mirror states by the signs of x and y scale: (1, 1) to (-1, 1) to (-1, -1) to (1,
    /// -1) and back. The step comes from scaleCount, not from the piece, so step 0 always gives
    /// (-1, 1).
    /// </summary>
    private void ChangeScale()
    {
        switch (scaleCount)
        {
            case 0:
                selectedTrackPiece.transform.localScale = new Vector3(-1f, 1f, 1f);
                scaleCount = 1;
                break;
            case 1:
                selectedTrackPiece.transform.localScale = new Vector3(-1f, -1f, 1f);
                scaleCount = 2;
                break;
            case 2:
                selectedTrackPiece.transform.localScale = new Vector3(1f, -1f, 1f);
                scaleCount = 3;
                break;
            case 3:
                selectedTrackPiece.transform.localScale = new Vector3(1f, 1f, 1f);
                scaleCount = 0;
                break;
        }
    }

    /// <summary>
    /// Makes a piece the start unless its name contains "Thin". For a new piece (loadedLevel false)
    /// it inserts the piece at trackParts[0] and records the piece and its slot name; when loading,
    /// GenerateLevel has already done both. The start sprite is then parented under the piece's
    /// "Track" at local (0, 0, -12) with no rotation and unit scale, so it follows the piece's
    /// rotation and flips.
    /// </summary>
    private void PutStartSpriteInObject(GameObject startPieceParent, bool loadedLevel)
    {
        if (!startPieceParent.transform.name.Contains("Thin"))
        {
            if (startSprite)
            {
                if (!loadedLevel)
                {
                    trackParts.Insert(0, startPieceParent.transform);
                    startPiece = startPieceParent;
                    startPieceParentName = startPiece.transform.parent.name;
                }
                startSprite.transform.parent = startPieceParent.transform.FindChild("Track").transform;

                //reset it's rotation
                startSprite.transform.localEulerAngles = new Vector3(0f, 0f, 0f);

                //Set scale of start
                startSprite.transform.localPosition = new Vector3(0, 0, -12);
                startSprite.transform.localScale = new Vector3(1f, 1f, 1f);

                startSprite.GetComponent<StartCreator>().SetStartPoint(true);
                HelperText("Start Piece is\nOK!");
            }
        }
        else
        {
            HelperText("Can't have Thin\nPiece as Start");
        }
    }

    /// <summary>
    /// Strips a piece before it is replaced. Its on-track assets leave onTrackAssets and are
    /// destroyed, and its collectibles, found by position, leave trackCollectibleAssets; a portal
    /// half takes both halves with it through its SpecialObjectsManager. Every waypoint on the
    /// track is destroyed and the counter drops to 0. All three layers are then saved under
    /// trackName at once, so PlayerPrefs matches the scene.
    /// </summary>
    private void DeleteAllAssetsFromPiece(GameObject trackPiece)
    {
        GetAllDetailsForTrackPiece(trackPiece);
        // Parks and hides the start sprite when this piece's slot is the start slot.
        if (startPieceParentName == trackPiece.transform.parent.name)
        {
            startSprite.transform.parent = transform;
            startSprite.GetComponent<StartCreator>().ToggleRenderers(false);
        }
        Transform trackAssetParent = trackPiece.transform.FindChild("Track/OnTrackAssetParent").transform;
        int count = trackAssetParent.GetChildCount();
        // count is the holder's child count, which GetAllDetailsForTrackPiece has just copied into
        // currentTrackPieceAssets, so the indices line up.
        for (int i = 0; i < count; i++)
        {
            onTrackAssets.Remove(currentTrackPieceAssets[i]);
            Destroy(currentTrackPieceAssets[i].gameObject);
        }
        for (int i = 0; i < currentTrackPieceCollectibles.Count; i++)
        {
            if (currentTrackPieceCollectibles[i].name.Contains("Portal"))
            {
                SpecialObjectsManager obman = currentTrackPieceCollectibles[i].GetComponent<SpecialObjectsManager>();
                trackCollectibleAssets.Remove(obman.portalIn.transform);
                Destroy(obman.portalIn);
                trackCollectibleAssets.Remove(obman.portalOut.transform);
                Destroy(obman.portalOut);               
            }
            else
            {
                trackCollectibleAssets.Remove(currentTrackPieceCollectibles[i]);
                Destroy(currentTrackPieceCollectibles[i].gameObject);
            }
        }
        for (int i = 0; i < waypoints.Count; i++)
        {
            Destroy(waypoints[i].gameObject);
        }
        waypoints.Clear();
        waypointsAdded = waypoints.Count;
        waypointCounter.text = waypointsAdded.ToString();
        waypointCounter.Commit();
        currentTrackPieceAssets.Clear();
        currentTrackPieceCollectibles.Clear();
        SaveWaypointDetailsAndStay(trackName);
        SaveOnTrackAssetsInfoToPlayerPrefsAndStay(trackName);
        SaveTrackCollectiblesInfoToPlayerPrefsAndStay(trackName);
    }

    /// <summary>
    /// Refills the three scratch lists for one piece. Assets and waypoints are the children of the
    /// piece's holders; collectibles are picked by position, because they are not children of the
    /// piece.
    /// </summary>
    private void GetAllDetailsForTrackPiece(GameObject trackPieceToAnalyse)
    {
        currentTrackPieceCollectibles.Clear();
        currentTrackPieceAssets.Clear();
        currentWaypoints.Clear();
        Transform assetsParent = trackPieceToAnalyse.transform.FindChild("Track/OnTrackAssetParent").transform;
        Transform waypointParent = trackPieceToAnalyse.transform.FindChild("Track/WaypointParent").transform;
        int assetCount = assetsParent.GetChildCount();
        int waypointCount = waypointParent.GetChildCount();
        for (int i = 0; i < assetCount; i++)
        {
            currentTrackPieceAssets.Add(assetsParent.GetChild(i).transform);
        }
        for (int i = 0; i < trackCollectibleAssets.Count; i++)
        {
            // Collectibles hang under the creator, not the piece: the piece's are those lying on its grid slot.
            Vector3 onSlot = trackPieceToAnalyse.transform.parent.InverseTransformPoint(trackCollectibleAssets[i].position);
            // A point counts when both local offsets are within half a cell. With gridSize 900,
            // (400, -300) is inside and (460, 0) is outside, and a point exactly on a shared edge
            // counts for both neighbouring slots.
            if (Mathf.Abs(onSlot.x) <= gridSize / 2f && Mathf.Abs(onSlot.y) <= gridSize / 2f)
            {
                currentTrackPieceCollectibles.Add(trackCollectibleAssets[i]);
            }
        }
        for (int i = 0; i < waypointCount; i++)
        {
            currentWaypoints.Add(waypointParent.GetChild(i).transform);
        }
    }

    /// <summary>
    /// Adds one waypoint to the cursor slot's piece. It refuses an empty slot, the start slot, and
    /// a piece that already has a waypoint, so each piece holds at most one. builderStatus is 0
    /// during the call and is restored on every path.
    /// </summary>
    private void AddWaypoint()
    {
        int status = builderStatus;
        builderStatus = 0;//Waiting for Input
        if (currentSprite.transform.GetChildCount() > 0)//There is a prefab already here
        {
            if (currentSprite.cachedTransform.name != startPieceParentName)
            {
                if (currentSprite.transform.GetChild(0).transform.FindChild("Track").FindChild("WaypointParent").GetChildCount() < 1)
                {
                    GameObject newWaypointGO = Instantiate(waypoint) as GameObject;
                    newWaypointGO.transform.parent = currentSprite.transform.GetChild(0).transform.FindChild("Track").FindChild("WaypointParent");
                    WaypointCreator creator = newWaypointGO.GetComponent<WaypointCreator>();
                    // Names the waypoint after its prefab with the current count appended; with
                    // three already placed, the suffix is 3.
                    newWaypointGO.transform.name = newWaypointGO.transform.name.Replace("(Clone)", string.Empty) + waypointsAdded;

                    creator.SetWaypoint();
                    waypoints.Add(newWaypointGO.transform);

                    WaypointAdded();
                    builderStatus = status;
                }
                else
                {
                    HelperText("There is already\na waypoint here.");
                    builderStatus = status;
                }
            }
            else
            {
                HelperText("Can't add waypoint\nto start piece");
                builderStatus = status;
            }
        }
        else
        {
            HelperText("There is no\npiece here!\nChoose a\ndifferent Block");
            builderStatus = status;
        }
    }

    private void WaypointAdded()
    {
        waypointsAdded++;
        waypointCounter.text = waypointsAdded.ToString();
        waypointCounter.Commit();
        HelperText("Add Waypoints in order!!");
    }

    /// <summary>
    /// Needs at least two waypoints. SaveWaypointDetails stores them and moves to state 5, after
    /// which every slot and its descendants move to layer 30.
    /// </summary>
    private void WaypointsDone()
    {
        if (waypointsAdded > 1)
        {
            SaveWaypointDetails(trackName);
            HelperText("Now select\nsome Track\nAssets to add");
            ChangeTheLayerForAll();
        }
        else
        {
            HelperText("You must have atleast\n2 waypoints!");
        }
    }

    /// <summary>
    /// Puts each slot and its descendants, down to six levels below the slot, on layer 30, the same
    /// layer that new assets and collectibles receive. Anything deeper keeps its layer.
    /// </summary>
    private void ChangeTheLayerForAll()
    {
        foreach (tk2dSprite slot in allSlots)
        {
            slot.gameObject.layer = 30;
            for (int i = 0; i < slot.cachedTransform.GetChildCount(); i++)
            {
                slot.transform.GetChild(i).gameObject.layer = 30;
                for (int ii = 0; ii < slot.transform.GetChild(i).transform.GetChildCount(); ii++)
                {                    
                    slot.transform.GetChild(i).GetChild(ii).gameObject.layer = 30;
                    for (int iii = 0; iii < slot.transform.GetChild(i).GetChild(ii).transform.GetChildCount(); iii++)
                    {
                        slot.transform.GetChild(i).GetChild(ii).GetChild(iii).gameObject.layer = 30;
                        for (int iiii = 0; iiii < slot.transform.GetChild(i).GetChild(ii).GetChild(iii).transform.GetChildCount(); iiii++)
                        {
                            slot.transform.GetChild(i).GetChild(ii).GetChild(iii).GetChild(iiii).gameObject.layer = 30;
                            for (int iiiii = 0; iiiii < slot.transform.GetChild(i).GetChild(ii).GetChild(iii).GetChild(iiii).transform.GetChildCount(); iiiii++)
                            {
                                slot.transform.GetChild(i).GetChild(ii).GetChild(iii).GetChild(iiii).GetChild(iiiii).gameObject.layer = 30;
                                for (int iiiiii = 0; iiiiii < slot.transform.GetChild(i).GetChild(ii).GetChild(iii).GetChild(iiii).GetChild(iiiii).transform.GetChildCount(); iiiiii++)
                                {
                                    slot.transform.GetChild(i).GetChild(ii).GetChild(iii).GetChild(iiii).GetChild(iiiii).GetChild(iiiiii).gameObject.layer = 30;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Found once by the scene path "UI2/ControlsHelp/Arrows/ArrowsText" and then cached.
    /// </summary>
    public tk2dTextMesh cachedArrows
    {
        get
        {
            if (m_Arrows == null)
            {
                m_Arrows = GameObject.Find("UI2/ControlsHelp/Arrows/ArrowsText").GetComponent<tk2dTextMesh>();
            }
            return m_Arrows;
        }
    }

    private tk2dTextMesh m_Arrows;

    /// <summary>
    /// The mini labels live under the secondary camera, so they only appear in its close-up view.
    /// </summary>
    public tk2dTextMesh cachedArrowsMini
    {
        get
        {
            if (m_ArrowsMini == null)
            {
                m_ArrowsMini = secondaryCamera.transform.FindChild("ArrowsVert/VertText").GetComponent<tk2dTextMesh>();
            }
            return m_ArrowsMini;
        }
    }

    private tk2dTextMesh m_ArrowsMini;

    private tk2dGuiElement[] m_SecondaryCameraUI;

    public tk2dGuiElement[] cachedSecondaryCameraUI
    {
        get
        {
            if (m_SecondaryCameraUI == null)
            {
                m_SecondaryCameraUI = secondaryCamera.GetComponentsInChildren<tk2dGuiElement>();
            }
            return m_SecondaryCameraUI;
        }
    }

    /// <summary>
    /// Advances currentOnTrackAssetType through GameManager's onTrackAssetList and shows the
    /// matching sprite. Past the last entry it goes to Billboard rather than to the list's first
    /// entry. A type missing from the list gives IndexOf -1, which advances to index 0. Types with
    /// no case here fall back to the billboard sprite.
    /// </summary>
    private void ScrollThroughTrackAssets(tk2dSprite assetToChange)
    {
        string assetName = string.Empty;
        int currentIndex = GameManager.Current.onTrackAssetList.IndexOf(currentOnTrackAssetType);
        if (currentIndex < GameManager.Current.onTrackAssetList.Count - 1)
        {
            currentIndex++;
            currentOnTrackAssetType = GameManager.Current.onTrackAssetList[currentIndex];
        }
        else
        {
            currentOnTrackAssetType = OnTrackAssets.Billboard;
        }
        switch (currentOnTrackAssetType)
        {
            case OnTrackAssets.Billboard:
                assetName = "race-track-bill-board";
                break;
            case OnTrackAssets.DirectionArrow:
                assetName = "directionalArrow 1";
                break;
            case OnTrackAssets.DropArrows:
                assetName = "drop-ahead-frame-1";
                break;
            case OnTrackAssets.LightTrack:
                assetName = "light-track-1";
                break;
            case OnTrackAssets.LightTrackProjector:
                assetName = "light-track-projector-lo";
                break;
            default:
                assetName = "race-track-bill-board";
                break;
        }
        assetToChange.spriteId = assetToChange.GetSpriteIdByName(assetName);
    }

    /// <summary>
    /// Backwards version: from index 0, or from a type missing from the list (-1), it wraps to the
    /// list's last entry.
    /// </summary>
    private void ScrollThroughTrackAssetsBack(tk2dSprite assetToChange)
    {
        string assetName = string.Empty;
        int currentIndex = GameManager.Current.onTrackAssetList.IndexOf(currentOnTrackAssetType);
        if (currentIndex > 0)
        {
            currentIndex--;
            currentOnTrackAssetType = GameManager.Current.onTrackAssetList[currentIndex];
        }
        else
        {
            currentOnTrackAssetType = GameManager.Current.onTrackAssetList[GameManager.Current.onTrackAssetList.Count - 1];
        }
        switch (currentOnTrackAssetType)
        {
            case OnTrackAssets.Billboard:
                assetName = "race-track-bill-board";
                break;
            case OnTrackAssets.DirectionArrow:
                assetName = "directionalArrow 1";
                break;
            case OnTrackAssets.DropArrows:
                assetName = "drop-ahead-frame-1";
                break;
            case OnTrackAssets.LightTrack:
                assetName = "light-track-1";
                break;
            case OnTrackAssets.LightTrackProjector:
                assetName = "light-track-projector-lo";
                break;
            default:
                assetName = "race-track-bill-board";
                break;
        }
        assetToChange.spriteId = assetToChange.GetSpriteIdByName(assetName);
    }

    /// <summary>
    /// Applies the same type-to-sprite table as the two scroll methods without changing the type.
    /// All three tables must stay in step.
    /// </summary>
    private void SetOnTrackAsset(tk2dSprite spriteToChange)
    {
        string assetName = string.Empty;
        switch (currentOnTrackAssetType)
        {
            case OnTrackAssets.Billboard:
                assetName = "race-track-bill-board";
                break;
            case OnTrackAssets.DirectionArrow:
                assetName = "directionalArrow 1";
                break;
            case OnTrackAssets.DropArrows:
                assetName = "drop-ahead-frame-1";
                break;
            case OnTrackAssets.LightTrack:
                assetName = "light-track-1";
                break;
            case OnTrackAssets.LightTrackProjector:
                assetName = "light-track-projector-lo";
                break;
            default:
                assetName = "race-track-bill-board";
                break;
        }
        spriteToChange.spriteId = spriteToChange.GetSpriteIdByName(assetName);
    }

    /// <summary>
    /// Advances the collectible type through trackCollectiblesList, wrapping to Boost after the
    /// last entry. The TrackCollectibleManager sits on the sprite's parent, the collectible root;
    /// it swaps the asset and supplies the tooltip text. The secondary camera then follows the
    /// sprite.
    /// </summary>
    private void ScrollThroughTrackCollectibles(tk2dSprite assetToChange)
    {
        int currentIndex = GameManager.Current.trackCollectiblesList.IndexOf(currentTrackCollectibleType);
        if (currentIndex < GameManager.Current.trackCollectiblesList.Count - 1)
        {
            currentIndex++;
            currentTrackCollectibleType = GameManager.Current.trackCollectiblesList[currentIndex];
        }
        else
        {
            currentTrackCollectibleType = TrackCollectibles.Boost;
        }
        TrackCollectibleManager manager = assetToChange.cachedTransform.parent.GetComponent<TrackCollectibleManager>();
        manager.SetAsset(currentTrackCollectibleType);
        string collectibleInfo = manager.GetInfo(currentTrackCollectibleType);
        UpdateTrackCollectibleInfo(collectibleInfo);
        assetToChange.cachedRenderer.enabled = true;

        secondaryCamera.target = assetToChange.cachedTransform;
    }

    /// <summary>
    /// Backwards version, wrapping from index 0 or from a missing type (-1) to the list's last
    /// entry.
    /// </summary>
    private void ScrollThroughTrackCollectiblesBack(tk2dSprite assetToChange)
    {
        int currentIndex = GameManager.Current.trackCollectiblesList.IndexOf(currentTrackCollectibleType);
        if (currentIndex > 0)
        {
            currentIndex--;
            currentTrackCollectibleType = GameManager.Current.trackCollectiblesList[currentIndex];
        }
        else
        {
            currentTrackCollectibleType = GameManager.Current.trackCollectiblesList[GameManager.Current.trackCollectiblesList.Count - 1];
        }
        TrackCollectibleManager manager = assetToChange.cachedTransform.parent.GetComponent<TrackCollectibleManager>();
        manager.SetAsset(currentTrackCollectibleType);
        string collectibleInfo = manager.GetInfo(currentTrackCollectibleType);
        UpdateTrackCollectibleInfo(collectibleInfo);
        assetToChange.cachedRenderer.enabled = true;

        secondaryCamera.target = assetToChange.cachedTransform;
    }

    /// <summary>
    /// Close-up camera used while placing or removing items. It and originalCamera are switched as
    /// a pair, so only one is on at a time.
    /// </summary>
    public GameCamera secondaryCamera;
    public Camera originalCamera;

    public tk2dTextMesh cachedTooltipText
    {
        get
        {
            if (m_ToolTipText == null)
            {
                m_ToolTipText = secondaryCamera.transform.FindChild("TrackCollectibleTooltip/TooltipText").GetComponent<tk2dTextMesh>();
            }
            return m_ToolTipText;
        }
    }

    private tk2dTextMesh m_ToolTipText;

    public tk2dSprite cachedTooltipBackground
    {
        get
        {
            if (m_TooltipBackground == null)
            {
                m_TooltipBackground = secondaryCamera.transform.FindChild("TrackCollectibleTooltip/TooltipBackground").GetComponent<tk2dSprite>();
            }
            return m_TooltipBackground;
        }
    }

    private tk2dSprite m_TooltipBackground;

    /// <summary>
    /// The tooltip reads the type name, a colon and the manager's info, for example "Boost: "
    /// followed by that text.
    /// </summary>
    private void UpdateTrackCollectibleInfo(string info)
    {
        cachedTooltipBackground.cachedRenderer.enabled = true;
        cachedTooltipText.text = currentTrackCollectibleType.ToString() + ": " + info;
        cachedTooltipText.Commit();
        cachedTooltipText.cachedRenderer.enabled = true;
    }

    /// <summary>
    /// Discards the pending asset and returns to state 5 with the main camera. Finalising an asset
    /// always spawns the next one, so this is also how the user stops placing assets.
    /// </summary>
    private void CancelPuttingTrackAssetOn()
    {
        secondaryCamera.target = null;
        secondaryCamera.camera.enabled = false;
        originalCamera.enabled = true;
        Destroy(currentOnTrackAsset.gameObject);
        builderStatus = 5;
        AllButtonsText("Navigate", "Select", "Remove", "Save Progress", "Back", "Navigate");
    }

    /// <summary>
    /// Collectible counterpart, which also ends a chain of placements and returns to state 7.
    /// </summary>
    private void CancelPuttingTrackCollectibleOn()
    {
        secondaryCamera.target = null;
        secondaryCamera.camera.enabled = false;
        originalCamera.enabled = true;
        Destroy(currentTrackCollectibleAsset.gameObject);
        builderStatus = 7;
        AllButtonsText("Navigate", "Select", "Remove", "Save Progress", "Back", "Navigate");
    }

    /// <summary>
    /// Spawns a pending asset on the cursor slot's piece and enters state 6 with the close-up
    /// camera. The piece's asset holder first copies the piece's rotation and scale, as
    /// GenerateOnTrackAssets also does, so saved local coordinates mean the same frame on load. The
    /// asset starts at (0, 0, -15) inside the holder and is moved to the slot while it is placed;
    /// TrackAssetFinalised puts it back under the holder.
    /// </summary>
    private void AddOnTrackAsset()
    {
        int status = builderStatus;
        builderStatus = 0;
        // These lines use GetChild(0) before the child check below, so callers must confirm the
        // slot holds a piece, as state 5 does.
        Transform spawnPos = currentSprite.transform.GetChild(0).transform.FindChild("Track/OnTrackAssetParent").transform;
        spawnPos.localEulerAngles = currentSprite.transform.GetChild(0).transform.localEulerAngles;
        spawnPos.localScale = currentSprite.transform.GetChild(0).transform.localScale;
        if (currentSprite.transform.GetChildCount() > 0)
        {
            int assetCount = currentSprite.cachedTransform.GetChild(0).transform.FindChild("Track/OnTrackAssetParent").GetChildCount();
            // Stops at maxCountForAssets children on this piece, 100 by default.
            if (assetCount < maxCountForAssets)
            {
                GameObject newOnTrackAsset = Instantiate(onTrackAssetPrefab) as GameObject;
                selectedTrackPiece = currentSprite.cachedTransform.GetChild(0).gameObject;
                newOnTrackAsset.transform.parent = currentSprite.cachedTransform.GetChild(0).transform.FindChild("Track/OnTrackAssetParent").transform;
                newOnTrackAsset.transform.localPosition = new Vector3(0, 0, -15);
                newOnTrackAsset.transform.localScale = new Vector3(1f, 1f, 1f);
                newOnTrackAsset.gameObject.layer = 30;
                newOnTrackAsset.transform.GetChild(0).gameObject.layer = 30;
                newOnTrackAsset.transform.name = newOnTrackAsset.transform.name.Replace("(Clone)", string.Empty);
                // Reparenting keeps the world position, so the asset stays where it was spawned.
                newOnTrackAsset.transform.parent = selectedTrackPiece.transform.parent;
                currentOnTrackAsset = newOnTrackAsset;
                SetOnTrackAsset(newOnTrackAsset.transform.FindChild("Asset").GetComponent<tk2dSprite>());
                secondaryCamera.target = selectedTrackPiece.transform;
                secondaryCamera.camera.enabled = true;
                originalCamera.enabled = false;
                AllButtonsTextMini("Navigate", "Select", "-", "-", "Cancel", "Rotate", "Cycle Through Assets");
                cachedTooltipBackground.cachedRenderer.enabled = false;
                cachedTooltipText.cachedRenderer.enabled = false;
                builderStatus = 6;
            }
            else
            {
                HelperText("Cant put\nanymore Assets on\nthis Piece");
                builderStatus = status;
            }            
        }
        else
        {
            HelperText("There is no\npiece here!\nChoose a\ndifferent Block");
            builderStatus = status;
        }
    }
    /// <summary>
    /// Spawns a pending collectible of currentTrackCollectibleType at the world x and y of the
    /// piece's collectible holder, with z -15. It is parented under the creator's own
    /// OnTrackAssetParent rather than the piece, and the method enters state 8 with the tooltip
    /// showing its type and info.
    /// </summary>
    private void AddOnTrackCollectible()
    {
        int status = builderStatus;
        builderStatus = 0;
        Transform spawnPos = currentSprite.transform.GetChild(0).transform.FindChild("Track/OnTrackCollectibleParent").transform;
        spawnPos.localEulerAngles = currentSprite.transform.GetChild(0).transform.localEulerAngles;
        spawnPos.localScale = currentSprite.transform.GetChild(0).transform.localScale;
        if (currentSprite.transform.GetChildCount() > 0)
        {
            GameObject newOnTrackAsset = Instantiate(trackCollectibleAssetPrefab) as GameObject;
            selectedTrackPiece = currentSprite.cachedTransform.GetChild(0).gameObject;
            newOnTrackAsset.transform.parent = transform.FindChild("OnTrackAssetParent");
            newOnTrackAsset.transform.position = new Vector3(spawnPos.position.x, spawnPos.position.y, -15);
            newOnTrackAsset.transform.localScale = new Vector3(1f, 1f, 1f);
            newOnTrackAsset.gameObject.layer = 30;
            newOnTrackAsset.transform.GetChild(0).gameObject.layer = 30;
            newOnTrackAsset.transform.name = newOnTrackAsset.transform.name.Replace("(Clone)", string.Empty);
            currentTrackCollectibleAsset = newOnTrackAsset;
            TrackCollectibleManager man = newOnTrackAsset.transform.GetComponent<TrackCollectibleManager>();
            man.SetAsset(currentTrackCollectibleType);
            string info = man.GetInfo(currentTrackCollectibleType);
            UpdateTrackCollectibleInfo(info);
            secondaryCamera.target = newOnTrackAsset.transform;
            secondaryCamera.camera.enabled = true;
            originalCamera.enabled = false;
            man.cachedSprite.cachedRenderer.enabled = true;
            AllButtonsTextMini("Navigate", "Select", "-", "-", "Cancel", "Rotate", "Cycle Through Assets");
            cachedTooltipBackground.cachedRenderer.enabled = true;
            cachedTooltipText.cachedRenderer.enabled = true;
            builderStatus = 8;
        }
        else
        {
            HelperText("There is no\npiece here!\nChoose a different Block");
            builderStatus = status;
        }
    }

    /// <summary>
    /// Fixes the pending asset under its piece's holder at unit scale, records its type and adds it
    /// to onTrackAssets. It then calls AddOnTrackAsset, so a new pending asset appears on the same
    /// cursor slot.
    /// </summary>
    private void TrackAssetFinalised()
    {
        currentOnTrackAsset.transform.parent = selectedTrackPiece.transform.FindChild("Track/OnTrackAssetParent");
        currentOnTrackAsset.transform.localScale = Vector3.one;
        OnTrackAssetManager assetManager = currentOnTrackAsset.GetComponent<OnTrackAssetManager>();
        assetManager.trackAssetType = currentOnTrackAssetType;
        onTrackAssets.Add(currentOnTrackAsset.transform);
        AddOnTrackAsset();
    }

    /// <summary>
    /// A portal entrance is named "Portal" plus portalsCount plus " In" and recorded, then
    /// placement moves to state 9 with the main camera to choose the exit's block. Any other
    /// collectible is named after its type, recorded, and followed by a new pending one.
    /// </summary>
    private void TrackCollectibleFinalised()
    {
        if (currentTrackCollectibleType == TrackCollectibles.Portal)
        {
            secondaryCamera.target = null;
            secondaryCamera.camera.enabled = false;
            originalCamera.enabled = true;
            TrackCollectibleManager colMan = currentTrackCollectibleAsset.GetComponent<TrackCollectibleManager>();
            colMan.trackCollectibleType = currentTrackCollectibleType;
            currentTrackCollectibleAsset.transform.name = currentTrackCollectibleType.ToString() + portalsCount + " In";
            trackCollectibleAssets.Add(currentTrackCollectibleAsset.transform);
            HelperText("Place where the\n\"Portal Out\"\nshould be");
            builderStatus = 9;//Choose Where to Put 2nd Half
            AllButtonsText("Navigate", "Select", "-", "-", "-", "Navigate");
        }
        else
        {
            TrackCollectibleManager colMan = currentTrackCollectibleAsset.GetComponent<TrackCollectibleManager>();
            colMan.trackCollectibleType = currentTrackCollectibleType;
            currentTrackCollectibleAsset.transform.name = currentTrackCollectibleType.ToString();
            trackCollectibleAssets.Add(currentTrackCollectibleAsset.transform);
            AddOnTrackCollectible();
        }
    }

    /// <summary>
    /// Spawns the portal exit on the chosen block with the "portal-out" sprite and enters state 10.
    /// Unlike ordinary collectibles, the exit ends up parented to the slot.
    /// </summary>
    private void AddSecondPartToPortal()
    {
        int status = builderStatus;
        builderStatus = 0;
        if (currentSprite.transform.GetChildCount() > 0)
        {
            Transform spawnPos = currentSprite.transform.GetChild(0).transform.FindChild("Track/OnTrackCollectibleParent").transform;
            spawnPos.localEulerAngles = currentSprite.transform.GetChild(0).transform.localEulerAngles;
            spawnPos.localScale = currentSprite.transform.GetChild(0).transform.localScale;

            GameObject newOnTrackAsset = Instantiate(trackCollectibleAssetPrefab) as GameObject;
            selectedTrackPiece = currentSprite.cachedTransform.GetChild(0).gameObject;
            newOnTrackAsset.transform.parent = transform.FindChild("OnTrackAssetParent");
            newOnTrackAsset.transform.position = new Vector3(spawnPos.position.x, spawnPos.position.y, -15f);
            newOnTrackAsset.transform.localScale = Vector3.one;
            newOnTrackAsset.gameObject.layer = 30;
            newOnTrackAsset.transform.GetChild(0).gameObject.layer = 30;
            newOnTrackAsset.transform.name = newOnTrackAsset.transform.name.Replace("(Clone)", string.Empty);
            newOnTrackAsset.transform.parent = selectedTrackPiece.transform.parent;
            currentTrackCollectibleAsset = newOnTrackAsset;
            cachedTooltipText.text = "Make sure the Arrows are pointing the way you want the player to face!";
            cachedTooltipText.Commit();
            cachedTooltipBackground.cachedRenderer.enabled = true;
            cachedTooltipText.cachedRenderer.enabled = true;
            currentTrackCollectibleAsset.transform.FindChild("Asset").GetComponent<tk2dSprite>().spriteId = currentTrackCollectibleAsset.transform.FindChild("Asset").GetComponent<tk2dSprite>().GetSpriteIdByName("portal-out");

            secondaryCamera.target = selectedTrackPiece.transform;
            secondaryCamera.camera.enabled = true;
            originalCamera.enabled = false;
            AllButtonsTextMini("Navigate", "Select", "-", "-", "-", "Rotate", "-");
            HelperText("Select a block to\nadd Pick ups\nand Other\nAssets to it");
            builderStatus = 10;
        }
        else
        {
            HelperText("There is no\npiece here!\nChoose a\ndifferent Block");
            builderStatus = status;
        }
    }

    /// <summary>
    /// Records the exit as "Portal" plus portalsCount plus " Out", the same number as its entrance.
    /// It resets the type to Boost and spawns a new pending collectible, and only then increments
    /// portalsCount, so the next pair uses the next number.
    /// </summary>
    private void PortalOutAdded()
    {
        TrackCollectibleManager colMan = currentTrackCollectibleAsset.GetComponent<TrackCollectibleManager>();
        colMan.trackCollectibleType = currentTrackCollectibleType;
        currentTrackCollectibleAsset.transform.name = currentTrackCollectibleType.ToString() + portalsCount + " Out";
        trackCollectibleAssets.Add(currentTrackCollectibleAsset.transform);
        currentTrackCollectibleType = TrackCollectibles.Boost;
        AddOnTrackCollectible();
        portalsCount++;
    }

    /// <summary>
    /// Enters asset removal (state 13) for the cursor slot's piece. It loads the piece's assets
    /// into currentTrackPieceAssets and starts the selection index at 0.
    /// </summary>
    private void RemovingItems()
    {
        if (currentSprite.transform.GetChildCount() > 0)
        {
            selectedTrackPiece = currentSprite.cachedTransform.GetChild(0).gameObject;
            GetAllDetailsForTrackPiece(selectedTrackPiece);
            currentOnTrackAssetIndex = 0;
        }
        else
        {
            HelperText("Select a\nTrack Piece");
            return;
        }
        AllButtonsTextMini("Navigate", "-", "-", "-", "Cancel", "-", "-");
        builderStatus = 13;
        secondaryCamera.target = selectedTrackPiece.transform;
        secondaryCamera.camera.enabled = true;
        originalCamera.enabled = false;
    }

    /// <summary>
    /// Re-reads the piece's assets on every press so deletions are reflected. It shrinks the
    /// previous selection back to scale 1, advances the index with a wrap to 0, and enlarges the
    /// new selection to 1.5. Because the index starts at 0, the first press with three assets
    /// selects index 1.
    /// </summary>
    private void ScrollThroughCurrentOnTrackListDown()
    {
        GetAllDetailsForTrackPiece(selectedTrackPiece);
        if (currentTrackPieceAssets.Count > 0)
        {
            currentOnTrackAssetIndex++;
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1, 1, 1);
            }
            if (currentOnTrackAssetIndex < currentTrackPieceAssets.Count)
            {
                currentOnTrackAssetPiece = currentTrackPieceAssets[currentOnTrackAssetIndex];
            }
            else
            {
                currentOnTrackAssetIndex = 0;
                currentOnTrackAssetPiece = currentTrackPieceAssets[0];
            }
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
            AllButtonsTextMini("Navigate", "Delete", "-", "-", "Cancel", "-", "-");
        }
    }

    /// <summary>
    /// Backwards version; from index 0 the first press wraps to the last asset.
    /// </summary>
    private void ScrollThroughCurrentOnTrackListUp()
    {
        GetAllDetailsForTrackPiece(selectedTrackPiece);
        if (currentTrackPieceAssets.Count > 0)
        {
            currentOnTrackAssetIndex--;
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1, 1, 1);
            }
            if (currentOnTrackAssetIndex > -1)
            {
                currentOnTrackAssetPiece = currentTrackPieceAssets[currentOnTrackAssetIndex];
            }
            else
            {
                currentOnTrackAssetIndex = currentTrackPieceAssets.Count - 1;
                currentOnTrackAssetPiece = currentTrackPieceAssets[currentOnTrackAssetIndex];
            }
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }
            AllButtonsTextMini("Navigate", "Delete", "-", "-", "Cancel", "-", "-");
        }
    }

    /// <summary>
    /// Removes the enlarged asset from onTrackAssets and the scratch list, destroys it and restarts
    /// the index at 0. The piece is read again at the end.
    /// </summary>
    private void RemoveItem()
    {
        if (currentOnTrackAssetPiece)
        {
            onTrackAssets.Remove(currentOnTrackAssetPiece);
            currentTrackPieceAssets.Remove(currentOnTrackAssetPiece);
            Destroy(currentOnTrackAssetPiece.gameObject);
            currentOnTrackAssetIndex = 0;
            AllButtonsTextMini("Navigate", "-", "-", "-", "Cancel", "-", "-");
        }
        else
        {
            Debug.Log("No piece here");
        }
        GetAllDetailsForTrackPiece(selectedTrackPiece);
    }

    /// <summary>
    /// Restores the selection's scale, returns to state 5 and switches back to the main camera.
    /// </summary>
    private void DoneRemoving()
    {
        builderStatus = 5;
        if (currentOnTrackAssetPiece)
        {
            currentOnTrackAssetPiece.localScale = new Vector3(1, 1, 1);
        }
        AllButtonsText("Navigate", "Select", "Remove", "Save Progress", "Back", "Navigate");
        secondaryCamera.target = null;
        secondaryCamera.camera.enabled = false;
        originalCamera.enabled = true;
    }

    /// <summary>
    /// Collectible removal (state 14). The piece's collectibles are those lying within its slot, as
    /// GetAllDetailsForTrackPiece finds them.
    /// </summary>
    private void RemovingItemsTC()
    {
        if (currentSprite.transform.GetChildCount() > 0)
        {
            selectedTrackPiece = currentSprite.cachedTransform.GetChild(0).gameObject;
            GetAllDetailsForTrackPiece(selectedTrackPiece);
            currentOnTrackAssetIndex = 0;
            builderStatus = 14;
            AllButtonsTextMini("Navigate", "-", "-", "-", "Cancel", "-", "-");
            secondaryCamera.target = selectedTrackPiece.transform;
            secondaryCamera.camera.enabled = true;
            originalCamera.enabled = false;
        }
        else
        {
            HelperText("Select a\nTrack Piece");
        }
         
    }

    /// <summary>
    /// Like the asset version but over collectibles. The close-up camera follows each selection,
    /// since a collectible can sit anywhere in the slot.
    /// </summary>
    private void ScrollThroughCurrentOnTrackListDownTC()
    {
        GetAllDetailsForTrackPiece(selectedTrackPiece);
        if (currentTrackPieceCollectibles.Count > 0)
        {
            currentOnTrackAssetIndex++;
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1, 1, 1);
            }
            if (currentOnTrackAssetIndex < currentTrackPieceCollectibles.Count)
            {
                currentOnTrackAssetPiece = currentTrackPieceCollectibles[currentOnTrackAssetIndex];
            }
            else
            {
                currentOnTrackAssetIndex = 0;
                currentOnTrackAssetPiece = currentTrackPieceCollectibles[currentOnTrackAssetIndex];
            }
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                secondaryCamera.target = currentOnTrackAssetPiece.transform;
            }
            AllButtonsTextMini("Navigate", "Delete", "-", "-", "Cancel", "-", "-");
        }
    }

    /// <summary>
    /// Backwards version over collectibles, wrapping from index 0 to the last one.
    /// </summary>
    private void ScrollThroughCurrentOnTrackListUpTC()
    {
        GetAllDetailsForTrackPiece(selectedTrackPiece);
        if (currentTrackPieceCollectibles.Count > 0)
        {
            currentOnTrackAssetIndex--;
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1, 1, 1);                
            }
            if (currentOnTrackAssetIndex > -1)
            {
                currentOnTrackAssetPiece = currentTrackPieceCollectibles[currentOnTrackAssetIndex];
            }
            else
            {
                currentOnTrackAssetIndex = currentTrackPieceCollectibles.Count - 1;
                currentOnTrackAssetPiece = currentTrackPieceCollectibles[currentOnTrackAssetIndex];
            }
            if (currentOnTrackAssetPiece)
            {
                currentOnTrackAssetPiece.localScale = new Vector3(1.5f, 1.5f, 1.5f);
                secondaryCamera.target = currentOnTrackAssetPiece.transform;
            }
            AllButtonsTextMini("Navigate", "Delete", "-", "-", "Cancel", "-", "-");
        }
    }

    /// <summary>
    /// Deletes the selected collectible. A name containing "Portal" removes both halves through its
    /// SpecialObjectsManager. The camera returns to the piece first.
    /// </summary>
    private void RemoveItemTC()
    {
        secondaryCamera.target = selectedTrackPiece.transform;
        if (currentOnTrackAssetPiece)
        {
            if (currentOnTrackAssetPiece.name.Contains("Portal"))
            {
                //get info needed from specialObjectsmanager before it is destroyed
                SpecialObjectsManager obMan = currentOnTrackAssetPiece.GetComponent<SpecialObjectsManager>();
                trackCollectibleAssets.Remove(obMan.portalIn.transform);
                Destroy(obMan.portalIn);
                trackCollectibleAssets.Remove(obMan.portalOut.transform);
                Destroy(obMan.portalOut);
                currentOnTrackAssetIndex = 0;
                AllButtonsTextMini("Navigate", "-", "-", "-", "Cancel", "-", "-");
            }
            else
            {
                trackCollectibleAssets.Remove(currentOnTrackAssetPiece);
                currentTrackPieceCollectibles.Remove(currentOnTrackAssetPiece);
                Destroy(currentOnTrackAssetPiece.gameObject);
                currentOnTrackAssetIndex = 0;
                AllButtonsTextMini("Navigate", "-", "-", "-", "Cancel", "-", "-");
            }
        }
        else
        {
            Debug.Log("No piece here");
        }
        GetAllDetailsForTrackPiece(selectedTrackPiece);
    }

    /// <summary>
    /// Restores the selection's scale and returns to state 7 with the main camera.
    /// </summary>
    private void DoneRemovingTC()
    {
        builderStatus = 7;
        if (currentOnTrackAssetPiece)
        {
            currentOnTrackAssetPiece.localScale = new Vector3(1, 1, 1);
        }
        AllButtonsText("Navigate", "Select", "Remove", "Save Progress", "Back", "Navigate");
        secondaryCamera.target = null;
        secondaryCamera.camera.enabled = false;
        originalCamera.enabled = true;
    }

    

    private void CreateTextFile(string data, string trackName)
    {

    }

    /// <summary>
    /// Saves the pieces under the track name and moves to state 4. Each piece becomes one record
    /// ending in '*': piece name, slot local position, piece rotation, piece scale and slot name.
    /// Vector3 text such as "(900.0, 0.0, 0.0)" contains commas, so a record splits into 11 comma
    /// fields, which GenerateLevel reads by index.
    /// </summary>
    private void SaveTrackPartInfoToPlayerPrefs(string trackSaveName)
    {
        // Re-seats the start sprite on trackParts[0] before the save.
        startSprite.transform.parent = trackParts[0].transform.FindChild("Track").transform;
        startSprite.GetComponent<StartCreator>().SetStartPoint(true);
        string trackData = string.Empty;
        for (int i = 0; i < trackParts.Count; i++)
        {
            if (i != trackParts.Count - 1)
            {                
                // Transform.ToString gives "name (UnityEngine.Transform)", and removing the slot
                // name leaves the prefab name. "PieceGrid Slot 32 (UnityEngine.Transform)" becomes
                // "Piece (UnityEngine.Transform)".
                string pieceName = trackParts[i].ToString().Replace(trackParts[i].parent.name, string.Empty);
                trackData += pieceName + "," + trackParts[i].parent.localPosition.ToString() + "," + trackParts[i].localEulerAngles.ToString() + "," + trackParts[i].localScale.ToString() + "," + trackParts[i].parent.name + "*";
            }
            else
            {
                string pieceName = trackParts[i].ToString().Replace(trackParts[i].parent.name, string.Empty);
                trackData += pieceName + "," + trackParts[i].parent.localPosition.ToString() + "," + trackParts[i].localEulerAngles.ToString() + "," + trackParts[i].localScale.ToString() + "," + trackParts[i].parent.name + "*";
            }
        }
        string newNames = PlayerPrefs.GetString("CustomTracks", string.Empty);
        // Adds the name to "CustomTracks" only when it is not already listed, so saving again does
        // not duplicate it.
        if (!newNames.Split('*').Contains(trackSaveName))
        {
            newNames += trackSaveName + "*";
        }
        PlayerPrefs.SetString("CustomTracks", newNames);
        PlayerPrefs.Save();
        Debug.Log("Custom Tracks: " + newNames);
        Debug.Log("Track: " + trackSaveName + " was : " + PlayerPrefs.GetString(trackSaveName) + "***");
        PlayerPrefs.SetString(trackSaveName, trackData);
        Debug.Log("Track: " + trackSaveName + " is now : " + PlayerPrefs.GetString(trackSaveName) + "***");
        PlayerPrefs.Save();
        CreateTextFile(trackData, trackSaveName);
        HelperText("Select a block to\nadd a waypoint to it");
        builderStatus = 4;
        AllButtonsText("Navigate", "Place Waypoint", "-", "Save Progress", "Back", "Navigate");
    }

    /// <summary>
    /// Writes the waypoints in list order, which is route order, as 11-field records: name, local
    /// position, rotation, scale, and the name of the piece three parents up. Then moves to state
    /// 5.
    /// </summary>
    private void SaveWaypointDetails(string trackSaveName)
    {
        string waypointData = string.Empty;
        for (int i = 0; i < waypoints.Count; i++)
        {
            if (i != waypoints.Count - 1)
            {
                waypointData += waypoints[i].ToString() + "," + waypoints[i].localPosition.ToString() + "," + waypoints[i].localEulerAngles.ToString() + "," + waypoints[i].localScale.ToString() + "," + waypoints[i].parent.parent.parent.name + "*";//parent = waypointparent,  parent/parent = track, parent/parent/parent = piece
            }
            else
            {
                waypointData += waypoints[i].ToString() + "," + waypoints[i].localPosition.ToString() + "," + waypoints[i].localEulerAngles.ToString() + "," + waypoints[i].localScale.ToString() + "," + waypoints[i].parent.parent.parent.name + "*";
            }
        }
        Debug.Log("Track: " + trackSaveName + " was : " + PlayerPrefs.GetString(trackSaveName + "Waypoints") + "***");
        PlayerPrefs.SetString(trackSaveName + "Waypoints", waypointData);
        Debug.Log("Track: " + trackSaveName + " is now : " + PlayerPrefs.GetString(trackSaveName + "Waypoints") + "***");
        PlayerPrefs.Save();
        CreateTextFile(waypointData, trackSaveName + "Waypoints");
        HelperText("Select a block to\nadd a waypoint to it");
        builderStatus = 5;
        AllButtonsText("Navigate", "Select", "Remove", "Save Progress", "Back", "Navigate");
    }

    /// <summary>
    /// Same write without changing state or labels, used for saves made mid-edit, such as in
    /// DeleteAllAssetsFromPiece.
    /// </summary>
    private void SaveWaypointDetailsAndStay(string trackSaveName)
    {
        string waypointData = string.Empty;
        for (int i = 0; i < waypoints.Count; i++)
        {
            if (i != waypoints.Count - 1)
            {
                waypointData += waypoints[i].ToString() + "," + waypoints[i].localPosition.ToString() + "," + waypoints[i].localEulerAngles.ToString() + "," + waypoints[i].localScale.ToString() + "," + waypoints[i].parent.parent.parent.name + "*";//parent = waypointparent,  parent/parent = track, parent/parent/parent = piece
            }
            else
            {
                waypointData += waypoints[i].ToString() + "," + waypoints[i].localPosition.ToString() + "," + waypoints[i].localEulerAngles.ToString() + "," + waypoints[i].localScale.ToString() + "," + waypoints[i].parent.parent.parent.name + "*";
            }
        }
        Debug.Log("Track: " + trackSaveName + " was : " + PlayerPrefs.GetString(trackSaveName + "Waypoints") + "***");
        PlayerPrefs.SetString(trackSaveName + "Waypoints", waypointData);
        Debug.Log("Track: " + trackSaveName + " is now : " + PlayerPrefs.GetString(trackSaveName + "Waypoints") + "***");
        PlayerPrefs.Save();
        CreateTextFile(waypointData, trackSaveName + "Waypoints");
    }

    /// <summary>
    /// Each record has 12 fields: the waypoint layout plus the asset type name at index 11, which
    /// GenerateOnTrackAssets matches by ToString. Then moves to state 7.
    /// </summary>
    private void SaveOnTrackAssetsInfoToPlayerPrefs(string trackSaveName)
    {
        string assetData = string.Empty;
        for (int i = 0; i < onTrackAssets.Count; i++)
        {
            OnTrackAssetManager assetManager = onTrackAssets[i].GetComponent<OnTrackAssetManager>();
            assetData += onTrackAssets[i].ToString() + "," + onTrackAssets[i].localPosition.ToString() + "," + onTrackAssets[i].localEulerAngles.ToString() + "," + onTrackAssets[i].localScale.ToString() + "," + onTrackAssets[i].parent.parent.parent.name + "," + assetManager.trackAssetType.ToString() + "*";//parent = OTAParent,  parent/parent = track, parent/parent/parent = piece
        }
        Debug.Log("Track: " + trackSaveName + " was : " + PlayerPrefs.GetString(trackSaveName + "OnTrackAssets") + "***");
        PlayerPrefs.SetString(trackSaveName + "OnTrackAssets", assetData);
        Debug.Log("Track: " + trackSaveName + " is now : " + PlayerPrefs.GetString(trackSaveName + "OnTrackAssets") + "***");
        PlayerPrefs.Save();
        CreateTextFile(assetData, trackSaveName + "OnTrackAssets");
        HelperText("Select a block to\nadd Pick ups\nand Other\nAssets to it");
        builderStatus = 7;
        AllButtonsText("Navigate", "Select", "Remove", "Save Progress", "Back", "Navigate");
    }

    /// <summary>
    /// Same write, staying in the current state with the labels unchanged.
    /// </summary>
    private void SaveOnTrackAssetsInfoToPlayerPrefsAndStay(string trackSaveName)
    {
        string assetData = string.Empty;
        for (int i = 0; i < onTrackAssets.Count; i++)
        {
            OnTrackAssetManager assetManager = onTrackAssets[i].GetComponent<OnTrackAssetManager>();
            assetData += onTrackAssets[i].ToString() + "," + onTrackAssets[i].localPosition.ToString() + "," + onTrackAssets[i].localEulerAngles.ToString() + "," + onTrackAssets[i].localScale.ToString() + "," + onTrackAssets[i].parent.parent.parent.name + "," + assetManager.trackAssetType.ToString() + "*";//parent = OTAParent,  parent/parent = track, parent/parent/parent = piece
        }
        Debug.Log("Track: " + trackSaveName + " was : " + PlayerPrefs.GetString(trackSaveName + "OnTrackAssets") + "***");
        PlayerPrefs.SetString(trackSaveName + "OnTrackAssets", assetData);
        Debug.Log("Track: " + trackSaveName + " is now : " + PlayerPrefs.GetString(trackSaveName + "OnTrackAssets") + "***");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Like the asset save, but it writes world position, because collectibles are not children of
    /// their pieces, and puts the collectible type at index 11. It is the last stage: state 100
    /// leaves only the quit prompt.
    /// </summary>
    private void SaveTrackCollectiblesInfoToPlayerPrefs(string trackSaveName)
    {
        string assetData = string.Empty;
        for (int i = 0; i < trackCollectibleAssets.Count; i++)
        {
            TrackCollectibleManager colMan = trackCollectibleAssets[i].GetComponent<TrackCollectibleManager>();
            assetData += trackCollectibleAssets[i].ToString() + "," + trackCollectibleAssets[i].position.ToString() + "," + trackCollectibleAssets[i].localEulerAngles.ToString() + "," + trackCollectibleAssets[i].localScale.ToString() + "," + trackCollectibleAssets[i].parent.parent.parent.name + "," + colMan.trackCollectibleType.ToString() + "*";//parent = OTAParent,  parent/parent = track, parent/parent/parent = piece
        }
        Debug.Log("Track: " + trackSaveName + " was : " + PlayerPrefs.GetString(trackSaveName + "TrackCollectible") + "***");
        PlayerPrefs.SetString(trackSaveName + "TrackCollectible", assetData);
        Debug.Log("Track: " + trackSaveName + " is now : " + PlayerPrefs.GetString(trackSaveName + "TrackCollectible") + "***");
        PlayerPrefs.Save();
        CreateTextFile(assetData, trackSaveName + "TrackCollectible");
        HelperText("DONE!");
        AllButtonsText("-", "-", "-", "-", "Go to Main Menu", "-");
        builderStatus = 100;
    }

    /// <summary>
    /// Same write, staying in the current state with the labels unchanged.
    /// </summary>
    private void SaveTrackCollectiblesInfoToPlayerPrefsAndStay(string trackSaveName)
    {
        string assetData = string.Empty;
        for (int i = 0; i < trackCollectibleAssets.Count; i++)
        {
            TrackCollectibleManager colMan = trackCollectibleAssets[i].GetComponent<TrackCollectibleManager>();
            assetData += trackCollectibleAssets[i].ToString() + "," + trackCollectibleAssets[i].position.ToString() + "," + trackCollectibleAssets[i].localEulerAngles.ToString() + "," + trackCollectibleAssets[i].localScale.ToString() + "," + trackCollectibleAssets[i].parent.parent.parent.name + "," + colMan.trackCollectibleType.ToString() + "*";//parent = OTAParent,  parent/parent = track, parent/parent/parent = piece
        }
        Debug.Log("Track: " + trackSaveName + " was : " + PlayerPrefs.GetString(trackSaveName + "TrackCollectible") + "***");
        PlayerPrefs.SetString(trackSaveName + "TrackCollectible", assetData);
        Debug.Log("Track: " + trackSaveName + " is now : " + PlayerPrefs.GetString(trackSaveName + "TrackCollectible") + "***");
        PlayerPrefs.Save();
    }

    private void ChangeTrackPartNames()
    {
        foreach (Transform item in trackParts)
        {
            item.name = item.name + item.parent.name;
        }
    }

    /// <summary>
    /// Built-in tracks are stored as four text assets per track in defaultTracksArray: pieces,
    /// waypoints, assets and collectibles at offsets 0 to 3. Track index 2 therefore uses entries
    /// 8, 9, 10 and 11.
    /// </summary>
    string GetLevelData(string levelName, int index)
    {
        int levelSize = 4;
        return GameManager.Current.defaultTracksArray[index * levelSize].text;
    }

    /// <summary>
    /// Offset 1 of the track's block of four: the waypoint layer.
    /// </summary>
    string GetLevelWaypointsData(string levelName, int index)
    {
        int levelSize = 4;
        return GameManager.Current.defaultTracksArray[(index * levelSize) + 1].text;
    }

    /// <summary>
    /// Offset 2 of the block: the on-track asset layer.
    /// </summary>
    string GetLevelOTAData(string levelName, int index)
    {
        int levelSize = 4;
        return GameManager.Current.defaultTracksArray[(index * levelSize) + 2].text;
    }

    /// <summary>
    /// Offset 3 of the block: the collectible layer.
    /// </summary>
    string GetLevelTCData(string levelName, int index)
    {
        int levelSize = 4;
        return GameManager.Current.defaultTracksArray[(index * levelSize) + 3].text;
    }

    /// <summary>
    /// Rebuilds the track named levelName, from the built-in text assets if it is a default track
    /// and from PlayerPrefs otherwise. Pieces load first and the start piece is restored.
    /// Waypoints, assets and collectibles then load in that order, because each later layer finds
    /// its piece by name with GameObject.Find. Data shorter than two characters means the track is
    /// missing, and only Quit is offered.
    /// </summary>
    public IEnumerator GenerateLevel(string levelName)
    {
        trackName = levelName;
        string levelPacked = PlayerPrefs.GetString(levelName);
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);
        //Default Track
        if(GameManager.Current.defaultTracks.Exists(delegate(string element) {
				return element == levelName;
		}))
        {
            levelPacked = GetLevelData(levelName, index);
        }
        else
        {
            levelPacked = PlayerPrefs.GetString(levelName);
        }        
        if (levelPacked.Length > 1)
        {
            string[] tempArray = levelPacked.Split('*');
            // For example, "A...*B...*" splits into three parts, the last of them empty, so two
            // pieces are loaded.
            trackPartCount = tempArray.Length - 1;
            for (int i = 0; i < tempArray.Length; i++)
            {
                if (tempArray[i].Length > 0)
                {
                    // ","[0] is the comma character. The vector brackets stay attached to the x
                    // and z fields and are stripped below.
                    string[] lines = tempArray[i].Split(","[0]);
                    for (int ii = 0; ii < lines.Length; ii++)
                    {
                        trackPartsInfo.Add(lines[ii]);
                    }
                }
            }
            for (int i = 0; i < trackPartCount; i++)
            {                
                // Fields per piece are: 0 name, 1 to 3 position, 4 to 6 rotation, 7 to 9 scale, 10
                // slot name. The name loses the Transform suffix and any slot name, leaving the
                // prefab name under Resources.
                string resourceName = trackPartsInfo[i * 11].Replace(" (UnityEngine.Transform)", string.Empty);
                
                string parentId = trackPartsInfo[(i * 11) + 10];
                resourceName = resourceName.Replace(parentId, string.Empty);
                
                GameObject trackPart = Instantiate(Resources.Load("Prefabs/TrackSections/" + resourceName)) as GameObject;
                tk2dSprite trackSprite = trackPart.transform.FindChild("Track").GetComponent<tk2dSprite>();
                trackPart.transform.parent = transform;

                // Recreates, with the same names, the three holders that GenerateAsset adds to new
                // pieces.
                GameObject onTrackAssetParent = new GameObject();
                onTrackAssetParent.transform.parent = trackSprite.cachedTransform;
                onTrackAssetParent.transform.localPosition = new Vector3(0f, 0f, 0f);
                onTrackAssetParent.transform.name = "OnTrackAssetParent";
                GameObject trackCollectibleParent = new GameObject();
                trackCollectibleParent.transform.parent = trackSprite.cachedTransform;
                trackCollectibleParent.transform.localPosition = new Vector3(0f, 0f, 0f);
                trackCollectibleParent.transform.name = "OnTrackCollectibleParent";
                GameObject waypointParent = new GameObject();
                waypointParent.transform.parent = trackSprite.cachedTransform;
                waypointParent.transform.localPosition = new Vector3(0f, 0f, 0f);
                waypointParent.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                waypointParent.transform.name = "WaypointParent";

                string xPosString = trackPartsInfo[i * 11 + 1];
                xPosString = xPosString.Replace("(", string.Empty);
                xPosString = xPosString.Replace(")", string.Empty);
                // Strips the brackets and a ".0": "(900.0" becomes "900" and " 0.0)" becomes " 0",
                // which parse with the invariant culture. A failed parse leaves 0.
                xPosString = xPosString.Replace(".0", string.Empty);
                xPosString = xPosString.Replace(",", string.Empty);
                
                string yPosString = trackPartsInfo[i * 11 + 2];
                yPosString = yPosString.Replace("(", string.Empty);
                yPosString = yPosString.Replace(")", string.Empty);
                yPosString = yPosString.Replace(".0", string.Empty);
                yPosString = yPosString.Replace(",", string.Empty);
                
                string zPosString = trackPartsInfo[i * 11 + 3];
                zPosString = zPosString.Replace("(", string.Empty);
                zPosString = zPosString.Replace(")", string.Empty);
                zPosString = zPosString.Replace(".0", string.Empty);
                zPosString = zPosString.Replace(",", string.Empty);
                
                string xRotString = trackPartsInfo[i * 11 + 4];
                xRotString = xRotString.Replace("(", string.Empty);
                xRotString = xRotString.Replace(")", string.Empty);
                xRotString = xRotString.Replace(".0", string.Empty);
                xRotString = xRotString.Replace(",", string.Empty);
                
                string yRotString = trackPartsInfo[i * 11 + 5];
                yRotString = yRotString.Replace("(", string.Empty);
                yRotString = yRotString.Replace(")", string.Empty);
                yRotString = yRotString.Replace(".0", string.Empty);
                yRotString = yRotString.Replace(",", string.Empty);
                
                string zRotString = trackPartsInfo[i * 11 + 6];
                zRotString = zRotString.Replace("(", string.Empty);
                zRotString = zRotString.Replace(")", string.Empty);
                zRotString = zRotString.Replace(".0", string.Empty);
                zRotString = zRotString.Replace(",", string.Empty);
                
                string xScaleString = trackPartsInfo[i * 11 + 7];
                xScaleString = xScaleString.Replace("(", string.Empty);
                xScaleString = xScaleString.Replace(")", string.Empty);
                xScaleString = xScaleString.Replace(".0", string.Empty);
                xScaleString = xScaleString.Replace(",", string.Empty);
                
                string yScaleString = trackPartsInfo[i * 11 + 8];
                yScaleString = yScaleString.Replace("(", string.Empty);
                yScaleString = yScaleString.Replace(")", string.Empty);
                yScaleString = yScaleString.Replace(".0", string.Empty);
                yScaleString = yScaleString.Replace(",", string.Empty);
                
                string zScaleString = trackPartsInfo[i * 11 + 9];
                zScaleString = zScaleString.Replace("(", string.Empty);
                zScaleString = zScaleString.Replace(")", string.Empty);
                zScaleString = zScaleString.Replace(".0", string.Empty);
                zScaleString = zScaleString.Replace(",", string.Empty);
                
                float xPos;
                float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPos);
                float yPos;
                float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPos);
                float zPos;
                float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPos);
                float xRot;
                float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);
                float yRot;
                float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);
                float zRot;
                float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);
                float xSca;
                float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xSca);
                float ySca;
                float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out ySca);
                float zSca;
                float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zSca);
                // The values are applied while the piece is still under the creator. Reparenting
                // to the slot keeps the world position, so the piece lands at its slot's centre,
                // and then z is forced to -4.
                trackPart.transform.localPosition = new Vector3(xPos, yPos, zPos);
                trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
                trackPart.transform.localScale = new Vector3(xSca, ySca, zSca);
                // Restores the prefab-plus-slot name that the later loaders search for.
                trackPart.transform.name = resourceName + parentId;
                GameObject gridParent = GameObject.Find(parentId);
                trackPart.transform.parent = gridParent.transform;
                trackPart.transform.localPosition = new Vector3(trackPart.transform.localPosition.x, trackPart.transform.localPosition.y, -4f);
                trackParts.Add(trackPart.transform);
                if (trackSprite.cachedCollider)
                {
                    trackSprite.cachedCollider.isTrigger = true;
                }
            }
            // Entry 0 of the saved list is the start piece, since the save walks trackParts from
            // index 0.
            startPiece = trackParts[0].gameObject;
            startPieceParentName = startPiece.transform.parent.name;
            PutStartSpriteInObject(startPiece, true);
            yield return StartCoroutine(GenerateWaypoints(trackName));
            yield return StartCoroutine(GenerateOnTrackAssets(trackName));
            yield return StartCoroutine(GenerateTrackCollectibleAssets(trackName));
            
            builderStatus = 1;
            HelperText("Choose a block");
            AllButtonsText("Navigate", "Select", "-", "Save Progress", "Quit", "Navigate");
        }
        else
        {
            builderStatus = 100;
            FlurryAndroid.logEvent("Could Not Find Track => " + trackName, flurryParams, false);
            HelperText("Could not find Track");
            AllButtonsText("-", "-", "-", "-", "Quit", "-");
        }
    }

    /// <summary>
    /// Loads waypoints from the "Waypoints" layer, 11 fields each, instantiating DefaultWaypoint
    /// under the named piece's WaypointParent. They are added in saved order, so the route keeps
    /// its order. WaypointCreator is enabled on each only after all are placed, and the counter is
    /// set to their number.
    /// </summary>
    public IEnumerator GenerateWaypoints(string levelName)
    {        
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);
        string levelPacked = PlayerPrefs.GetString(levelName + "Waypoints");
        //Default Track
        if (GameManager.Current.defaultTracks.Exists(delegate(string element)
        {
            return element == levelName;
        }))
        {
            levelPacked = GetLevelWaypointsData(levelName, index);
        }
        else
        {
            levelPacked = PlayerPrefs.GetString(levelName + "Waypoints");
        }
        string[] tempArray = levelPacked.Split('*');
        trackPartCount = tempArray.Length - 1;
        trackPartsInfo.Clear();
        for (int i = 0; i < tempArray.Length; i++)
        {
            if (tempArray[i].Length > 0)
            {
                string[] lines = tempArray[i].Split(","[0]);
                for (int ii = 0; ii < lines.Length; ii++)
                {
                    trackPartsInfo.Add(lines[ii]);
                }
            }
        }
        for (int i = 0; i < trackPartCount; i++)
        {
            string resourceName = trackPartsInfo[i * 11].Replace(" (UnityEngine.Transform)", string.Empty);
            // Field 10 is the owning piece's name; the position fields are local to its
            // WaypointParent.
            string parentPieceName = trackPartsInfo[(i * 11) + 10];
            GameObject trackPart = Instantiate(Resources.Load("Prefabs/TrackSections/DefaultWaypoint")) as GameObject;
            GameObject parentPiece = GameObject.Find(parentPieceName);
            trackPart.transform.parent = parentPiece.transform.FindChild("Track/WaypointParent").transform;
            string xPosString = trackPartsInfo[i * 11 + 1];
            xPosString = xPosString.Replace("(", string.Empty);
            xPosString = xPosString.Replace(")", string.Empty);
            xPosString = xPosString.Replace(".0", string.Empty);
            xPosString = xPosString.Replace(",", string.Empty);
            string yPosString = trackPartsInfo[i * 11 + 2];
            yPosString = yPosString.Replace("(", string.Empty);
            yPosString = yPosString.Replace(")", string.Empty);
            yPosString = yPosString.Replace(".0", string.Empty);
            yPosString = yPosString.Replace(",", string.Empty);
            string zPosString = trackPartsInfo[i * 11 + 3];
            zPosString = zPosString.Replace("(", string.Empty);
            zPosString = zPosString.Replace(")", string.Empty);
            zPosString = zPosString.Replace(".0", string.Empty);
            zPosString = zPosString.Replace(",", string.Empty);
            string xRotString = trackPartsInfo[i * 11 + 4];
            xRotString = xRotString.Replace("(", string.Empty);
            xRotString = xRotString.Replace(")", string.Empty);
            xRotString = xRotString.Replace(".0", string.Empty);
            xRotString = xRotString.Replace(",", string.Empty);
            string yRotString = trackPartsInfo[i * 11 + 5];
            yRotString = yRotString.Replace("(", string.Empty);
            yRotString = yRotString.Replace(")", string.Empty);
            yRotString = yRotString.Replace(".0", string.Empty);
            yRotString = yRotString.Replace(",", string.Empty);
            string zRotString = trackPartsInfo[i * 11 + 6];
            zRotString = zRotString.Replace("(", string.Empty);
            zRotString = zRotString.Replace(")", string.Empty);
            zRotString = zRotString.Replace(".0", string.Empty);
            zRotString = zRotString.Replace(",", string.Empty);
            string xScaleString = trackPartsInfo[i * 11 + 7];
            xScaleString = xScaleString.Replace("(", string.Empty);
            xScaleString = xScaleString.Replace(")", string.Empty);
            xScaleString = xScaleString.Replace(".0", string.Empty);
            xScaleString = xScaleString.Replace(",", string.Empty);
            string yScaleString = trackPartsInfo[i * 11 + 8];
            yScaleString = yScaleString.Replace("(", string.Empty);
            yScaleString = yScaleString.Replace(")", string.Empty);
            yScaleString = yScaleString.Replace(".0", string.Empty);
            yScaleString = yScaleString.Replace(",", string.Empty);
            string zScaleString = trackPartsInfo[i * 11 + 9];
            zScaleString = zScaleString.Replace("(", string.Empty);
            zScaleString = zScaleString.Replace(")", string.Empty);
            zScaleString = zScaleString.Replace(".0", string.Empty);
            zScaleString = zScaleString.Replace(",", string.Empty);
            float xPos;
            float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPos);
            float yPos;
            float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPos);
            float zPos;
            float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPos);
            float xRot;
            float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);
            float yRot;
            float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);
            float zRot;
            float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);
            float xSca;
            float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xSca);
            float ySca;
            float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out ySca);
            float zSca;
            float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zSca);
            trackPart.transform.localPosition = new Vector3(xPos, yPos, zPos);
            trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
            trackPart.transform.localScale = new Vector3(xSca, ySca, zSca);
            trackPart.transform.name = resourceName;
            waypoints.Add(trackPart.transform);
        }
        foreach (Transform waypt in waypoints)
        {
            waypt.GetComponent<WaypointCreator>().enabled = true;
        }
        waypointsAdded = waypoints.Count;
        waypointCounter.text = waypointsAdded.ToString();
        waypointCounter.Commit();
        yield return 0;
    }

    /// <summary>
    /// Loads on-track assets, 12 fields each, under their piece's holder, after copying the piece's
    /// rotation and scale into the holder as AddOnTrackAsset does. z is forced to -14 and loaded
    /// assets go on layer 10.
    /// </summary>
    public IEnumerator GenerateOnTrackAssets(string levelName)
    {
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);
        string levelPacked = PlayerPrefs.GetString(levelName + "OnTrackAssets");
        //Default Track
        if (GameManager.Current.defaultTracks.Exists(delegate(string element)
        {
            return element == levelName;
        }))
        {
            levelPacked = GetLevelOTAData(levelName, index);
        }
        else
        {
            levelPacked = PlayerPrefs.GetString(levelName + "OnTrackAssets");
        }
        string[] tempArray = levelPacked.Split('*');
        trackPartCount = tempArray.Length - 1;
        trackPartsInfo.Clear();
        for (int i = 0; i < tempArray.Length; i++)
        {
            if (tempArray[i].Length > 0)
            {
                string[] lines = tempArray[i].Split(","[0]);
                for (int ii = 0; ii < lines.Length; ii++)
                {
                    trackPartsInfo.Add(lines[ii]);
                }
            }
        }
        for (int i = 0; i < trackPartCount; i++)
        {
            string resourceName = trackPartsInfo[i * 12].Replace(" (UnityEngine.Transform)", string.Empty);
            // Field 10 names the owning piece, which must already exist because GenerateLevel
            // loads pieces first.
            string parentPieceName = trackPartsInfo[(i * 12) + 10];

            GameObject trackPart = Instantiate(Resources.Load("Prefabs/TrackSections/OnTrackAsset")) as GameObject;
            GameObject parentPiece = GameObject.Find(parentPieceName);
            parentPiece.transform.FindChild("Track/OnTrackAssetParent").transform.localScale = parentPiece.transform.localScale;
            parentPiece.transform.FindChild("Track/OnTrackAssetParent").transform.localEulerAngles = parentPiece.transform.localEulerAngles;
            trackPart.transform.parent = parentPiece.transform.FindChild("Track/OnTrackAssetParent").transform;
            string xPosString = trackPartsInfo[i * 12 + 1];
            xPosString = xPosString.Replace("(", string.Empty);
            xPosString = xPosString.Replace(")", string.Empty);
            xPosString = xPosString.Replace(".0", string.Empty);
            xPosString = xPosString.Replace(",", string.Empty);
            string yPosString = trackPartsInfo[i * 12 + 2];
            yPosString = yPosString.Replace("(", string.Empty);
            yPosString = yPosString.Replace(")", string.Empty);
            yPosString = yPosString.Replace(".0", string.Empty);
            yPosString = yPosString.Replace(",", string.Empty);
            string zPosString = trackPartsInfo[i * 12 + 3];
            zPosString = zPosString.Replace("(", string.Empty);
            zPosString = zPosString.Replace(")", string.Empty);
            zPosString = zPosString.Replace(".0", string.Empty);
            zPosString = zPosString.Replace(",", string.Empty);
            string xRotString = trackPartsInfo[i * 12 + 4];
            xRotString = xRotString.Replace("(", string.Empty);
            xRotString = xRotString.Replace(")", string.Empty);
            xRotString = xRotString.Replace(".0", string.Empty);
            xRotString = xRotString.Replace(",", string.Empty);
            string yRotString = trackPartsInfo[i * 12 + 5];
            yRotString = yRotString.Replace("(", string.Empty);
            yRotString = yRotString.Replace(")", string.Empty);
            yRotString = yRotString.Replace(".0", string.Empty);
            yRotString = yRotString.Replace(",", string.Empty);
            string zRotString = trackPartsInfo[i * 12 + 6];
            zRotString = zRotString.Replace("(", string.Empty);
            zRotString = zRotString.Replace(")", string.Empty);
            zRotString = zRotString.Replace(".0", string.Empty);
            zRotString = zRotString.Replace(",", string.Empty);
            string xScaleString = trackPartsInfo[i * 12 + 7];
            xScaleString = xScaleString.Replace("(", string.Empty);
            xScaleString = xScaleString.Replace(")", string.Empty);
            xScaleString = xScaleString.Replace(".0", string.Empty);
            xScaleString = xScaleString.Replace(",", string.Empty);
            string yScaleString = trackPartsInfo[i * 12 + 8];
            yScaleString = yScaleString.Replace("(", string.Empty);
            yScaleString = yScaleString.Replace(")", string.Empty);
            yScaleString = yScaleString.Replace(".0", string.Empty);
            yScaleString = yScaleString.Replace(",", string.Empty);
            string zScaleString = trackPartsInfo[i * 12 + 9];
            zScaleString = zScaleString.Replace("(", string.Empty);
            zScaleString = zScaleString.Replace(")", string.Empty);
            zScaleString = zScaleString.Replace(".0", string.Empty);
            zScaleString = zScaleString.Replace(",", string.Empty);
            float xPos;
            float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPos);
            float yPos;
            float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPos);
            float zPos;
            float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPos);
            float xRot;
            float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);
            float yRot;
            float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);
            float zRot;
            float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);
            float xSca;
            float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xSca);
            float ySca;
            float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out ySca);
            float zSca;
            float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zSca);
            trackPart.transform.localPosition = new Vector3(xPos, yPos, -14f);
            trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
            trackPart.transform.localScale = new Vector3(xSca, ySca, zSca);

            // Field 11 holds the type name. If no list entry's name matches, the prefab's default
            // type stays.
            string assetTypeString = trackPartsInfo[i * 12 + 11];
            OnTrackAssetManager onTrackAssetMan = trackPart.GetComponent<OnTrackAssetManager>();
            foreach (OnTrackAssets item in GameManager.Current.onTrackAssetList)
            {
                if (item.ToString() == assetTypeString)
                {
                    onTrackAssetMan.trackAssetType = item;
                }
            }
            onTrackAssetMan.enabled = true;
            onTrackAssetMan.SetAsset();
            trackPart.transform.name = resourceName;
            trackPart.gameObject.layer = 10;
            for (int ii = 0; ii < trackPart.transform.GetChildCount(); ii++)
            {
                trackPart.transform.GetChild(ii).gameObject.layer = 10;
            }
            onTrackAssets.Add(trackPart.transform);
        }
        yield return 0;
    }

    /// <summary>
    /// Loads collectibles under the creator's OnTrackAssetParent from world x and y at z -14. It
    /// sets each one's type from field 11, puts it on layer 30 and collects any with a
    /// SpecialObjectsManager. After one frame, CorrectAllParts runs on the collected items.
    /// </summary>
    public IEnumerator GenerateTrackCollectibleAssets(string levelName)
    {
        int index = GameManager.Current.defaultTracks.IndexOf(levelName);
        string levelPacked = PlayerPrefs.GetString(levelName + "TrackCollectible");
        //Default Track
        if (GameManager.Current.defaultTracks.Exists(delegate(string element)
        {
            return element == levelName;
        }))
        {
            levelPacked = GetLevelTCData(levelName, index);
        }
        else
        {
            levelPacked = PlayerPrefs.GetString(levelName + "TrackCollectible");
        }
        string[] tempArray = levelPacked.Split('*');
        trackPartCount = tempArray.Length - 1;
        trackPartsInfo.Clear();
        for (int i = 0; i < tempArray.Length; i++)
        {
            if (tempArray[i].Length > 0)
            {
                string[] lines = tempArray[i].Split(","[0]);
                for (int ii = 0; ii < lines.Length; ii++)
                {
                    trackPartsInfo.Add(lines[ii]);
                }
            }
        }
        Debug.Log(levelPacked);
        for (int i = 0; i < trackPartCount; i++)
        {
            string resourceName = trackPartsInfo[i * 12].Replace(" (UnityEngine.Transform)", string.Empty);
            GameObject trackPart = Instantiate(Resources.Load("Prefabs/TrackSections/ZTrackCollectible")) as GameObject;
            trackPart.transform.parent = transform.FindChild("OnTrackAssetParent").transform;
            string xPosString = trackPartsInfo[i * 12 + 1];
            xPosString = xPosString.Replace("(", string.Empty);
            xPosString = xPosString.Replace(")", string.Empty);
            xPosString = xPosString.Replace(".0", string.Empty);
            xPosString = xPosString.Replace(",", string.Empty);
            string yPosString = trackPartsInfo[i * 12 + 2];
            yPosString = yPosString.Replace("(", string.Empty);
            yPosString = yPosString.Replace(")", string.Empty);
            yPosString = yPosString.Replace(".0", string.Empty);
            yPosString = yPosString.Replace(",", string.Empty);
            string zPosString = trackPartsInfo[i * 12 + 3];
            zPosString = zPosString.Replace("(", string.Empty);
            zPosString = zPosString.Replace(")", string.Empty);
            zPosString = zPosString.Replace(".0", string.Empty);
            zPosString = zPosString.Replace(",", string.Empty);
            string xRotString = trackPartsInfo[i * 12 + 4];
            xRotString = xRotString.Replace("(", string.Empty);
            xRotString = xRotString.Replace(")", string.Empty);
            xRotString = xRotString.Replace(".0", string.Empty);
            xRotString = xRotString.Replace(",", string.Empty);
            string yRotString = trackPartsInfo[i * 12 + 5];
            yRotString = yRotString.Replace("(", string.Empty);
            yRotString = yRotString.Replace(")", string.Empty);
            yRotString = yRotString.Replace(".0", string.Empty);
            yRotString = yRotString.Replace(",", string.Empty);
            string zRotString = trackPartsInfo[i * 12 + 6];
            zRotString = zRotString.Replace("(", string.Empty);
            zRotString = zRotString.Replace(")", string.Empty);
            zRotString = zRotString.Replace(".0", string.Empty);
            zRotString = zRotString.Replace(",", string.Empty);
            string xScaleString = trackPartsInfo[i * 12 + 7];
            xScaleString = xScaleString.Replace("(", string.Empty);
            xScaleString = xScaleString.Replace(")", string.Empty);
            xScaleString = xScaleString.Replace(".0", string.Empty);
            xScaleString = xScaleString.Replace(",", string.Empty);
            string yScaleString = trackPartsInfo[i * 12 + 8];
            yScaleString = yScaleString.Replace("(", string.Empty);
            yScaleString = yScaleString.Replace(")", string.Empty);
            yScaleString = yScaleString.Replace(".0", string.Empty);
            yScaleString = yScaleString.Replace(",", string.Empty);
            string zScaleString = trackPartsInfo[i * 12 + 9];
            zScaleString = zScaleString.Replace("(", string.Empty);
            zScaleString = zScaleString.Replace(")", string.Empty);
            zScaleString = zScaleString.Replace(".0", string.Empty);
            zScaleString = zScaleString.Replace(",", string.Empty);
            float xPos;
            float.TryParse(xPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out xPos);
            float yPos;
            float.TryParse(yPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out yPos);
            float zPos;
            float.TryParse(zPosString, NumberStyles.Float, CultureInfo.InvariantCulture, out zPos);
            float xRot;
            float.TryParse(xRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out xRot);
            float yRot;
            float.TryParse(yRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out yRot);
            float zRot;
            float.TryParse(zRotString, NumberStyles.Float, CultureInfo.InvariantCulture, out zRot);
            float xSca;
            float.TryParse(xScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out xSca);
            float ySca;
            float.TryParse(yScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out ySca);
            float zSca;
            float.TryParse(zScaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out zSca);
            trackPart.transform.position = new Vector3(xPos, yPos, -14f);
            trackPart.transform.localEulerAngles = new Vector3(xRot, yRot, zRot);
            trackPart.transform.localScale = new Vector3(xSca, ySca, zSca);

            string collectibleTypeString = trackPartsInfo[i * 12 + 11];
            TrackCollectibleManager collectibleManager = trackPart.GetComponent<TrackCollectibleManager>();
            foreach (TrackCollectibles item in GameManager.Current.trackCollectiblesList)
            {
                if (item.ToString() == collectibleTypeString)
                {
                    collectibleManager.trackCollectibleType = item;
                }
            }
            
            trackPart.transform.name = resourceName;
            trackPart.gameObject.layer = 30;
            for (int ii = 0; ii < trackPart.transform.GetChildCount(); ii++)
            {
                trackPart.transform.GetChild(ii).gameObject.layer = 30;
            }
            // SetAsset runs after the type lookup, so the sprite matches the loaded type.
            collectibleManager.SetAsset(collectibleManager.trackCollectibleType);
            trackCollectibleAssets.Add(trackPart.transform);
            CheckThePart(trackPart.transform);
        }
        yield return 0;
        Debug.Log("Level Successfully Loaded");
        CorrectAllParts();
    }

    /// <summary>
    /// Keeps only objects that carry a SpecialObjectsManager, the component portal halves have, as
    /// RemoveItemTC relies on; all others are skipped.
    /// </summary>
    void CheckThePart(Transform transformToCheck)
    {
        if (transformToCheck.GetComponent<SpecialObjectsManager>() != null)
        {
            SpecialObjectsManager obman = transformToCheck.GetComponent<SpecialObjectsManager>();
            specialItems.Add(obman);
        }
    }

    /// <summary>
    /// Passes each special item its position in specialItems. IndexOf returns the item's own
    /// position, since each loaded object is added only once.
    /// </summary>
    void CorrectAllParts()
    {
        foreach (SpecialObjectsManager item in specialItems)
        {
            item.FindPortals(specialItems.IndexOf(item));
        }
    }
}
