/*
 * Rebuilds the NavMeshSurface on this object on demand and logs that it did so.
 */
using UnityEngine;
using NavMeshPlus.Components;


public class NavMeshBake : MonoBehaviour
{
    public void BakeNavMesh()
    {
        gameObject.GetComponent<NavMeshSurface>().BuildNavMesh();
        Debug.Log("Сетка перезапечена");
    }
}
