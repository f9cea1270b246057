/*
 * Builds a square, hex-style tile map from a seeded random sequence and shows each stage by
 * rebuilding tile objects under the Grid object. Start seeds the generator, marks the centre cell
 * as dirt on an all-water array and starts GenerationSequence. That sequence runs the steps in a
 * fixed order: dirt growth, island smoothing, river sources and paths, cluster seeds for stone,
 * forest and gold, cluster growth, rocks, and finally sprites. Every step reads and writes the
 * shared tiles array indexed [column, row], and most steps end with Generate so the scene matches
 * the array. Neighbours come from row-parity offset tables, because alternate rows are shifted by
 * half a tile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class MapGenerator : MonoBehaviour
{
    [Header("Атрибуты карты")]
    [SerializeField] private int mapSize;
    /// <summary>
    /// A value of -1 makes Start pick a random seed. Any other value makes the whole map
    /// reproducible, because every random draw comes from UnityEngine.Random after InitState.
    /// </summary>
    [SerializeField] private int seed;

    [Header("Тайлы")]
    [SerializeField] private TilePrefabs tileObj;
    [Header("Спрайты")]
    [SerializeField] private TileSprites tileSprites;
    
    /// <summary>
    /// Upper bound on the per-pass chance that a water cell next to dirt turns to dirt. DirtDecay
    /// multiplies it by Perlin noise at that cell.
    /// </summary>
    [SerializeField] private float decayChance = 0.5f;
    [Space]
    [Header("Создание острова")]
    [SerializeField] private int dirtDecayIterations;
    /// <summary>
    /// Number of smoothing passes that IslandCorrecter runs.
    /// </summary>
    [SerializeField] private int islandBeauty = 2;

    /// <summary>
    /// Sampling step for Perlin noise. Smaller values give larger, smoother noise features.
    /// </summary>
    [SerializeField] private float noiseScale = 0.1f;
    /// <summary>
    /// Chance used by the first pass of RockSpawn. Its second pass adds 0.1 to it.
    /// </summary>
    [Header("Скалы")]
    [SerializeField] private float rockBecomeChance = 0.5f;

    [Header("Камень")] 
    [SerializeField] private TileSettings stoneSettings;

    [Header("Лес")]
    [SerializeField] private TileSettings forestSettings;
 
    [Header("Золото")]
    [SerializeField] private TileSettings goldSettings;

    /// <summary>
    /// Upper limit on river sources. RiverLive sizes its start-point array by this value.
    /// </summary>
    [Header("Реки")]
    [SerializeField] private int riverCount;

    /// <summary>
    /// The first member, water, is the default value, so a freshly allocated map is all water.
    /// </summary>
    public enum TileType
    {
        water,
        dirt,
        stone,
        rock,
        forest,
        spruceForest,
        gold,
        river,
        riverStart,
        building
    }

    [Header("Настройка кластеров")]
    [SerializeField] private int minDistInTiles = 3;
    /// <summary>
    /// Start sets this to minDistInTiles × 0.32 world units, so 3 tiles gives 0.96. It is the least
    /// distance between two seeds placed by one NoiseGenerator call.
    /// </summary>
    private float minDist;
    /// <summary>
    /// Decay counts are a per-cluster range times the cluster count. For example, 2 to 3 per
    /// cluster with 4 clusters gives Random.Range(8, 12), which is 8 to 11 new tiles, since the
    /// integer upper bound is exclusive.
    /// </summary>
    [SerializeField] private int minForestDecayCount = 2;
    [SerializeField] private int maxForestDecayCount = 3;
    [SerializeField] private int minStoneAndGoldDecayCount = 2;
    [SerializeField] private int maxStoneAndGoldCount = 3;

    /// <summary>
    /// Converts grid coordinates to a world position with the same spacing as Generate: 0.32 per
    /// column, 0.25 per row, and even rows shifted right by 0.16. For (2, 3) it gives (0.64, 0.75).
    /// It lacks Generate's centring shift, which does not matter because NoiseGenerator only
    /// compares distances.
    /// </summary>
    Func<int, int, Vector2> GetWorldPos = (xk, yk) =>
    {
        float offsetX = yk % 2 == 0 ? 0.16f : 0.0f; // Смещение для чётных строк
        float worldX = xk * 0.32f + offsetX;
        float worldY = yk * 0.25f;
    
        return new Vector2(worldX, worldY);
    };
    
    /// <summary>
    /// Shared map state, indexed [column, row]. Generation steps either replace it with buffered
    /// copies or edit it in place.
    /// </summary>
    private TileType[,] tiles;
    private Transform gridObject;
    /// <summary>
    /// Layout bounds and the placement cursor that Generate moves across the grid.
    /// </summary>
    float minX;
    float maxX;
    float minY;
    float maxY;
    float x;
    float y;

    /// <summary>
    /// Neighbour offsets for even rows. Their order sets the bits of GetRiverMask: index i of this
    /// table is bit i of the mask.
    /// </summary>
    private static readonly Vector2Int[] evenRowOffsets = {
        new(0, 1), new(1, 1), new(1, 0), // Правые и ВЕРХНИЙ-ПРАВЫЙ диагональ
        new(1, -1), new(0, -1), new(-1, 0) // Левые и НИЖНИЙ-ПРАВЫЙ диагональ
    };
    /// <summary>
    /// Neighbour offsets for odd rows. Because the rows above and below sit half a tile over, the
    /// diagonal neighbours use x-1 where even rows use x+1.
    /// </summary>
    private static readonly Vector2Int[] oddRowOffsets = {
        new(-1, 1), new(0, 1), new(1, 0), // Левые и ВЕРХНИЙ-ЛЕВЫЙ диагональ
        new(0, -1), new(-1, -1), new(-1, 0) // Левые и НИЖНИЙ-ЛЕВЫЙ диагональ
    };

    /// <summary>
    /// Picks the table by row parity. NeighborsCounter and GetRiverMask both go through this
    /// method.
    /// </summary>
    public static Vector2Int[] GetNeighborOffsets(int row) => row % 2 == 0 ? evenRowOffsets : oddRowOffsets;

    /// <summary>
    /// Number of forest clusters that become broadleaf forest; the remaining clusters become
    /// spruce.
    /// </summary>
    private int forestVsSpruce;

    private void Start()
    {
        if(seed == -1)
            seed = UnityEngine.Random.Range(0, 100000);
        
        // Seeding here makes every later Random call repeat for the same seed, including shuffles
        // and chance rolls.
        UnityEngine.Random.InitState(seed);
        
        // Integer Range excludes its upper bound, so 5 clusters give 1 to 4 broadleaf clusters and
        // leave at least one spruce. With 1 cluster, Unity returns the lower bound 1, so there is
        // no spruce.
        forestVsSpruce = UnityEngine.Random.Range(1, forestSettings.clustersCount);
        minDist = minDistInTiles * 0.32f;
        // Generate and SpriteSetter treat this object's children as the tile set, so a GameObject
        // named Grid must exist.
        gridObject = GameObject.Find("Grid").transform;
        tiles = new TileType[mapSize, mapSize];
        // The new array is all water, and this centre dirt cell is the seed the island grows from.
        tiles[mapSize/2, mapSize/2] = TileType.dirt;
        
        StartCoroutine(GenerationSequence());
    }

    /// <summary>
    /// Each step is awaited, so every later step sees the finished result of the earlier ones.
    /// Clusters need dirt, so they follow the island. Rocks need stone and gold neighbours, so they
    /// follow the clusters.
    /// </summary>
    private IEnumerator GenerationSequence()
    {
        yield return StartCoroutine(DirtDecay());
        yield return StartCoroutine(IslandCorrecter(islandBeauty));
        // Rivers are placed before clusters. Cluster seeds and decay only take dirt cells, so they
        // leave river cells alone.
        yield return StartRiverSpawn(riverCount);
        yield return RiverLive();
        
        yield return StartCoroutine(NoiseGenerator(TileType.stone, stoneSettings.clustersCount, stoneSettings.minHeight));
        
        //cluster generation
        yield return StartCoroutine(NoiseGenerator(TileType.forest, forestVsSpruce, forestSettings.minHeight));
        yield return StartCoroutine(NoiseGenerator(TileType.spruceForest, forestSettings.clustersCount - forestVsSpruce, forestSettings.minHeight));
        yield return StartCoroutine(NoiseGenerator(TileType.gold, goldSettings.clustersCount, goldSettings.minHeight));
        
        //decay
        yield return Decay(TileType.stone, stoneSettings.chance, UnityEngine.Random.Range(minStoneAndGoldDecayCount * stoneSettings.clustersCount, maxStoneAndGoldCount * stoneSettings.clustersCount));
        yield return Decay(TileType.gold,goldSettings.chance, UnityEngine.Random.Range(minStoneAndGoldDecayCount * goldSettings.clustersCount, maxStoneAndGoldCount * goldSettings.clustersCount));
        yield return Decay(TileType.forest, forestSettings.chance, UnityEngine.Random.Range(minForestDecayCount * forestSettings.clustersCount, maxForestDecayCount * forestSettings.clustersCount));
        // When every forest cluster is broadleaf there is no spruce to grow from, and Decay could
        // never reach a positive count. The count is therefore forced to 0.
        yield return Decay(TileType.spruceForest, forestSettings.chance, forestSettings.clustersCount == forestVsSpruce ? 0 : UnityEngine.Random.Range(minForestDecayCount * forestSettings.clustersCount, maxForestDecayCount * forestSettings.clustersCount));
        
        yield return RockSpawn();
        
        // Sprites are chosen last, once no further Generate call will replace the tile objects.
        yield return SpriteSetter();        
        
        Debug.Log("Генерация завершена!");
    }

    /// <summary>
    /// Walks the cells in shuffled order and marks up to maxCount dirt cells as river sources. A
    /// cell qualifies when its seeded Perlin value is at least 0.3 and its nearest water is more
    /// than 5 cells away, so sources sit inland. Fewer sources are placed when too few cells
    /// qualify.
    /// </summary>
    private IEnumerator StartRiverSpawn(int maxCount)
    {
        int count = 0;
        List<Vector2Int> positions = ShuffleGrid();

        foreach (Vector2Int pos in positions)
        {
            if(count >= maxCount) break;
            
            if (Mathf.PerlinNoise((pos.x + seed) * noiseScale, (pos.y + seed) * noiseScale) >= 0.3f && tiles[pos.x, pos.y] == TileType.dirt && Vector2Int.Distance(pos, FindNearestWater(pos.x, pos.y)) > 5)
            {
                Debug.Log($"river at {pos.x},{pos.y}");
                tiles[pos.x, pos.y] = TileType.riverStart;
                count++;
                Generate(tiles);
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    /// <summary>
    /// Collects the river sources, then walks from each one toward the water cell nearest to it.
    /// Each step is marked as river until a step touches water or 1000 steps pass. The target stays
    /// fixed for each river, so the path bends only through GetBestNeighbor's random pick.
    /// </summary>
    private IEnumerator RiverLive()
    {
        // Sized by riverCount, which caps how many sources StartRiverSpawn can create.
        Vector2Int[] riverStartPoints = new Vector2Int[riverCount];
        int riverStartCount = 0;
        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                // Sources are found in column-major scan order, which sets the order in which
                // rivers are drawn.
                if (tiles[i, j] == TileType.riverStart)
                {
                    riverStartPoints[riverStartCount] = new(i, j);
                    riverStartCount++;
                }
            }
        }

        for(int h = 0; h < riverStartCount; h ++)
        {
            Vector2Int nearestWaterTile = FindNearestWater(riverStartPoints[h].x, riverStartPoints[h].y);
            int attempts = 0;
            Vector2Int bestNeighbor = GetBestNeighbor(riverStartPoints[h].x, riverStartPoints[h].y, nearestWaterTile);
            int x = bestNeighbor.x;
            int y = bestNeighbor.y;
            
            while (attempts < 1000)
            {
                // The walk starts at a neighbour of the source, so the source cell keeps its
                // riverStart type.
                tiles[x, y] = TileType.river;
                
                // Stopping as soon as any neighbour is water joins the river to the sea or to
                // other water.
                if (NeighborsCounter(x, y, TileType.water) > 0)
                    break;

                bestNeighbor = GetBestNeighbor(x, y, nearestWaterTile);
                (x, y) = (bestNeighbor.x, bestNeighbor.y);
                attempts++;
                
                Generate(tiles);
                yield return new WaitForSeconds(0.05f);
            }
            
        }
        
    }

    /// <summary>
    /// Collects the in-bounds, non-water neighbours with their grid distance to nearestWater, sorts
    /// them, and returns one of the two closest at random. With a single candidate, Range(0, 1)
    /// always gives index 0.
    /// </summary>
    private Vector2Int GetBestNeighbor(int x, int y, Vector2Int nearestWater)
    {
        // These hold the same neighbour sets as the class tables, in another order. The order only
        // affects ties after sorting.
        int[,] oddOffsets = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { -1, 1 }, { 0, -1 }, { -1, -1 } };
        int[,] evenOffsets = { { 1, 0 }, { -1, 0 }, { 1, 1 }, { 0, 1 }, { 1, -1 }, { 0, -1 } };
        int[,] offsets = y % 2 == 0 ? evenOffsets : oddOffsets;

        // Храним возможных соседей с расстоянием до воды
        var possibleMoves = new List<(Vector2Int position, float distance)>();
        
        for (int i = 0; i < 6; i++)
        {
            int newX = x + offsets[i, 0];
            int newY = y + offsets[i, 1];

            if (newX >= 0 && newX < mapSize && newY >= 0 && newY < mapSize)
            {
                float distance = Vector2Int.Distance(new (newX, newY), nearestWater);
                if(tiles[newX, newY] != TileType.water)
                    possibleMoves.Add((new Vector2Int(newX, newY), distance));
            }
        }

        // Сортируем по расстоянию до воды
        possibleMoves.Sort((a, b) => a.distance.CompareTo(b.distance));

        // Выбираем случайное из двух ближайших
        int choice = UnityEngine.Random.Range(0, Mathf.Min(2, possibleMoves.Count));
        return possibleMoves[choice].position;
    }


    /// <summary>
    /// Scans every cell for the water cell with the least grid distance to (x, y). On ties, the
    /// first cell found in column-major order wins. Without any water, it returns (x, y) itself.
    /// </summary>
    private Vector2Int FindNearestWater(int x, int y)
    {
        Vector2Int nearestPos = new(x, y);
        // This local minDist hides the field of the same name.
        float minDist = float.MaxValue;

        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                if (tiles[i, j] == TileType.water || Mathf.Abs(i) == mapSize || Mathf.Abs(j) == mapSize)
                {
                    float distance = Vector2Int.Distance(new Vector2Int(x, y), new Vector2Int(i, j));
                    if (distance < minDist)
                    {
                        minDist = distance;
                        nearestPos = new Vector2Int(i, j);
                    }
                }
            }
        }
        return nearestPos;
    }
    
    /// <summary>
    /// A water cell counts as deep when all six neighbours are water. On the border it also counts
    /// as deep when every in-bounds neighbour is water, because off-map neighbours are never
    /// counted.
    /// </summary>
    private bool DeepWaterChecker(Vector2Int pos)
    {
        if (NeighborsCounter(pos.x, pos.y, TileType.water) == 6)
            return true;
        
        if (pos.x == mapSize-1 || pos.y == mapSize-1 || pos.x == 0 || pos.y == 0)
        {
            if (NeighborsCounter(pos.x, pos.y, TileType.water, negative: true) > 0)
                return false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets each tile object's sprite from its type. Most types take a variant picked by the
    /// position hash, so the same seed always gives the same look. Water only switches to the deep
    /// sprite, and river cells take a sprite from their neighbour mask.
    /// </summary>
    private IEnumerator SpriteSetter()
    {
        foreach (Transform grido in gridObject)
        {
            TileBehaviour tb = grido.GetComponent<TileBehaviour>();
            SpriteRenderer spriteRenderer =grido.GetComponent<SpriteRenderer>();
            int hash = Hash(tb.gridPos, seed);

            switch (tb.tileType)
            {
                case TileType.dirt:
                    // The absolute hash modulo the variant count selects the variant. For example,
                    // a hash of -7 with 3 dirt sprites gives 7 % 3 = 1.
                    int index = Mathf.Abs(hash) % tileSprites.dirtTile.Length;
                    spriteRenderer.sprite = tileSprites.dirtTile[index];
                    break;
                case TileType.rock:
                    int index2 = Mathf.Abs(hash) % tileSprites.rockTile.Length;
                    spriteRenderer.sprite = tileSprites.rockTile[index2];
                    break;
                case TileType.stone:
                    int index3 = Mathf.Abs(hash) % tileSprites.stoneTile.Length;
                    spriteRenderer.sprite = tileSprites.stoneTile[index3];
                    break;
                case TileType.water:
                    // Shallow water keeps the sprite its prefab came with.
                    if (DeepWaterChecker(tb.gridPos))
                        spriteRenderer.sprite = tileSprites.waterTile[1];
                    break;
                case TileType.forest:
                    int index4 = Mathf.Abs(hash) % tileSprites.forestTile.Length;
                    spriteRenderer.sprite = tileSprites.forestTile[index4];
                    break;
                case TileType.spruceForest:
                    int index5 = Mathf.Abs(hash) % tileSprites.spruceForestTile.Length;
                    spriteRenderer.sprite = tileSprites.spruceForestTile[index5];
                    break;
                case TileType.gold:
                    int index6 = Mathf.Abs(hash) % tileSprites.goldTile.Length;
                    spriteRenderer.sprite = tileSprites.goldTile[index6];
                    break;
                case TileType.river:
                    int mask = GetRiverMask(tb.gridPos);
                    // The mask is also stored on the tile's TileBehaviour.
                    tb.mask = mask;
                    SetRiverSprite(mask, spriteRenderer);
                    break;
            }
        }
        
        Debug.Log("Отработал спрайто-отрисовщик");
        yield return new WaitForSeconds(0.05f);
    }

    /// <summary>
    /// Grows the island. In each pass, every water cell touching dirt turns to dirt with chance
    /// decayChance × Perlin noise. Each pass reads tiles and writes a copy, so dirt spreads at most
    /// one ring per pass and scan order does not matter.
    /// </summary>
    private IEnumerator DirtDecay()
    {
        // Random offsets move the noise window, so the island shape changes with the seed.
        float offsetX = UnityEngine.Random.Range(0, 1000);
        float offsetY = UnityEngine.Random.Range(0, 1000);

        for (int actions = 0; actions < dirtDecayIterations; actions++)
        {
            TileType[,] newTiles = (TileType[,])tiles.Clone();

            for (int i = 0; i < mapSize; i++)
            {
                for (int j = 0; j < mapSize; j++)
                {
                    if (tiles[i, j] == TileType.water && NeighborsCounter(i, j, TileType.dirt) >= 1)
                    {
                        float noiseValue = Mathf.PerlinNoise(i * noiseScale + offsetX, j * noiseScale + offsetY);
                        // With decayChance 0.5 and noise 0.6, the chance is 0.3.
                        if (UnityEngine.Random.value <= decayChance * noiseValue) // Уменьшаем шанс появления
                        {
                            newTiles[i, j] = TileType.dirt;
                        }
                    }
                }
            }

            tiles = newTiles;
            Generate(tiles);
            yield return new WaitForSeconds(0.001f);
        }
    }

    /// <summary>
    /// Places up to count seeds of tileType on dirt cells in shuffled order. A cell qualifies when
    /// its seeded Perlin value reaches minHeight and it lies at least minDist world units from
    /// every seed placed by this same call. Seeds from other calls are not checked, so stone and
    /// forest seeds may sit close together.
    /// </summary>
    private IEnumerator NoiseGenerator(TileType tileType, int count, float minHeight)
    {
        int instantiatedCount = 0;
        List<Vector2Int> positions = ShuffleGrid();
        List<Vector2> prevs = new();
        
        foreach (Vector2Int pos in positions)
        {
            if(instantiatedCount >= count) break;

            bool closeTiles = false;
            // World positions are used so that the half-tile row shift counts toward the spacing.
            Vector2 wPos = GetWorldPos(pos.x, pos.y);
            int x = pos.x, y = pos.y;

            foreach (Vector2 prev in prevs)
            {
                if (Vector2.Distance(wPos, prev) < minDist)
                {
                    closeTiles = true;
                    break;
                }
            }

            // This is the same noise field StartRiverSpawn samples, so high-noise areas draw both
            // river sources and cluster seeds.
            if(!closeTiles && tiles[x, y] == TileType.dirt && Mathf.PerlinNoise((x + seed) * noiseScale, (y + seed) * noiseScale) >= minHeight)
            { 
                tiles[x, y] = tileType; 
                prevs.Add(GetWorldPos(pos.x, pos.y));
                instantiatedCount++;
                Generate(tiles); 
                yield return new WaitForSeconds(0.05f); 
            }
        }
    }

    /// <summary>
    /// Turns cells with three or more stone and gold neighbours combined into rock by chance. A
    /// second pass then grows rock into cells with at least two rock neighbours, at
    /// rockBecomeChance + 0.1; for example, 0.5 becomes 0.6.
    /// </summary>
    private IEnumerator RockSpawn()
    {
        // This pass edits tiles in place and does not check a cell's current type. A stone cell
        // that became rock lowers the counts of cells scanned after it, and any type, water
        // included, can turn to rock.
        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                if ((NeighborsCounter(i, j, TileType.stone) + NeighborsCounter(i, j, TileType.gold) >= 3) &&
                    UnityEngine.Random.value <= rockBecomeChance)
                {
                    tiles[i, j] = TileType.rock;
                }
            }
        }

        // The second pass is buffered, so rock placed in it does not count for other cells in the
        // same pass.
        TileType[,] newTiles = (TileType[,])tiles.Clone();
        
        for (int i = 0; i < mapSize; i++)
        {
            for (int j = 0; j < mapSize; j++)
            {
                if (NeighborsCounter(i, j, TileType.rock) >= 2 && UnityEngine.Random.value <= rockBecomeChance+0.1f)
                    newTiles[i, j] = TileType.rock;
            }
        }

        tiles = newTiles;
        
        Generate(tiles);
        yield return new WaitForSeconds(0.05f);
    }

    /// <summary>
    /// Grows tileType into dirt cells that touch 1 to 4 tiles of that type, each with chance
    /// tileChance, in buffered passes until count tiles are added. Dirt cells with 5 or 6 such
    /// neighbours are skipped. The loop only ends once count is reached, so it needs at least one
    /// tile of that type beside dirt it can spread into.
    /// </summary>
    private IEnumerator Decay(TileType tileType, float tileChance, int count)
    {
        int instCount = 0;
        
        while (instCount < count)
        {
            TileType[,] newTiles = (TileType[,])tiles.Clone();

            for (int i = 0; i < mapSize; i++)
            {
                for (int j = 0; j < mapSize; j++)
                {
                    // This break leaves only the inner loop; the remaining rows still run but
                    // break at once.
                    if (instCount >= count) break;
                    
                    if (tiles[i, j] == TileType.dirt && NeighborsCounter(i, j, tileType) >= 1 && NeighborsCounter(i, j, tileType) <= 4 && UnityEngine.Random.value <= tileChance) 
                    {
                        newTiles[i, j] = tileType;
                        instCount++;
                    }
                }
            }

            tiles = newTiles;
            Generate(tiles);
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Smooths the island like a cellular automaton. A cell with 4 or more dirt neighbours becomes
    /// dirt, one with 2 or fewer becomes water, and one with exactly 3 stays as it is. Counts are
    /// read from tiles while results go to tilesCp, which is copied back after each pass, so each
    /// pass sees only the previous one.
    /// </summary>
    private IEnumerator IslandCorrecter(int count)
    {
        TileType[,] tilesCp = (TileType[,])tiles.Clone();

        for (int iteration = 0; iteration < count; iteration++)
        {
            for (int i = 0; i < mapSize; i++)
            {
                for (int j = 0; j < mapSize; j++)
                {
                    int cnt = NeighborsCounter(i, j, TileType.dirt);
                    if(cnt >= 4)
                        tilesCp[i, j] = TileType.dirt;
                    else if (cnt <= 2)
                        tilesCp[i, j] = TileType.water;
                }
            }

            // The result is drawn before it is stored back into tiles.
            Generate(tilesCp);
            yield return new WaitForSeconds(0.001f);

            tiles = (TileType[,])tilesCp.Clone();
        }
    }

    /// <summary>
    /// Maps a neighbour mask to one of the river sprites plus a flip. Masks that are not listed
    /// fall back to sprite 0 without flips.
    /// </summary>
    private void SetRiverSprite(int mask, SpriteRenderer sr)
    {
        switch (mask)
        {
            case 5:
            case 7:
                sr.sprite = tileSprites.riverTile[2];
                sr.flipX = true;
                sr.flipY = true;
                break;
            case 9:
                sr.sprite = tileSprites.riverTile[0];
                break;
            case 10:
            case 14:
                sr.sprite = tileSprites.riverTile[3];
                sr.flipX = true;
                break;
            case 12:
                sr.sprite = tileSprites.riverTile[4];
                sr.flipX = true;
                break;
            case 17:
            case 19:
            case 49:
                sr.sprite = tileSprites.riverTile[3];
                break;
            case 18:
                sr.sprite = tileSprites.riverTile[0];
                sr.flipX = true;
                break;
            case 20:
                sr.sprite = tileSprites.riverTile[2];
                sr.flipX = true;
                break;
            case 26:
                sr.sprite = tileSprites.riverTile[3];
                sr.flipX = true;
                break;
            case 28:
                sr.sprite = tileSprites.riverTile[4];
                sr.flipX = true;
                break;
            case 33:
            case 39:
                sr.sprite = tileSprites.riverTile[4];
                sr.flipY = true;
                break;
            case 34:
                sr.sprite = tileSprites.riverTile[2];
                sr.flipY = true;
                break;
            case 35:
                sr.sprite = tileSprites.riverTile[4];
                sr.flipY = true;
                break;
            case 36:
            case 37:
            case 52:
                sr.sprite = tileSprites.riverTile[1];
                break;
            case 38:
                sr.sprite = tileSprites.riverTile[1];
                break;
            case 40:
            case 41:
            case 44:
            case 56:
                sr.sprite = tileSprites.riverTile[2];
                break;
            case 50:
                sr.sprite = tileSprites.riverTile[2];
                sr.flipY = true;
                break;
            case 60:
                sr.sprite = tileSprites.riverTile[2];
                break;
            default:
                sr.sprite = tileSprites.riverTile[0];
                break;
        }
    }

    /// <summary>
    /// Bit i is set when the neighbour at offsets[i] is river, river source or water. For example,
    /// at (4, 2) on an even row, river at (4, 3) sets bit 0 and river at (5, 1) sets bit 3, giving
    /// mask 9.
    /// </summary>
    private int GetRiverMask(Vector2Int position)
    {
        int mask = 0;
        Vector2Int[] offsets = GetNeighborOffsets(position.y);
        
        for (int i = 0; i < offsets.Length; i++)
        {
            Vector2Int neighbor = position + offsets[i];
            if (neighbor.x < mapSize && neighbor.y < mapSize && neighbor.x >= 0 && neighbor.y >= 0)
                if (tiles[neighbor.x, neighbor.y] == TileType.river || tiles[neighbor.x, neighbor.y] == TileType.water ||
                    tiles[neighbor.x, neighbor.y] == TileType.riverStart)
                {
                    mask |= (1 << i);
                }
        }

        return mask;
    }

    /// <summary>
    /// Mixes position and seed by multiplying each by a fixed constant and XOR-ing the products.
    /// Multiplication binds before XOR. Unchecked lets the products wrap instead of throwing, so
    /// the result can be negative, and callers take its absolute value.
    /// </summary>
    private int Hash(Vector2Int pos, int seed)
    {
        unchecked
        {
            // Используем простую хэш-функцию на основе произведения
            return pos.x * 73856093 ^ pos.y * 19349663 ^ seed * 83492791;
        }
    }

    /// <summary>
    /// Counts the in-bounds neighbours that match tileType, or, when negative is set, those that do
    /// not. Neighbours off the map are never counted, so border cells have fewer than six to count.
    /// </summary>
    private int NeighborsCounter(int x, int y, TileType tileType, bool negative = false)
    {
        int count = 0;
        Vector2Int[] offsets = GetNeighborOffsets(y);

        for (int i = 0; i < 6; i++)
        {
            Vector2Int offset = offsets[i];
            int nx = x + offset.x;
            int ny = y + offset.y;
            
            if (nx >= 0 && nx < mapSize && ny >= 0 && ny < mapSize)
            {
                if(negative == false)
                    if (tiles[nx, ny] == tileType) count++;
                
                if(negative)
                    if(tiles[nx, ny] != tileType) count ++;
            }
        }

        return count;
    }

    /// <summary>
    /// Destroys every child of the grid object, then instantiates a fresh tile for each cell of
    /// tls, row by row. It writes each cell's type and grid position onto the new tile. Each call
    /// rebuilds the whole map, which is how every generation step becomes visible.
    /// </summary>
    private void Generate(TileType[,] tls)
    {
        TileBehaviour tile;
        foreach (Transform grido in gridObject)
        {
            Destroy(grido.gameObject);
        }
        
        // Integer division truncates before scaling. For mapSize 11, minX = -5 × 0.32 = -1.6 and
        // minY = -5 × 0.25 = -1.25, which puts the grid near the origin.
        minX = -mapSize / 2 * 0.32f;
        maxX = Mathf.Ceil((float)mapSize / 2) * 0.32f;
        minY = -mapSize / 2 * 0.25f;
        maxY = Mathf.Ceil((float)mapSize / 2) * 0.25f;

        x = minX;
        y = minY;
        tile = null;

        for (int i1 = 0; i1 < mapSize; i1++)
        {
            x = minX;
            
            // Even rows shift right by half a tile width, matching GetWorldPos.
            if (i1 % 2 == 0)
                x += 0.16f;
            
            for (int x1 = 0; x1 < mapSize; x1++)
            {
                switch (tls[x1, i1])
                {
                    case TileType.dirt:
                        tile = Instantiate(tileObj.dirtTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    case TileType.rock:
                        tile = Instantiate(tileObj.rockTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    case TileType.stone:
                        tile = Instantiate(tileObj.stoneTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    case TileType.water:
                        tile = Instantiate(tileObj.waterTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    case TileType.forest:
                        tile = Instantiate(tileObj.forestTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    case TileType.spruceForest:
                        tile = Instantiate(tileObj.spruceForestTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    case TileType.gold:
                        tile = Instantiate(tileObj.goldTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    case TileType.river:
                        tile = Instantiate(tileObj.riverTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                    // River sources use the river prefab but keep riverStart as their stored type.
                    case TileType.riverStart:
                        tile = Instantiate(tileObj.riverTile, new Vector2(x, y),
                            new Quaternion(0, 0, 0, 0),
                            gridObject).GetComponent<TileBehaviour>();
                        break;
                }

                if (tile != null)
                {
                    tile.tileType = tls[x1, i1];
                    tile.gridPos.x = x1;
                    tile.gridPos.y = i1;
                }

                x += 0.32f;
            }

            y += 0.25f;
        }
    }

    /// <summary>
    /// Returns every cell once, in random order, using a Fisher-Yates shuffle. It draws from the
    /// seeded generator, so the order depends on the seed and on every draw made before it.
    /// </summary>
    private List<Vector2Int> ShuffleGrid()
    {
        List<Vector2Int> positions = new List<Vector2Int>();
        for (int x = 0; x < mapSize; x++)
        {
            for (int y = 0; y < mapSize; y++)
            {
                positions.Add(new Vector2Int(x, y));
            }
        }
        for (int i = 0; i < positions.Count; i++)
        {
            Vector2Int temp = positions[i];
            int randomIndex = UnityEngine.Random.Range(i, positions.Count);
            positions[i] = positions[randomIndex];
            positions[randomIndex] = temp;
        }

        return positions;
    }
}
