/*
 * Barn is a building that a unit constructs and then leaves. Once built it takes no worker and
 * produces nothing.
 */
using UnityEngine;

public class Barn : Building{
    /// <summary>
    /// Only handles construction. A constructed barn never assigns a worker or adds income, unlike
    /// the base building.
    /// </summary>
    protected override void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Unit"))
        {
            if (!constructed)
            {
                // A unit only counts when its previousTile has this building's name, so it must
                // have been sent here and not just passed by.
                if (collision.gameObject.GetComponent<UnitMovement>().previousTile != null && collision.gameObject.GetComponent<UnitMovement>().previousTile.name == gameObject.name)
                {
                    collision.gameObject.GetComponent<UnitMovement>().StartConstructing();
                    villager = collision.gameObject;
                    constructing = true;
                }
            }
        }
    }
    /// <summary>
    /// Left empty so that base Update never clears villager or removes income for a barn.
    /// </summary>
    protected override void EndWorking(Collider2D collision) { }
    /// <summary>
    /// Does not call the base method, so working stays false. The unit is released through
    /// StopWork.
    /// </summary>
    protected override void OnConstructed()
    {
        constructed = true;
        villager.gameObject.GetComponent<UnitMovement>().StopWork();
    }
}
