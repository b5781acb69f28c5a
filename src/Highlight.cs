/*
 * Destroys itself when a Block-tagged collider enters, telling the board manager a block was
 * played.
 */
using UnityEngine;

public class Highlight : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Block")
        {
            GameManager.instance.getBoardManager().playBlockOnSlot();
            Destroy(gameObject);
        }
    }
}
