/*
 * Starts game sessions through the GameTest helpers and checks the generated map, both as the text
 * grid printed by the "map" command and as tagged tile objects. The first test compares two fresh
 * games to check that the map repeats; the second checks that generation finishes for several
 * seeds and for a forest override.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    [Fact]
    public void Seeded_island_has_water_around_rivers_and_clusters_and_repeats_for_its_seed()
    {
        NewGame();
        Assert.Contains("Генерация завершена!", log);
        Do("map");
        // After "map", the first mapSize log lines are the grid rows; removing spaces leaves one
        // character per tile.
        string[] rows = log.Take(Scenes.mapSize).Select(row => row.Replace(" ", "")).ToArray();
        foreach (char tile in "~.o^fFg=") Assert.Contains(tile, string.Concat(rows));
        // The border is the top row, the bottom row, and the first and last character of every
        // row; each of these must be '~'.
        Assert.All(rows[0] + rows[^1] + string.Concat(rows.Select(row => $"{row[0]}{row[^1]}")), tile => Assert.Equal('~', tile));
        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("GridTile"))
            Assert.StartsWith(tile.GetComponent<SpriteRenderer>().sprite.name.Split('_')[0], tile.GetComponent<TileBehaviour>().tileType.ToString());

        NewGame();
        Do("map");
        // These rows must equal the rows from the first NewGame.
        Assert.Equal(rows, log.Take(Scenes.mapSize).Select(row => row.Replace(" ", "")));
    }

    [Fact]
    public void Generation_finishes_when_the_forest_split_leaves_a_kind_without_clusters()
    {
        foreach (int seed in new[] { 1, 3, 5 })
        {
            NewGame(seed);
            Assert.Contains("Генерация завершена!", log);
        }

        // A single forest cluster: it goes to the forest, and the spruce forest gets none.
        Session.Start(7);
        Engine.RegisterScene(1, () =>
        {
            Scenes.Game(7);
            // The override is set inside the scene 1 callback, after Scenes.Game(7), so generation
            // only starts after "press Play".
            GameObject.Find("Grid").GetComponent<MapGenerator>().Set("forestSettings", new TileSettings { clustersCount = 1, minHeight = 0.45f, chance = 0.4f });
        });
        Do("key E", "press Play", "wait 10");
        Assert.Contains("Генерация завершена!", log);
    }
}
