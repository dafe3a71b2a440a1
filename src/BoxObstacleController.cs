/*
 * Gives a box obstacle two hits of health, lost when blocks beside it blast. Block delivers the
 * blasted cells through SetAllCoordinatesOfBlastableBlocks, and the next Update compares them with
 * the four cells orthogonally next to the obstacle's own row and column. The first hit swaps the
 * sprite and the second destroys the obstacle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoxObstacleController : MonoBehaviour
{

    public Sprite image;
    public AudioSource[] sounds;

    private int health = 2;
    private bool doItForOnce;
    private List<int[]> allCoordinatesOfBlastableBlocks; 

    // Start is called before the first frame update
    void Start()
    {
        allCoordinatesOfBlastableBlocks = new List<int[]>();
    }

    // Update is called once per frame
    void Update()
    {
        // The flag makes each delivered list count once, on the first Update after delivery.
        if (doItForOnce)
        {
            UpdateHealth(allCoordinatesOfBlastableBlocks);
            doItForOnce = false;
        }
    }

    void OnMouseDown()
    {
        sounds[1].Play(); 
    }

    /// <summary>
    /// Example: an obstacle at row 3, column 5 checks [4, 5], [2, 5], [3, 6] and [3, 4]; an
    /// off-grid cell such as row -1 never matches. At health 2, at most one hit counts per blast.
    /// </summary>
    private void UpdateHealth(List<int[]> allCoordinatesOfBlastableBlocks)
    {
        int row = GetComponent<Block>().GetRow();
        int column = GetComponent<Block>().GetColumn();

        List<int[]> allNeighborCoordinates = new List<int[]>
        {
            new int[] { row+1, column },
            new int[] { row-1, column },
            new int[] { row, column+1 },
            new int[] { row, column-1 },
        };

        for (int i = 0; i < allNeighborCoordinates.Count; i++)
        {
            for (int j = 0; j < allCoordinatesOfBlastableBlocks.Count; j++)
            {
                if (allNeighborCoordinates[i].SequenceEqual(allCoordinatesOfBlastableBlocks[j]))
                {
                    if (health == 2)
                    {
                        sounds[0].Play();
                        health--;
                        GetComponent<SpriteRenderer>().sprite = image;

                        i = allNeighborCoordinates.Count - 1;//<- we dont need to check can condition of other enclosing adjacent elements (meaning enclosing another element)
                        break;
                    }
                    else if (health == 1)
                    {
                        GameObject.Find("DestroyBlockSound").GetComponent<AudioSource>().Play();
                        Destroy(gameObject);
                    }
                }
            }
        }
    }

    public void SetAllCoordinatesOfBlastableBlocks(List<int[]> allCoordinatesOfBlastableBlocks)
    {
        this.allCoordinatesOfBlastableBlocks.Clear();
        this.allCoordinatesOfBlastableBlocks.AddRange(allCoordinatesOfBlastableBlocks);

        doItForOnce = true;
    }

    public void SetHealth(int newHealth)
    {
        health = newHealth;
    }
}
