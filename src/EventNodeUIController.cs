/*
 * Shows one node of an event progression row. SetState activates the child object for the given
 * state, writes the level number and can widen the node. AnimateNode fires an animator trigger
 * named after a state.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventNodeUIController : MonoBehaviour
{
    [SerializeField] private LayoutElement layoutElement;
    [SerializeField] private Animator animator;
    [SerializeField] private List<GameObject> states = new List<GameObject>();
    [SerializeField] private List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();
    [SerializeField] private float biggerMinWidth = 110;

    public void SetState(int levelNumber, EventNodeState state, bool isBigger)
    {
        // states and texts are indexed together, so texts needs at least as many entries as
        // states. Only the object whose index equals the enum value is activated, and the others
        // are left as they are.
        for (var i = 0; i < states.Count; i++)
        {
            texts[i].text = levelNumber.ToString();
            if (i != (int)state) continue;
            states[i].SetActive(true);
            if (isBigger) layoutElement.minWidth = biggerMinWidth;
        }
    }
    
    public void AnimateNode(EventNodeState state)
    {
        // The animator needs a trigger named exactly like the enum member, for example "Done".
        animator.SetTrigger(state.ToString());
    }
}
