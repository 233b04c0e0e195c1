/*
 * Builds and drives one world's level-select map. Awake takes the child transforms as nodes in
 * alphanumeric name order, inserts a gate node after each crest-gated level, indexes levels by
 * name, and fits a spline through the trail nodes to draw a trail. Selection moves an index
 * through that list and Update eases the camera toward the chosen node; a requested level start
 * waits until that motion ends. UpdateLockStatus refreshes every node's button and, when the
 * furthest unlocked level changes, animates an overlay trail growing toward it with a sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelectWorld : MonoBehaviour 
{
    public float changeSelectionTime = 0.5f;

    /// <summary>
    /// Line vertices per spline segment; trail node k falls at vertex k times this.
    /// </summary>
    public int lineVertsPerConnection = 10;
	
	public float animateLineTime;
    public GameObject gateNodePrefab;

	public CameraDrag cameraDrag;

	public float lineZOffset;

    public LineRenderer trail;
    public LineRenderer trailOverlay;

    public AudioSet unlockTrailSFX;

    /// <summary>
    /// Index into objectsToSort; -1 until a level is selected.
    /// </summary>
    private int currentIndex = -1;
    /// <summary>
    /// Time.time when camera motion began, or 0 when idle; Animating reads this.
    /// </summary>
    private float motionStartTime;
    /// <summary>
    /// Level whose start dialog waits for camera motion to end; while set, SelectLevel does
    /// nothing.
    /// </summary>
    private string pendingLevel;

	private Vector3 motionStartPosition;

	/// <summary>
	/// All map nodes in display order, including inserted gate nodes and children without
	/// LevelSelectParams.
	/// </summary>
	private List<Transform> objectsToSort;
    /// <summary>
    /// Nodes the trail passes through: normal levels and children without LevelSelectParams.
    /// </summary>
    private List<Transform> trailNodes;
    private Spline trailSpline;

    /// <summary>
    /// Last normal level in map order that is unlocked; the overlay trail is drawn up to it.
    /// </summary>
    private string lastUnlockedLevel;
    private float unlockAnimationTimeLeft;

    private bool hasTransitionController;

    private bool playSound;

    /// <summary>
    /// Level name to its index in objectsToSort; gate and construction nodes are left out.
    /// </summary>
    private Dictionary<string, int> levelIndexMap = new Dictionary<string, int>();

    //we need to map our level's name to the index it's trail node is at
    private Dictionary<string, int> levelTrailNodeMap = new Dictionary<string, int>();

    public bool Animating
    {
        get { return motionStartTime > 0f; }
    }

    private LevelSelectChangeSelectedLevel focusBridge;
    public LevelSelectChangeSelectedLevel FocusUIBridge
    {
        get { return focusBridge; }
        set { focusBridge = value; }
    }

	/// <summary>
	/// Unknown names are ignored, and nothing changes while a level start is pending.
	/// </summary>
	public void SelectLevel(string levelName)
	{
        if(pendingLevel == null)
        {
            int index = -1;

            if (levelIndexMap.TryGetValue(levelName, out index))
            {
                SelectLevelIndex(index);
            }
        }
	}

    /// <summary>
    /// Selects before setting pendingLevel, since SelectLevel does nothing while a start is
    /// pending.
    /// </summary>
    public void SelectLevelAndStart(string levelName)
    {
        SelectLevel(levelName);
        pendingLevel = levelName;
    }

    public void StartLevel(string levelName)
    {
        pendingLevel = levelName;
    }

    /// <summary>
    /// Treats the current node as clicked; currentIndex must point at a valid node.
    /// </summary>
    public void StartCurrent()
    {
        LevelSelectParams l = objectsToSort[currentIndex].GetComponentInChildren<LevelSelectParams>();

        if (l)
        {
            l.Clicked();
        }
    }

    /// <summary>
    /// The bounds check covers the cases before any selection and before Awake has built the list.
    /// </summary>
    public void SetFocused(bool focused)
    {
        if (currentIndex > -1 && objectsToSort != null && currentIndex < objectsToSort.Count)
        {
            LevelSelectParams l = objectsToSort[currentIndex].GetComponentInChildren<LevelSelectParams>();
            if (l)
            {
                l.SetSelected(focused);
            }

            FocusableLevelButton f = objectsToSort[currentIndex].GetComponentInChildren<FocusableLevelButton>();
            if (f)
            {
                if (focused)
                {
                    f.Focus(Focusable.Direction.None);
                }
                else
                {
                    f.Defocus(Focusable.Direction.None);
                }
            }
        }
    }
	
	/// <summary>
	/// Computed on demand while still unknown.
	/// </summary>
	public string GetLastUnlockedLevel()
	{
        if (lastUnlockedLevel == null)
        {
            UpdateLockStatus();
        }

		return lastUnlockedLevel;
	}
	
	/// <summary>
	/// The first pass finds the last unlocked normal level in map order and the highest world among
	/// unlocked normal levels; the second pass refreshes every node, gates included, with that
	/// world.
	/// </summary>
	public void UpdateLockStatus()
    {
        int highestUnlockedWorld = 0;
        string tempLastUnlockedLevel = null;
		
		//get the highest unlocked world
		for (int i = 0; i < objectsToSort.Count; i++)
        {
			LevelSelectParams lsp = objectsToSort[i].GetComponentInChildren<LevelSelectParams>();

            if (lsp && !lsp.Locked && lsp.IsNormalLevel)
            {
                tempLastUnlockedLevel = lsp.LevelName;

                if (lsp.World > highestUnlockedWorld)
                {
                    highestUnlockedWorld = lsp.World;
                }
            }
		}
        
        //update all locks
        for (int i = 0; i < objectsToSort.Count; i++)
        {
            LevelSelectParams lsp = objectsToSort[i].GetComponentInChildren<LevelSelectParams>();
            if (lsp)
            {
                lsp.UpdateLockStatus(highestUnlockedWorld);
            }
        }

        // With the same frontier as before, the overlay is redrawn straight to it; otherwise the
        // grow animation and its sound are armed for Update.
        if (this.lastUnlockedLevel == tempLastUnlockedLevel && tempLastUnlockedLevel != null)
        {
            BuildTrail(this.trailOverlay, levelTrailNodeMap[tempLastUnlockedLevel], levelTrailNodeMap[tempLastUnlockedLevel], 0f);
        }
        else
        {
            unlockAnimationTimeLeft = animateLineTime;
            playSound = true;
        }

        this.lastUnlockedLevel = tempLastUnlockedLevel;
    }

    /// <summary>
    /// Indexes the dictionary directly, so a name not in levelIndexMap throws KeyNotFoundException.
    /// </summary>
    public bool CanSelectLevel(string levelName)
    {
        return CanSelectLevel(levelIndexMap[levelName]);
    }

	/// <summary>
	/// When the target can't be selected and is more than one step away, this retries one step
	/// closer, e.g. from 2 toward a blocked 6 it tries 5, then 4, then 3; a blocked neighbor leaves
	/// the selection unchanged.
	/// </summary>
	private void SelectLevelIndex(int targetIndex)
    {
		if(targetIndex > -1 && targetIndex != currentIndex)
		{
			if (CanSelectLevel(targetIndex))
			{
                DefocusCurrent();
				currentIndex = targetIndex;
				motionStartTime = Time.time;
				motionStartPosition = cameraDrag.transform.position;
                FocusCurrent();
			}
			else if(Mathf.Abs(targetIndex - currentIndex) > 1)
			{
				int newTargetIndex = (targetIndex > currentIndex) ? targetIndex - 1 : targetIndex + 1;

				SelectLevelIndex(newTargetIndex);
			}
		}
	}

    /// <summary>
    /// Tournaments are always selectable; other nodes must be unlocked and have any required crests
    /// earned. Out-of-range indices and nodes without LevelSelectParams are not selectable.
    /// </summary>
    private bool CanSelectLevel(int index)
    {
        bool canSelect = false;

        if (index >= 0 && index < objectsToSort.Count)
        {
            LevelSelectParams lsp = objectsToSort[index].GetComponentInChildren<LevelSelectParams>();

            if (lsp)
            {
                int reqCrests = lsp.RequiredCrests;

                if (lsp.IsTournament || (!lsp.Locked && (reqCrests == 0 || reqCrests <= Singleton<ObjectivesManager>.Instance.ObjectivesComplete)))
                {
                    canSelect = true;
                }
            }
        }

        return canSelect;
    }

    private void Awake()
    {
        // Child order is replaced by alphanumeric name order, so node names set the map's
        // sequence.
        objectsToSort = new List<Transform>(transform.childCount);
        foreach (Transform t in transform)
        {
            objectsToSort.Add(t);
        }

        AlphanumComparator.AlphanumComparator comparator = new AlphanumComparator.AlphanumComparator();

        objectsToSort.Sort(delegate(Transform a, Transform b) { return comparator.Compare(a.name, b.name); });

        trailNodes = new List<Transform>(objectsToSort.Count);
        for (int i = 0; i < objectsToSort.Count; i++)
        {
            Transform t = objectsToSort[i];
            LevelSelectParams lsp = t.GetComponentInChildren<LevelSelectParams>();
            // Gate and construction nodes stay out of the name index; the assert flags two levels
            // that share a name.
            if (lsp && !lsp.IsGate && !lsp.IsConstruction)
            {
                //make sure we don't have a duplicate
                Logger.Assert(!levelIndexMap.ContainsKey(lsp.LevelName), "Duplicate level name in map: " + lsp.LevelName);

                levelIndexMap[lsp.LevelName] = i;

                // A level needing crests gets a gate node at its position, inserted right after
                // it, and i skips past the gate so it is not processed again; the node at index 0
                // never gets one. Name and world are set here, before the gate's own Start spawns
                // its button.
                if (lsp != null && lsp.RequiredCrests > 0 && i > 0)
                {
                    GameObject gateNode = Instantiate(gateNodePrefab) as GameObject;
                    gateNode.transform.parent = t.parent;
                    gateNode.transform.position = objectsToSort[i].position;
                    gateNode.transform.localScale = Vector3.one;
                    gateNode.transform.localRotation = Quaternion.identity;
                    gateNode.name = t.name + " - Gate";

                    LevelSelectParams gateInfo = gateNode.GetComponentInChildren<LevelSelectParams>();
                    gateInfo.LevelName = lsp.LevelName;
                    gateInfo.World = lsp.World;

                    objectsToSort.Insert(i + 1, gateNode.transform);
                    i++;
                }
            }

            //we need to map our level's name to the index it's trail node is at
            if (!lsp || (lsp && lsp.IsNormalLevel))
            {
                if(lsp)
                {
                    levelTrailNodeMap[lsp.LevelName] = trailNodes.Count;
                }
                
                trailNodes.Add(t);
            }
        }

        trailSpline = new Spline();
        trailSpline.Reset();

        Vector2 standardSplineTangents = new Vector2(0f, 1f);

        for (int i = 0; i < trailNodes.Count; i++)
        {
            // Node i gets spline time i/count, e.g. 5 nodes at 0, 0.2, 0.4, 0.6 and 0.8.
            trailSpline.AddPoint(trailNodes[i].position, trailNodes[i].rotation, i / (float)trailNodes.Count, standardSplineTangents, Spline.NodeOptions.None);
        }

        trailSpline.StartInterpolation(Spline.RotationMode.NoRotation, Spline.WrapMode.Once);

        // Passing the node count as lastIndex draws the whole base trail.
        BuildTrail(this.trail, trailNodes.Count, trailNodes.Count, 0f);
    }

    /// <summary>
    /// Draws the trail up to lastIndex plus percentToNext of the way to nextIndex. With 10 vertices
    /// per connection, lastIndex 3, nextIndex 4 and 0.5, it draws 35 vertices, each sampled at i
    /// over nodeCount*10, so vertex 30 lands on node 3's spline time.
    /// </summary>
    private void BuildTrail(LineRenderer line, int lastIndex, int nextIndex, float percentToNext)
    {
        int interval = nextIndex - lastIndex;
        int numberToAdd = (lastIndex * lineVertsPerConnection) + (int)(percentToNext * interval * lineVertsPerConnection);

        int totalNumberOfPoints = trailNodes.Count * lineVertsPerConnection;

        line.SetVertexCount(numberToAdd);
        for (int i = 0; i < numberToAdd; i++)
        {
            Vector3 pos = trailSpline.GetHermiteAtTime((float)i / totalNumberOfPoints);
            pos.z += lineZOffset;
            line.SetPosition(i, pos);
        }
    }

	private void Start()
	{
        // Cached once; Update checks it before reading the transition controller's Animating flag.
        hasTransitionController = Singleton<CameraTransitionController>.Exists;

        bool setIndex = false;

		// update our object
		for (int i = 0; i < objectsToSort.Count; i++)
		{
			LevelSelectParams lsp = objectsToSort[i].GetComponentInChildren<LevelSelectParams>();
			
			if (lsp)
            {
				lsp.CameraController = cameraDrag;

                // Starts on the first normal level whose CompleteLevel objective is not done,
                // falling back to the first node.
                if (!setIndex && lsp.IsNormalLevel && !Singleton<InventoryManager>.Instance.GetLevelObjectiveComplete(lsp.LevelName, ObjectivesManager.ObjectiveType.CompleteLevel))
                {
                    SelectLevel(lsp.LevelName);
                    setIndex = true;
                }

                // Pre-fills the unlock frontier, so a first UpdateLockStatus that finds the same
                // level draws the overlay directly instead of animating it.
                if (!lsp.Locked && lsp.IsNormalLevel)
                {
                    lastUnlockedLevel = lsp.LevelName;
                }
            }
		}

        if (!setIndex)
        {
            LevelSelectParams lsp = objectsToSort[0].GetComponentInChildren<LevelSelectParams>();
            if (lsp)
            {
                SelectLevel(lsp.LevelName);
            }
        }

        // Does nothing if no node could be selected.
        FocusCurrent();
    }

    private void DefocusCurrent()
    {
        if (currentIndex > -1)
        {
            LevelSelectParams l = objectsToSort[currentIndex].GetComponentInChildren<LevelSelectParams>();
            if (l)
            {
                l.SetSelected(false);
            }

            FocusableLevelButton f = objectsToSort[currentIndex].GetComponentInChildren<FocusableLevelButton>();
            if (f)
            {
                f.Defocus(Focusable.Direction.None);
            }
        }
    }

    private void FocusCurrent()
    {
        if (currentIndex > -1)
        {
            LevelSelectParams l = objectsToSort[currentIndex].GetComponentInChildren<LevelSelectParams>();
            if (l)
            {
                l.SetSelected(true);
            }

            FocusableLevelButton f = objectsToSort[currentIndex].GetComponentInChildren<FocusableLevelButton>();
            if (f)
            {
                f.Focus(Focusable.Direction.None);
            }
        }
    }

    /// <summary>
    /// Walks back from the level's index to the nearest normal level, skipping gates and other node
    /// types; returns null if there is none or the name is unknown.
    /// </summary>
    private string GetPreviousLevel(string levelName)
    {
        string previousLevel = null;

        int index = 0;
        if (levelIndexMap.TryGetValue(levelName, out index))
        {
            for (int i = index - 1; i >= 0; i--)
            {
                LevelSelectParams lsp = objectsToSort[i].GetComponentInChildren<LevelSelectParams>();
                if (lsp && lsp.IsNormalLevel)
                {
                    previousLevel = lsp.LevelName;
                    break;
                }
            }
        }

        return previousLevel;
    }

    /// <summary>
    /// Walks forward from the level's index to the nearest normal level; returns null if there is
    /// none or the name is unknown.
    /// </summary>
    private string GetNextLevel(string levelName)
    {
        string nextLevel = null;

        int index = 0;
        if (levelIndexMap.TryGetValue(levelName, out index))
        {
            for (int i = index + 1; i < objectsToSort.Count; i++)
            {
                LevelSelectParams lsp = objectsToSort[i].GetComponentInChildren<LevelSelectParams>();
                if (lsp && lsp.IsNormalLevel)
                {
                    nextLevel = lsp.LevelName;
                    break;
                }
            }
        }

        return nextLevel;
    }

    public enum Direction
    {
        Left,
        Right,
        Up,
        Down
    }

    private void Update()
    {
        // While moving, the camera eases with Mathfx.Sinerp from its start position toward the
        // negated local position of the current node; after changeSelectionTime it snaps there and
        // motion ends.
        if (motionStartTime > 0f)
        {
            float elapsed = Time.time - motionStartTime;
            if (elapsed > changeSelectionTime)
            {
                motionStartTime = 0f;
                cameraDrag.MoveTo(objectsToSort[currentIndex].transform.localPosition * -1f);
            }
            else
            {
                Vector3 newPos = motionStartPosition;
                Vector3 targetPos = objectsToSort[currentIndex].transform.localPosition * -1f;

                float time = elapsed / changeSelectionTime;
                newPos.x = Mathfx.Sinerp(motionStartPosition.x, targetPos.x, time);
                newPos.y = Mathfx.Sinerp(motionStartPosition.y, targetPos.y, time);
                newPos.z = Mathfx.Sinerp(motionStartPosition.z, targetPos.z, time);
                cameraDrag.MoveTo(newPos);
            }
        }
        else if (pendingLevel != null)
        {
            // The start dialog opens only once camera motion has finished, and then the pending
            // request clears.
            Singleton<UIManager>.Instance.ShowLevelStart(pendingLevel, false, ObjectivesManager.ObjectiveType.CompleteLevel);
            pendingLevel = null;
        }

        // The overlay animation pauses while a camera transition runs or any dialog is open.
        bool animating = hasTransitionController ? Singleton<CameraTransitionController>.Instance.Animating : false;
        if (!animating && unlockAnimationTimeLeft > 0 && !Singleton<WindowManager>.Instance.AnyDialogShowing())
        {
            // Counts down; e.g. animateLineTime 2 with 0.5 left draws 0.75 of the way to the new
            // level.
            unlockAnimationTimeLeft -= Time.deltaTime;

            // On finishing, draws the overlay to the frontier node and plays the unlock sound
            // once.
            if (unlockAnimationTimeLeft < 0f)
            {
                BuildTrail(this.trailOverlay, levelTrailNodeMap[lastUnlockedLevel], levelTrailNodeMap[lastUnlockedLevel], 0f);

                if (playSound)
                {
                    this.unlockTrailSFX.Play();
                    playSound = false;
                }
            }
            else
            {
                // Grows from the previous normal level toward the newly unlocked one; the first
                // level has no previous one, so it grows from itself.
                BuildTrail(this.trailOverlay, levelTrailNodeMap[GetPreviousLevel(lastUnlockedLevel) ?? lastUnlockedLevel], levelTrailNodeMap[lastUnlockedLevel], 1f - (unlockAnimationTimeLeft / animateLineTime));
            }
        }
    }
}
