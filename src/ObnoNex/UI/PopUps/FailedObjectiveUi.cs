/*
 * Fills the failed-objective panel with what remains of the level's first win condition. Awake
 * hides the four groups. InitComponent runs from Start when autoInit is set, or when other code
 * calls it. Score and battle conditions show one number in the score group. Tile and illumination
 * goals fill a three-slot array of remaining counts, then show the group whose size matches the
 * number of in-game goal frames, using those frames' sprites.
 */
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class FailedObjectiveUi : MonoBehaviour
    {
        /// <summary>
        /// When false, the panel stays hidden until another script calls InitComponent.
        /// </summary>
        [Header("")] [Space(5)] public bool autoInit = false;

        
        /// <summary>
        /// goalsGroupN holds N goal slots, each with a countK text and an imageK sprite;
        /// goalScoreGroup is the single-number display used for score and battle goals.
        /// </summary>
        [SerializeField]
        protected GameObject goalsGroup1;

        [SerializeField] 
        protected GameObject goalsGroup2;
        
        [SerializeField]
        protected GameObject goalsGroup3;
        
        [SerializeField]
        protected GameObject goalScoreGroup;
        
        [SerializeField]
        protected Text goalsGroup1count0;
        [SerializeField]
        protected Image goalsGroup1image0;
        
        [SerializeField]
        protected Text goalsGroup2count0;
        
        [SerializeField]
        protected Image goalsGroup2image0;
        
        [SerializeField]
        protected Text goalsGroup2count1;
        [SerializeField]
        protected Image goalsGroup2image1;
        
        [SerializeField]
        protected Text goalsGroup3count0;
        [SerializeField]
        protected Image goalsGroup3image0;
        
        [SerializeField] 
        protected Text goalsGroup3count1;
        [SerializeField] 
        protected Image goalsGroup3image1;
        
        [SerializeField] 
        protected Text goalsGroup3count2;
        [SerializeField]
        protected Image goalsGroup3image2;

        [SerializeField]
        protected Text goalScoreGroupCount;
        
        [SerializeField]
        protected Image goalScoreGroupImage;

        private void Awake()
        {
            goalsGroup1.SetActive(false);
            goalsGroup2.SetActive(false);
            goalsGroup3.SetActive(false);
            goalScoreGroup.SetActive(false);
        }

        void Start()
        {
            if (autoInit)
            {
                InitComponent();
            }
        }

        public void InitComponent()
        {
            ShowRemainingGoals();
        }

        protected void ShowRemainingGoals()
        {
            // Only CurrentWinConditions[0] is examined. Score and battle goals are tested first
            // because they use the score group instead of goal frames.
            if (SWGame.Instance.UI.CurrentWinConditions[0] is SWWinScore)
            {
                ShowScoreGoal(SWGame.Instance.UI.CurrentWinConditions[0] as SWWinScore);
            }
            else if(SWGame.Instance.UI.CurrentWinConditions[0] is SWBattleModeWinCondition)
            {
                ShowBattleGoal(SWGame.Instance.UI.CurrentWinConditions[0] as SWBattleModeWinCondition);
            }
            else
            {
                ShowGoalFrame();
            }
        }

        protected void ShowScoreGoal(SWWinScore winScore)
        {
            goalScoreGroup.SetActive(true);
            // Remaining score; for example, a target of 5000 with a best of 3200 shows 1800, and a
            // best above the target gives a negative number.
            goalScoreGroupCount.text = (winScore.targetScore - winScore.bestScore).ToString();
        }

        protected void ShowBattleGoal(SWBattleModeWinCondition battleGoal)
        {
            goalScoreGroup.SetActive(true);
            // The battle goal supplies its own remaining tile count.
            goalScoreGroupCount.text = battleGoal.GetCurrentTilesToReach().ToString();
        }
        
        protected void ShowGoalFrame()
        {
            // -1 marks a slot as unused; only slots holding 0 or more are written to the texts
            // below.
            float[] goalsArray = new float[3];
            goalsArray[0] = -1;
            goalsArray[1] = -1;
            goalsArray[2] = -1;

            if (SWGame.Instance.UI.CurrentWinConditions[0] is SWDropWinCondition)
            {
                var drop = SWGame.Instance.UI.CurrentWinConditions[0] as SWDropWinCondition;
                
                // destroyTiles must hold at most three entries to fit goalsArray, and slots follow
                // its order.
                for (int i = 0; i < drop.destroyTiles.Length; i++)
                {
                    // Remaining count is the required number minus the current one; for example,
                    // 20 needed with 12 collected gives 8.
                    goalsArray[i] = drop.destroyTiles[i].number - drop.destroyTiles[i].current;
                }
            }
            else if (SWGame.Instance.UI.CurrentWinConditions[0] is WinIlluminablesOn)
            {
                var illus = SWGame.Instance.UI.CurrentWinConditions[0] as WinIlluminablesOn;
                // Illumination goals fill only slot 0, with the target minus the current
                // illuminations.
                goalsArray[0] = illus.targetIlluminations - illus.currentIlluminations;
            }
            else if (SWGame.Instance.UI.CurrentWinConditions[0] is WinCollectTilesSequential)
            {
                var seq = SWGame.Instance.UI.CurrentWinConditions[0] as WinCollectTilesSequential;

                for (int i = 0; i < seq.destroyTiles.Length; i++)
                {
                    goalsArray[i] = seq.destroyTiles[i].number - seq.destroyTiles[i].current;
                }
            }

            else if (SWGame.Instance.UI.CurrentWinConditions[0] is WinCollectTiles)
            {
                var win = SWGame.Instance.UI.CurrentWinConditions[0] as WinCollectTiles;

                for (int i = 0; i < win.destroyTiles.Length; i++)
                {
                    goalsArray[i] = win.destroyTiles[i].number - win.destroyTiles[i].current;
                }
            }

            // Each count is written into every group that has that slot, because the group to show
            // is chosen only later by frame count. For example, slot 1 fills groups 2 and 3 but
            // not group 1.
            if (goalsArray[0] >= 0)
            {
                goalsGroup1count0.text = goalsArray[0].ToString();
                goalsGroup2count0.text = goalsArray[0].ToString();
                goalsGroup3count0.text = goalsArray[0].ToString();
            }

            if (goalsArray[1] >= 0)
            {
                goalsGroup2count1.text = goalsArray[1].ToString();
                goalsGroup3count1.text = goalsArray[1].ToString();
            }

            if (goalsArray[2] >= 0)
            {
                goalsGroup3count2.text = goalsArray[2].ToString();
            }

            
            // Check remaining goal sprites
            if (SWGame.Instance.UI.goalFrames.Count == 1)
            {
                // A null frame logs an error and returns before any group is activated, so the
                // panel stays hidden even though counts may already be written.
                if (SWGame.Instance.UI.goalFrames[0] == null)
                {
                    Debug.LogError("Goal Frame 0 is null");
                    return ;
                }
                
                // Each frame object must carry a GoalFrame, whose image sprite is copied into the
                // matching slot.
                GoalFrame goalFrame0 = SWGame.Instance.UI.goalFrames[0].GetComponent<GoalFrame>();
                goalsGroup1.SetActive(true);
                goalsGroup1image0.sprite = goalFrame0.image.sprite;

                // For WinDestroyTiles the count is taken from the in-game frame's label text,
                // replacing anything written above.
                if (SWGame.Instance.UI.CurrentWinConditions[0] is WinDestroyTiles)
                {
                    goalsGroup1count0.text = goalFrame0.label.text;
                }
            }
            else if (SWGame.Instance.UI.goalFrames.Count == 2)
            {
                if (SWGame.Instance.UI.goalFrames[0] == null)
                {
                    Debug.LogError("Goal Frame 0 is null");
                    return ;
                }
                
                if (SWGame.Instance.UI.goalFrames[1] == null)
                {
                    Debug.LogError("Goal Frame 1 is null");
                    return ;
                }

                GoalFrame goalFrame0 = SWGame.Instance.UI.goalFrames[0].GetComponent<GoalFrame>();
                GoalFrame goalFrame1 = SWGame.Instance.UI.goalFrames[1].GetComponent<GoalFrame>();
                goalsGroup2.SetActive(true);
                
                goalsGroup2image0.sprite = goalFrame0.image.sprite;

                goalsGroup2image1.sprite = goalFrame1.image.sprite;

                if (SWGame.Instance.UI.CurrentWinConditions[0] is WinDestroyTiles)
                {
                    goalsGroup2count0.text = goalFrame0.label.text;
                    goalsGroup2count1.text = goalFrame1.label.text;
                }
            }
            else if (SWGame.Instance.UI.goalFrames.Count == 3)
            {
                if (SWGame.Instance.UI.goalFrames[0] == null)
                {
                    Debug.LogError("Goal Frame 0 is null");
                    return ;
                }
                
                if (SWGame.Instance.UI.goalFrames[1] == null)
                {
                    Debug.LogError("Goal Frame 1 is null");
                    return ;
                }
                
                if (SWGame.Instance.UI.goalFrames[2] == null)
                {
                    Debug.LogError("Goal Frame 2 is null");
                    return ;
                }
                
                GoalFrame goalFrame0 = SWGame.Instance.UI.goalFrames[0].GetComponent<GoalFrame>();
                GoalFrame goalFrame1 = SWGame.Instance.UI.goalFrames[1].GetComponent<GoalFrame>();
                GoalFrame goalFrame2 = SWGame.Instance.UI.goalFrames[2].GetComponent<GoalFrame>();
                goalsGroup3.SetActive(true);

                // Labels come from the in-game frames for WinDestroyTiles, as in the smaller
                // groups. The sprites are assigned after the labels, which gives the same result
                // as the other order.
                if (SWGame.Instance.UI.CurrentWinConditions[0] is WinDestroyTiles)
                {
                    goalsGroup3count0.text = goalFrame0.label.text;
                    goalsGroup3count1.text = goalFrame1.label.text;
                    goalsGroup3count2.text = goalFrame2.label.text;
                }

                goalsGroup3image0.sprite = goalFrame0.image.sprite;
                goalsGroup3image1.sprite = goalFrame1.image.sprite;
                goalsGroup3image2.sprite = goalFrame2.image.sprite;
            }
        }
    }
}
