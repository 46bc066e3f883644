/*
 * Builds a 16 by 16 grid of tiles from a text map on Start and, each frame, converts the car's
 * world position to grid coordinates and logs them. Each map row is one line of comma-separated
 * tile ids that index the tiles prefab array.
 */
using UnityEngine;
using System;

public class MapManager : Singleton<MapManager>
{
    public Transform carPos;
    public TextAsset txtMap;
    public GameObject[] tiles;

    private int tileSize = 30;
    private int HEIGHT = 16;
    private int WIDTH = 16;
    private int carPosX;
    private int carPosY;

    private int[,] tileId;//array
    private string[] rowTxt;
    private string[] colTxt;


    void Start()
    {
        tileId = new int[HEIGHT, WIDTH];
        rowTxt = txtMap.text.Split('\n');

        // Only the first 16 lines and the first 16 values of each are read. Shorter input throws
        // an index error, and an id outside the tiles array throws as well.
        for (int i = 0; i < HEIGHT; i++)
        {
            colTxt = rowTxt[i].Split(',');

            for (int j = 0; j < WIDTH; j++)
            {
                int currentTileId = int.Parse(colTxt[j]);

                // Row i runs along world X and column j along Z, 30 units apart.
                Vector3 tilePos = new Vector3(i * tileSize, 0, j * tileSize);

                tileId[i, j] = currentTileId;

                // The 90 degree X rotation lays each tile flat, and the scale stretches it to
                // cover a 30 by 30 cell.
                GameObject o = Instantiate(tiles[currentTileId], tilePos, Quaternion.Euler(new Vector3(90, 0, 0))) as GameObject;
                o.transform.localScale = new Vector3(tileSize, tileSize, 1);
            }
        }

    }

    private void Update()
    {
        // Rounds to the nearest tile centre. Example: x = 47 gives 47 / 30 ≈ 1.57, which rounds to
        // column 2.
        carPosX = Mathf.RoundToInt(carPos.position.x / tileSize);
        carPosY = Mathf.RoundToInt(carPos.position.z / tileSize);

        Debug.Log(carPosX + "-" + carPosY);
    }
}
