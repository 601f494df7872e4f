using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class TestDecreaseLife : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // Debug key: each press of A consumes one life.
        if (Input.GetKeyDown (KeyCode.A))
        {
            Singleton<DordaTo>.Instance.healthController.ConsumeLife ();
        }
    }
}
