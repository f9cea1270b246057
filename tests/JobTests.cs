using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static MapGenerator;
using static ResourceManager;

public class JobTests : GameTest
{
    [Fact]
    public void Main_menu_slides_in_after_E_Play_loads_the_game_Exit_quits()
    {
        Session.Start(7);
        Assert.Equal("Start", Shown("Start"));
        Do("key E", "wait 5");
        Assert.Null(Shown("Start"));
        Assert.Equal("NameGame: на (0.00, 300.00)", Shown("NameGame"));
        Assert.Equal("Exit: на (0.00, -150.00)", Shown("Exit"));
        Do("press Exit");
        // The log holds exactly one line because Do cleared it just before Exit.
        Assert.Equal(new[] { "Игра закрыта" }, log);
        Assert.True(Engine.quit);

        // In a fresh session, Play is pressed without E and still loads the game in the first era.
        Session.Start(7);
        Do("press Play");
        Assert.Equal("EraName: «Поколение Альфа»", Shown("EraName"));
    }

    [Fact]
    public void Camera_pans_with_the_middle_button_and_zooms_within_its_limits()
    {
        NewGame();
        Do("drag 1 1 0 0", "wait 2");
        Assert.Equal("Камера: (1.00, 1.00), размер 5.00", Shown("Камера"));
        // From size 5, the 0.5 scroll gives 4; scroll 5 would go below the minimum and stops at 3,
        // and scroll -10 stops at the maximum of 10.
        Do("scroll 0.5", "wait 2");
        Assert.Equal("Камера: (1.00, 1.00), размер 4.00", Shown("Камера"));
        Do("scroll 5", "wait 2");
        Assert.Equal("Камера: (1.00, 1.00), размер 3.00", Shown("Камера"));
        Do("scroll -10", "wait 2");
        Assert.Equal("Камера: (1.00, 1.00), размер 10.00", Shown("Камера"));

        var camera = GameObject.Find("Main Camera").GetComponent<CameraMovement>();
        camera.MoveToPosition(new Vector3(-2, 3));
        // A zoom of 1 set directly also ends at 3, so calls from code keep to the same limits as
        // the wheel.
        camera.SetZoom(1);
        Do("wait 2");
        Assert.Equal("Камера: (-2.00, 3.00), размер 3.00", Shown("Камера"));
    }

    [Fact]
    public void Tile_pointer_follows_and_a_click_selects_and_names_the_tile()
    {
        NewGame();
        Vector3 dirt = Nearest(TileType.dirt), forest = Nearest(TileType.forest);
        Do(At("move", dirt));
        Assert.StartsWith($"Указатель: {(Vector2)dirt}", Shown("Указатель"));
        // With the build menu open, the pointer is parked off the map at (1000, 1000).
        Do("press BuildMenu");
        Assert.StartsWith("Указатель: (1000.00, 1000.00)", Shown("Указатель"));

        Do(At("click", dirt));
        Assert.Contains("Звук: click", log);
        Assert.Equal($"Выделен DirtTile(Clone): {(Vector2)dirt}", Shown("Выделен"));
        Assert.Equal("Name: «Земля»", Shown("Name"));
        Do(At("click", forest));
        Assert.Equal($"Выделен ForestTile(Clone): {(Vector2)forest}", Shown("Выделен"));
        // Only one tile stays selected: the forest click replaces the dirt selection.
        Assert.Single(log, line => line.StartsWith("Выделен"));
        Assert.Equal("Name: «Лес»", Shown("Name"));

        // The centre is where the villagers stand, so this click selects no tile.
        Do("click 0 0");
        Assert.Null(Shown("Выделен"));
        Do("press Close");
        Assert.Equal("DescriptionPanel: скрыта", Shown("DescriptionPanel"));
        Assert.Equal("Name", Shown("Name"));
    }

    [Fact]
    public void Build_menu_opens_and_closes()
    {
        NewGame();
        Do("press BuildMenu");
        Assert.Equal("BuildMenu: в (960.00, 120.00)", Shown("BuildMenu"));
        Do("press BuildMenu");
        Assert.Equal("BuildMenu: в (960.00, -200.00)", Shown("BuildMenu"));
    }

    [Fact]
    public void Building_is_placed_and_paid_for_only_on_a_suitable_tile_with_enough_resources()
    {
        NewGame();
        Vector3 first = Nearest(TileType.dirt), second = Nearest(TileType.dirt, 1), third = Nearest(TileType.dirt, 2);
        Do("press BuildMenu", "press Farm");
        Assert.Equal("BuildMenu: в (960.00, -200.00)", Shown("BuildMenu"));
        Assert.EndsWith("цвет RGBA(0.000, 0.000, 0.000, 1.000)", Shown("Указатель"));
        // The short wait lets the HUD refresh; the farm takes wood from 10 down to 6.
        Do(At("click", first), "wait 0.05");
        Assert.Contains("Звук: build", log);
        Assert.Equal("WoodText: «6»", Shown("WoodText"));
        Assert.EndsWith("спрайт farm_0, цвет RGBA(1.000, 1.000, 1.000, 1.000)", Shown("building", Where(first)));

        // A mine on dirt is refused.
        Do("press Mine", At("click", second));
        Assert.Contains("Звук: error", log);
        Do("press Farm", At("click", second, "1"), At("click", second));
        Assert.DoesNotContain("Строюсь", log);
        Assert.EndsWith("цвет RGBA(1.000, 1.000, 1.000, 0.300)", Shown("Указатель"));

        // The second farm takes wood from 6 to 2, which leaves too little for the third, so
        // nothing is built there.
        Do("press Farm", At("click", second), "press Farm", At("click", third), "wait 0.05");
        Assert.Contains("Постройка не удалась", log);
        Assert.Contains("Звук: error", log);
        Assert.Equal("WoodText: «2»", Shown("WoodText"));
        Assert.Null(Shown("building", Where(third)));
    }

    [Fact]
    public void Villager_walks_to_the_tile_it_is_sent_to_and_starts_work_there()
    {
        NewGame();
        Vector3 forest = Nearest(TileType.forest);
        // Clicking the centre picks the villager standing there.
        Do("click 0 0");
        Assert.Contains("Выбран житель: Unit 1", log);
        // After 0.2 s it has its target but is still moving; after 10 s it has arrived and works.
        Do(At("click", forest), "wait 0.2");
        string walking = Shown("Unit 1");
        Assert.Contains("работает нет, цель ForestTile(Clone)", walking);
        Assert.DoesNotContain("moving 0", walking);
        Do("wait 10");
        Assert.Equal($"Unit 1: {(Vector2)forest}, работает да, цель ForestTile(Clone), moving 0", Shown("Unit 1"));
    }

    [Fact]
    public void Villagers_build_through_the_sprite_stages_House_and_Barn_free_their_builders()
    {
        NewGame();
        Vector3 house = Nearest(TileType.dirt), barn = Nearest(TileType.dirt, 1);
        // One villager builds the house and the one at 0.1 builds the barn.
        Do("press House", At("click", house), "press Barn", At("click", barn), "click 0 0", At("click", house), "click 0.1 0", At("click", barn));
        var stages = new List<string>();
        // Sampling every 0.5 s for 8 s catches all four sprite stages in order.
        for (int i = 0; i < 16; i++)
        {
            Do("wait 0.5");
            stages.Add(Shown("building", Where(house)).Split("спрайт ")[1].Split(',')[0]);
        }
        Assert.Equal(new[] { "house_0", "house_1", "house_2", "house_3" }, stages.Distinct());
        // The finished house raises capacity to 2 while the people count stays 0.
        Assert.Equal("HousingText: «0/2»", Shown("HousingText"));
        Assert.Contains("работает нет", Shown("Unit 1"));
        Assert.Contains("работает нет", Shown("Unit 2"));
    }

    [Fact]
    public void Worked_buildings_produce_every_cooldown_and_stop_when_the_worker_leaves()
    {
        NewGame();
        Vector3 farm = Nearest(TileType.dirt), market = Nearest(TileType.dirt, 1), mine = Nearest(TileType.stone), sawmill = Nearest(TileType.forest);
        // The villagers at -0.1, 0 and 0.1 work the farm, mine and sawmill; nobody works the
        // market yet.
        Do("press Farm", At("click", farm), "press Mine", At("click", mine), "press Sawmill", At("click", sawmill), "press Market", At("click", market),
            "click -0.1 0", At("click", farm), "click 0 0", At("click", mine), "click 0.1 0", At("click", sawmill), "wait 12");
        Assert.Equal("FoodIncomeText: « +2»", Shown("FoodIncomeText"));
        Assert.Equal("StoneIncomeText: « +2»", Shown("StoneIncomeText"));
        Assert.Equal("WoodIncomeText: « +2»", Shown("WoodIncomeText"));
        Assert.Equal(new[] { "FoodText: «12»", "WoodText: «2»", "StoneText: «8»", "GoldText: «5»" }, Stock());

        // The farm's worker moves to the market, so food stays at 12 while gold starts rising.
        Do(At("click", farm), At("click", market), "wait 12");
        Assert.Equal("FoodIncomeText: « +0»", Shown("FoodIncomeText"));
        Assert.Equal("GoldIncomeText: « +3»", Shown("GoldIncomeText"));
        Assert.Equal(new[] { "FoodText: «12»", "WoodText: «6»", "StoneText: «12»", "GoldText: «8»" }, Stock());

        // The market's worker leaves it, builds part of a new farm, leaves that too and goes back to the old farm.
        Vector3 unfinished = Nearest(TileType.dirt);
        Do("press Farm", At("click", unfinished), At("click", market), At("click", unfinished), "wait 2", At("click", unfinished), At("click", farm), "wait 3");
        // The half-built farm stays at its second stage once its builder leaves.
        Assert.EndsWith("спрайт farm_1, цвет RGBA(1.000, 1.000, 1.000, 1.000)", Shown("building", Where(unfinished)));
        Assert.Equal("GoldIncomeText: « +0»", Shown("GoldIncomeText"));
        Assert.Equal("FoodIncomeText: « +2»", Shown("FoodIncomeText"));
    }

    /// <summary>
    /// Each resource triggers its own `show`, so the four lines come from separate snapshots.
    /// </summary>
    string[] Stock() => new[] { "Food", "Wood", "Stone", "Gold" }.Select(resource => Shown(resource + "Text:")).ToArray();

    [Fact]
    public void Hud_shows_the_resources_and_people_eat_food_every_cooldown()
    {
        NewGame();
        Do("show");
        foreach (string line in new[] { "FoodText: «10»", "WoodText: «10»", "HappinessText: «50%»", "HousingText: «0/0»", "FoodIncomeText: « +0»" })
            Assert.Contains(line, log);
        // Three people eat 3 food in 30 s (10 to 7). Seven people then eat the remaining 7, and
        // empty food turns red.
        Resources.ResourceIncrease(ResourceType.peopleCount, 3);
        Do("wait 30");
        Assert.Equal("FoodText: «7»", Shown("FoodText"));
        Resources.ResourceIncrease(ResourceType.peopleCount, 4);
        Do("wait 30");
        Assert.Equal("FoodText: «0» цвет RGBA(1.000, 0.000, 0.000, 1.000)", Shown("FoodText"));
    }

    [Fact]
    public void Each_era_replaces_the_villagers_with_a_fifth_of_the_happiness_and_the_names_start_over()
    {
        NewGame();
        Do("wait 20");
        Assert.StartsWith("EraBar: картинка -, заполнение 0.5", Shown("EraBar"));
        foreach ((string era, int people) in new[] { ("Бета", 10), ("Гамма", 20), ("Дельта", 30), ("Эпсилон", 40), ("Альфа", 50) })
        {
            // The first era change comes 30.5 s later and each later one 60 s apart; housing grows
            // by 10 people each time.
            Do(era == "Бета" ? "wait 30.5" : "wait 60");
            Assert.Equal($"EraName: «Поколение {era}»", Shown("EraName"));
            Assert.Equal($"HousingText: «{people}/0»", Shown("HousingText"));
            // The new villagers are numbered from 0 again, idle at the centre.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => $"Unit {i}: (0.00, 0.00), работает нет, цель -, moving 0"), log.Where(line => line.StartsWith("Unit ")));
        }
    }

    [Fact]
    public void Happiness_icon_follows_the_level_across_its_thresholds()
    {
        NewGame();
        // Sprite is level / 20, capped at 4: 59 gives 2, 100 gives 4, and going back to 0 gives 0.
        foreach ((int level, int sprite) in new[] { (19, 0), (20, 1), (39, 1), (40, 2), (59, 2), (60, 3), (79, 3), (80, 4), (100, 4), (0, 0) })
        {
            // Increase adds to the current level, so it is first brought down to 0.
            Resources.ResourceDecrease(ResourceType.happiness, Resources.GetHappiness());
            Resources.ResourceIncrease(ResourceType.happiness, level);
            Do("wait 0.05");
            Assert.Equal($"HappinessIcon: картинка happiness_{sprite}, заполнение 1.00", Shown("HappinessIcon"));
        }
    }

    [Fact]
    public void Elder_appears_types_a_phrase_of_the_kind_asked_follows_it_and_hides()
    {
        NewGame();
        // This waits up to 52 s for the elder's first phrase.
        for (int second = 0; second < 52 && Shown("Phrase:") == null; second++) Do("wait 1");
        // [9..^1] strips "Phrase: «" and the closing », and StartsWith allows for a phrase still
        // being typed.
        Assert.Contains(GameObject.Find("Elder").GetComponent<ElderBehaviour>().phrases.commonPhrases, p => p.StartsWith(Shown("Phrase:")[9..^1]));

        var elder = GameObject.Find("Elder").GetComponent<ElderBehaviour>();
        string[][] kinds = { elder.phrases.commonPhrases, elder.phrases.generationChangePhrases, elder.phrases.taskConfirmPhrases,
            elder.phrases.traditionContinuesPhrases, elder.phrases.traditionContinuesFailedPhrases };
        for (int kind = 0; kind < kinds.Length; kind++)
        {
            // The cast relies on PhraseType listing the kinds in the same order as the array.
            elder.ElderIsGoing((ElderBehaviour.PhraseType)kind);
            Do("wait 1.2");
            Assert.StartsWith("Старейшина", Shown("Старейшина"));
            Assert.EndsWith("виден", log.First(line => line.StartsWith("Старейшина")));
            string typed = Shown("Phrase:")[9..^1];
            // After 1.2 s the phrase is only partly typed.
            Assert.Contains(kinds[kind], p => p.StartsWith(typed) && p.Length > typed.Length);
            Vector3 screen = Camera.main.WorldToScreenPoint(elder.transform.position);
            // The window sits 120 px above the elder's screen position.
            Assert.StartsWith($"PhraseWindow: в {(Vector2)screen + new Vector2(0, 120)}", Shown("PhraseWindow"));
            Do("wait 6");
            Assert.Null(Shown("Phrase:"));
            Assert.EndsWith("скрыт", Shown("Старейшина"));
        }
    }

    [Fact]
    public void Sounds_play_their_clips()
    {
        NewGame();
        // An empty Do only clears the log.
        Do();
        foreach (AudioManager.SoundType sound in new[] { AudioManager.SoundType.build, AudioManager.SoundType.click, AudioManager.SoundType.error })
            AudioManager.PlaySound(sound);
        Assert.Equal(new[] { "Звук: build", "Звук: click", "Звук: error" }, log);
    }

    [Fact]
    public void Bake_rebuilds_the_navigation_mesh()
    {
        NewGame();
        Do("press Bake");
        Assert.Equal(new[] { "Сетка перезапечена" }, log);
    }
}
