/*
 * Shows a name in a panel that the whole scene shares. Every instance finds the same
 * DescriptionPanel and Name objects and toggles the panel's Image and text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DescriptionPanel : MonoBehaviour
{
    public string descriptionName = "No name";

    private GameObject panel;
    private TextMeshProUGUI nameTMP;


    /// <summary>
    /// The objects are looked up in Awake so they are ready before any Start runs. Start then hides
    /// the panel.
    /// </summary>
    private void Awake()
    {
        panel = GameObject.Find("DescriptionPanel");
        nameTMP = GameObject.Find("Name").GetComponent<TextMeshProUGUI>();
    }

    private void Start()
    {
        panel.GetComponent<Image>().enabled = false;
        nameTMP.SetText("");
    }

    /// <summary>
    /// Any instance that shows its text overwrites what another instance showed before.
    /// </summary>
    public void ShowDescription()
    {
        panel.GetComponent<Image>().enabled = true;
        nameTMP.SetText(descriptionName);
    }

    public void CloseDescription() 
    {
        panel.GetComponent<Image>().enabled = false;
        nameTMP.SetText("");
    }
}
