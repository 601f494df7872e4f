using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
    /// <summary>
    /// The ground a running actor runs over: its terrain pieces scroll backwards (a piece that
    /// leaves at the back comes again at the front), and groups of scenery (a big rock...) cross
    /// the view once when triggered by name.
    /// </summary>
    public class TerrainMoverController : MonoBehaviour
    {
        [Serializable]
        public class MovingGroup
        {
            public string name;
            public Transform group;
            public Vector3 startLocalPosition;
            public Vector3 endLocalPosition;
            public float duration = 2f;
        }

        #region Inspector
        [Header("Terrain")]
        public Transform[] terrainPieces = new Transform[0];
        public Vector3 scrollDirection = Vector3.back;
        public float scrollSpeed = 5f;
        public float pieceLength = 20f;
        public bool isMoving = true;

        [Header("Moving groups")]
        public List<MovingGroup> movingGroups = new List<MovingGroup>();
        #endregion

        private readonly HashSet<string> groupsMoving = new HashSet<string>();

        private void Update()
        {
            if (!isMoving || terrainPieces.Length == 0 || pieceLength <= 0f)
            {
                return;
            }
            Vector3 direction = scrollDirection.normalized;
            Vector3 step = direction * scrollSpeed * Time.deltaTime;
            float wrapLength = pieceLength * terrainPieces.Length;
            foreach (Transform piece in terrainPieces)
            {
                if (piece == null)
                {
                    continue;
                }
                piece.localPosition += step;
                // Once a whole piece behind, it goes to the front of the row.
                if (Vector3.Dot(piece.localPosition, direction) > pieceLength)
                {
                    piece.localPosition -= direction * wrapLength;
                }
            }
        }

        /// <summary>
        /// The named group crosses once from its start to its end and hides; a group already crossing
        /// is not restarted.
        /// </summary>
        public void TriggerMovingGroup(string groupName)
        {
            MovingGroup movingGroup = movingGroups.Find(g => g != null && g.name == groupName && g.group != null);
            if (movingGroup == null || groupsMoving.Contains(groupName))
            {
                return;
            }
            groupsMoving.Add(groupName);
            movingGroup.group.gameObject.SetActive(true);
            movingGroup.group.localPosition = movingGroup.startLocalPosition;
            movingGroup.group.DOLocalMove(movingGroup.endLocalPosition, movingGroup.duration).OnComplete(() =>
            {
                groupsMoving.Remove(groupName);
                if (movingGroup.group != null)
                {
                    movingGroup.group.gameObject.SetActive(false);
                }
            });
        }

        private void OnDestroy()
        {
            foreach (MovingGroup movingGroup in movingGroups)
            {
                if (movingGroup != null && movingGroup.group != null)
                {
                    DOTween.Kill(movingGroup.group);
                }
            }
        }
    }
}
