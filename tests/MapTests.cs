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
        string[] rows = log.Take(Scenes.mapSize).Select(row => row.Replace(" ", "")).ToArray();
        foreach (char tile in "~.o^fFg=") Assert.Contains(tile, string.Concat(rows));
        Assert.All(rows[0] + rows[^1] + string.Concat(rows.Select(row => $"{row[0]}{row[^1]}")), tile => Assert.Equal('~', tile));
        foreach (GameObject tile in GameObject.FindGameObjectsWithTag("GridTile"))
            Assert.StartsWith(tile.GetComponent<SpriteRenderer>().sprite.name.Split('_')[0], tile.GetComponent<TileBehaviour>().tileType.ToString());

        NewGame();
        Do("map");
        Assert.Equal(rows, log.Take(Scenes.mapSize).Select(row => row.Replace(" ", "")));
    }

    [Fact]
    public void Generation_finishes_for_seeds_whose_forest_split_draws_zero()
    {
        foreach (int seed in new[] { 1, 3, 5 })
        {
            NewGame(seed);
            Assert.Contains("Генерация завершена!", log);
        }
    }
}
