/*
 * A building allowed only on forest tiles. It adds its resourceType every cooldown seconds while
 * working.
 */
using static MapGenerator;
using UnityEngine;

public class Sawmill : Building
{
    protected override void Update()
    {
        base.Update();
        if (onGrid && working) 
        {
            timer += Time.deltaTime;

            if (timer >= cooldown)
            {
                resourceManager.ResourceIncrease(resourceType, income);
                timer = 0;
            }

        }
    }

    /// <summary>
    /// Placement requires a forest tile instead of dirt.
    /// </summary>
    protected override bool TileCompare(Transform buildPosition)
    {
        if (buildPosition.GetComponent<TileBehaviour>().tileType == TileType.forest)
        {
            return true;
        }

        return false;
    }

    protected override void OnConstructed()
    {
        base.OnConstructed();
        resourceManager.ResourceIncomeIncrease(resourceType, income);
    }
}
