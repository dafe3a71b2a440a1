/*
 * Runs one scene's game loop. At start it may remove some colored blocks, and in the GameScreen
 * scene it schedules a switch to GameOverScreen after 120 seconds. Every frame it has the
 * IconController on the "_Scripts" object regroup each of the six block colors and refresh their
 * sprites. In GameScreen it also loads WinScreen as soon as no BoxObstacle-tagged object is left.
 * Both scene exits first pass the three audio objects to DontDestroyOnLoad so they survive the
 * load.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

    // Start is called before the first frame update
    void Start() {
        GameOptimizer();
        if(SceneManager.GetActiveScene().name=="GameScreen") {
            // Invoke finds the method by its string name, so renaming RedirectToGameOverScreen
            // means changing this string too. The 120 seconds count from this Start call.
            Invoke("RedirectToGameOverScreen", 120f);
        }
    }

    // Update is called once per frame
    void Update() {
        IconUpdater();
        if(SceneManager.GetActiveScene().name=="GameScreen") {
            CheckWinCondition();
        }
    }

    void IconUpdater() {
        // Each line groups one color with CreateBlockGroups and feeds the result straight to
        // IconUpdater. Groups are rebuilt from scratch every frame, so sprites follow the blocks'
        // current rows and columns.
        GameObject.Find("_Scripts").GetComponent<IconController>().IconUpdater(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag("BlueBlock")));
        GameObject.Find("_Scripts").GetComponent<IconController>().IconUpdater(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag("GreenBlock")));
        GameObject.Find("_Scripts").GetComponent<IconController>().IconUpdater(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag("PinkBlock")));
        GameObject.Find("_Scripts").GetComponent<IconController>().IconUpdater(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag("PurpleBlock")));
        GameObject.Find("_Scripts").GetComponent<IconController>().IconUpdater(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag("RedBlock")));
        GameObject.Find("_Scripts").GetComponent<IconController>().IconUpdater(GameObject.Find("_Scripts").GetComponent<IconController>().CreateBlockGroups(GameObject.FindGameObjectsWithTag("YellowBlock")));
    }

    /// <summary>
    /// Counts, across colored blocks and box obstacles, how many have a row other than -1 and how
    /// many have a column other than -1. Only when exactly 100 have a row and more than 100 have a
    /// column does it destroy colored blocks (box obstacles are not in that loop) whose y is 5.1 or
    /// more. By MovementController's bands such blocks sit at row -1.
    /// </summary>
    void GameOptimizer() {
        GameObject[] blocks = (GameObject.FindGameObjectsWithTag("BlueBlock").Concat(GameObject.FindGameObjectsWithTag("GreenBlock")).Concat(GameObject.FindGameObjectsWithTag("PinkBlock")).Concat(GameObject.FindGameObjectsWithTag("PurpleBlock")).Concat(GameObject.FindGameObjectsWithTag("RedBlock")).Concat(GameObject.FindGameObjectsWithTag("YellowBlock"))).ToArray();
        GameObject[] boxObsacles = GameObject.FindGameObjectsWithTag("BoxObstacle");
        GameObject[] allBlocks = (blocks.Concat(boxObsacles)).ToArray();
        List<int> sumOfAllValidRows = new List<int>();
        List<int> sumOfAllValidColumns = new List<int>();
        for (int i = 0; i < allBlocks.Length; i++) {
            if(allBlocks[i].GetComponent<Block>().GetRow() != -1) {
                sumOfAllValidRows.Add(allBlocks[i].GetComponent<Block>().GetRow());
            }
            if(allBlocks[i].GetComponent<Block>().GetColumn() != -1) {
                sumOfAllValidColumns.Add(allBlocks[i].GetComponent<Block>().GetColumn());
            }
        }
        if(sumOfAllValidRows.Count==100 && sumOfAllValidColumns.Count>100) {
            for (int i = 0; i < blocks.Length; i++) {
                if(blocks[i].GetComponent<Transform>().transform.position.y>=5.1f) {
                    Destroy(blocks[i]);
                }
            }
        }
    }

    void CheckWinCondition() {
        if(GameObject.FindGameObjectsWithTag("BoxObstacle").Length==0) {
            // These objects, including the GameMusic AudioSource holder, are kept alive into
            // WinScreen. The timeout path below keeps the same three.
            DontDestroyOnLoad(GameObject.Find("GameMusic"));
            DontDestroyOnLoad(GameObject.Find("BlockBlastSound"));
            DontDestroyOnLoad(GameObject.Find("DestroyBlockSound"));
            SceneManager.LoadScene("WinScreen");
        }
    }

    void RedirectToGameOverScreen() {
        DontDestroyOnLoad(GameObject.Find("GameMusic"));
        DontDestroyOnLoad(GameObject.Find("BlockBlastSound"));
        DontDestroyOnLoad(GameObject.Find("DestroyBlockSound"));
        SceneManager.LoadScene("GameOverScreen");
    }
}
