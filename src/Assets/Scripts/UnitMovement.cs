/*
 * Lets the player pick a unit with the left mouse button and send it to a tile; the right button
 * drops the pick. Every unit runs this Update for the same click, so clicking one unit selects it
 * and deselects the others, while clicking a tile moves only the selected one. Clicks over UI are
 * ignored.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class UnitMovement : MonoBehaviour
{
    public GameObject previousTile;
    public bool working;

    private bool selected;
    private NavMeshAgent agent;

    private void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    private void Update()
    {
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (Input.GetMouseButtonDown(1))
        {
            selected = false;
            return;
        }

        if (!Input.GetMouseButtonDown(0))
            return;

        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0f, LayerMask.GetMask("GridTile", "Unit"));
        if (hit.collider == null)
            return;

        if (hit.collider.CompareTag("Unit"))
        {
            selected = hit.collider.gameObject == gameObject;
            if (selected)
                Debug.LogFormat("Выбран житель: {0}", gameObject.name);
        }
        else if (selected)
        {
            selected = false;
            MoveTo(hit.collider.gameObject);
        }
    }

    private void MoveTo(GameObject target)
    {
        // MoveTo clears working; StartWork and StartConstructing set it, and StopWork clears it
        // again.
        previousTile = target;
        working = false;
        agent.SetDestination(target.transform.position);
        Debug.LogFormat("{0} идёт к {1}", gameObject.name, target.name);
    }

    public void StartWork()
    {
        working = true;
    }

    public void StartConstructing()
    {
        working = true;
    }

    public void StopWork()
    {
        working = false;
    }
}
