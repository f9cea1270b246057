/*
 * Moves this menu between two marker objects, pointOpen and pointClose, to show or hide it, and
 * remembers which one it sits at.
 */
using UnityEngine;

public class BuildMenu : MonoBehaviour
{
    [SerializeField] private GameObject pointOpen;
    [SerializeField] private GameObject pointClose;
    private bool menuIsOpen;

    public void ChangeBuildingMenuPosition()
    {
        if (!menuIsOpen)
        {
            transform.position = pointOpen.transform.position;
            menuIsOpen = true;
        }
        else if (menuIsOpen)
        {
            transform.position = pointClose.transform.position;
            menuIsOpen = false;
        }
    }

    public void MenuState(bool value)
    {
        if (value)
        {
            transform.position = pointOpen.transform.position;
            menuIsOpen = true;
        }
        else
        {
            transform.position = pointClose.transform.position;
            menuIsOpen = false;
        }
    }
}
