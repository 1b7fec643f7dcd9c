/*
 * Builds a random 2D terrain on a tilemap and a matching light texture. DrawTilemap runs the whole
 * pipeline in order. It clears the maps and picks a seed. It computes a surface height per column
 * from octave Perlin noise, whose strength varies along x with a slower "continentalness" noise.
 * It fills solid cells at and below that surface, carves caves with 2D noise, then marks air cells
 * as light sources and spreads light up to four cells away. Finally it puts dirt on top of
 * cobblestone, builds a point-filtered texture from the light values for the materials, and places
 * one tile per solid cell. Every array is indexed [x, y] and sized width by height.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Tilemaps;
using static UnityEngine.RuleTile;

public class ProceduralTiles : MonoBehaviour
{
    /*
     * bloques de la tilemap
     */
    public Tilemap dirtTileMap;
    public Tilemap GrassMap;
    public RuleTile dirt;
    public RuleTile denseDirt;
    public RuleTile clay;
    public RuleTile sand;
    public RuleTile gravel;
    public RuleTile stone;
    public RuleTile cobbleStone;
    public RuleTile ironOre;
    public RuleTile copperOre;
    public RuleTile goldOre;
    public RuleTile GraviteOre;
    //------------------------------------
    
    /*
     * Variables para el renderizado de la Tilemap
     */
    public Vector2Int offset;
    public int height;
    public int width;
    public int TerrainHeight;
    /*
     * Variables De Generacion de terreno
     */
    [Header("Variables De Generacion de terreno : ")]
    public float maxHeight;
    public float minHeight;
    public float frequency;
    public float maxAmplitude;
    public float minAmplitude;
    public float divisionForContinentalness;
    public float octaves;
    public float lacunarity;
    public float persistence;

    [Header("Generacion de cuevas :")]
    public float caveFrequency;
    public float caveAmplitude;
    public float seed;
    public bool debug;
    /// <summary>
    /// Surface y for each column.
    /// </summary>
    private int[] fractalNoiseHeight;
    /// <summary>
    /// Block id per cell: 0 is air, 1 is dirt and 7 is cobblestone after generation. The switch in
    /// DrawTilemap maps every id to its tile.
    /// </summary>
    private int[,] tileMapArray;
    private bool[,] tileMapLightsArray;
    /// <summary>
    /// Light level per cell, from 0 to 5.
    /// </summary>
    private int[,] lightValues;
    public Texture2D texture;
    public List<Material> lightShaderMaterials;
    /// <summary>
    /// Indexed by light level, so at least six colours are needed.
    /// </summary>
    public List<Color> DegradeeColors;
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    //genera el nivel de altura en y que aparecera cada bloque de terreno
    private int[] FractalNoise(int width, float seed)
    {
        float[] continentalness = Continentalness(width, seed);
        int[] resultArray = new int[width];
        for (int x = 0; x < width; x++)
        {
            float result = 0f;
            float frequency = this.frequency;
            // The local frequency and amplitude hide the fields. Each column starts from its own
            // continentalness amplitude.
            float amplitude = continentalness[x];

            // octaves is a float, so 2.5 runs three passes. Example: frequency 0.05, lacunarity 2,
            // persistence 0.5, amplitude 10 at x = 10 samples 0.5, 1 and 2 with weights 10, 5 and
            // 2.5.
            for (int i = 0; i < octaves; i++)
            {
                float noisePoints = x * frequency;
                // The seed is used as the noise y coordinate, so each seed reads a different 1D
                // row of Perlin noise.
                result += Mathf.PerlinNoise(noisePoints, seed) * amplitude;
                frequency *= lacunarity;
                amplitude *= persistence;
            }
            result = math.clamp(math.round(result), minHeight, maxHeight);
            // Example: a sum of 12.4 rounds to 12 and, if inside the min/max range, becomes 12 +
            // height - TerrainHeight, so 82 for height 100 and TerrainHeight 30. Values of height
            // or more make the whole column solid, and negative values make it empty.
            resultArray[x] = Convert.ToInt32(result) + height - TerrainHeight;
        }
        return resultArray;
    }
    //calcula aleatoriamente un perfil de las regiones de la superficie meciante la variacion de PerlinNoise y los minimos y maximos de amplitude,
    //creando asi el efecto de que algunas regiones sean mas planas o mas extremas en altura
    private float[] Continentalness(int width, float seed)
    {
        float[] result = new float[width];
        float[] amplitude = new float[width];
        for (int x = 0; x < width; x++)
        {
            // Sampled 1000 units away from the height row and stretched by
            // divisionForContinentalness, so it changes more slowly along x when that divisor is
            // large.
            result[x] = Mathf.PerlinNoise(x / divisionForContinentalness, seed + 1000);
            // Ranges from minAmplitude to minAmplitude + maxAmplitude. For example, min 5, max 20
            // and noise 0.5 give 15.
            amplitude[x] = minAmplitude + result[x] * maxAmplitude;
        }
        return amplitude;
    }
    //Le otorga a cada punto de la matriz un numero valido para identificar que bloque se colocara
    public int[,] SetTileMapOnArray(int[] fractalNoiseHeight)
    {
        int[,] resultArray = new int[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // The surface cell itself is solid; only cells strictly above it are air.
                if(y > fractalNoiseHeight[x])
                {
                    resultArray[x, y] = 0;
                }
                else
                {
                    resultArray[x, y] = 1;
                }
            }
        }
        return resultArray;
    }
    //Forma cavernas en la tilemap
    private int[,] MakeCavesOnArray(int[,] tileMapArray)
    {
        // Same seed and same formula, so this recomputes the amplitudes that FractalNoise used.
        float[] amplitude = Continentalness(width, seed);
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if(tileMapArray[x, y] == 1)
                {
                    // Threshold is caveAmplitude × (1 + amplitude / maxAmplitude). Example: 0.4
                    // with amplitude 15 and max 20 gives 0.7, and cells whose noise is above 0.7
                    // become air. Stronger terrain columns therefore get fewer caves. The input
                    // array is changed in place.
                    tileMapArray[x, y] = Mathf.PerlinNoise((x + seed) * caveFrequency, (y + seed) * caveFrequency) > caveAmplitude + (amplitude[x] / maxAmplitude) * caveAmplitude ? 0 : 1;
                }
            }
        }
        return tileMapArray;
    }
    //mapea los puntos de la matriz de la tilemap a un array de booleanos, se asigna true a todos los bloques que pueden emitir la luz, y false al resto
    public bool[,] SetLightMapOnArray(int[,] tileMapArray)
    {
        bool[,] resultArray = new bool[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (tileMapArray[x, y] == 0)
                {
                    // Air cells are the light sources.
                    resultArray[x, y] = true;
                }
                else
                {
                    resultArray[x, y] = false;
                }
            }
        }
        return resultArray;
    }
    public int[,] GetLightValuesFrom(bool[,] tileMapLightsArray)
    {
        int[,] resultArray = new int[width, height];
        // The 5-cell margin keeps the ±4 offsets in range. Air cells inside this margin emit
        // nothing, and edge cells are lit only by inner sources.
        for (int x = 5; x < width - 5; x++)
        {
            for (int y = 5; y < height - 5; y++)
            {
                if (tileMapLightsArray[x, y])
                {
                    resultArray[x, y] = 5;
                    // Light spreads only along the four axes as 4, 3, 2 and 1, never diagonally,
                    // and a cell keeps the brightest value reaching it. Example: a source at (10,
                    // 10) gives (11, 10) 4 and (14, 10) 1, but leaves (11, 11) alone.
                    for (int i = 1; i < 5; i++)
                    {
                        if (resultArray[x + i, y] < (5 -i))
                        {
                            resultArray[x+i, y] = 5 - i;
                        }
                        if (resultArray[x - i, y] < (5 - i))
                        {
                            resultArray[x-i, y] = 5 - i;
                        }
                        if (resultArray[x, y+i] < (5 - i))
                        {
                            resultArray[x, y + i] = 5 - i;
                        }
                        if (resultArray[x, y-i] < (5 - i))
                        {
                            resultArray[x, y-i] = 5 - i;
                        }
                    }
                }
            }
        }
        return resultArray;
    }
    public Texture2D LoadATexture2DWith(int[,] LightValues)
    {
        // One pixel per cell, point-filtered so neighbouring light levels are not blended.
        Texture2D texture = new Texture2D(width, height);
        texture.filterMode = FilterMode.Point;
        for (int x = 0; x < width; x++)
        {
            for(int y = 0; y < height; y++)
            {
                texture.SetPixel(x, y, DegradeeColors[LightValues[x, y]]);
            }
        }
        texture.Apply();
        return texture;
    }
    //Segun la profundidad de los bloques dibujara la cantidad correcta de capas de suelo denso (Metodo para terreno "Natural")
    public int[,] SetStoneInTilemap(int[,] tileMapArray)
    {
        int count = 3;
        for (int x = 0; x < width; x++)
        {
            // The counter restarts for every column and walks down from the top.
            count = 3;
            for (int y = height - 1; y >= 0; y--)
            {
                if (tileMapArray[x, y] != 0)
                {
                    // The first three solid cells from the top become dirt and every deeper solid
                    // cell becomes cobblestone. Air gaps do not reset the count, so with a surface
                    // at 50 and a cave at 48, cells 50, 49 and 47 are dirt.
                    if (count > 0)
                    {
                        tileMapArray[x, y] = 1;
                        count--;
                        continue;
                    }
                    tileMapArray[x, y] = 7;
                }
            }
        }
        return tileMapArray;
    }
    //Dibuja la tilemap
    public void DrawTilemap()
    {
        Delete();
        // A new seed on every call, so each draw makes a different world.
        seed = GenerateSeed();
        fractalNoiseHeight = FractalNoise(width, seed);
        tileMapArray = SetTileMapOnArray(fractalNoiseHeight);
        tileMapArray = MakeCavesOnArray(tileMapArray);
        tileMapLightsArray = SetLightMapOnArray(tileMapArray);
        lightValues = GetLightValuesFrom(tileMapLightsArray);
        tileMapArray = SetStoneInTilemap(tileMapArray);
        texture = LoadATexture2DWith(lightValues);
        texture.Apply();
        foreach(Material mtl in lightShaderMaterials)
        {
            // Every listed material receives the same texture under the _LightTexture property.
            mtl.SetTexture("_LightTexture", texture);
        }
        for (int x = 0; x < width; x ++)
        {
            for (int y = 0; y < height; y ++)
            {
                // Id 0 leaves the cell empty, and each other id places its rule tile on the dirt
                // tilemap.
                switch (tileMapArray[x, y])
                {
                    case 0: break;
                    case 1:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), dirt);
                        break;
                    case 2:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), denseDirt);
                        break;
                    case 3:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), clay);
                        break;
                    case 4:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), sand);
                        break;
                    case 5:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), gravel);
                        break;
                    case 6:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), stone);
                        break;
                    case 7:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), cobbleStone);
                        break;
                    case 8:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), ironOre);
                        break;
                    case 9:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), copperOre);
                        break;
                    case 10:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), goldOre);
                        break;
                    case 11:
                        dirtTileMap.SetTile(new Vector3Int(x, y, 0), GraviteOre);
                        break;
                }
            }
        }
    }
    //genera una seed para random
    public float GenerateSeed()
    {
        // The result serves both as a Perlin coordinate and as an offset for the caves.
        return UnityEngine.Random.Range(0.111111f, 10000000f);
    }
    //limpia la Tilemap
    public void Delete()
    {
        dirtTileMap.ClearAllTiles();
        GrassMap.ClearAllTiles();
    }
}
