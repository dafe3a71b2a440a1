/*
 * Handles one coloured block on a 10 by 10 grid. In Start it turns its world position into a row
 * and column. On a click it asks the IconController on the _Scripts object to group the blocks
 * that share the clicked colour. If the clicked block is in one of those groups, it tells every
 * box obstacle which cells are blasting, asks BlockSpawner to refill each column with as many
 * blocks as it loses, plays the blast sound and destroys the group.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A grid cell that sets its row and column from its world position once, in Start; as blocks
/// fall, MovementController keeps their rows up to date.
/// </summary>
public class Block : MonoBehaviour
{

    /// <summary>
    /// Row 0 is the bottom band and 9 the top, and -1 marks a y outside -5..5. Column 0 is the
    /// left, and -1 marks an x that falls between column centres.
    /// </summary>
    private int row;
    private int column;

    // Start is called before the first frame update
    void Start()
    {
        // Box obstacles carry this component too, which is how BlockSpawner and
        // BoxObstacleController get an obstacle's row and column.
        RowSetter();
        ColumnSetter();
    }

    /// <summary>
    /// Each colour case runs the same two steps on the groups built from the blocks that share the
    /// clicked tag. Any other tag, such as BoxObstacle, reaches default and does nothing here.
    /// </summary>
    void OnMouseDown()
    {
        switch (gameObject.tag)
        {
            case "BlueBlock":
                // The obstacle step runs only while at least one BoxObstacle-tagged object exists,
                // and it runs before the group is destroyed and refilled.
                if (GameObject.FindGameObjectsWithTag("BoxObstacle").Length != 0)
                    SendAllCoordinatesOfBlastableBlocks(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                DestroyThisBlockGroupAndSpawnNewOnesFromAbove(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                break;
            case "GreenBlock":
                if (GameObject.FindGameObjectsWithTag("BoxObstacle").Length != 0)
                    SendAllCoordinatesOfBlastableBlocks(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                DestroyThisBlockGroupAndSpawnNewOnesFromAbove(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                break;
            case "PinkBlock":
                if (GameObject.FindGameObjectsWithTag("BoxObstacle").Length != 0)
                    SendAllCoordinatesOfBlastableBlocks(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                DestroyThisBlockGroupAndSpawnNewOnesFromAbove(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                break;
            case "PurpleBlock":
                if (GameObject.FindGameObjectsWithTag("BoxObstacle").Length != 0)
                    SendAllCoordinatesOfBlastableBlocks(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                DestroyThisBlockGroupAndSpawnNewOnesFromAbove(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                break;
            case "RedBlock":
                if (GameObject.FindGameObjectsWithTag("BoxObstacle").Length != 0)
                    SendAllCoordinatesOfBlastableBlocks(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                DestroyThisBlockGroupAndSpawnNewOnesFromAbove(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                break;
            case "YellowBlock":
                if (GameObject.FindGameObjectsWithTag("BoxObstacle").Length != 0)
                    SendAllCoordinatesOfBlastableBlocks(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                DestroyThisBlockGroupAndSpawnNewOnesFromAbove(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag(gameObject.tag)));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Maps y to a row in unit bands: row n covers (n - 5, n - 4], and row 0 also takes y = -5
    /// exactly. For example, y = -4.5 gives row 0, y = 0.5 gives row 5, and y = 5.5, the spawn
    /// height used by BlockSpawner, gives -1. It is public, so it can be called again after a block
    /// moves.
    /// </summary>
    public void RowSetter()
    {
        var y = transform.position.y;

        switch (y)
        {
            case var height when y >= -5.0 && y <= -4.0:
                SetRow(0);
                break;
            case var height when y > -4.0 && y <= -3.0:
                SetRow(1);
                break;
            case var height when y > -3.0 && y <= -2.0:
                SetRow(2);
                break;
            case var height when y > -2.0 && y <= -1.0:
                SetRow(3);
                break;
            case var height when y > -1.0 && y <= 0:
                SetRow(4);
                break;
            case var height when y > 0 && y <= 1.0:
                SetRow(5);
                break;
            case var height when y > 1.0 && y <= 2.0:
                SetRow(6);
                break;
            case var height when y > 2.0 && y <= 3.0:
                SetRow(7);
                break;
            case var height when y > 3.0 && y <= 4.0:
                SetRow(8);
                break;
            case var height when y > 4.0 && y <= 5.0:
                SetRow(9);
                break;
            default:
                SetRow(-1);
                break;
        }
    }

    /// <summary>
    /// Accepts x only within 0.1 of a column centre from -4.5 to 4.5. For example, x = 1.5 gives
    /// column 6 and x = -4.5 gives column 0, while x = 1.0 lies between bands and gives -1.
    /// </summary>
    void ColumnSetter()
    {
        var x = transform.position.x;

        switch (x)
        {
            case var width when x >= -4.6f && x <= -4.4f:
                SetColumn(0);
                break;
            case var width when x >= -3.6f && x <= -3.4f:
                SetColumn(1);
                break;
            case var width when x >= -2.6f && x <= -2.4f:
                SetColumn(2);
                break;
            case var width when x >= -1.6f && x <= -1.4f:
                SetColumn(3);
                break;
            case var width when x >= -0.6f && x <= -0.4f:
                SetColumn(4);
                break;
            case var width when x >= 0.4f && x <= 0.6f:
                SetColumn(5);
                break;
            case var width when x >= 1.4f && x <= 1.6f:
                SetColumn(6);
                break;
            case var width when x >= 2.4f && x <= 2.6f:
                SetColumn(7);
                break;
            case var width when x >= 3.4f && x <= 3.6f:
                SetColumn(8);
                break;
            case var width when x >= 4.4f && x <= 4.6f:
                SetColumn(9);
                break;
            default:
                SetColumn(-1);
                break;
        }
    }

    /// <summary>
    /// Finds the first group holding this block and turns its blocks' columns into [column, count]
    /// pairs for BlockSpawner.SpawnBlock. If no group holds the block, only this block's own
    /// AudioSource plays, and nothing is destroyed or spawned.
    /// </summary>
    private void DestroyThisBlockGroupAndSpawnNewOnesFromAbove(List<GameObject[]> allGroupedBlocks)
    {
        List<int[]> columnAndRepetitionHolder = new List<int[]>();
        bool IsThisBlockBelongsToAGroup = false;

        foreach (GameObject[] blockGroup in allGroupedBlocks)
        {
            if (blockGroup.Contains(gameObject))
            {
                IsThisBlockBelongsToAGroup = true;
                List<int> allColumnsOfOneColorGroup = new List<int>();

                for (int i = 0; i < blockGroup.Length; i++)
                {
                    allColumnsOfOneColorGroup.Add(blockGroup[i].GetComponent<Block>().GetColumn());
                }

                // Each pass counts the entries equal to the first one, records that pair and
                // removes all of them, so the list shrinks on every pass and the pairs come out in
                // first-seen order. Example: columns [3, 3, 4, 3] give [3, 3] and then [4, 1].
                while (allColumnsOfOneColorGroup.Count > 0)
                {
                    int repetition = 0;
                    for (int i = 0; i < allColumnsOfOneColorGroup.Count; i++)
                    {
                        if (allColumnsOfOneColorGroup[0] == allColumnsOfOneColorGroup[i])
                        {
                            repetition++;
                        }
                    }
                    columnAndRepetitionHolder.Add(new int[] { allColumnsOfOneColorGroup[0], repetition });
                    int firstElementOfColumnHolder = allColumnsOfOneColorGroup[0];
                    allColumnsOfOneColorGroup.RemoveAll(column => column == firstElementOfColumnHolder);
                }

                // SpawnBlock removes pairs from this list until it is empty, and the new blocks
                // are created before the old group is destroyed.
                GameObject.Find("_Scripts").GetComponent<BlockSpawner>().SpawnBlock(columnAndRepetitionHolder);              
                GameObject.Find("BlockBlastSound").GetComponent<AudioSource>().Play();
                BlockGroupDestroyer(blockGroup);

                // Only the first group that contains this block is handled.
                break;
            }
        }

        if (!IsThisBlockBelongsToAGroup) 
        {
            gameObject.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Destroys every object in the group, the clicked block included.
    /// </summary>
    private void BlockGroupDestroyer(GameObject[] blockGroupToBeDestroyed)
    {
        for (int i = 0; i < blockGroupToBeDestroyed.Length; i++)
        {
            Destroy(blockGroupToBeDestroyed[i]);
        }
    }

    /// <summary>
    /// Collects [row, column] for each block in the clicked block's group and hands the same list
    /// to every BoxObstacle-tagged object. Each obstacle copies the list and checks it on its next
    /// Update. If no group holds this block, the list is empty and no obstacle takes damage.
    /// </summary>
    private void SendAllCoordinatesOfBlastableBlocks(List<GameObject[]> allGroupedBlocks)
    {
        List<int[]> allRowAndColumnsOfTwoOrMoreGroupedBlocks = new List<int[]>();

        foreach (GameObject[] blockGroup in allGroupedBlocks)
        {
            if (blockGroup.Contains(gameObject))
            {
                for (int i = 0; i < blockGroup.Length; i++)
                {
                    allRowAndColumnsOfTwoOrMoreGroupedBlocks.Add(new int[] {blockGroup[i].GetComponent<Block>().GetRow(), blockGroup[i].GetComponent<Block>().GetColumn()});
                }
                break;
            }
        }

        GameObject[] boxObstacles = GameObject.FindGameObjectsWithTag("BoxObstacle");
        foreach (GameObject boxObstacle in boxObstacles)
        {
            boxObstacle.GetComponent<BoxObstacleController>().SetAllCoordinatesOfBlastableBlocks(allRowAndColumnsOfTwoOrMoreGroupedBlocks);
        }
    }

    public int GetRow()
    {
        return row;
    }

    public void SetRow(int row)
    {
        this.row = row;
    }

    public int GetColumn()
    {
        return column;
    }

    public void SetColumn(int column)
    {
        this.column = column;
    }
}
