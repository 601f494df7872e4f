/*
 * Builds a summary of the level's remaining goals. InitComponent reads the target quantities from
 * the blackboard goals of the active board, then creates one UI item per goal GameObject of the
 * game UI, with separators between them. Each item's sprite and remaining count come from that
 * goal's on-screen frame, either a GoalFrame or a VersusGoalFrameUI. Targets are taken in order
 * from targetQuantities through GetNextTargetQuantity, so goal objects and parsed targets have to
 * line up one-to-one. The item prefab is chosen by the number of goals.
 */
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ObnoNex.Utils;

public class RemainGoalUIConfigurator : MonoBehaviour
{
    #region PUBLIC_VARIABLES
    public RemainGoalPrefabByGoalNumConfig[] goalPrefabConfig;
    public GameObject separatorPrefab;
    public Transform goalsContent;
    public Text goalText;
    #endregion

    #region PRIVATE_VARIABLES
    /// <summary>
    /// Targets flattened in the order of the win conditions and then of their goals. An unparseable
    /// quantity is stored as 0, so positions still line up.
    /// </summary>
    List<int> targetQuantities;
    /// <summary>
    /// The next position GetNextTargetQuantity will read; InitComponent resets it to 0.
    /// </summary>
    int targetQuantityIndex = 0;
    public GameObject appliedGoalPrefab; 
    #endregion

    #region PUBLIC_METHODS
    public void InitComponent()
    {
        targetQuantities = new List<int>();
        int quantity = 0;
        List<GoalWinConditionData> goalWinConditions = Singleton<BlackBoard>.Instance.goals[Singleton<Match3Manager>.Instance.ActiveBoard.levelPosition];
        for (int i = 0; i < goalWinConditions.Count; i++)
        {
            foreach (QuantitySprite quantitySprite in goalWinConditions[i].goals)
            {
                if (int.TryParse(quantitySprite.quantity, out quantity))
                {
                    targetQuantities.Add(quantity);
                }
                else
                {
                    targetQuantities.Add(0);
                }
            }
        }
        if (goalText != null)
        {
            // The goal text is hidden when objective progress is below 0.5; otherwise it is left
            // as it is.
            float progress = Singleton<Match3Manager>.Instance.WinConditions.CalculateObjectiveProgress();
            if (progress < 0.5f)
            {
                goalText.gameObject.SetActive(false);
            }
        }
        targetQuantityIndex = 0;
        List<GameObject> goals = Singleton<SWGame>.Instance.UI.goalsGameObjects;

        int goalNum = goals.Count;

        // If no config matches the goal count, this is null and AddGoal adds nothing, but
        // separators are still added.
        appliedGoalPrefab = GetGoalPrefabByGoalNum(goalNum);

        for (int i = 0; i < goals.Count; i++)
        {
            AddGoal(goals[i]);

            //Instantiate and add separator here
            if (i != goals.Count - 1)
            {
                AddSeparator();
            }
        }

    }
    #endregion

    #region PRIVATE_METHODS
    private void AddGoal(GameObject goalGameObject)
    {
        // A missing goal object, prefab or container adds nothing and reads no target.
        if (goalGameObject == null || appliedGoalPrefab == null || goalsContent == null)
        {
            return;
        }
        GameObject goalUIGo = Instantiate(appliedGoalPrefab);
        goalUIGo.transform.SetParent(goalsContent);
        goalUIGo.transform.localScale = Vector3.one;
        
        GoalUIItem goalUIItemComponent = goalUIGo.GetComponent<GoalUIItem>();
        // An instance whose prefab lacks GoalUIItem is destroyed.
        if (goalUIItemComponent == null)
        {
            Object.Destroy(goalUIGo);
            return;
        }

        GoalFrame goalFrame = goalGameObject.GetComponent<GoalFrame>();
        VersusGoalFrameUI versusGoalFrame = goalGameObject.GetComponent<VersusGoalFrameUI>();

        // A goal object with neither frame component leaves the item instantiated but
        // unconfigured.
        if (goalFrame != null)
        {
            ConfigureUIItemFromFrame(goalFrame, goalUIItemComponent);
        }
        else if (versusGoalFrame != null)
        {
            ConfigureUIItemFromVersus(versusGoalFrame, goalUIItemComponent);
        }
    }

    void ConfigureUIItemFromFrame(GoalFrame goalFrame, GoalUIItem uiItem)
    {
        Sprite goalSprite = goalFrame.image.sprite;
        int current = 0;
        int target = GetNextTargetQuantity();
        // For an "a/b" label, the first number is subtracted from the target to give the remaining
        // count: "3/10" with target 10 gives 7. A plain label is used as the remaining count
        // directly. A failed TryParse yields 0.
        if(goalFrame.label.text.Contains("/"))
        {
            int.TryParse(goalFrame.label.text.Split('/')[0], out current);
            current = target - current;
        }
        else
        {        
            int.TryParse(goalFrame.label.text, out current);
        }

        // A remaining count above the target is shown as 0; for example, label "15" with target 10
        // gives 0.
        if (current > target)
        {
            current = 0;
        }

        uiItem.Configure(goalSprite, current, target, true);
    }

    void ConfigureUIItemFromVersus(VersusGoalFrameUI goalFrame, GoalUIItem uiItem)
    {
        Sprite goalSprite = goalFrame.tileIcon.sprite;
        // The label must hold an integer, because int.Parse throws on anything else.
        int current = int.Parse(goalFrame.playerTilesRemainingCount.text);
        int target = GetNextTargetQuantity();

        if (current > target)
        {
            current = 0;
        }

        uiItem.Configure(goalSprite, current, target, true);
    }


    private void AddSeparator()
    {
        if (separatorPrefab == null || goalsContent == null)
        {
            return;
        }

        GameObject separatorGo = Instantiate(separatorPrefab);
        separatorGo.transform.SetParent(goalsContent);
        separatorGo.transform.localScale = Vector3.one;
    }

    int GetNextTargetQuantity()
    {
        // When out of range, the method logs, sends a breadcrumb through apteligentController and
        // returns 0 without advancing the index.
        if (targetQuantityIndex >= targetQuantities.Count || targetQuantityIndex < 0)
        {
            Debug.LogError("GetNextTargetQuantity Out of range " + targetQuantityIndex);
            Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum("GetNextTargetQuantity Out of range " + targetQuantityIndex.ToString());
            return 0;
        }
        int targetQ = targetQuantities[targetQuantityIndex];
        targetQuantityIndex++;
        return targetQ;
    }

    /// <summary>
    /// The first non-null config whose goalNum equals the goal count wins; with no match the result
    /// is null.
    /// </summary>
    GameObject GetGoalPrefabByGoalNum(int goalNum)
    {
        GameObject appliedPrefab = null;        
        for (int i = 0; i < goalPrefabConfig.Length; i++)
        {
            RemainGoalPrefabByGoalNumConfig config = goalPrefabConfig[i];
            if (config == null)
            {
                continue;
            }
            if (config.goalNum == goalNum)
            {
                appliedPrefab = config.goalPrefab;
                break;
            }
        }

        return appliedPrefab;
    }
    #endregion

}
