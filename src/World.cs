/*
 * Builds a chunksPerSide-square grid of empty child objects spaced chunkSize apart, then maps
 * positions to grid cells and cells to their chunk objects.
 */
using UnityEngine;

/// <summary>
/// Splits the world into square chunks that moving objects are parented to
/// </summary>
public class World : MonoBehaviour
{
    [SerializeField] private int chunkSize = 16;
    [SerializeField] private int chunksPerSide = 8;

    GameObject[,] chunks;

    void Awake()
    {
        chunks = new GameObject[chunksPerSide, chunksPerSide];
        for (int x = 0; x < chunksPerSide; x++)
        {
            for (int z = 0; z < chunksPerSide; z++)
            {
                chunks[x, z] = new GameObject("Chunk " + x + "," + z);
                chunks[x, z].transform.SetParent(transform);
                chunks[x, z].transform.localPosition = new Vector3(x * chunkSize, 0, z * chunkSize);
            }
        }
    }

    public ChunkCoord GetChunkCoordFromVector3(Vector3 position)
    {
        // FloorToInt rounds down, so with chunkSize 16 the point (20, 0, 35) is cell (1, 2) and x
        // = -1 is cell -1, not 0.
        return new ChunkCoord(Mathf.FloorToInt(position.x / chunkSize), Mathf.FloorToInt(position.z / chunkSize));
    }

    public GameObject GetChunkFromCoord(ChunkCoord coord)
    {
        // Cells outside the grid, including negative ones, give null.
        if (coord.x < 0 || coord.z < 0 || coord.x >= chunksPerSide || coord.z >= chunksPerSide) { return null; }
        return chunks[coord.x, coord.z];
    }
}
