/*
 * Builds a square grid of fractal noise values rescaled to the 0 to 1 range. CreatePlantMap sums
 * several Perlin noise layers per cell. It then hands the whole grid to Normalize, which rescales
 * it in place so the lowest cell becomes 0 and the highest becomes 1. The grid is indexed [x, y].
 */
using UnityEngine;

public class PlantMapUtil
{
    /// <summary>
    /// Number of noise layers summed per cell; each layer doubles the frequency and halves the
    /// weight.
    /// </summary>
    private static int iterations = 4;
    private static float smoothness = 40.0f;

    public static float[,] CreatePlantMap(int size)
    {
        // One random offset shifts both axes, so each call samples a different region of the noise
        // field.
        float xOrigin = Random.Range(0.0f, 2.0f);
        float[,] heightMap = new float[size, size];

        int x;
        for (int y = 0; y < size; y++)
        {
            for (x = 0; x < size; x++)
            {
                Vector2 pos;
                float noiseHeight = 0.0f;
                float frequency = 1;
                for (int i = 0; i < iterations; i++)
                {
                    // Worked example for x = 40 and xOrigin 0: layer 1 samples 40 * (1/40) = 1 at
                    // full weight, layer 2 samples 2 at weight 1/2, layer 3 samples 4 at 1/4, and
                    // layer 4 samples 8 at 1/8.
                    pos.x = x * (frequency / smoothness) + xOrigin;
                    pos.y = y * (frequency / smoothness) + xOrigin;
                    noiseHeight += (Mathf.PerlinNoise(pos.x, pos.y)) / frequency;
                    frequency *= 2.0f;
                }

                heightMap[x, y] = noiseHeight;
            }
        }

        PlantMapUtil.Normalize(heightMap);

        return heightMap;
    }

    private static void Normalize(float[,] map)
    {
        // Reads only the first dimension, so both dimensions are assumed equal.
        int size = map.GetLength(0);
        float maxValue = -1000f;
        float minValue = 1000f;

        //figure out high and low
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float v = map[x, y];
                if (v > maxValue)
                {
                    maxValue = v;
                }

                if (v < minValue)
                {
                    minValue = v;
                }
            }
        }

        //normalize
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float v = map[x, y];

                // Linear rescale: with min 0.4 and max 1.4, a cell of 0.9 becomes 0.5.
                float v2 = (v - minValue) / (maxValue - minValue);

                map[x, y] = v2;
            }
        }

        maxValue = -1000f;
        minValue = 1000f;

        //set again (for debug)
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                float v = map[x, y];
                if (v > maxValue)
                {
                    maxValue = v;
                }

                if (v < minValue)
                {
                    minValue = v;
                }
            }
        }
    }
}
