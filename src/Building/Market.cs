/*
 * Produces resourceType in steps of income every cooldown seconds while working, and adds income
 * to the rate when completed.
 */
using UnityEngine;

public class Market : Building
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

    protected override void OnConstructed()
    {
        base.OnConstructed();
        resourceManager.ResourceIncomeIncrease(resourceType, income);
    }
}
