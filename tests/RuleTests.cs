/*
 * Tests the ResourceManager limits and the building placement rules through direct calls and
 * simulated input, then reads the results from the log.
 */
using UnityEngine;
using Xunit;
using static MapGenerator;
using static ResourceManager;

public class RuleTests : GameTest
{
    [Fact]
    public void Resources_refuse_overdrafts_negative_amounts_and_happiness_past_its_maximum()
    {
        NewGame();
        // Exactly 10 wood passes the check and 11 does not, so the checker allows spending down to
        // zero and no further.
        Assert.True(Resources.DecreaseChecker(ResourceType.wood, 10));
        Assert.False(Resources.DecreaseChecker(ResourceType.wood, 11));
        // A zero amount is refused even for peopleCount.
        Assert.False(Resources.DecreaseChecker(ResourceType.peopleCount, 0));
        // A return of 0 means refused; the "show" below confirms that stone and gold still read
        // 10.
        Assert.Equal(0, Resources.ResourceDecrease(ResourceType.stone, 11));
        Assert.Equal(0, Resources.ResourceDecrease(ResourceType.stone, -1));
        Assert.Equal(0, Resources.ResourceIncrease(ResourceType.gold, -1));
        // The call returns 1, yet the text below still reads 50%; only after another 50 does it
        // read 100%.
        Assert.Equal(1, Resources.ResourceIncrease(ResourceType.happiness, 51));
        Assert.Equal(0, Resources.ResourceIncomeIncrease(ResourceType.happiness, 1));
        // The short wait gives the UI texts time to update before "show" prints them.
        Do("wait 0.05", "show");
        foreach (string line in new[] { "StoneText: «10»", "GoldText: «10»", "HappinessText: «50%»" })
            Assert.Contains(line, log);

        Resources.ResourceIncrease(ResourceType.happiness, 50);
        Assert.Equal(1, Resources.ResourceDecrease(ResourceType.food, 10));
        Do("wait 0.05", "show");
        Assert.Contains("HappinessText: «100%»", log);
        Assert.Contains("FoodText: «0»", log);
    }

    [Fact]
    public void Each_building_accepts_only_its_own_tile_type()
    {
        NewGame();
        // Each case is a building, the tile it is clicked on, and the sound it should make;
        // "build" means it was placed, "error" means it was refused.
        foreach ((string building, TileType tile, string sound) in new[]
        {
            ("Mine", TileType.stone, "build"), ("Sawmill", TileType.spruceForest, "error"), ("Sawmill", TileType.forest, "build"),
            ("House", TileType.forest, "error"),
        })
        {
            Vector3 target = Nearest(tile);
            Do($"press {building}", At("click", target));
            Assert.Contains($"Звук: {sound}", log);
            // A building may be shown at the target only when the sound was "build".
            Assert.Equal(sound == "build", Shown("building", Where(target)) != null);
        }
    }
}
