/*
 * Runs both halves of a building's life. With onGrid false, the object acts as a placement tool
 * driven by its Toggle: a left click on a grid tile checks and spends the build cost, swaps the
 * tile for a named copy of the prefab and rebuilds the NavMesh. With onGrid true, it is a placed
 * building. A unit whose previousTile matches the building's name either constructs it, with
 * progress advancing through the sprite stages, or works it once built, which raises the resource
 * income rate. Subclasses override the trigger, tile rule and completion hooks.
 */
using static MapGenerator;
using NavMeshPlus.Components;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Building : TileBehaviour
{
    /// <summary>
    /// False for the placement tool, true for a placed building. This flag picks which half of
    /// Update runs.
    /// </summary>
    public bool onGrid = true;

    /// <summary>
    /// Filled from buildCost in Start. A type listed twice keeps only its later value.
    /// </summary>
    private Dictionary<ResourceManager.ResourceType, int> cost;
    protected ResourceManager resourceManager;
    [SerializeField] protected ResourceManager.ResourceType resourceType;

    public Toggle toggle;
    [SerializeField] private GameObject buildingObj;
    [SerializeField] BuildMenu buildMenu;
    private GameObject navMesh;

    protected bool working;
    protected float timer;
    protected bool constructed;
    protected bool constructing;

    protected float cooldown = 5f;

    [SerializeField] private Sprite[] constructSprites = new Sprite[4];
    /// <summary>
    /// Starts at 1 because sprite 0 is set in Start. Each stage shows sprite[constructStage] and
    /// then moves the index on.
    /// </summary>
    private int constructStage = 1;
    private float constructProgress;
    [SerializeField] private float constructTime;
    [SerializeField] private Image progressBar;
    protected GameObject villager;

    private float oneSec;

    /// <summary>
    /// Shared by all buildings. It gives each clone a distinct name, which is what units'
    /// previousTile names are compared against.
    /// </summary>
    public static int buildingID;

    [SerializeField] protected int income;

    private GameObject tilePointer;

    [Serializable]
    public struct typeCount
    {
        public ResourceManager.ResourceType type;
        public int value; 
    }

    [SerializeField] private typeCount[] buildCost = new typeCount[3];

    protected virtual void Start()
    {
        tilePointer = GameObject.Find("TilePointer");
        navMesh = GameObject.Find("NavMesh");

        cost = new Dictionary<ResourceManager.ResourceType, int>();

        resourceManager = GameObject.Find("GameManager").GetComponent<ResourceManager>();
        gridObject = GameObject.Find("Grid");
        toggle = GetComponent<Toggle>();
        buildMenu = GameObject.Find("BuildMenu").GetComponent<BuildMenu>();

        // Any exception is swallowed, for example when there is no SpriteRenderer, so the cost
        // table below still gets filled.
        try
        {
            gameObject.GetComponent<SpriteRenderer>().sprite = constructSprites[0];
        }
        catch
        {

        }

        foreach (var i in buildCost)
        {
            cost[i.type] = i.value;
        }
    }

    protected virtual void Update()
    {
        oneSec += Time.deltaTime;

        if (oneSec > 1)
        {
            oneSec = 0;
        }

        if (onGrid)
        {
            // When the assigned unit reports it is no longer working, the building releases it,
            // which can also undo its income.
            if (villager != null && !villager.GetComponent<UnitMovement>().working)
            {
                EndWorking(villager.GetComponent<Collider2D>());
            }
            if (!constructed)
            {
                if (villager != null) {
                    // Once progress reaches constructTime, the building sets constructed before
                    // OnConstructed runs and clears constructing after it.
                    if (constructProgress >= constructTime)
                    {
                        constructed = true;
                        OnConstructed();
                        constructing = false;
                        Debug.Log("Построено");
                    }
                    else if (constructing)
                    {
                        constructProgress += Time.deltaTime;
                        Debug.Log("Строится");
                    }
                    // With constructTime 10, progress above 3.3 shows sprite 1, above 6.6 shows
                    // sprite 2 and above 9.9 shows sprite 3. The ratio stays near 1, so the 1.32
                    // threshold is never reached.
                    if ((constructProgress / constructTime) > 0.33 * constructStage)
                    {
                        NextConstructStage();
                    }
                }
            }

        }

        // Placement mode. While the toggle is on, the tile pointer is darkened and the build menu
        // is closed.
        if (!onGrid)
        {
            if (toggle.isOn)
            {
                SetBuildPointer(true);
                buildMenu.MenuState(false);

                // A right click cancels placement and turns the toggle off.
                if (Input.GetMouseButton(1))
                {
                    SetBuildPointer(false);
                    toggle.isOn = false;
                    return;
                }
                else if (Input.GetMouseButtonDown(0))
                {
                    // A click that lands on UI is ignored, so pressing menu buttons does not place
                    // a building.
                    if(EventSystem.current.IsPointerOverGameObject())
                    {
                        return;
                    }
                    else
                    {
                        // A zero-length ray at the mouse's world point returns whichever GridTile
                        // collider lies under the cursor.
                        RaycastHit2D hit2D = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0f, LayerMask.GetMask("GridTile"));

                        if (hit2D.collider != null)
                        {
                            SetBuildPointer(false);
                            Debug.Log(hit2D.collider.transform);
                            Build(hit2D.collider.transform, buildingObj);
                            toggle.isOn = false;
                        }
                    }
                }
            }
        }
    }


    public void Build(Transform buildPosition, GameObject prefab)
    {
        // Every resource is checked before any is spent, so a shortfall in one type leaves all
        // amounts untouched.
        foreach (var i in cost)
        {
            if (!resourceManager.DecreaseChecker(i.Key, i.Value))
            {
                Debug.Log("Постройка не удалась");
                AudioManager.PlaySound(AudioManager.SoundType.error);
                return;
            }
        }

        // A wrong tile type fails only after the cost checks pass, and nothing is deducted in that
        // case.
        if (TileCompare(buildPosition))
        {
            foreach (var i in cost)
            {
                resourceManager.ResourceDecrease(i.Key, i.Value);
            }
            AudioManager.PlaySound(AudioManager.SoundType.build);
            GameObject buildingClone = Instantiate(prefab, buildPosition.position, buildPosition.rotation, gridObject.transform);
            buildingClone.name = $"building {buildingID}";
            buildingID++;
            // The clone takes the tile's place, so the old tile object is destroyed and the
            // NavMesh is rebaked to account for the new obstacle.
            Destroy(buildPosition.gameObject);
            Debug.Log("Строюсь");
            navMesh.GetComponent<NavMeshSurface>().BuildNavMesh();
        }
        else
        {
            AudioManager.PlaySound(AudioManager.SoundType.error);
        }
    }

    protected virtual void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Unit"))
        {
            // A constructed, idle building takes the matching unit as its worker and adds income
            // to the resource rate. EndWorking takes that income back off.
            if (!working && constructed)
            {
                if (collision.gameObject.GetComponent<UnitMovement>().previousTile != null && collision.gameObject.GetComponent<UnitMovement>().previousTile.name == gameObject.name)
                {
                    collision.gameObject.GetComponent<UnitMovement>().StartWork();

                    villager = collision.gameObject;

                    working = true;
                    resourceManager.ResourceIncomeIncrease(resourceType, income);
                }
            }

            else if (!constructed)
            {
                if (collision.gameObject.GetComponent<UnitMovement>().previousTile != null && collision.gameObject.GetComponent<UnitMovement>().previousTile.name == gameObject.name)
                {
                    collision.gameObject.GetComponent<UnitMovement>().StartConstructing();

                    villager = collision.gameObject;

                    constructing = true;
                }
            }
        }
    }

    protected virtual void EndWorking(Collider2D collision)
    {
        // Only the unit that is assigned here is released. Income is removed only if it was added,
        // which happens once the building is constructed.
        if (collision.gameObject.CompareTag("Unit") && villager.name == collision.gameObject.name)
        {
            working = false;
            constructing = false;
            if (constructed)
                resourceManager.ResourceIncomeIncrease(resourceType, -income);
            villager = null;
        }
    }

    /// <summary>
    /// The base rule allows building only on dirt tiles. Mine and Sawmill override it for other
    /// terrain.
    /// </summary>
    protected virtual bool TileCompare(Transform buildPosition)
    {
        if (buildPosition.GetComponent<TileBehaviour>().tileType == TileType.dirt)
        {
            return true;
        }

        return false;
    }

    private void NextConstructStage()
    {
        gameObject.GetComponent<SpriteRenderer>().sprite = constructSprites[constructStage];
        constructStage ++;
    }

    /// <summary>
    /// Setting working to true starts the periodic production in subclasses.
    /// </summary>
    protected virtual void OnConstructed()
    {
        constructed = true;
        working = true;
    }

    protected virtual void EveryThirtySeconds()
    {

    }

    /// <summary>
    /// Black marks an active placement. Otherwise the pointer goes back to white at 30% alpha.
    /// </summary>
    private void SetBuildPointer(bool On)
    {
        if (On)
        {
            tilePointer.GetComponent<SpriteRenderer>().color = Color.black;
        }
        else
        {
            tilePointer.GetComponent<SpriteRenderer>().color = Color.white;
            Color temp = tilePointer.GetComponent<SpriteRenderer>().color;
            temp.a = 0.3f;
            tilePointer.GetComponent<SpriteRenderer>().color = temp;
        }
    }
}
