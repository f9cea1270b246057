/*
 * A building placed only on stone tiles. Its produce and income rate are always stone, whatever
 * resourceType is set to.
 */
using static MapGenerator;
using UnityEngine;

public class Mine : Building
{
    protected override void Update()
    {
        base.Update();
        if (onGrid && working)
        {
            timer += Time.deltaTime;

            if (timer >= cooldown)
            {
                // Stone is fixed in code here, so the serialized resourceType has no effect on the
                // mine's output.
                resourceManager.ResourceIncrease(ResourceManager.ResourceType.stone, income);
                timer = 0;
            }
        }
    }

    /// <summary>
    /// Replaces the dirt rule: the target tile must be stone.
    /// </summary>
    protected override bool TileCompare(Transform buildPosition)
    {
        if (buildPosition.GetComponent<TileBehaviour>().tileType == TileType.stone)
        {
            return true;
        }

        return false;
    }

    protected override void OnConstructed()
    {
        base.OnConstructed();
        resourceManager.ResourceIncomeIncrease(ResourceManager.ResourceType.stone, income);
    }
}
