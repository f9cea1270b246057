/*
 * Holds a tile's type, grid position and river mask as MapGenerator sets them, and handles
 * selection. On a click that matches this object's name, it tints the tile, resets the previous
 * selection to white, and shows its description panel.
 */
using UnityEngine;

public class TileBehaviour : MonoBehaviour
{
    protected GameObject gridObject;
    public MapGenerator.TileType tileType;
    public Vector2Int gridPos;
    public int mask;
    [SerializeField] private Color32 selectColor = new(222, 222, 222, 255);

    private void Start()
    {
        gridObject = GameObject.Find("Grid");
    }

    /// <summary>
    /// The caller passes the previous selection by ref so this method can replace it with this
    /// tile.
    /// </summary>
    public void OnClicked(GameObject currentSelected, ref GameObject lastSelected)
    {
        if (gameObject.name == currentSelected.name)
        {
            Debug.LogFormat("Клинули на меня: {0}", gameObject.name);

            if (lastSelected != currentSelected)
                Deselect(lastSelected);

            currentSelected.GetComponent<SpriteRenderer>().color = selectColor;
            lastSelected = gameObject;
            gameObject.GetComponent<DescriptionPanel>().ShowDescription();
        }
    }

    public void Deselect(GameObject go)
    {
        go.GetComponent<SpriteRenderer>().color = Color.white;
    }
}
