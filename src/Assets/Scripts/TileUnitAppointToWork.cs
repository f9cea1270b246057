/*
 * Starts a unit's work when a collider tagged Unit enters this tile's trigger and the name of the
 * unit's previous tile matches this tile's name.
 */
using UnityEngine;

public class TileUnitAppointToWork : MonoBehaviour
{
   private void OnTriggerEnter2D(Collider2D collision)
   {
      if (collision.gameObject.CompareTag("Unit") && collision.gameObject.GetComponent<UnitMovement>().previousTile != null && collision.gameObject.GetComponent<UnitMovement>().previousTile.name == gameObject.name)
      {
         collision.gameObject.GetComponent<UnitMovement>().StartWork();
      }
   }
}
