/*
 * Each frame, gives every block tagged with one of the six colors a row from 0 to 9 by cutting its
 * world y position into one-unit bands from -5 to 5, and row -1 anywhere outside. Box obstacles
 * are not updated here. IconController and GameController read these rows, and -1 keeps a block
 * out of grouping.
 */
using System.Linq;
using UnityEngine;

public class MovementController : MonoBehaviour {

    // Update is called once per frame
    void Update() {
        RowUpdater();
    }

    void RowUpdater() {
        GameObject[] allBlocks = (GameObject.FindGameObjectsWithTag("BlueBlock").Concat(GameObject.FindGameObjectsWithTag("GreenBlock")).Concat(GameObject.FindGameObjectsWithTag("PinkBlock")).Concat(GameObject.FindGameObjectsWithTag("PurpleBlock")).Concat(GameObject.FindGameObjectsWithTag("RedBlock")).Concat(GameObject.FindGameObjectsWithTag("YellowBlock"))).ToArray();
        for (int i = 0; i < allBlocks.Length; i++) {
            float yPositionOfTheObject = allBlocks[i].transform.position.y;
            // Row 0 includes both ends, -5 and -4, while every other band includes only its top.
            // So y = -4 gives row 0, y = 2.5 gives row 7, and y = 5.2 gives -1.
            if(yPositionOfTheObject <= -4f && yPositionOfTheObject >= -5f) {
                allBlocks[i].GetComponent<Block>().SetRow(0);
            }else if (yPositionOfTheObject <= -3f && yPositionOfTheObject > -4f) {
                allBlocks[i].GetComponent<Block>().SetRow(1);
            } else if (yPositionOfTheObject <= -2f && yPositionOfTheObject > -3f) {
                allBlocks[i].GetComponent<Block>().SetRow(2);
            } else if (yPositionOfTheObject <= -1f && yPositionOfTheObject > -2f) {
                allBlocks[i].GetComponent<Block>().SetRow(3);
            } else if (yPositionOfTheObject <= 0f && yPositionOfTheObject > -1f) {
                allBlocks[i].GetComponent<Block>().SetRow(4);
            } else if (yPositionOfTheObject <= 1f && yPositionOfTheObject > 0f) {
                allBlocks[i].GetComponent<Block>().SetRow(5);
            } else if (yPositionOfTheObject <= 2f && yPositionOfTheObject > 1f) {
                allBlocks[i].GetComponent<Block>().SetRow(6);
            } else if (yPositionOfTheObject <= 3f && yPositionOfTheObject > 2f) {
                allBlocks[i].GetComponent<Block>().SetRow(7);
            } else if (yPositionOfTheObject <= 4f && yPositionOfTheObject > 3f) {
                allBlocks[i].GetComponent<Block>().SetRow(8);
            } else if (yPositionOfTheObject <= 5f && yPositionOfTheObject > 4f) {
                allBlocks[i].GetComponent<Block>().SetRow(9);
            }else {      
                allBlocks[i].GetComponent<Block>().SetRow(-1);
            }
        }
    }
}
