/*
 * Counts released buried symbols against a target to decide the win. InitComponent subscribes to
 * the release event and reads the target from the creator controller, and OnDestroy unsubscribes.
 * Each release raises the count, pushes a "found/target" label with "+1" to the goal display and
 * calls CheckWin. Progress is measured separately, as layers cleared over the pieces the symbols
 * cover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WinFindSymbols : AbstractWinCondition
{
    public int targetDroidsToFind = 0;
    public int currentDroidsFound = 0;

    [Space(5), SerializeField] public Sprite goalThumbnail;
    List<BurriedSymbol> symbols = null;

    public override string messageError
    {
        get { return string.Empty; }
    }

    protected void OnDestroy()
    {
        BurriedSymbol.OnBurriedDroidReleased -= HandleOnBurriedDroidReleased;
    }

    public override void InitComponent()
    {
        base.InitComponent();

        BurriedSymbol.OnBurriedDroidReleased += HandleOnBurriedDroidReleased;

        BurriedSymbolCreatorController controller = FindObjectOfType<BurriedSymbolCreatorController>();
        // The target is the length of the symbol list at the controller's current Index, so a
        // BurriedSymbolCreatorController must exist in the scene before this runs.
        targetDroidsToFind = controller.symbolsToCreate[controller.Index].list.Length;
    }

    public override bool CheckErrors()
    {
        return false;
    }

    public override AbstractWinCondition[] GetWinConditions()
    {
        return(new AbstractWinCondition[]{this});
    }

    public override object[] GetCondition()
    {
		return(new object[] { currentDroidsFound });
    }

    public override float CalculateObjectiveProgress()
    {
		int numLayers = 0;
		int maxLayers = 0;

	    // The symbol list is looked up once and cached, and looked up again only while it is still
	    // empty.
	    if (symbols == null || symbols.Count == 0)
	    {
		    symbols = FindObjectsOfType<BurriedSymbol>().ToList();
	    }
		//get the covered pieces of the symbol.
		foreach(var symbol in symbols)
		{	
			var coveredPieces = symbol.CoveredPieces;
			foreach (LayeredBoardPiece piece in coveredPieces)
			{
				maxLayers += piece.InitialNumLayers;
				// Example: a piece with InitialNumLayers 3 and NumLayers 1 adds 3 to the maximum
				// and 2 to the cleared count, giving 2/3 progress.
				numLayers += piece.InitialNumLayers - piece.NumLayers;
			}
		}

		float percentage = Mathf.Clamp01((float) (numLayers)/(float)(maxLayers));
		return percentage;
    }

    void Update()
    {
	    if (Input.GetKeyUp(KeyCode.O))
	    {
		    float percent = CalculateObjectiveProgress();
	    }
    }

    public override bool Check()
    {
        bool allDroidsFound = AllDroidsFound();
        if(allDroidsFound)
        {
            UpdateMinimumWinRequirement ();
        }

        return allDroidsFound;
    }

    protected override void UpdateMinimumWinRequirement()
    {
    }

    public override Sprite GetThumbnail(int index = 0)
    {
        return goalThumbnail;
    }

    protected override void InitializeGoalInfo()
    {
        base.InitializeGoalInfo();

        CreateAndInitializeGoalInfo(goalThumbnail, $"{currentDroidsFound}/{targetDroidsToFind}", false, null);
    }

    void HandleOnBurriedDroidReleased(BurriedSymbol obj)
    {
        currentDroidsFound++;

        string currentFound = $"{currentDroidsFound}/{targetDroidsToFind}";

        UpdateGoalInfo(this, currentFound, "+1", null);

        CheckWin();
    }

    protected bool AllDroidsFound()
    {
        // Reaching or passing the target counts as found.
        if (currentDroidsFound < targetDroidsToFind)
        {
            return false;
        }

        return true;
    }

    public override int GetObjectivesLeft()
    {
        // Clamped so extra finds never go negative: target 3 with 4 found gives 0.
        return Mathf.Max(0, targetDroidsToFind - currentDroidsFound);
    }
}
