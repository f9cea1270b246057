/*
 * Adds this building's resource each time timer passes cooldown while it is working. Completion
 * also raises the income rate.
 */
using UnityEngine;

public class Farm : Building
{

    protected override void Update()
    {
        base.Update();
        if (onGrid && working)
        {
            timer += Time.deltaTime;

            // With the default cooldown of 5, income is added about once every five seconds.
            if (timer >= cooldown)
            {
                resourceManager.ResourceIncrease(resourceType, income);
                timer = 0;
            }
            Debug.Log("Working");
        }
    }

    protected override void OnConstructed()
    {
        base.OnConstructed();
        resourceManager.ResourceIncomeIncrease(resourceType, income);
    }
}
