/*
 * Refills the board after a blast. SpawnBlock receives [column, count] pairs, picks a starting
 * height for each column and clones the block prefab that many times, stacking the clones one unit
 * apart upward. Colours come from the images array at indices 3, 7, 11, 15, 19 and 23, each paired
 * with one tag by GetBlockTag, so images needs at least 24 entries. Counts of 4 to 8 pick a random
 * run pattern from a table built in Start. The obstacle list is reread every frame, so SpawnBlock
 * knows which columns hold one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BlockSpawner : MonoBehaviour
{

    /// <summary>
    /// Prefab cloned for every new block; its own rotation is reused for each copy.
    /// </summary>
    public GameObject block;
    public Sprite[] images;

    /// <summary>
    /// Maps a column index to its x centre, the same centres Block.ColumnSetter accepts; column 6,
    /// for example, sits at x = 1.5.
    /// </summary>
    private readonly float[] spawnCoordinatesX = { -4.5f, -3.5f, -2.5f, -1.5f, -0.5f, 0.5f, 1.5f, 2.5f, 3.5f, 4.5f };
    /// <summary>
    /// Row k holds the colour-run patterns for a count of k + 4, and every pattern in a row sums to
    /// that count, e.g. {2, 1, 3, 1} for 7.
    /// </summary>
    private int[][][] allReasonableBlockPartitioningData;
    /// <summary>
    /// Box obstacles in the scene, in the order FindGameObjectsWithTag returns them.
    /// </summary>
    private List<GameObject> boxObstacles;

    // Start is called before the first frame update
    void Start()
    {
        boxObstacles = new List<GameObject>();

        boxObstacles.AddRange(ConvertThisArrayToList(GameObject.FindGameObjectsWithTag("BoxObstacle")));

        CreateAllReasonableBlockPartitioningData();
    }

    // Update is called once per frame
    void Update()
    {
        UpdateBoxObstaclesList();
    }

    private void CreateAllReasonableBlockPartitioningData()
    {
        // Each inner array lists run lengths from the bottom up. No pattern here or in the fixed
        // cases has more than five runs, so BlockInstantiater, which uses a different colour for
        // each run, never runs out of its six colours.
        allReasonableBlockPartitioningData = new int[][][]
        {
            new int[][]
            {
                new int[] {2,2},
                new int[] {3,1}
            },
            new int[][]
            {
                new int[] { 3,2 },
                new int[] { 2,1,2 }
            },
            new int[][]
            {
                new int[] {2,2,2},
                new int[] {3,3},
                new int[] {2,1,3}
            },
            new int[][]
            {
                new int[] {2,2,1,2},
                new int[] {3,1,3},
                new int[] {2,3,2},
                new int[] {2,1,3,1}
            },
            new int[][]
            {
                new int[] {2,2,2,2},
                new int[] {2,1,3,2},
                new int[] {3,1,3,1},
                new int[] {3,2,3},
                new int[] {2,1,2,1,2}
            }
        };
    }

    private List<GameObject> ConvertThisArrayToList(GameObject[] arrayToBeConverted)
    {
        List<GameObject> convertedVersionOfArray = new List<GameObject>();

        foreach (GameObject element in arrayToBeConverted)
        {
            convertedVersionOfArray.Add(element);
        }
        return convertedVersionOfArray;
    }

    /// <summary>
    /// SequenceEqual compares element by element in order, so the stored contents are replaced
    /// whenever an obstacle is added or destroyed or the order changes. The same list object is
    /// kept throughout.
    /// </summary>
    private void UpdateBoxObstaclesList()
    {
        List<GameObject> updatedBoxObstacles = new List<GameObject>();
        updatedBoxObstacles.AddRange(ConvertThisArrayToList(GameObject.FindGameObjectsWithTag("BoxObstacle")));

        if (!(boxObstacles.SequenceEqual(updatedBoxObstacles)))
        {
            boxObstacles.Clear();

            boxObstacles.AddRange(updatedBoxObstacles);
        }
    }

    /// <summary>
    /// Pairs are handled from the front and each is removed after use, so the caller's list is
    /// empty on return. Height starts at 5.5, just above the top row band.
    /// </summary>
    public void SpawnBlock(List<int[]> columnsAndRepetitions)
    {
        // A column may appear more than once here; only Contains is used on this array.
        int[] allColumnsHavingAtLeastOneBoxObstacleOnIt = new int[boxObstacles.Count];

        for (int i = 0; i < boxObstacles.Count; i++)
        {
            allColumnsHavingAtLeastOneBoxObstacleOnIt[i] = boxObstacles[i].GetComponent<Block>().GetColumn();
        }

        while (columnsAndRepetitions.Count > 0)
        {
            int column = columnsAndRepetitions[0][0];
            int repetition = columnsAndRepetitions[0][1];
            float height = 5.5f;

            // The spawn slot is checked for existing blocks only in a column holding an obstacle;
            // every other column always starts at 5.5.
            if (allColumnsHavingAtLeastOneBoxObstacleOnIt.Contains(column))
            {
                GameObject[] allExistingSpawnedBlocks = GameObject.FindGameObjectsWithTag("BlueBlock").Concat(GameObject.FindGameObjectsWithTag("GreenBlock")).Concat(GameObject.FindGameObjectsWithTag("PinkBlock")).Concat(GameObject.FindGameObjectsWithTag("PurpleBlock")).Concat(GameObject.FindGameObjectsWithTag("RedBlock")).Concat(GameObject.FindGameObjectsWithTag("YellowBlock")).ToArray();

                bool checker = allExistingSpawnedBlocks.Length > 0;

                // Any hit raises height by one and restarts the scan from the first block, so
                // height ends at the lowest slot from 5.5 upward with no block within 0.2 of it at
                // exactly this x. Example: blocks at 5.5 and 6.5 give 7.5. The final full pass
                // finds no hit, which clears checker, so this outer loop runs once.
                while (checker)
                {
                    for (int j = 0; j < allExistingSpawnedBlocks.Length; j++)
                    {
                        if ((allExistingSpawnedBlocks[j].GetComponent<Transform>().transform.position.x == spawnCoordinatesX[column]) && (allExistingSpawnedBlocks[j].GetComponent<Transform>().transform.position.y >= (height - 0.2f) && allExistingSpawnedBlocks[j].GetComponent<Transform>().transform.position.y <= (height + 0.2f)))
                        {
                            height += 1;
                            j = -1;
                        }
                        else
                        {
                            checker = false;
                        }
                    }
                }
            }

            // A count outside 1 to 10 spawns nothing.
            DoReasonableBlockPartitioningBasedOnColumnRepetition(column, height, repetition);

            columnsAndRepetitions.RemoveAt(0);
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so 0..5 picks one of the six indices
    /// with equal chance.
    /// </summary>
    public int ChooseRandomColorIndex()
    {
        int[] allPossibleIndexes = { 3, 7, 11, 15, 19, 23 };
        return allPossibleIndexes[UnityEngine.Random.Range(0, 6)];
    }
    
    /// <summary>
    /// Any index other than the six gives Undefined, which matches none of the colour tags that
    /// Block.OnMouseDown and the searches here look for.
    /// </summary>
    private string GetBlockTag(int colorIndex)
    {
        string tag;
        switch (colorIndex)
        {
            case 3:
                tag = "BlueBlock";
                break;
            case 7:
                tag = "GreenBlock";
                break;
            case 11:
                tag = "PinkBlock";
                break;
            case 15:
                tag = "PurpleBlock";
                break;
            case 19:
                tag = "RedBlock";
                break;
            case 23:
                tag = "YellowBlock";
                break;
            default:
                tag = "Undefined";
                break;
        }
        return tag;
    }

    /// <summary>
    /// Picks the colour of the block about one unit below (y - 1.35 .. y - 0.75) in this column, so
    /// a single new block continues that colour. Failing that, it uses the topmost block in the
    /// column, and in an empty column a random colour.
    /// </summary>
    private int GetColorIndexOfTheBelowBlock(float xCoordinate, float yCoordinate)
    {
        // Only the six colour tags are gathered, so box obstacles never supply a colour; the x
        // test is exact equality with the column centre.
        GameObject[] allExistingSpawnedBlocks = GameObject.FindGameObjectsWithTag("BlueBlock").Concat(GameObject.FindGameObjectsWithTag("GreenBlock")).Concat(GameObject.FindGameObjectsWithTag("PinkBlock")).Concat(GameObject.FindGameObjectsWithTag("PurpleBlock")).Concat(GameObject.FindGameObjectsWithTag("RedBlock")).Concat(GameObject.FindGameObjectsWithTag("YellowBlock")).ToArray();

        int colorIndex = -1;

        for (int i = 0; i < allExistingSpawnedBlocks.Length; i++)
        {
            if (allExistingSpawnedBlocks[i].GetComponent<Transform>().transform.position.x == xCoordinate && (allExistingSpawnedBlocks[i].GetComponent<Transform>().transform.position.y >= (yCoordinate - 1.35f) && allExistingSpawnedBlocks[i].GetComponent<Transform>().transform.position.y <= (yCoordinate - 0.75f)))
            {
                switch (allExistingSpawnedBlocks[i].tag)
                {
                    case "BlueBlock":
                        colorIndex = 3;
                        break;
                    case "GreenBlock":
                        colorIndex = 7;
                        break;
                    case "PinkBlock":
                        colorIndex = 11;
                        break;
                    case "PurpleBlock":
                        colorIndex = 15;
                        break;
                    case "RedBlock":
                        colorIndex = 19;
                        break;
                    case "YellowBlock":
                        colorIndex = 23;
                        break;
                    default:
                        colorIndex = 4 * UnityEngine.Random.Range(0, 6) + 3;
                        break;
                }
                break;
            }
        }

        if(colorIndex == -1)
        {
            List<GameObject> allExistingSpawnedBlocksOnSpecificColumn = new List<GameObject>();

            for (int i = 0; i < allExistingSpawnedBlocks.Length; i++)
            {
                if (allExistingSpawnedBlocks[i].GetComponent<Transform>().transform.position.x == xCoordinate)
                {
                    allExistingSpawnedBlocksOnSpecificColumn.Add(allExistingSpawnedBlocks[i]);                    
                }
            }

            float[] allHeightValuesOnSpecificColumn = new float[allExistingSpawnedBlocksOnSpecificColumn.Count];
            for (int i = 0; i < allExistingSpawnedBlocksOnSpecificColumn.Count; i++)
            {
                allHeightValuesOnSpecificColumn[i] = allExistingSpawnedBlocksOnSpecificColumn[i].GetComponent<Transform>().transform.position.y;  
            }

            // Starting at -5.5, below the lowest row band, any block in the column raises this
            // value. If the column holds no block, the list is empty and colorIndex stays -1,
            // which leads to the random choice.
            float theClosestHeightValue = -5.5f;
            foreach (float heightValue in allHeightValuesOnSpecificColumn)
            {
                if (heightValue > theClosestHeightValue)
                {
                    theClosestHeightValue = heightValue;
                }
            }

            for (int i = 0; i < allExistingSpawnedBlocksOnSpecificColumn.Count; i++)
            {
                if (allExistingSpawnedBlocksOnSpecificColumn[i].GetComponent<Transform>().transform.position.y >= (theClosestHeightValue - 0.2f) && (allExistingSpawnedBlocksOnSpecificColumn[i].GetComponent<Transform>().transform.position.y <= theClosestHeightValue + 0.2f))
                {
                    switch (allExistingSpawnedBlocksOnSpecificColumn[i].tag)
                    {
                        case "BlueBlock":
                            colorIndex = 3;
                            break;
                        case "GreenBlock":
                            colorIndex = 7;
                            break;
                        case "PinkBlock":
                            colorIndex = 11;
                            break;
                        case "PurpleBlock":
                            colorIndex = 15;
                            break;
                        case "RedBlock":
                            colorIndex = 19;
                            break;
                        case "YellowBlock":
                            colorIndex = 23;
                            break;
                        default:
                            colorIndex = 4 * UnityEngine.Random.Range(0, 6) + 3;
                            break;
                    }
                    break;
                }          
            } 
        }

        if (colorIndex == -1)
        {
            colorIndex = ChooseRandomColorIndex();
        }

        return colorIndex;
    }

    /// <summary>
    /// Case 1 copies the colour found about one unit below the spawn height, and case 2 stacks two
    /// blocks of one random colour. Counts 3, 9 and 10 use fixed patterns, and counts 4 to 8 use a
    /// random pattern from row count - 4 of the table. For example, count 6 picks {2, 2, 2}, {3, 3}
    /// or {2, 1, 3}.
    /// </summary>
    private void DoReasonableBlockPartitioningBasedOnColumnRepetition(int column, float height, int repetition)
    {
        switch (repetition)
        {
            case 1:
                int colorIndex = GetColorIndexOfTheBelowBlock(spawnCoordinatesX[column], height);

                Vector3 randomPosition = new Vector3(spawnCoordinatesX[column], height, 0);
                GameObject randomBlock = Instantiate(block, randomPosition, block.transform.rotation);
                randomBlock.GetComponent<SpriteRenderer>().sprite = images[colorIndex];
                randomBlock.tag = GetBlockTag(colorIndex);

                break;

            case 2:

                int colorIndex2 = ChooseRandomColorIndex();

                for (int i = 0; i < repetition; i++)
                {
                    Vector3 newPosition = new Vector3(spawnCoordinatesX[column], height, 0);
                    GameObject block2 = Instantiate(block, newPosition, block.transform.rotation);
                    block2.GetComponent<SpriteRenderer>().sprite = images[colorIndex2];
                    block2.tag = GetBlockTag(colorIndex2);
                    height += 1;
                }

                break;

            case 3:

                BlockInstantiater(spawnCoordinatesX[column], height, new int[] { 2, 1 });

                break;

            case 4:

                int partitionIndexForFour = UnityEngine.Random.Range(0, allReasonableBlockPartitioningData[0].Length);
                BlockInstantiater(spawnCoordinatesX[column], height, allReasonableBlockPartitioningData[0][partitionIndexForFour]);

                break;

            case 5:

                int partitionIndexForFive = UnityEngine.Random.Range(0, allReasonableBlockPartitioningData[1].Length);
                BlockInstantiater(spawnCoordinatesX[column], height, allReasonableBlockPartitioningData[1][partitionIndexForFive]);

                break;

            case 6:

                int partitionIndexForSix = UnityEngine.Random.Range(0, allReasonableBlockPartitioningData[2].Length);
                BlockInstantiater(spawnCoordinatesX[column], height, allReasonableBlockPartitioningData[2][partitionIndexForSix]);

                break;

            case 7:

                int partitionIndexForSeven = UnityEngine.Random.Range(0, allReasonableBlockPartitioningData[3].Length);
                BlockInstantiater(spawnCoordinatesX[column], height, allReasonableBlockPartitioningData[3][partitionIndexForSeven]);

                break;

            case 8:

                int partitionIndexForEight = UnityEngine.Random.Range(0, allReasonableBlockPartitioningData[4].Length);
                BlockInstantiater(spawnCoordinatesX[column], height, allReasonableBlockPartitioningData[4][partitionIndexForEight]);

                break;

            case 9:

                BlockInstantiater(spawnCoordinatesX[column], height, new int[] { 2, 1, 3, 1, 2 });

                break;

            case 10:

                BlockInstantiater(spawnCoordinatesX[column], height, new int[] { 2, 1, 2, 3, 2 });

                break;

            default:

                break;
        }

    }

    /// <summary>
    /// Builds one run per entry, from yCoordinate upward, one unit per block. Each run draws its
    /// colour from those not yet used in this call and then removes it, so runs in one call never
    /// share a colour. Example: {2, 1} gives two blocks of one colour with one block of another
    /// colour above them.
    /// </summary>
    private void BlockInstantiater(float xCoordinate, float yCoordinate, int[] repetitions)
    {
        List<int> allPossibleIndexes = new List<int>();
        allPossibleIndexes.AddRange(new int[] { 3, 7, 11, 15, 19, 23 });
        for (int i = 0; i < repetitions.Length; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, allPossibleIndexes.Count);

            for (int j = 0; j < repetitions[i]; j++)
            {
                Vector3 randomPosition = new Vector3(xCoordinate, yCoordinate, 0);
                GameObject randomBlock = Instantiate(block, randomPosition, block.transform.rotation);
                randomBlock.GetComponent<SpriteRenderer>().sprite = images[allPossibleIndexes[randomIndex]];
                randomBlock.tag = GetBlockTag(allPossibleIndexes[randomIndex]);
                yCoordinate += 1;
            }

            allPossibleIndexes.RemoveAt(randomIndex);
        }
    }
}
