namespace PRIVEVIO
{
    using UnityEngine;
    using System.Collections;

    /// <summary>
    /// MovingObejct is the BASE CLASS for any object in the scene that can move
    /// Can be a destructible, player or enemy
    /// </summary>
    public abstract class MovingObject : TileObject
    {
        [Header("Attack Stats")]
        public string entityName;
        public int health;
        public int maxHealth;
        [Header("Attack Stats 2")]
        public int xp;
        [Header("Visual Transform")]
        public Transform visualTransform;
        [Range(0f, 360f)]
        public float rotationOffset;

        
        
        public bool isPlayer;
        [HideInInspector]
        public bool moving;
        public BoardManager.DamageableTypes type;
          
         // for 2D collision system via "Linecast"
        private BoxCollider2D boxCollider;
        // for actual 3D collision detection
        public BoxCollider boxCollider3D;

        private float inverseMoveTime; //used to make movement more efficient time 
        [HideInInspector]
        public int energyBalance; //For speed systems


        [Header("Amount of attack damage the player will cause")]
        public int attack = 10;
        [Header("Amount of armor or scales the player has to deflect attack")]
        public int defense = 10;
        public int level = 1;
        [Header("How likely th player is to hit")]
        public int accuracy = 10;
        [Header("How well the player will dodge")]
        public int dodge = 5;
        public int strength = 10;

        [Header("Jumping Variables")]
        protected bool jump = true;
        protected float jumpingHeight = 2f;
        [Header("Movement Stats")]
        //The time it will take the moving object move if 'moveTime = 0.5f', it will take half a second, if 'moveTime = 2', it would take 2 seconds
        private float moveTime = 0.1f; 

        //Total move Energy
        [Header("Move Energy")]
        protected int moveEnergy = 10;
        protected int attackEnergy = 10;
        
           public float moveEnergyMultiplier = 1.0f;
           public float attackEnergyMultiplier = 1.0f;

        //Random direction rotation variables..
        float timeToRotate = 0.2f;

        /// <summary>
        /// (-1, -1) lies off the board, which marks that no previous position has been recorded
        /// yet.
        /// </summary>
        public Coord prevPosition1 = new Coord(-1, -1);  // a non-valid coord


        


        [Header("Stunned particle effect")]
        public GameObject stunnedPE;



        private float targetTiltX;
        private float targetTiltZ;
        private  bool rotated;

        protected virtual void Update()
        {
            if (isVisible &&  !moving)
            {  
                // if can be rotated, and not moving
                rotated = true;
                if (timeToRotate > 0)
                {
                    timeToRotate -= Time.deltaTime;
                    // The wobble eases toward a small random tilt on x and z while keeping the
                    // current yaw, so the facing set by AttemptMove is kept.
                    visualTransform.localRotation = Quaternion.Lerp(visualTransform.localRotation, Quaternion.Euler(targetTiltX, visualTransform.localRotation.eulerAngles.y, targetTiltZ), Time.deltaTime);
                }
                else
                {
                    // change to a random rotation
                    timeToRotate = Random.Range(0.1f, 0.5f);
                    // The tilt stays within ±2.5 degrees, and a new target is picked every 0.1–0.5
                    // s.
                    targetTiltX = Random.Range(-2.5f, 2.5f);
                    targetTiltZ = Random.Range(-2.5f, 2.5f);
                }
            }
            else if (rotated && moving)
            {
                // if cant be rotated, but was once, set to rotation of 0
                visualTransform.localRotation = Quaternion.Euler(new Vector3(0, visualTransform.localRotation.eulerAngles.y, 0));
                rotated = false;
            }

        }


        // Use this for initialization
        protected override void Start()
        {

            // This runs once in Start; calling it again would compound the multipliers. For
            // example 10 × 1.25 = 12.5 rounds to 12 (Mathf.RoundToInt rounds halves to even).
            moveEnergy = Mathf.RoundToInt(moveEnergy * moveEnergyMultiplier);
            attackEnergy = Mathf.RoundToInt(attackEnergy * attackEnergyMultiplier);

            // Only the collider for the active mode is fetched, and CastTo reads only that one.
            if (!GameManager.instance.boardScript.is3D)
                boxCollider = GetComponent<BoxCollider2D>();
            else
                boxCollider3D = GetComponent<BoxCollider>();

            //Makes the moveTime more efficient
            inverseMoveTime = 1f / moveTime;

            //Call start from THE PARENT CLASS 
            base.Start();
        }


        //----------------- MOVE PLAYER IN GIVEN COORD DIRECTION
        protected virtual bool AttemptMove(int xDir, int yDir)
        { 
            // Longer steps are clamped to one tile per axis, e.g. (3, -2) becomes (1, -1); a zero
            // stays zero, so no division by zero happens here.
            if (GameManager.fastAbs(xDir) > 1)
                xDir /= GameManager.fastAbs(xDir);
            if (GameManager.fastAbs(yDir) > 1)
                yDir /= GameManager.fastAbs(yDir);

            int newXCoord = gridPosition.x + xDir;
            int newYCoord = gridPosition.y + yDir;
            
            // canMove and canDo can never both be true: they need the same tile checks and differ
            // only on whether the interactables slot is empty.
            bool canMove = false;
            bool canDo = false;


            //Get coords of slot in direction of movement ...
            if (newXCoord > -1 && newYCoord > -1 && newXCoord < GameManager.instance.boardScript.xSize && newYCoord < GameManager.instance.boardScript.ySize //if on the board
                && GameManager.instance.boardScript.levelGrid[newXCoord, newYCoord] != BoardManager.TileType.Empty // if these isn't a wall object there
                && GameManager.instance.boardScript.levelGrid[newXCoord, newYCoord] != BoardManager.TileType.PermanentObstacle //if pf
                && GameManager.instance.boardScript.levelGrid[newXCoord, newYCoord] != BoardManager.TileType.Wall //not wall
                && GameManager.instance.boardScript.interactablesGrid[newXCoord, newYCoord] == BoardManager.DamageableTypes.NULL)// if space is empty
                canMove = true;
            else if (newXCoord > -1 && newYCoord > -1 && newXCoord < GameManager.instance.boardScript.xSize && newYCoord < GameManager.instance.boardScript.ySize //if on the board
                && GameManager.instance.boardScript.levelGrid[newXCoord, newYCoord] != BoardManager.TileType.Empty // if these isn't a wall object there
                && GameManager.instance.boardScript.levelGrid[newXCoord, newYCoord] != BoardManager.TileType.PermanentObstacle //if pf
                && GameManager.instance.boardScript.levelGrid[newXCoord, newYCoord] != BoardManager.TileType.Wall //not wall
                && GameManager.instance.boardScript.interactablesGrid[newXCoord, newYCoord] != BoardManager.DamageableTypes.NULL)// if space isn't empty
                        canDo = true;  




            // The player's turn ends only when a step or an action happened; bumping a wall or the
            // board edge leaves the turn open.
            if (isPlayer) //if humanoid
                if (canMove || canDo) //if space is open, stop the players turn
                    GameManager.instance.playersTurn = false; 


            //If the space is free move into it, otherwise act on what occupies it
            if (canMove)
            {  MoveIn(xDir, yDir);
                // Yaw from the step: x=1 gives 90, x=-1 gives -90, y=1 gives 0 and y=-1 gives 180;
                // the y term only counts when yDir is nonzero, so a diagonal step adds both parts.
                // rotationOffset is then added to match the model's forward axis.
                visualTransform.localRotation = Quaternion.Euler(new Vector3(0, (xDir * 90) + ((90 - yDir * 90) * (yDir * yDir)) + rotationOffset, 0));
                return true; } //successfully moved...
            else if (canDo)
            { CastTo(xDir, yDir);
                visualTransform.localRotation = Quaternion.Euler(new Vector3(0, (xDir * 90) + ((90 - yDir * 90) * (yDir * yDir)) + rotationOffset, 0));}; 

            //return false if nothing happenned 
            return false;    
        }
        protected void MoveIn(int xDir, int yDir)
        {
            if (GameManager.fastAbs(xDir) > 1)
                xDir /= GameManager.fastAbs(xDir);
            if (GameManager.fastAbs(yDir) > 1)
                yDir /= GameManager.fastAbs(yDir);
            //Store start position to move from, based on objects current transform position.
            Vector3 start = transform.position;

            //record prev pos
            prevPosition1.x = gridPosition.x;
            prevPosition1.y = gridPosition.y;

            //record prev pos in levelgrid
            GameManager.instance.boardScript.interactablesGrid[gridPosition.x, gridPosition.y] = BoardManager.DamageableTypes.NULL;

            //Update grid coord
            gridPosition.x += xDir;
            gridPosition.y += yDir;
            
            // Update to pos in array to new coordinates
            GameManager.instance.boardScript.interactablesGrid[gridPosition .x, gridPosition.y] = type;

            //Set the target end position to be the same as the current position, but with the offset.
            Vector3 nextpos = new Vector3 (gridPosition .x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, gridPosition .y * GameManager.instance.boardScript.tilesize_InWorldUnits)
                 + GameManager.instance.boardScript.playerOffset;

            // Energy is added for every completed step, whether it is animated or snapped.
            CalculateSpeed();
            //do fancy smooth lerp animation if "isPlayer" or if object is currently on the "VISIBLE" Field of View

            if (isPlayer || isVisible)
            {
                 // Each visible enemy step raises this counter, and FinishedMove lowers it again,
                 // so the count only settles once every enemy SmoothMove has finished.
                 if (!isPlayer)
                    GameManager.instance.numberOfEnemiesMoving++; 

                //Start moving towards the target end position.
                StartCoroutine(SmoothMove(nextpos, xDir, yDir)); 
                
            }
            else
            {
                //Directly set the position to nextpos-->  Can swap so not off grid
                transform.position = nextpos;

                // An unseen object skips the animation but still runs FinishedMove, so it counts
                // itself as moving first and the counter and lighting stay in step.
                GameManager.instance.numberOfEnemiesMoving++;
                FinishedMove();
            }
        }

        // CAST PLAYER TO IN GIVEN COORD DIRECTION
        protected void CastTo(int xDir, int yDir)
        {
            if (GameManager.fastAbs(xDir) > 1)
                xDir /= GameManager.fastAbs(xDir);
            if (GameManager.fastAbs(yDir) > 1)
                yDir /= GameManager.fastAbs(yDir);

            //Store start position to move from, based on objects current transform position.
            Vector3 start = transform.position;

            // calculate end vector2 in terms of direction
            Vector3 end = start;

         
             if (!GameManager.instance.boardScript.is3D)
                end += new Vector3(xDir * GameManager.instance.boardScript.tilesize_InWorldUnits, yDir * GameManager.instance.boardScript.tilesize_InWorldUnits);
            else
                end += new Vector3(xDir * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, yDir * GameManager.instance.boardScript.tilesize_InWorldUnits);

            
             if(isPlayer)
            {
                if (!GameManager.instance.boardScript.is3D)
                {
                    // Our own collider is turned off during the linecast, so the line does not hit
                    // the object that casts it; it is turned back on right after.
                    boxCollider.enabled = false;

                    RaycastHit2D hit2D =
                        Physics2D.Linecast(start, end, GameManager.instance.blockingLayer);


                    boxCollider.enabled = true;

                    if (hit2D.transform == null)
                        return;


                    //Get a component reference to the Component DamageableObject attached to the object hit called hitObject(Such as a tile)
                    IDamageable hitObject = hit2D.transform.GetComponent<IDamageable>();

                    //If hitObject is not null run the following code:
                    if (hitObject != null)
                        OnCantMove(hitObject);
                }
                else
                {
                    boxCollider3D.enabled = false;
                    // The box half extent is a quarter of a tile, so only the next tile's occupant
                    // is caught and not its neighbours. Only the first hit is used.
                    Collider[] hit3Ds =
                        Physics.OverlapBox(end, Vector3.one * GameManager.instance.boardScript.tileSize * 0.25f, Quaternion.identity, GameManager.instance.blockingLayer);

                    boxCollider3D.enabled = true;

                    // If nothing solid is hit, the action ends without an attack and without
                    // starting an animation.
                    if (hit3Ds.Length == 0 || hit3Ds[0].transform == null)
                    {
                        return; }

                    IDamageable hitObject = hit3Ds[0].transform.GetComponent<IDamageable>();

                    if (hitObject != null)
                    {
                        OnCantMove(hitObject);
                        StartAttackMove(end);
                    }

                }
            }
            else
            {
                //Target the player to hit
                IDamageable hitObject = Player.instance.transform.GetComponent<IDamageable>();
                if (hitObject != null)
                {
                    OnCantMove(hitObject);
                    // This is balanced by the decrement in FinishedMove, which AttackMove calls at
                    // its end.
                    GameManager.instance.numberOfEnemiesMoving++;
                    StartAttackMove(end);
                }
            }



           
        }

      

        //Coroutine for moving units from one space to next, takes a parameter end to specify where to move to.
        private IEnumerator SmoothMove(Vector3 end, int xDir, int yDir)
        {
            moving = true;

            //Store start position to move from, based on objects current transform position.
            Vector3 start = transform.position;

            float t = 0f;
            //Looping
            while (t <= 1f)
            {
                // Find a new position proportionally closer to the end, based on the moveTime. A T measure of "percentage"

                Vector3 newPosition = Vector3.Lerp(start, end, t);
                //Move to the calculated position.
                transform.position = newPosition;
                if (jump) // if the player will jump in animation movement
                {
                    // The hop follows sin(pi*t): 0 at the start and end, and jumpingHeight at t =
                    // 0.5.
                    visualTransform.localPosition = new Vector3(0, (jumpingHeight * Mathf.Sin(Mathf.PI * t)), 0);
                }
                //set t->tick
                yield return null;
                // The time is added after the yield, so the first frame is drawn at t = 0. With
                // moveTime 0.1 the move takes about ten 60 fps frames.
                t += Time.deltaTime * inverseMoveTime;
            }

            //Now snap number
            transform.position = end;
            if (jump) //if the player will jump in animation movement
            {
                visualTransform.localPosition = Vector3.zero;
            }
            FinishedMove();
        }


        //Function to keep track of what moving obejct is doing, used by AttackBehaviour
        protected virtual void FinishedMove()
        {
            moving = false;

            // The transform is rebuilt from the grid coordinate, so small float drift in the lerp
            // can never build up over many moves.
            Vector3 nexpos = new Vector3(gridPosition.x * GameManager.instance.boardScript.tilesize_InWorldUnits, 0, gridPosition.y * GameManager.instance.boardScript.tilesize_InWorldUnits)
                             + GameManager.instance.boardScript.playerOffset;
            transform.position = nexpos;

            if (!isPlayer)  //Recalculate visibility
            {
                UpdateLighting();
                GameManager.instance.numberOfEnemiesMoving--;
            }
        }



        protected virtual void CalculateSpeed()
        {
            energyBalance += moveEnergy;

        }
        protected void StartAttackMove(Vector3 end)
        {
            StartCoroutine(AttackMove(end));
        }
        private IEnumerator AttackMove(Vector3 end)
        {
            moving = true;

            //Store start position to move from, based on objects current transform position.
            Vector3 start = transform.position;
            Vector3 newPosition = start;

            float t = 0f;
            //Looping
            while (t <= 1f)
            {   //Find a new position proportionally closer to the end, based on the moveTime. A T measure of "percentage"

                // The object lunges halfway toward the target and comes back: it goes out for t <
                // 0.5, then Lerp(1-t) brings it back, reaching the start again at t = 1.
                if (t < 0.5f)                                                  //The Lerp(start, end, t speed)
                newPosition = Vector3.Lerp(start, end, t);
                else
                    newPosition = Vector3.Lerp(start, end, 1-t);

                //Move to the calculated position.
                transform.position = newPosition;

                if (jump) //if the player will jump in animation movement
                {
                    visualTransform.localPosition = new Vector3(0, (jumpingHeight * Mathf.Sin(Mathf.PI * t)), 0);
                }

                yield return null;
                t += Time.deltaTime * inverseMoveTime;
            }

            //Now snap number

            transform.position = start;
            if (jump) //if the player will jump in animation movement
                visualTransform.localPosition = Vector3.zero;

            FinishedMove();
        }

        //Events overriden to allow for enemy and player actions
        protected abstract void OnCantMove(IDamageable component);

        private Coroutine criticalCoroutine;
        private float displayCriticalDelay = 0.125f; // 125 ms

        protected override bool IsCritical()
        {
            // The threshold is a quarter of maxHealth, rounded; for example maxHealth 30 gives
            // 7.5, which Mathf.RoundToInt rounds to 8.
            if (health <= Mathf.RoundToInt((maxHealth) * 0.25f))
            {
                // Only one flashing coroutine runs at a time; the handle is cleared when the
                // coroutine exits.
                if (criticalCoroutine == null)// if not already displaying the "critital' delay
                {
                    criticalCoroutine= StartCoroutine(DisplayCritical());

                }
                return true;
            }
           
            return false;
        }
        private  IEnumerator DisplayCritical()
        {
            // The health check is re-run on each cycle, so healing above the threshold stops the
            // flashing after the current on/off pair. The normal material is always put back last.
            while (health <= Mathf.RoundToInt((maxHealth) * 0.25f))
            {

                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    if (meshRenderers[i] != null)
                        meshRenderers[i].material = GameManager.instance.criticalMaterial;
                }

                // A full flash cycle takes two delays, 0.25 s in all.
                yield return new WaitForSeconds(displayCriticalDelay);
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    if (meshRenderers[i] != null)
                        meshRenderers[i].material = GameManager.instance.normalMaterial;

                }
                yield return new WaitForSeconds(displayCriticalDelay);
            }

            criticalCoroutine = null;
        }
        private void OnDestroy()
        {
            // Remove old from levelGrid
            GameManager.instance.boardScript.interactablesGrid[gridPosition.x, gridPosition.y] = BoardManager.DamageableTypes.NULL;
        }
       
    }
 }
