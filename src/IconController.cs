/*
 * Sorts blocks of one color into touching clusters and picks each block's sprite from its
 * cluster's size. CreateBlockGroups turns the blocks' grid rows and columns into arrays of
 * orthogonally connected blocks. IconUpdater maps each array's length and each block's color tag
 * to an index into images, the sprite array taken from the BlockSpawner on "_Scripts". Start runs
 * both once for every color, and GameController calls the two public methods again each frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IconController : MonoBehaviour {
    /// <summary>
    /// Per-color groups computed once in Initializer and read only by UpdateAllIcons at start;
    /// later refreshes from GameController build fresh lists instead.
    /// </summary>
    List<GameObject[]> allGroupedBlueBlocks;
    List<GameObject[]> allGroupedGreenBlocks;
    List<GameObject[]> allGroupedPinkBlocks;
    List<GameObject[]> allGroupedPurpleBlocks;
    List<GameObject[]> allGroupedRedBlocks;
    List<GameObject[]> allGroupedYellowBlocks;
    /// <summary>
    /// Sprite table shared with BlockSpawner; IconUpdater reads indices 0 to 23, four per color.
    /// </summary>
    Sprite[] images;

    // Start is called before the first frame update
    void Start() {
        Initializer();
        UpdateAllIcons();
    }

    void Initializer() {
        allGroupedBlueBlocks = CreateBlockGroups(GameObject.FindGameObjectsWithTag("BlueBlock"));
        allGroupedGreenBlocks = CreateBlockGroups(GameObject.FindGameObjectsWithTag("GreenBlock"));
        allGroupedPinkBlocks = CreateBlockGroups(GameObject.FindGameObjectsWithTag("PinkBlock"));
        allGroupedPurpleBlocks = CreateBlockGroups(GameObject.FindGameObjectsWithTag("PurpleBlock"));
        allGroupedRedBlocks = CreateBlockGroups(GameObject.FindGameObjectsWithTag("RedBlock"));
        allGroupedYellowBlocks = CreateBlockGroups(GameObject.FindGameObjectsWithTag("YellowBlock"));
        images = GameObject.Find("_Scripts").GetComponent<BlockSpawner>().images;
    }

    void UpdateAllIcons() {
        IconUpdater(allGroupedBlueBlocks);
        IconUpdater(allGroupedGreenBlocks);
        IconUpdater(allGroupedPinkBlocks);
        IconUpdater(allGroupedPurpleBlocks);
        IconUpdater(allGroupedRedBlocks);
        IconUpdater(allGroupedYellowBlocks);
    }

    /// <summary>
    /// The group's length picks a size band and each block's tag picks a color, giving index 4 ×
    /// color + offset. Colors run blue 0, green 1, pink 2, purple 3, red 4, yellow 5. Offsets are 3
    /// below 5 blocks, 0 for 5 to 7, 1 for 8 or 9 and 2 for 10 or more. A green group of 6 gets
    /// images[4]; a yellow group of 3 gets images[23]. Other tags keep their sprite, and a block
    /// with no same-colored neighbor is in no group, so it is not touched.
    /// </summary>
    public void IconUpdater(List<GameObject[]> groupedBlocks) {
        foreach (GameObject[] group in groupedBlocks) {
            int numberOfBlocksInGroup = group.Length;
            // Groups from CreateBlockGroups have at least two entries, so this band covers sizes 2
            // to 4.
            if(numberOfBlocksInGroup<5) {
                for (int i = 0; i < numberOfBlocksInGroup; i++) {
                    switch (group[i].tag) {
                        case "BlueBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[3];
                            break;
                        case "GreenBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[7];
                            break;
                        case "PinkBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[11];
                            break;
                        case "PurpleBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[15];
                            break;
                        case "RedBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[19];
                            break;
                        case "YellowBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[23];
                            break;
                    }
                }
            } else if (numberOfBlocksInGroup >= 5 && numberOfBlocksInGroup < 8) {
                for (int i = 0; i < numberOfBlocksInGroup; i++) {
                    switch (group[i].tag) {
                        case "BlueBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[0];
                            break;
                        case "GreenBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[4];
                            break;
                        case "PinkBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[8];
                            break;
                        case "PurpleBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[12];
                            break;
                        case "RedBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[16];
                            break;
                        case "YellowBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[20];
                            break;
                    }
                }
            } else if(numberOfBlocksInGroup >= 8 && numberOfBlocksInGroup < 10) {
                for (int i = 0; i < numberOfBlocksInGroup; i++) {
                    switch (group[i].tag) {
                        case "BlueBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[1];
                            break;
                        case "GreenBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[5];
                            break;
                        case "PinkBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[9];
                            break;
                        case "PurpleBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[13];
                            break;
                        case "RedBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[17];
                            break;
                        case "YellowBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[21];
                            break;
                    }
                }
            } else if(numberOfBlocksInGroup >= 10) {
                for (int i = 0; i < numberOfBlocksInGroup; i++) {
                    switch (group[i].tag) {
                        case "BlueBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[2];
                            break;
                        case "GreenBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[6];
                            break;
                        case "PinkBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[10];
                            break;
                        case "PurpleBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[14];
                            break;
                        case "RedBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[18];
                            break;
                        case "YellowBlock":
                            group[i].GetComponent<SpriteRenderer>().sprite = images[22];
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds clusters in two passes. First, each in-grid block becomes an anchor whose group is
    /// itself plus its same-colored up, down, left and right neighbors. Then groups that share a
    /// block are merged, so the returned groups share none. The input array is also searched to map
    /// coordinates back to block objects.
    /// </summary>
    public List<GameObject[]> CreateBlockGroups(GameObject[] sameColoredBlocks) {
        List<GameObject[]> allGroups = new List<GameObject[]>();
        List<int[]> arrayOfIndexCoordinatesThatAreInsideTheGrid = new List<int[]>();
        for (int i = 0; i < sameColoredBlocks.Length; i++) {
            GameObject blockToCluster = sameColoredBlocks[i];
            int row = blockToCluster.GetComponent<Block>().GetRow();
            int column = blockToCluster.GetComponent<Block>().GetColumn();
            int[] coordinatesOfCurrentBlock = { row, column };
            // Only coordinates with row and column both in 0 to 9 are kept; a block at row -1, as
            // MovementController assigns outside its bands, never joins any group.
            if (coordinatesOfCurrentBlock[0] >= 0 && coordinatesOfCurrentBlock[0] <= 9 && coordinatesOfCurrentBlock[1] >= 0 && coordinatesOfCurrentBlock[1] <= 9) {
                arrayOfIndexCoordinatesThatAreInsideTheGrid.Add(coordinatesOfCurrentBlock);
            }
        }
        // Each pass anchors on the first remaining coordinate and removes it at the end. The loop
        // stops with one left because that last coordinate was already taken in by any neighbor
        // anchored before it.
        while (arrayOfIndexCoordinatesThatAreInsideTheGrid.Count > 1) {
            int x = arrayOfIndexCoordinatesThatAreInsideTheGrid[0][0];
            int y = arrayOfIndexCoordinatesThatAreInsideTheGrid[0][1];
            // The four orthogonal neighbors; off-grid values such as -1 or 10 simply match nothing
            // in the list.
            int[][] ArrayOfMatchingCoordinates = { new int[] { x + 1, y }, new int[] { x - 1, y }, new int[] { x, y + 1 }, new int[] { x, y - 1 } };
            List<int[]> coordinatesOfAnyAdjacentBlock = new List<int[]>();
            for (int i = 0; i < ArrayOfMatchingCoordinates.Length; i++) {
                for (int j = 0; j < arrayOfIndexCoordinatesThatAreInsideTheGrid.Count; j++) {
                    // Neighbors are matched only against coordinates not yet removed, so each
                    // touching pair lands in the group of whichever of the two was listed first.
                    if (Enumerable.SequenceEqual(ArrayOfMatchingCoordinates[i], arrayOfIndexCoordinatesThatAreInsideTheGrid[j])) {
                        coordinatesOfAnyAdjacentBlock.Add(ArrayOfMatchingCoordinates[i]);
                    }
                }
            }
            // One slot for the anchor plus one per matched neighbor; an anchor at (3,4) with
            // same-colored blocks at (4,4) and (3,5) gives a three-slot array.
            GameObject[] blockGroup = new GameObject[coordinatesOfAnyAdjacentBlock.Count + 1];
            for (int k = 0; k < sameColoredBlocks.Length; k++) {
                if (sameColoredBlocks[k].GetComponent<Block>().GetRow() == x && sameColoredBlocks[k].GetComponent<Block>().GetColumn() == y) {
                    blockGroup[0] = sameColoredBlocks[k];
                }
            }
            int z = 1;
            for (int i = 0; i < coordinatesOfAnyAdjacentBlock.Count; i++) {
                int xx = coordinatesOfAnyAdjacentBlock[i][0];
                int yy = coordinatesOfAnyAdjacentBlock[i][1];
                for (int j = 0; j < sameColoredBlocks.Length; j++) {
                    // The z bound keeps writes inside the array if more blocks report a matched
                    // coordinate than slots were counted.
                    if (sameColoredBlocks[j].GetComponent<Block>().GetRow() == xx && sameColoredBlocks[j].GetComponent<Block>().GetColumn() == yy && z < blockGroup.Length) {
                        blockGroup[z] = sameColoredBlocks[j];
                        z++;
                    }
                }
            }
            // An anchor with no neighbor produces no group, so isolated blocks are absent from the
            // result.
            if (coordinatesOfAnyAdjacentBlock.Count > 0) {
                allGroups.Add(blockGroup);
            }
            arrayOfIndexCoordinatesThatAreInsideTheGrid.RemoveAt(0);
        }
        // Flattening lets the next scan spot blocks that sit in more than one star-shaped group.
        List<GameObject> allGroupedGameObjects = new List<GameObject>();
        foreach (GameObject[] group in allGroups) {
            for (int i = 0; i < group.Length; i++) {
                allGroupedGameObjects.Add(group[i]);
            }
        }
        List<GameObject> listOfRepeatedBlocks = new List<GameObject>();
        // Pairwise scan records each block seen at least twice, once each. For blocks A(0,0),
        // B(0,1), C(0,2) the groups are [A,B] and [B,C], so B is recorded.
        for (int i = 0; i < allGroupedGameObjects.Count - 1; i++) {
            for (int j = i + 1; j < allGroupedGameObjects.Count; j++) {
                if (allGroupedGameObjects[i] == allGroupedGameObjects[j] && !listOfRepeatedBlocks.Contains(allGroupedGameObjects[i])) {
                    listOfRepeatedBlocks.Add(allGroupedGameObjects[i]);
                }
            }
        }
        // Every group holding the repeated block is replaced by one group of their combined
        // members with that block kept once, so [A,B] and [B,C] become [A,C,B]. A merged group can
        // be merged again by a later repeated block, so chains of touching groups end up together.
        for (int i = 0; i < listOfRepeatedBlocks.Count; i++) {
            List<GameObject[]> allgroupsContainingRepeatedGameObject = new List<GameObject[]>();
            foreach (GameObject[] group in allGroups) {
                if (group.Contains(listOfRepeatedBlocks[i])) {
                    allgroupsContainingRepeatedGameObject.Add(group);
                }
            }
            List<GameObject> allGameObjectsInAllGroupsContainingRepeatedGameObject = new List<GameObject>();
            foreach (GameObject[] group in allgroupsContainingRepeatedGameObject) {
                for (int j = 0; j < group.Length; j++) {
                    allGameObjectsInAllGroupsContainingRepeatedGameObject.Add(group[j]);
                }
            }
            ModifyThisListToIncludeOnlyUniqueGameObjects(allGameObjectsInAllGroupsContainingRepeatedGameObject, listOfRepeatedBlocks[i]);
            for (int j = 0; j < allgroupsContainingRepeatedGameObject.Count; j++) {
                // Remove compares arrays by reference, so exactly the collected groups are dropped
                // before the merged one is added.
                allGroups.Remove(allgroupsContainingRepeatedGameObject[j]);
            }
            allGroups.Add(ConvertThisListToGameObjectArray(allGameObjectsInAllGroupsContainingRepeatedGameObject));
        }
        return allGroups;
    }

    /// <summary>
    /// Removes every copy of the given block and appends one, leaving it once at the end; other
    /// entries keep their order.
    /// </summary>
    void ModifyThisListToIncludeOnlyUniqueGameObjects(List<GameObject> listToBeModified, GameObject repeatedBlock) {
        listToBeModified.RemoveAll(GameObject => GameObject == repeatedBlock);
        listToBeModified.Add(repeatedBlock);
    }

    /// <summary>
    /// Copies the list into a new array of the same length and order.
    /// </summary>
    GameObject[] ConvertThisListToGameObjectArray(List<GameObject> listToBeConverted) {
        GameObject[] ArrayOfGameObjects = new GameObject[listToBeConverted.Count];
        for (int i = 0; i < listToBeConverted.Count; i++) {
            ArrayOfGameObjects[i] = listToBeConverted[i];
        }
        return ArrayOfGameObjects;
    }
}
