/*
 * Each frame, this UI object is pinned to the screen position of the object named Elder, shifted
 * by offset.
 */
using UnityEngine;

public class ElderTextManager : MonoBehaviour
{
    private GameObject elder;

    [SerializeField] Vector3 offset;

    private void Start()
    {
        elder = GameObject.Find("Elder");
    }
    void Update()     
    {         
        // Converting the elder's world position to screen space lets a screen-space UI element
        // follow a world object.
        Vector3 worldPos = Camera.main.WorldToScreenPoint(elder.transform.position);         
        transform.position = worldPos + offset;     
    } 
}
