/*
 * Inspector groups for MapGenerator that Scenes.Game fills: one prefab and one sprite array for
 * each tile kind, plus a cluster setting given separately for stone, forest and gold.
 */
using System;
using UnityEngine;

[Serializable]
public class TilePrefabs
{
    public GameObject dirtTile;
    public GameObject rockTile;
    public GameObject stoneTile;
    public GameObject waterTile;
    public GameObject forestTile;
    public GameObject spruceForestTile;
    public GameObject goldTile;
    public GameObject riverTile;
}

[Serializable]
public class TileSprites
{
    public Sprite[] dirtTile;
    public Sprite[] rockTile;
    public Sprite[] stoneTile;
    public Sprite[] waterTile;
    public Sprite[] forestTile;
    public Sprite[] spruceForestTile;
    public Sprite[] goldTile;
    public Sprite[] riverTile;
}

[Serializable]
public class TileSettings
{
    public int clustersCount;
    public float minHeight;
    public float chance;
}
