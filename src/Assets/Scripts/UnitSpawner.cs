/*
 * Clones the unit prefab at the spawner's position, names it from unitNum, then adds one to
 * peopleCount on the manager found by the name GameManager.
 */
using UnityEngine;

public class UnitSpawner : MonoBehaviour
{
    [SerializeField] private GameObject unitPrefab;
    public int unitNum;

    public void SpawnUnit()
    {
        GameObject unit = Instantiate(unitPrefab, transform.position, Quaternion.identity);
        unit.name = $"Unit {unitNum}";
        unitNum++;
        GameObject.Find("GameManager").GetComponent<ResourceManager>().ResourceIncrease(ResourceManager.ResourceType.peopleCount, 1);
    }
}
