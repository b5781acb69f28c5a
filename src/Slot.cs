/*
 * Reacts to objects tagged Block entering this slot's trigger. After 0.3 seconds it sets the
 * block's glow sprite if the block sits on the slot, meaning the same x and within 0.1 in y, and
 * the normal sprite otherwise. Half a second later it asks the board manager whether every slot is
 * filled, and if so ends the stage.
 */
using UnityEngine;
using System.Collections;

public class Slot : MonoBehaviour
{

    private void OnTriggerEnter2D(Collider2D other)
    {

        if (other.gameObject.tag == "Block")
        {
            StartCoroutine(checkSlotIsFilled(other.gameObject));
        }
    }

    /// <summary>
    /// Método que verifica se todos os slots estão complementados.
    /// </summary>
    private void checkAllSlotsAreFilled()
    {
        if (GameManager.instance.getBoardManager().checkAllSlotsAreFilled())
        {
            GameManager.instance.getBoardManager().endStage();
        }
    }

    /// <summary>
    /// Método que define que existe um bloco nesse slot.
    /// </summary>
    private IEnumerator checkSlotIsFilled(GameObject block)
    {
        yield return new WaitForSeconds(.3f);

        if (transform.position.x == block.transform.position.x
        && transform.position.y - block.transform.position.y >= -0.1f
        && transform.position.y - block.transform.position.y <= 0.1f)
        {
            GameManager.instance.getBoardManager().playBlockOnSlot();
            block.GetComponent<Block>().setBlockSprite(Constants.BLOCK_GLOW_STATE);
        }
        else
        {
            block.GetComponent<Block>().setBlockSprite(Constants.BLOCK_NORMAL_STATE);
        }

        // Invoke finds the method by its name string, so renaming checkAllSlotsAreFilled breaks
        // this call without a compile error.
        Invoke("checkAllSlotsAreFilled", 0.5f);
    }
}
