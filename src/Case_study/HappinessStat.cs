/*
 * Picks one of five sprites for an Image according to the happiness value read from
 * ResourceManager. The sprite is only swapped when the band changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HappinessStat : MonoBehaviour
{
    /// <summary>
    /// Starts at -1, which matches no band, so the first FixedUpdate always sets a sprite.
    /// </summary>
    private int happinessLvl = -1;

    private int happiness;

    [SerializeField] GameObject resourceManager;

    [SerializeField] Sprite[] sprites;
    // 0 - < 20  
    // 1 - 20 - 40 
    // 2 - 40 - 60 
    // 3 - 60 - 80 
    // 4 - 80 < 
    void FixedUpdate()
    {
        happiness = resourceManager.GetComponent<ResourceManager>().GetHappiness();
        
        // Lower bounds are inclusive: a happiness of 40 falls in band 2, and 39 falls in band 1.
        if (happiness < 20 && happinessLvl != 0)
        {
            ChangeSprite(0);
        }
        else if (20 <= happiness && happiness < 40 && happinessLvl != 1)
        {
            ChangeSprite(1);
        }
        else if (40 <= happiness && happiness < 60 && happinessLvl != 2)
        {
            ChangeSprite(2);
        }
        else if (60 <= happiness && happiness < 80 && happinessLvl != 3)
        {
            ChangeSprite(3);
        }
        else if (80 <= happiness && happinessLvl != 4)
        {
            ChangeSprite(4);
        }
    }

    private void ChangeSprite(int i)
    {
        gameObject.GetComponent<Image>().sprite = sprites[i];
        happinessLvl = i;
    }
}
