using System.Collections;
using UnityEngine;

/// <summary>
/// Base for objects that move one grid cell at a time with a blocking check and a smooth slide.
/// </summary>
public abstract class MovingObject : MonoBehaviour {
	public float moveTime = 0.1f;			
	public LayerMask blockingLayer;			

	private BoxCollider2D boxCollider;  
	protected Rigidbody2D rb2D;   
	protected float inverseMoveTime;       
	public bool moving;


	protected Animator animator;

	protected CameraShake cameraShake;
	
	
	protected virtual void Start ()
	{
		boxCollider = GetComponent <BoxCollider2D> ();
		rb2D = GetComponent <Rigidbody2D> ();
		// Stored once so each frame's step uses a multiply instead of a divide.
		inverseMoveTime = 1f / moveTime;
		animator = GetComponent <Animator> ();
		cameraShake = GameObject.Find("Main Camera").GetComponent<CameraShake>();
	}
	
	/// <summary>
	/// Returns true and starts sliding only when the cell path is free; hit is filled in either
	/// way.
	/// </summary>
	public bool Move (int xDir, int yDir, out RaycastHit2D hit)
	{
		Vector2 start = transform.position;
		// Calculate end position based on the direction parameters passed in
		var end = start + new Vector2 (xDir, yDir);
		
		// Disable the boxCollider so that linecast doesn't hit this object's own collider.
		boxCollider.enabled = false;
		
		// Cast a line from start point to end point checking collision on blockingLayer.
		hit = Physics2D.Linecast (start, end, blockingLayer);
		// Re-enabled right after the cast so other movers still collide with this object.
		boxCollider.enabled = true;
		
		if(hit.transform == null){
			// If nothing was hit, start SmoothMovement co-routine passing in the Vector2 end as destination
			StartCoroutine (SmoothMovement (end));
			// Return true to say that Move was successful
			return true;
		}
		// If something was hit, return false, Move was unsuccesful.
		return false;
	}

	/// <summary>
	/// Slides to end and runs Player and Block side effects; moving stays true until the slide and
	/// its checks finish.
	/// </summary>
	protected IEnumerator SmoothMovement (Vector3 end)
	{
		// Raises the frame rate during the slide; set back to FPS_IDLE at the end.
		Application.targetFrameRate = Constants.FPS_ANIMATION;
		moving = true;
		
		// Square magnitude is used instead of magnitude because it's computationally cheaper.
		var sqrRemainingDistance = (transform.position - end).sqrMagnitude;
		
		// Delay before the slide begins, so moving is already true during the wait.
		yield return new WaitForSeconds(0.2f);
		
		// Exact type checks: a subclass of Player or Block would not get these effects.
		if (GetType() == typeof(Player)){
			// Move animation for Stono
			animator.SetTrigger("stonoWalk");
			GameManager.instance.getBoardManager ().playStopStonoWalk(true);
			GameManager.instance.getBoardManager().increaseMoves();
			GameManager.instance.getBoardManager().decreaseScore(Constants.NORMAL_MOVE_SCORE);
		}

		if (GetType() == typeof(Block)){
			GameManager.instance.getBoardManager().playStopOnBlockMove(true);
			((Block) this).dustParticles.Play();

			// Tag Playtesting GameMode change block color
			if (GameManager.instance.getBoardManager().getGameMode() == Constants.GAME_MODE_RGB){
				((Block) this).setBlockSpriteRGB(Constants.BLOCK_NORMAL_STATE);
			}
			// This turns the block off before the animation begins, wait until the animation is completed
			else if ((((Block) this).counter > 0)){
				((Block) this).setBlockSprite(Constants.BLOCK_NORMAL_STATE);
			}
		}
		
		// Runs until the remaining distance is effectively zero; MovePosition applies on the
		// physics step, so each pass reads the updated transform.
		while (sqrRemainingDistance > float.Epsilon){
			var newPosition = Vector3.MoveTowards(rb2D.position, end, inverseMoveTime * Time.deltaTime);
			rb2D.MovePosition (newPosition);
			sqrRemainingDistance = (transform.position - end).sqrMagnitude;
			yield return null;
		}
		
		if (GetType() == typeof(Player)){
			// Turns off stopStonoWalk BEFORE stono perform the stop walk animation
			GameManager.instance.getBoardManager().playStopStonoWalk(false);
		}
		
		if (GetType() == typeof(Block)){
			GameManager.instance.getBoardManager().playStopOnBlockMove(false);
			((Block) this).dustParticles.Stop();
			
			// A block that lands in a hole turns the hole's collider back on and plays the fall
			// animation instead of the stop shake.
			if (((Block) this).hole == null){
				GameManager.instance.getBoardManager().playOnBlockStop();
				cameraShake.blockShake();
			}
			else{
				((Block) this).hole.GetComponent<BoxCollider2D>().enabled = true;
				((Block) this).GetComponent<Animation>().Play("block-in-the-hole");
			}
		}
		
		if (GetType() == typeof(Block) && GameManager.instance.getBoardManager().getGameMode() == Constants.GAME_MODE_TAG){
			GameManager.instance.getBoardManager().checkEndGameHighlightGameMode();
		}

		// In RGB mode, a block next to an outer wall glows on a colour match or turns off
		// otherwise; the end-game check runs after every block move.
		if (GetType() == typeof(Block) && GameManager.instance.getBoardManager().getGameMode() == Constants.GAME_MODE_RGB){
			// Crazy concatenation mumbo jumbo
			if (GameManager.instance.getBoardManager().checkBlockIsCloseToOuterWall((Block)this)){
				if (GameManager.instance.getBoardManager().checkBlockColorMatchesOuterWall((Block) this)){
					((Block) this).setBlockSpriteRGB(Constants.BLOCK_GLOW_STATE);
				}
				else{
					GameManager.instance.getBoardManager().playWrongBlock();
					((Block) this).setBlockSpriteRGB(Constants.BLOCK_OFF_STATE);
				}
			}
			GameManager.instance.getBoardManager().checkEndGameRGBGameMode();
		}
		
		
		// After the movement ended, moving will be set to false and the call to update frames thing will return to IDLE.
		moving = false;
		Application.targetFrameRate = Constants.FPS_IDLE;
	}
	
	/// <summary>
	/// T picks what component on a blocked cell gets OnCantMove; a hit without T does nothing.
	/// </summary>
	protected virtual void AttemptMove <T>(int xDir, int yDir)
		where T : Component
	{
		RaycastHit2D hit;
		
		// Set canMove to true if Move was successful, false if failed.
		var canMove = Move (xDir, yDir, out hit);
		// With nothing hit the move already started, so there is nothing more to handle.
		if(hit.transform == null){
			return;
		}
		var hitComponent = hit.transform.GetComponent<T>();
		// Check if nothing was hit by linecast and if moving was true.
		if (!canMove && hitComponent != null){
			// Call the OnCantMove function
			OnCantMove (hitComponent);
		}
	}
	
	protected abstract void OnCantMove <T> (T component)
		where T : Component;
}
