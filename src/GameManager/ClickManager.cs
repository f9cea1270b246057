/*
 * Handles mouse input on the map each frame. It casts a ray at the cursor against clickLayer,
 * keeps the tile pointer over any hovered grid tile, and routes left clicks to TileBehaviour
 * selection. lastSelected carries the current selection between frames and is passed by ref so the
 * clicked tile can replace it.
 */
using static MapGenerator;
using UnityEngine;

public class ClickManager : MonoBehaviour
{
    private GameObject lastSelected;

    public LayerMask clickLayer;

    [SerializeField] private GameObject TilePointer;

    void Update()
    {
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0f, clickLayer);
        // While the cursor is over UI, the pointer is parked far off the map at (1000, 1000) and
        // clicks are ignored.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            TilePointer.transform.position = new Vector3(1000, 1000, 0);
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            if (hit.collider != null)
            {
                AudioManager.PlaySound(AudioManager.SoundType.click);
                SpriteRenderer spriteRenderer = hit.collider.GetComponent<SpriteRenderer>();

                // On the first click, lastSelected is filled with the clicked object so the code
                // below always has something to work with.
                if (lastSelected == null)
                {
                    lastSelected = spriteRenderer.gameObject;
                }

                if (hit.collider.CompareTag("GridTile"))
                {
                    // lastSelected goes by ref, so the tile's OnClicked decides the new selection.
                    hit.collider.gameObject.GetComponent<TileBehaviour>().OnClicked(spriteRenderer.gameObject, ref lastSelected);
                }
                else
                {
                    // Clicking a collider that is not a grid tile clears the previous tile's
                    // selection.
                    if (lastSelected.TryGetComponent<TileBehaviour>(out TileBehaviour tile))
                    {
                        tile.Deselect(lastSelected.gameObject);
                    }
                }
            }
        }

        if (hit.collider != null && hit.collider.CompareTag("GridTile"))
        {
            TilePointer.transform.position = hit.collider.transform.position;
        }
        else
        {
            TilePointer.transform.position = new Vector3(1000, 1000, 0);
        }
    }

}
