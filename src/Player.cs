/*
 * Moves the player piece on a grid board. Each frame it reads one touch and turns a swipe into a
 * one-tile move or kick, and a tap into a walk to the tapped tile. For a walk it copies the board,
 * keeping only blocks, walls and holes. It then runs a depth-first search that stamps each cell
 * with the fewest moves found and keeps the best direction sequence. A coroutine pops that
 * sequence and slides the rigidbody one tile per direction, charging moves and score on the board
 * manager, while the moving flag blocks new input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MovingObject
{
    public float restartLevelDelay = 1f;            //Delay time in seconds to restart level.
    /// <summary>
    /// Step size passed to AttemptMove for a swipe; its sign follows the swipe direction.
    /// </summary>
    public int movementUnity = 1;

    public GameObject pointPrefab;
    private GameObject pointInstance;

    /// <summary>
    /// Current facing, one of the Constants direction values; it drives the animator, the cell
    /// getKickPosition returns and the direction given to kickBlock.
    /// </summary>
    private int direction = 1;

    Touch touch;
    Vector3 postionTouch;
    /// <summary>
    /// A negative x means no touch is being tracked, so a TouchPhase.Ended is ignored until a Began
    /// sets the origin.
    /// </summary>
    private Vector2 touchOrigin = -Vector2.one;		//Used to store location of screen touch origin for mobile controls.
    /// <summary>
    /// Set when a touch begins, so a drag that leaves the touch band can still finish.
    /// </summary>
    private bool dragging;

    /// <summary>
    /// Move count of the shortest path found so far, counted from INIT_MOVE; it stays at
    /// MAX_SOLUTION when no path is found.
    /// </summary>
    private int bestSolution;
    /// <summary>
    /// stack holds the directions of the path being explored; solutionStack holds a copy of the
    /// best complete path, with the first step on top.
    /// </summary>
    private Stack<int> stack;
    private Stack<int> solutionStack;
    /// <summary>
    /// Count written into the player's own cell; being non-zero, it keeps the start from looking
    /// like an unvisited cell to isMoveOk.
    /// </summary>
    private int INIT_MOVE = 10;
    /// <summary>
    /// Means no path found, and also acts as the first pruning bound in findPath.
    /// </summary>
    private int MAX_SOLUTION = 999;

    //Start overrides the Start function of MovingObject
    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Walks the stored path. After a short pause and the sound effect, it pops one direction per
    /// tile, sets the animator, charges one move and NORMAL_MOVE_SCORE, then moves the rigidbody
    /// each frame until that tile is reached. Afterward it removes the target marker, and then
    /// either turns to the tip direction and kicks, or faces an adjacent block and frees input.
    /// </summary>
    private IEnumerator moveToTarget(bool moveFromTip)
    {
        // The frame rate is raised for the walk; this method lowers it back only in the non-tip
        // branch.
        Application.targetFrameRate = Constants.FPS_ANIMATION;
        yield return new WaitForSeconds(.2f);

        GameManager.instance.getBoardManager().playPointAndClickEffect();
        GameManager.instance.getBoardManager().playStopStonoWalk(true);

        while (solutionStack.Count > 0)
        {

            direction = solutionStack.Pop();

            // The target tile is taken from the current transform, so each step starts from
            // wherever the previous step ended.
            Vector3 end = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            Vector2 sum = UnityConverter.getDirectionSum(direction);
            end += new Vector3(sum.x, sum.y, 0);

            animator.SetFloat("direction", direction);
            animator.SetTrigger("stonoWalk");
            GameManager.instance.getBoardManager().increaseMoves();
            GameManager.instance.getBoardManager().decreaseScore(Constants.NORMAL_MOVE_SCORE);

            float sqrRemainingDistance = (transform.position - end).sqrMagnitude;

            // MoveTowards does not overshoot, so the loop ends on the frame the body lands on end.
            while (sqrRemainingDistance > float.Epsilon)
            {
                // Each frame moves at most inverseMoveTime times deltaTime world units.
                Vector3 newPostion = Vector3.MoveTowards(rb2D.position, end, inverseMoveTime * Time.deltaTime);
                rb2D.MovePosition(newPostion);
                sqrRemainingDistance = (transform.position - end).sqrMagnitude;
                yield return null;
            }
        }

        GameManager.instance.getBoardManager().playStopStonoWalk(false);

        //Destroy point and click
        Destroy(pointInstance);

        if (moveFromTip)
        { // Fez o drag em cima da tip, faz o movimento pra trás e dá o kick

            // moving is not cleared in this branch, so input stays blocked after the walk while
            // the kick plays.
            direction = GameManager.instance.getBoardManager().getTipMoveEndDirection();

            animator.SetFloat("direction", direction);
            triggerKick();
        }
        else
        {
            turnToNearestBlock();

            Application.targetFrameRate = Constants.FPS_IDLE;
            moving = false;
        }
    }

    /// <summary>
    /// Handles one touch per frame. A touch that begins inside the band starts tracking, and its
    /// end decides between a swipe and a tap. A swipe then becomes either a one-tile move or a
    /// kick.
    /// </summary>
    private void Update()
    {
        int horizontal = 0;     //Used to store the horizontal move direction.
        int vertical = 0;       //Used to store the vertical move direction.

        bool kicking = false;

        // Touches are read only while idle, outside board setup and not paused, and only the first
        // touch is used.
        if (Input.touchCount > 0 && !moving && !GameManager.instance.doingSetup && !GameManager.instance.getBoardManager().getPauseState())
        {

            touch = Input.touches[0];
            postionTouch = Camera.main.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));

            // A touch counts only between TOUCH_MIN and TOUCH_MAX in world y, unless a drag
            // already started; && binds tighter than ||, so dragging bypasses both bounds.
            if (postionTouch.y >= Constants.TOUCH_MIN && postionTouch.y <= Constants.TOUCH_MAX || dragging)
            {

                if (touch.phase == TouchPhase.Began)
                {
                    dragging = true;
                    touchOrigin = touch.position;
                }
                else if (touch.phase == TouchPhase.Ended && touchOrigin.x >= 0)
                {
                    dragging = false;

                    Vector2 touchEnd = touch.position;
                    float x = touchEnd.x - touchOrigin.x;
                    float y = touchEnd.y - touchOrigin.y;
                    // Resetting the origin stops a later Ended from being read as a second swipe.
                    touchOrigin.x = -1;
                    touchOrigin.y = -1;
                    // Deltas are screen pixels: more than 10 along the dominant axis is a swipe,
                    // anything smaller is a tap. Example: x=40, y=-15 moves right; x=5, y=8 is a
                    // tap; equal magnitudes over 10 go vertical.
                    if (Mathf.Abs(x) > 10 && Mathf.Abs(x) > Mathf.Abs(y))
                    {
                        horizontal = x > 0 ? movementUnity : -movementUnity;
                    }
                    else if (Mathf.Abs(y) > 10)
                    {
                        vertical = y > 0 ? movementUnity : -movementUnity;
                    }
                    else
                    {
                        pointAndClickTouch();
                    }
                }
            }
        }

        //Check if we have a non-zero value for horizontal or vertical
        if (!moving && !GameManager.instance.doingSetup)
        {

            if (horizontal != 0 || vertical != 0 || kicking)
            {
                if (!GameManager.instance.getBoardManager().getPauseState())
                {
                    updatePlayerDirection(horizontal, vertical);
                    // The facing is updated first, so getKickPosition looks in the swipe
                    // direction; a block in that cell turns the move into a kick.
                    bool mustKick = kicking || GameManager.instance.getBoardManager().checkBlockPosition(getKickPosition());

                    if (mustKick)
                    {
                        animator.SetTrigger("stonoKick");
                    }
                    else
                    {
                        //Call AttemptMove passing in the generic parameter Wall.
                        //Pass in horizontal and vertical as parameters to specify the direction to move Player in.
                        AttemptMove<Wall>(horizontal, vertical);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts the tapped world point to a matrix cell and starts a search and walk to it.
    /// </summary>
    private void pointAndClickTouch()
    {
        moving = true;
        //Get the position from the mouse click relative to the world
        Vector2 mousePosition = UnityConverter.fromWorldToMatrix(postionTouch.x, postionTouch.y);

        //Round these values to ints so they can be used as indices to access the tile[,] array.
        int xTile = Mathf.RoundToInt(mousePosition.x);
        int yTile = Mathf.RoundToInt(mousePosition.y);

        // x holds the column and y the row, matching how pointAndClickMove indexes tiles[y, x].
        Vector2 tileV2 = new Vector2(xTile, yTile);

        pointAndClickMove(tileV2, false);
    }

    public void triggerKick()
    {
        animator.SetTrigger("stonoKick");
    }

    /// <summary>
    /// Horizontal wins over vertical. With both zero, the previous facing is kept and sent to the
    /// animator again.
    /// </summary>
    private void updatePlayerDirection(float horizontal, float vertical)
    {
        if (horizontal > 0)
        {
            direction = Constants.DIRECTION_RIGHT;
        }
        else if (horizontal < 0)
        {
            direction = Constants.DIRECTION_LEFT;
        }
        else if (vertical > 0)
        {
            direction = Constants.DIRECTION_UP;
        }
        else if (vertical < 0)
        {
            direction = Constants.DIRECTION_DOWN;
        }

        animator.SetFloat("direction", direction);
    }

    //AttemptMove overrides the AttemptMove function in the base class MovingObject
    //AttemptMove takes a generic parameter T which for Player will be of the type Wall, it also takes integers for x and y direction to move in.
    protected override void AttemptMove<T>(int xDir, int yDir)
    {
        //Call the AttemptMove method of the base class, passing in the component T (in this case Wall) and x and y direction to move.
        base.AttemptMove<T>(xDir, yDir);
    }

    //OnCantMove overrides the abstract function OnCantMove in MovingObject.
    protected override void OnCantMove<T>(T component)
    {

    }

    //OnTriggerEnter2D is sent when another object enters a trigger collider attached to this object (2D physics only).
    private void OnTriggerEnter2D(Collider2D other)
    {
    }

    /// <summary>
    /// Returns the world position one tile ahead in the facing direction; a direction matching none
    /// of the four returns the player's own position.
    /// </summary>
    public Vector2 getKickPosition()
    {
        Vector2 point = (Vector2)transform.position;

        if (direction == Constants.DIRECTION_UP)
        {
            point = point + UnityConverter.getDirectionSum(Constants.DIRECTION_UP);
        }
        else if (direction == Constants.DIRECTION_RIGHT)
        {
            point = point + UnityConverter.getDirectionSum(Constants.DIRECTION_RIGHT);
        }
        else if (direction == Constants.DIRECTION_DOWN)
        {
            point = point + UnityConverter.getDirectionSum(Constants.DIRECTION_DOWN);
        }
        else if (direction == Constants.DIRECTION_LEFT)
        {
            point = point + UnityConverter.getDirectionSum(Constants.DIRECTION_LEFT);
        }
        return point;
    }

    private void kickBlock()
    {

        Vector2 point = getKickPosition();

        GameManager.instance.getBoardManager().kickBlock(point, direction);
    }

    /// <summary>
    /// Makes a search grid of the board's size where only BLOCK, WALL and HOLE survive and every
    /// other cell becomes 0, meaning free and unvisited. findPath writes move counts into this
    /// copy, so the board's own array is left untouched.
    /// </summary>
    private int[,] cloneTilesAndRemoveItems(int[,] tiles)
    {
        int[,] tilesClone = new int[tiles.GetLength(0), tiles.GetLength(1)];
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                if (tiles[i, j] == Constants.BLOCK || tiles[i, j] == Constants.WALL || tiles[i, j] == Constants.HOLE)
                {
                    tilesClone[i, j] = tiles[i, j];
                }
                else
                {
                    tilesClone[i, j] = 0;
                }
            }
        }

        return tilesClone;
    }

    /// <summary>
    /// Prints the grid one row per line, with values separated by spaces.
    /// </summary>
    private static void logTiles(int[,] tiles)
    {
        string log = string.Empty;
        for (int i = 0; i < tiles.GetLength(0); i++)
        {
            for (int j = 0; j < tiles.GetLength(1); j++)
            {
                log = log + tiles[i, j] + " ";
            }

            log = log + "\n";

        }
        log = log + "\n";
        Debug.Log(log);
    }

    /// <summary>
    /// Searches for the shortest walk to a tile given as column x and row y of the board matrix,
    /// then starts the walk, kicks in place, or frees input.
    /// </summary>
    public void pointAndClickMove(Vector2 targetPosition, bool moveFromTip)
    {
        moving = true;

        // The player's world position is converted and rounded, so a player slightly off the grid
        // still maps to its nearest cell.
        Vector2 playerPostion = UnityConverter.fromWorldToMatrix(transform.position.x, transform.position.y);

        int xPlayer = Mathf.RoundToInt(playerPostion.x);
        int yPlayer = Mathf.RoundToInt(playerPostion.y);

        stack = new Stack<int>();
        solutionStack = new Stack<int>();

        int[,] tiles = cloneTilesAndRemoveItems(GameManager.instance.getBoardManager().getTiles());

        // x is checked against the column count, GetLength(1), and y against the row count,
        // GetLength(0), because tiles is indexed [row, column].
        if (targetPosition.x >= 0 && targetPosition.x < tiles.GetLength(1) &&
            targetPosition.y >= 0 && targetPosition.y < tiles.GetLength(0))
        {

            // Tapping the player's own cell, an obstacle or a point outside the board skips the
            // search and reaches the checks below.
            if (targetPosition.x != xPlayer || targetPosition.y != yPlayer)
            {
                if (tiles[(int)targetPosition.y, (int)targetPosition.x] != Constants.HOLE
                && tiles[(int)targetPosition.y, (int)targetPosition.x] != Constants.BLOCK
                && tiles[(int)targetPosition.y, (int)targetPosition.x] != Constants.WALL)
                {

                    // Reset before each search so the pruning in findPath starts without a bound
                    // left from an earlier search.
                    bestSolution = MAX_SOLUTION;

                    // Row first, then column.
                    findPath(tiles, yPlayer, xPlayer, INIT_MOVE, targetPosition);

                    // The marker position inverts fromWorldToMatrix: the column is added to
                    // MIN_POS_X, the row is subtracted from MIN_POS_Y, and a small visual offset
                    // is added.
                    pointInstance = Instantiate(pointPrefab,
                                        new Vector3(Constants.MIN_POS_X + targetPosition.x + .03f, Constants.MIN_POS_Y - targetPosition.y + .005f, 0), Quaternion.identity);

                    // A bestSolution still at MAX_SOLUTION means no route reached the target, so
                    // the marker is removed and input is freed.
                    if (bestSolution != MAX_SOLUTION)
                    {
                        StartCoroutine(moveToTarget(moveFromTip));
                    }
                    else
                    {
                        moving = false;
                        Destroy(pointInstance);
                    }
                    return;
                }
            }
        }

        // From a tip with the player already on the target, no walk is needed, so it kicks at
        // once; every other case here just frees input.
        if (moveFromTip && targetPosition.x == xPlayer && targetPosition.y == yPlayer)
        { // Fez o drag em cima da tip, faz o movimento pra trás e dá o kick

            direction = GameManager.instance.getBoardManager().getTipMoveEndDirection();

            animator.SetFloat("direction", direction);
            triggerKick();
        }
        else
        {
            moving = false;
        }
    }

    /// <summary>
    /// A neighbour may be entered if it is not an obstacle and is either unvisited (0) or was
    /// reached before by a longer route. Example: a cell holding 14 can be entered with 13 moves
    /// but not with 14.
    /// </summary>
    private bool isMoveOk(int[,] tiles, int i, int j, int moves)
    {
        return tiles[i, j] != Constants.HOLE
            && tiles[i, j] != Constants.BLOCK
            && tiles[i, j] != Constants.WALL
            && (tiles[i, j] == 0 || moves < tiles[i, j]);
    }

    /// <summary>
    /// Enumerating a Stack yields the top first, so pushing in that order reverses the items: the
    /// last step sits at the bottom and the first on top, ready for moveToTarget to pop in walking
    /// order.
    /// </summary>
    private void updateSolutionStack()
    {
        solutionStack.Clear();
        foreach (var item in stack)
        {
            solutionStack.Push(item);
        }
    }

    /// <summary>
    /// Recursive depth-first search with pruning. It stamps the cell, records the path if this is
    /// the target, and otherwise tries up, down, left and right, but only while one more step could
    /// still beat bestSolution. Each later recording is therefore strictly shorter than the one
    /// before.
    /// </summary>
    private void findPath(int[,] tiles, int i, int j, int moves, Vector2 targetPosition)
    {
        // Stamping before expanding stops the search from coming back into this cell with an equal
        // or larger count.
        tiles[i, j] = moves;

        if (i == targetPosition.y && j == targetPosition.x)
        { //Achou o target
            bestSolution = moves;
            updateSolutionStack();
            return;
        }

        // Example: with bestSolution 16, a branch at 14 may step to 15, but a branch at 15 stops,
        // since 16 would not be shorter.
        if (moves + 1 < bestSolution)
        {
            // UP lowers the row index i and DOWN raises it; LEFT and RIGHT change the column j.
            if (i > 0 && isMoveOk(tiles, i - 1, j, moves + 1))
            {
                stack.Push(Constants.DIRECTION_UP);
                findPath(tiles, i - 1, j, moves + 1, targetPosition);
                // Popping after each call keeps stack equal to the path to the current cell.
                stack.Pop();
            }

            if (i < tiles.GetLength(0) - 1 && isMoveOk(tiles, i + 1, j, moves + 1))
            {
                stack.Push(Constants.DIRECTION_DOWN);
                findPath(tiles, i + 1, j, moves + 1, targetPosition);
                stack.Pop();
            }

            if (j > 0 && isMoveOk(tiles, i, j - 1, moves + 1))
            {
                stack.Push(Constants.DIRECTION_LEFT);
                findPath(tiles, i, j - 1, moves + 1, targetPosition);
                stack.Pop();
            }

            if (j < tiles.GetLength(1) - 1 && isMoveOk(tiles, i, j + 1, moves + 1))
            {
                stack.Push(Constants.DIRECTION_RIGHT);
                findPath(tiles, i, j + 1, moves + 1, targetPosition);
                stack.Pop();
            }
        }
    }

    /// <summary>
    /// Faces an adjacent BLOCK on the live board. Checks run up, down, left, right, and later
    /// matches overwrite earlier ones, so right beats left, left beats down and down beats up. With
    /// no adjacent block the facing is unchanged.
    /// </summary>
    private void turnToNearestBlock()
    {
        Vector2 playerPosition = UnityConverter.fromWorldToMatrix(transform.position.x, transform.position.y);

        int x = Mathf.RoundToInt(playerPosition.x);
        int y = Mathf.RoundToInt(playerPosition.y);

        int[,] tiles = GameManager.instance.getBoardManager().getTiles();

        int i = y;
        int j = x;

        int oldDirection = direction;

        if (y > 0 && tiles[i - 1, j] == Constants.BLOCK)
        { //cima
            direction = Constants.DIRECTION_UP;
        }

        if (y < tiles.GetLength(0) - 1 && tiles[i + 1, j] == Constants.BLOCK)
        { // baixo
            direction = Constants.DIRECTION_DOWN;
        }

        if (x > 0 && tiles[i, j - 1] == Constants.BLOCK)
        { //esqerda
            direction = Constants.DIRECTION_LEFT;
        }

        if (x < tiles.GetLength(1) - 1 && tiles[i, j + 1] == Constants.BLOCK)
        { // directiona
            direction = Constants.DIRECTION_RIGHT;
        }

        // The animator is updated only when the facing changed.
        if (direction != oldDirection)
            animator.SetFloat("direction", direction);

    }

    /// <summary>
    /// The coroutine runs on this object, so it stops if this object is disabled or destroyed.
    /// </summary>
    private void fallEndAnimationCallback()
    {
        StartCoroutine(GameManager.instance.getBoardManager().delayNextLevel());
    }

    private void fallStartAnimationCallback()
    {
        GameManager.instance.finishBoardSetUp();
    }
}
