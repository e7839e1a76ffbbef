/*
 * Builds and tears down the end-of-race results screen. ShowResult sorts the race's ship lists
 * and, in single player, submits each finished ship's result, storing a new best time along with
 * its ghost path. It then writes the track and heading lines and creates one row per finished
 * ship, followed by one per ship that gave up. When any team has more than one ship,
 * coShowTeamScores later reuses those same rows for team standings and holds gameStatus until it
 * finishes. The text meshes are found lazily under ResultScreen/ResultsBacking and kept in fields,
 * and RemoveResults hides everything again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Backing fields that stay null until the matching cached property below first looks them up.
    /// </summary>
    private tk2dSprite m_ResultsBacking;
    private tk2dTextMesh m_TitleText;
    private tk2dTextMesh m_YourResultsText;
    private tk2dTextMesh m_TrackInfoText;
    private tk2dTextMesh m_Headings;

    /// <summary>
    /// Cloned once per row by ShowResult; each clone is reparented under the Headings text.
    /// </summary>
    public ShipResult resultPrefab;

    /// <summary>
    /// Rows in creation order, finished ships first and then given-up ships; coShowTeamScores
    /// relabels them by index and RemoveResults hides them.
    /// </summary>
    private List<ShipResult> results = new List<ShipResult>();

    private List<int> totalScores = new List<int>();

    private ShipFinalStandings m_ShipsFinishedComparer;

    private ListOfTeamsStandings m_SortListOfTeams;

    /// <summary>
    /// Found under ResultScreen/ResultsBacking on first access and returned from the field
    /// afterwards; if the child is missing, FindChild returns null and the GetComponent call
    /// throws.
    /// </summary>
    public tk2dSprite cachedResultsBacking
    {
        get
        {
            if (m_ResultsBacking == null)
            {
                m_ResultsBacking = transform.FindChild("ResultScreen/ResultsBacking").GetComponent<tk2dSprite>();
            }
            return m_ResultsBacking;
        }
    }

    public tk2dTextMesh cachedTitleText
    {
        get
        {
            if (m_TitleText == null)
            {
                // The path is resolved from cachedResultsBacking, so the backing sprite is looked
                // up first if it hasn't been yet; the other text properties below work the same
                // way with their own child paths.
                m_TitleText = cachedResultsBacking.cachedTransform.FindChild("TitleAndTrackInfo").GetComponent<tk2dTextMesh>();
            }
            return m_TitleText;
        }
    }

    public tk2dTextMesh cachedYourResultsText
    {
        get
        {
            if (m_YourResultsText == null)
            {
                m_YourResultsText = cachedResultsBacking.cachedTransform.FindChild("TitleAndTrackInfo/Results").GetComponent<tk2dTextMesh>();
            }
            return m_YourResultsText;
        }
    }

    public tk2dTextMesh cachedTrackInfoText
    {
        get
        {
            if (m_TrackInfoText == null)
            {
                m_TrackInfoText = cachedResultsBacking.cachedTransform.FindChild("TitleAndTrackInfo/Results/TrackInfo").GetComponent<tk2dTextMesh>();
            }
            return m_TrackInfoText;
        }
    }

    public tk2dTextMesh cachedHeadings
    {
        get
        {
            if (m_Headings == null)
            {
                m_Headings = cachedResultsBacking.cachedTransform.FindChild("Headings").GetComponent<tk2dTextMesh>();
            }
            return m_Headings;
        }
    }

    public void ShowResult()
    {
        SoundTempoReader.Current.enabled = false;
        // One ShipFinalStandings order is applied to all three lists, so shipsFinished[0] below is
        // the top finisher and row numbers follow the sorted order.
        m_ShipsFinishedComparer = new ShipFinalStandings();
        RaceMaster.Current.ships.Sort(m_ShipsFinishedComparer);
        RaceMaster.Current.shipsFinished.Sort(m_ShipsFinishedComparer);
        RaceMaster.Current.shipsGivenUp.Sort(m_ShipsFinishedComparer);
        totalScores.Clear();
        foreach (ShipController ship in RaceMaster.Current.shipsFinished)
        {
            totalScores.Add(ship.playerManager.score);
        }
        totalScores.Sort();
        foreach (ShipController ship in RaceMaster.Current.shipsFinished)
        {
            // The chained assignment switches off all three of the ship's cameras, in multiplayer
            // too, before any result handling.
            ship.cameraThree.enabled = ship.cameraOne.enabled = ship.cameraTwo.enabled = false;
            // Results are sent only in single player; a previousGlobalBest of 0 is taken to mean
            // no best time is stored yet.
            if (!GameManager.Current.multiplayer)
            {
                if (GameManager.Current.previousGlobalBest == 0f)
                {
                    // With no stored best, only the position-1 ship sends its ghost and becomes
                    // the stored best; every other finished ship sends a plain result.
                    if (ship.position == 1)
                    {
                        StartCoroutine(ship.SendResultsWithGhost());
                        ship.cachedPlayerID.text = "Loading..";
                        ship.cachedPlayerID.Commit();
                        // Because the best is stored here, later ships in this same loop are
                        // compared against it: after a stored 60.0, a ship with 62.0 falls to the
                        // plain SendResults branch.
                        GameManager.Current.previousGlobalBest = ship.totalTime;
                        GameManager.Current.globalBestGhostPosList = ship.playerGhostPos;
                        GameManager.Current.globalBestGhostRotList = ship.playerGhostRot;
                    }
                    else
                    {
                        StartCoroutine(ship.SendResults());
                    }
                }
                else if (GameManager.Current.previousGlobalBest > ship.totalTime)
                {
                    // Reached only when this ship beat the stored best; a ship that beats it
                    // without being in position 1 sends nothing at all.
                    if (ship.position == 1)
                    {
                        if (ship.playerGhostPos.Count <= ship.GLOBAL_GHOST_POS.Count)
                        {
                            ship.cachedPlayerID.text = "Loading..";
                            ship.cachedPlayerID.Commit();
                            StartCoroutine(ship.SendResultsWithGhost());
                            GameManager.Current.previousGlobalBest = ship.totalTime;
                            GameManager.Current.globalBestGhostPosList = ship.playerGhostPos;
                            GameManager.Current.globalBestGhostRotList = ship.playerGhostRot;
                        }
                        else
                        {
                            StartCoroutine(ship.SendResultsWithGhost());
                            ship.cachedPlayerID.text = "Loading..";
                            ship.cachedPlayerID.Commit();
                            GameManager.Current.previousGlobalBest = ship.totalTime;
                            GameManager.Current.globalBestGhostPosList = ship.playerGhostPos;
                            GameManager.Current.globalBestGhostRotList = ship.playerGhostRot;
                        }
                    }
                }
                else
                {
                    // Reached when the stored best is not greater than this ship's time, equal
                    // times included.
                    StartCoroutine(ship.SendResults());
                }
            }
        }
        // Caps the track line at 60 characters before its text is built.
        cachedTrackInfoText.maxChars = 60;
        if (GameManager.Current.multiplayer)
        {
            float currentTrackBest = GameManager.Current.GetCurrentTrackBest();
            string currentTrackBestName = GameManager.Current.GetCurrentTrackBestName();
            // A best of 0 is read as no lap recorded; otherwise the time prints with two decimals,
            // so 45.678 shows as 45.68.
            if (currentTrackBest == 0f)
            {
                cachedTrackInfoText.text = "Track: " + GameManager.Current.levelToLoad.ToString() + " - Nobody completed a Lap!";
            }
            else
            {
                cachedTrackInfoText.text = "Track: " + GameManager.Current.levelToLoad.ToString() + " - Best Lap Time: " + currentTrackBest.ToString("0.00") + " (" + currentTrackBestName + ")";
            }
            cachedTrackInfoText.Commit();
        }
        else
        {
            float globalRecord = GameManager.Current.GetCurrentTrackGlobalRecord();
            string currentTrackGlobalRecordHolder = GameManager.Current.GetCurrentTrackGlobalRecordHolder();
            // The record comes back in thousandths and is scaled down here, so a stored 83450
            // shows as 83.45.
            globalRecord /= 1000f;
            if (globalRecord == 0f)
            {
                // With no global record, the first ship of the sorted shipsFinished list is shown
                // instead; an empty list gets the invitation line rather than an index error.
                if (RaceMaster.Current.shipsFinished.Count > 0)
                {
                    cachedTrackInfoText.text = "Track: " + GameManager.Current.levelToLoad.ToString() + " - Best Time: " + RaceMaster.Current.shipsFinished[0].totalTime.ToString("0.00") + " (" + RaceMaster.Current.shipsFinished[0].playerManager.playerName + ")";
                }
                else
                {
                    cachedTrackInfoText.text = "Track: " + GameManager.Current.levelToLoad.ToString() + " - Be The first to Complete this Track!";
                }
            }
            else
            {
                cachedTrackInfoText.text = "Track: " + GameManager.Current.levelToLoad.ToString() + " - Best Time: " + globalRecord.ToString("0.00") + " (" + currentTrackGlobalRecordHolder + ")";
            }
            cachedTrackInfoText.Commit();
        }
        // coShowTeamScores later replaces these column titles with the team ones on the same
        // Headings text.
        cachedHeadings.text = "  Pos        Team        Time        Pts";
        cachedHeadings.Commit();
        // The assignments evaluate right to left, so the title renderer is set first and the true
        // value passes out to all five renderers.
        cachedResultsBacking.cachedRenderer.enabled = (cachedHeadings.cachedRenderer.enabled = (cachedTrackInfoText.cachedRenderer.enabled = (cachedYourResultsText.cachedRenderer.enabled = (cachedTitleText.cachedRenderer.enabled = true))));
        for (int i = 0; i < RaceMaster.Current.shipsFinished.Count; i++)
        {
            // The as cast turns the returned clone back into a ShipResult.
            ShipResult shipResult = UnityEngine.Object.Instantiate(resultPrefab) as ShipResult;
            shipResult.SetDetails(i + 1, RaceMaster.Current.shipsFinished[i].playerManager.playerName, RaceMaster.Current.shipsFinished[i].playerManager.totalTime, RaceMaster.Current.shipsFinished[i].playerManager.score);
            // Rows are children of the Headings text, so the offsets below are measured from it.
            shipResult.transform.parent = transform.FindChild("ResultScreen/ResultsBacking/Headings").transform;
            // Rows step down 150 units each: row 0 sits at y -150 and row 2 at y -450.
            shipResult.transform.localPosition = new Vector3(150f, -150f - i * 150f, -1f);
            // Assigning a parent keeps the world scale, so the local scale is reset to 1
            // afterwards.
            shipResult.transform.localScale = new Vector3(1f, 1f, 1f);
            results.Add(shipResult);
        }
        for (int j = 0; j < RaceMaster.Current.shipsGivenUp.Count; j++)
        {
            ShipResult disconnectedResult = UnityEngine.Object.Instantiate(resultPrefab) as ShipResult;
            // Given-up ships continue the numbering after the finishers and show a time of 0: with
            // 3 finished, j = 0 becomes position 4.
            disconnectedResult.SetDetails(j + (1 + RaceMaster.Current.shipsFinished.Count), RaceMaster.Current.shipsGivenUp[j].playerManager.playerName, 0f, RaceMaster.Current.shipsGivenUp[j].playerManager.score);
            disconnectedResult.transform.parent = transform.FindChild("ResultScreen/ResultsBacking/Headings").transform;
            // The same 150-unit step is offset by the finisher count, so with 3 finished the first
            // given-up row sits at y -600.
            disconnectedResult.transform.localPosition = new Vector3(150f, -150f - (j + RaceMaster.Current.shipsFinished.Count) * 150f, -1f);
            disconnectedResult.transform.localScale = new Vector3(1f, 1f, 1f);
            results.Add(disconnectedResult);
        }
        RaceMaster.Current.countdownCamera.enabled = true;
        // ShowingResults marks the results as shown; coShowTeamScores sets it to -1 while it waits.
        GameManager.Current.bestLapTimeForTrack.Clear();
        GameManager.Current.gameStatus = GameStatus.ShowingResults;
        // The coroutine starts at most once, on the first team found with two or more ships;
        // otherwise the ship rows stay as the final screen.
        foreach (TeamManager team in GameManager.Current.listOfTeams)
        {
            if (team.shipControllers.Count > 1)
            {
                StartCoroutine(coShowTeamScores());
                break;
            }
        }
    }

    /// <summary>
    /// The ship rows stay up for three seconds, then the same rows are relabelled with team
    /// standings.
    /// </summary>
    private IEnumerator coShowTeamScores()
    {
        GameManager.Current.gameStatus = -1;
        // WaitForSeconds counts scaled game time, so a time scale of 0 holds the ship rows
        // indefinitely.
        yield return new WaitForSeconds(3f);
        // Every row is hidden first; only as many rows as there are teams with ships are shown
        // again, and the rest stay hidden.
        foreach (ShipResult result in results)
        {
            result.ToggleRenderers(false);
        }
        cachedHeadings.text = "  Pos        Team        Pts        #players";
        cachedHeadings.Commit();
        m_SortListOfTeams = new ListOfTeamsStandings();
        // ListOfTeamsStandings decides the order, so row 1 goes to the first team it sorts.
        GameManager.Current.listOfTeams.Sort(m_SortListOfTeams);
        // Teams with ships take the rows in their sorted order, numbered 1, 2, 3...; teams with no
        // ships are skipped, so there are never more teams shown than result rows.
        int shown = 0;
        for (int i = 0; i < GameManager.Current.listOfTeams.Count; i++)
        {
            if (GameManager.Current.listOfTeams[i].shipControllers.Count > 0)
            {
                // The third and fourth arguments carry the team's points and ship count here
                // instead of time and score, matching the new headings.
                results[shown].SetDetails(shown + 1, GameManager.Current.listOfTeams[i].teamName, GameManager.Current.listOfTeams[i].totalPoints, GameManager.Current.listOfTeams[i].shipControllers.Count);
                results[shown].ToggleRenderers(true);
                shown++;
            }
        }
        // Restored last, after every row has been relabelled.
        GameManager.Current.gameStatus = GameStatus.ShowingResults;
    }

    /// <summary>
    /// Rows are hidden but not destroyed, so they remain in results; the five backing and text
    /// renderers go off in one chained assignment, and the analytics timed event named Showing
    /// Results is ended.
    /// </summary>
    public void RemoveResults()
    {
        foreach (ShipResult result in results)
        {
            result.ToggleRenderers(false);
        }
        Resources.UnloadUnusedAssets();
        cachedResultsBacking.cachedRenderer.enabled = (cachedHeadings.cachedRenderer.enabled = (cachedTrackInfoText.cachedRenderer.enabled = (cachedYourResultsText.cachedRenderer.enabled = (cachedTitleText.cachedRenderer.enabled = false))));
        FlurryAndroid.endTimedEvent("Showing Results");
    }
}
