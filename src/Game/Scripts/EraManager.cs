/*
 * Advances game eras on a timer: each frame fills the bar with elapsed time over newEraTime, and
 * once that is exceeded NewEra replaces every Unit-tagged object with a fresh batch sized by
 * ResourceManager happiness. Start needs scene objects named UnitSpawner and GameManager.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EraManager : MonoBehaviour
{
    private string[] eraNames = new string[5] {"Альфа", "Бета", "Гамма", "Дельта", "Эпсилон"};
    
    private float time;
    public Image bar;

    private int eraNum;
    [SerializeField] private TextMeshProUGUI eraName;
    [SerializeField] private float newEraTime;


    private GameObject[] units;

    private UnitSpawner unitSpawner;

    private ResourceManager resourceManager;

    private void Start()
    {
        units = GameObject.FindGameObjectsWithTag("Unit");
        eraName.text = "Поколение " + eraNames[eraNum];
        unitSpawner = GameObject.Find("UnitSpawner").GetComponent<UnitSpawner>();
        resourceManager = GameObject.Find("GameManager").GetComponent<ResourceManager>();
    }

    void Update()
    {
        time += Time.deltaTime;
        bar.fillAmount = time / newEraTime;
        if (time > newEraTime)
        {
            NewEra();
        }
    }

    private void NewEra()
    {
        eraNum++;
        // Modulo cycles through the five names, so eraNum 5 shows the first name again.
        eraName.text = "Поколение " + eraNames[eraNum % eraNames.Length];
        time = 0;
        units = GameObject.FindGameObjectsWithTag("Unit");
        foreach (GameObject unit in units)
        {
            Destroy(unit);
        }
        unitSpawner.unitNum = 0;
        // Integer division: happiness 23 spawns 4 units, and anything below 5 spawns none.
        int spawnCount = resourceManager.GetHappiness() / 5;
        for (int i = 0; i < spawnCount; i++)
        {
            unitSpawner.SpawnUnit();
        }
    }
}
