/*
 * Builds a level's jump and portal markers from a text grid. GenerateCoins destroys the markers
 * from the previous call, maps the level name to an index into assetData and a fixed position for
 * this object, and scans the chosen text one character at a time. Each marker letter goes to
 * PlaceAsset, which spawns the matching prefab as a child of this object and records it in
 * m_TrackAssets so the next call can remove it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackAssetsGenerator : MonoBehaviour
{
    public TextAsset[] assetData;
    public GameObject jumpTakeOffPrefab;
    public GameObject jumpLandingPrefab;
    public GameObject portalInPrefab;
    public GameObject portalOutPrefab;
	
    public int currentData = 0;
    public int xSize = 0;
	
	public string leveltoLoad;

    /// <summary>
    /// Holds the objects placed by the last GenerateCoins call, and is the only record used to
    /// destroy them on the next call.
    /// </summary>
    List<GameObject> m_TrackAssets = new List<GameObject>();

    void Start()
    {
    }

    public void GenerateCoins(string levelToLoad)
    {
        foreach(GameObject track in m_TrackAssets)
        {
            Destroy(track);
        }
		
		Resources.UnloadUnusedAssets();
		
		Debug.Log("creating " + levelToLoad);
        // The suffix is added before the switch, so callers pass the bare level name: "Neo"
        // matches "Neo Assets". A name with no case keeps the previous currentData and position.
        levelToLoad += " Assets";
		
		switch(levelToLoad)
		{
			case "Pasilian Assets":
				currentData = 0;
                transform.localPosition = new Vector3(-50, 5800, transform.localPosition.z);
				break;
				
			case "Spekta Assets":
				currentData = 1;
                transform.localPosition = new Vector3(-110, 3600, transform.localPosition.z);
				break;
				
			case "Neo Assets":
				currentData = 2;
                transform.localPosition = new Vector3(0, 14200, transform.localPosition.z);
				break;
				
			case "Futura Assets":
				currentData = 3;
                transform.localPosition = new Vector3(-110, 22900, transform.localPosition.z);
				break;
				
			case "Eight Assets":
				currentData = 4;
                transform.localPosition = new Vector3(-7280, 7280, transform.localPosition.z);
				break;
				
			case "Sync Assets":
				currentData = 5;
                transform.localPosition = new Vector3(110, 12000, transform.localPosition.z);
				break;
		}
		
        m_TrackAssets.Clear();
        TextAsset data = assetData[currentData];

        // Rows are split on '\n' only, so any trailing '\r' stays on the row; it is whitespace, so
        // xSize does not count it and the letter checks pass over it.
        string[] lines = data.text.Split("\n"[0]);
        xSize = CountNonSpaceChars(lines[0]);

        for (int i = 0; i < lines.Length; i++)
        {
            for (int j = 0; j < lines[i].Length; j++)
            {
                // Row index i and column index j are the grid coordinates. The letters are
                // case-sensitive, and any other character leaves that cell empty.
                if (lines[i][j] == "J"[0])
                {
                    PlaceAsset(i, j, jumpTakeOffPrefab);
                }
                else if (lines[i][j] == "j"[0])
                {
                    PlaceAsset(i, j, jumpLandingPrefab);
                }
                else if (lines[i][j] == "P"[0])
                {
                    PlaceAsset(i, j, portalInPrefab);
                }
                else if (lines[i][j] == "p"[0])
                {
                    PlaceAsset(i, j, portalOutPrefab);
                }
            }    
        }
    }

    public int CountNonSpaceChars(string val)
    {
        int myNonSpaceCharCount = 0;
        foreach (char currentChar in val)
        {
            if (!char.IsWhiteSpace(currentChar))
            {
                myNonSpaceCharCount++;
            }
        }
        return myNonSpaceCharCount;
    }

    private void PlaceAsset(int row, int column, GameObject objectToInstantiate)
    {
        GameObject go = Instantiate(objectToInstantiate) as GameObject;
        // Instantiate names the copy after the prefab with "(Clone)" appended. Removing that
        // suffix gives the prefab's own name, which must also be the name of the child holding the
        // tk2dSprite for FindChild to find it.
        string goName = go.name.Replace("(Clone)", string.Empty);
        Debug.Log(goName);
        tk2dSprite goSprite = go.transform.FindChild(goName).GetComponent<tk2dSprite>();

        go.transform.parent = transform;
        go.name = "Coin" + row + column;
        goSprite.cachedRenderer.enabled = true;
        // Cells are 3630 units apart and rows run downward: row 2, column 3 gives (10890, -7260,
        // 0) relative to this object.
        go.transform.localPosition = new Vector3(1815 * 2 * (column), 1815 * 2 * (-row), 0);
        goSprite.cachedCollider.enabled = true;
        goSprite.cachedCollider.isTrigger = true; 
        m_TrackAssets.Add(go);
    }
}
