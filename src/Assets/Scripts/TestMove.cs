/*
 * Pressing E deactivates the object assigned to the Start field, hiding it.
 */
using UnityEngine;
using UnityEngine.AI;

public class TestMove : MonoBehaviour
{
    public GameObject Start;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        { 
            Start.SetActive(false);
        }
    }
}
