/*
 * Holds the pet guide's panels and buttons, hides the panels on wake, and hides the hatch or
 * confirm button when that button is pressed.
 */
using UnityEngine;

public class PetGuide : MonoBehaviour
{
    public GameObject introduce;
    
    public GameObject egg;
    
    public GameObject energy;
    
    public GameObject interact;
    
    public GameObject feed;
    
    public GameObject help;
    
    public GameObject description;
    
    public GameObject hatchButton;
    
    public GameObject petMaskTarget;
    
    public GameObject confirmButton;
    
    public CanvasLayer layer;
    
    /// <summary>
    /// confirmButton is not hidden here, so it keeps whatever state the scene gives it.
    /// </summary>
    private void Awake()
    {
        introduce.SetActive(false);
        egg.SetActive(false);
        energy.SetActive(false);
        interact.SetActive(false);
        feed.SetActive(false);
        help.SetActive(false);
        description.SetActive(false);
        petMaskTarget.SetActive(false);
        hatchButton.gameObject.SetActive(false);
    }
    
    public void OnHatch()
    {
        hatchButton.SetActive(false);
    }
    
    public void OnConfirm()
    {
        confirmButton.SetActive(false);
    }
}
