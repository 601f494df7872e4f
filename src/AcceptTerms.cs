/*
 * Shows the legal form until the terms are accepted, storing acceptance in PlayerPrefs so later
 * launches hide it at Start.
 */
using UnityEngine;

public class AcceptTerms : MonoBehaviour
{
    public GameObject legalForm;

    private void Start()
    {
        if (PlayerPrefs.GetInt("AcceptedTerms", 0) == 1)
        {
            legalForm.SetActive(false);
        }
        else
        {
            legalForm.SetActive(true);
        }
    }

    public void OnToggleValueChanged(bool newValue)
    {
        PlayerPrefs.SetInt("AcceptedTerms", newValue ? 1 : 0);
        // Unticking saves 0 but leaves the form hidden until the next Start.
        if (newValue)
        {
            legalForm.SetActive(false);
        }
    }
}
