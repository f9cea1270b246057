/*
 * Keeps the stock of food, wood, stone, gold, happiness and housing plus a people count, and every
 * frame rewrites the linked text fields from those values. Update also runs a timer that, every
 * cooldown seconds, feeds the population by removing food equal to peopleCount. Other scripts
 * change stocks through ResourceIncrease and ResourceDecrease, which return 1 when a change is
 * accepted and 0 when it is refused, and through ResourceIncomeIncrease, whose income values this
 * class only displays. EraManager reads GetHappiness to decide how many units to spawn.
 */
using Unity.Mathematics;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// peopleCount has no case in DecreaseChecker, so ResourceDecrease always refuses it; it can
    /// only be raised through ResourceIncrease.
    /// </summary>
    public enum ResourceType
    {
        food,
        wood,
        stone,
        gold,
        happiness,
        housing,
        peopleCount,
    }

    [Header("UI")]
    [SerializeField] private TextMeshProUGUI foodText;
    [SerializeField] private TextMeshProUGUI woodText;
    [SerializeField] private TextMeshProUGUI stoneText;
    [SerializeField] private TextMeshProUGUI goldText;
    [SerializeField] private TextMeshProUGUI happinessText;
    [SerializeField] private TextMeshProUGUI housingText;
    
    [SerializeField] private TextMeshProUGUI foodIncomeText;
    [SerializeField] private TextMeshProUGUI woodIncomeText;
    [SerializeField] private TextMeshProUGUI stoneIncomeText;
    [SerializeField] private TextMeshProUGUI goldIncomeText;
    
    
    /// <summary>
    /// Upper limit enforced only by ResourceIncrease for happiness.
    /// </summary>
    [SerializeField] private int maxHappiness = 100;

    private int food = 10;
    private int wood = 10;
    private int stone = 10;
    private int gold = 10;
    /// <summary>
    /// Serialized, so the starting happiness comes from the Inspector; EraManager spawns one unit
    /// per 5 points at each new era.
    /// </summary>
    [SerializeField] private int happiness;
    private int housing;
    private int peopleCount;
    
    private int foodIncome;
    private int woodIncome;
    private int stoneIncome;
    private int goldIncome;

    /// <summary>
    /// Seconds between food consumption ticks.
    /// </summary>
    [SerializeField] private float cooldown = 30;
    private float time;
    private void Update()
    {

        foodText.text = $"{food}";
        woodText.text = $"{wood}";
        stoneText.text = $"{stone}";
        goldText.text = $"{gold}";
        happinessText.text = $"{happiness}%";
        housingText.text = $"{peopleCount}/{housing}";
        
        foodIncomeText.text = PrintIncome(foodIncome);
        woodIncomeText.text = PrintIncome(woodIncome);
        stoneIncomeText.text = PrintIncome(stoneIncome);
        goldIncomeText.text = PrintIncome(goldIncome);

        time += Time.deltaTime;
        // Example: with food 12 and peopleCount 5 a tick leaves 7; with food 4 the stock is
        // clamped to 0 instead of going negative and the food text turns red.
        if (time > cooldown)
        {
            time = 0;
            if (food <= peopleCount)
            {
                food = 0;
                foodText.color = Color.red;
            }
            else
            {
                food -= peopleCount;
            }
        }
    }
    
    /// <summary>
    /// Returns true only when the named stock is at least decreaser; peopleCount and any other
    /// value fall through to false.
    /// </summary>
    public bool DecreaseChecker(ResourceType resourceType, int decreaser)
    {
        switch (resourceType)
        {
            case ResourceType.food:
                if (food >= decreaser)
                {
                    return true;
                }
                break;
            case ResourceType.wood:
                if (wood >= decreaser)
                {
                    return true;
                }
                break;
            case ResourceType.stone:
                if (stone >= decreaser)
                {
                    return true;
                }
                break;
            case ResourceType.gold:
                if (gold >= decreaser)
                {
                    return true;
                }
                break;    
            case ResourceType.happiness:
                if (happiness >= decreaser)
                {
                    return true;
                }
                break;
            case ResourceType.housing:
                if (housing >= decreaser)
                {
                    return true;
                }
                break;
        }
        return false;
    }
    
    public int ResourceDecrease(ResourceType resourceType, int decreaser)
    {
        // A negative amount is refused here so the method cannot add; together with the check, no
        // stock is pushed below zero by this method.
        if (decreaser < 0 || DecreaseChecker(resourceType, decreaser) == false)
        {
            return 0;
        }
        switch (resourceType)
        {
            case ResourceType.food:
                food -= decreaser;
                return 1;
            case ResourceType.wood:
                wood -= decreaser;
                return 1;
            case ResourceType.stone:
                stone -= decreaser;
                return 1;
            case ResourceType.gold:
                gold -= decreaser;
                return 1;
            case ResourceType.happiness:
                happiness -= decreaser;
                return 1;
            case ResourceType.housing:
                housing -= decreaser;
                return 1;
        }
        return 0;
    }
    
    public int ResourceIncrease(ResourceType resourceType, int increaser)
    {
        if (increaser < 0)
        {
            return 0;
        }
        switch (resourceType)
        {
            case ResourceType.food:
                food += increaser;
                return 1;
            case ResourceType.wood:
                wood += increaser;
                return 1;
            case ResourceType.stone:
                stone += increaser;
                return 1;
            case ResourceType.gold:
                gold += increaser;
                return 1;    
            case ResourceType.happiness:
                // All-or-nothing: with happiness 95 and a cap of 100, adding 10 changes nothing,
                // yet 1 is still returned.
                if (happiness + increaser <= maxHappiness)
                {
                    happiness += increaser;
                }
                return 1;
            case ResourceType.housing:
                housing += increaser;
                return 1;
            case ResourceType.peopleCount:
                peopleCount += increaser;
                return 1;
        }
        return 0;
    }

    public int GetHappiness()
    {
        return happiness;
    }

    /// <summary>
    /// True while there is room for another person, e.g. 4 people in 5 housing gives true, 5 in 5
    /// gives false.
    /// </summary>
    public bool FreeHouses()
    {
        return peopleCount < housing;
    }

    public int ResourceIncomeIncrease(ResourceType resourceType, int increaser)
    {
        // No sign check, so a negative amount lowers the income; happiness, housing and
        // peopleCount return 0.
        switch (resourceType)
        {
            case ResourceType.food:
                foodIncome += increaser;
                return 1;
            case ResourceType.wood:
                woodIncome += increaser;
                return 1;
            case ResourceType.stone:
                stoneIncome += increaser;
                return 1;
            case ResourceType.gold:
                goldIncome += increaser;
                return 1;   
        }
        return 0;
    }

    /// <summary>
    /// Formats with a leading space and an explicit sign: 0 becomes " +0", and -3 becomes " -3" via
    /// math.abs.
    /// </summary>
    private string PrintIncome(int inc)
    {
        if (inc >= 0)
        {
            return $" +{inc}";
        }
        return $" -{math.abs(inc)}";
    }
}
