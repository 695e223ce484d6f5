/*
 * Drives a shark that wanders between random points on the water navigation layer. It switches to
 * hunting the player while the player is inside its trigger radius, alive, floating in water and
 * below a depth threshold. Update chooses between the two modes each frame and re-aims at the
 * player at most every half second, while contact deals timed damage. The trigger callbacks, the
 * collision callback and Update share the playerInRadius and huntingPlayer flags. Init must run
 * before Start because FindRandomPoint needs the nav agent and the layer mask.
 */
using UnityEngine;
using UnityEngine.AI;

public class SharkAgent : Actor {

    //components
    protected UnityEngine.AI.NavMeshAgent navAgent;

    //data
    Actor playerAct;
    Transform playerTF;
    Floater playerFloater;
    Animator anim;
    /// <summary>
    /// mask is a bitmask for raycasts, while waterLayer is a plain layer index compared with
    /// GameObject.layer, so the two are not interchangeable.
    /// </summary>
    LayerMask mask;
    LayerMask waterLayer;
    /// <summary>
    /// Earliest time the next bite may land; it is pushed one second ahead after each hit.
    /// </summary>
    float nextAttack;
    float nextPathUpdate;
    bool playerInRadius;
    bool huntingPlayer;

    public int idleSpeed = 4;
    public int huntingSpeed = 9;

    #region init

    void Awake() {
        Init();
    }

    protected override void Init() {
        
        base.Init();

        //components
        navAgent = GetComponent<NavMeshAgent>();

        //data
        playerTF = GameController.GetRef().GetPlayerRef().transform;
        playerFloater = playerTF.GetComponent<Floater>();
        playerAct = playerTF.GetComponent<Actor>();
        anim = GetComponentInChildren<Animator>();
        nextAttack = Time.time;

        //layers
        LayerMask lDef = 1 << LayerMask.NameToLayer("Default");
        LayerMask lWater = 1 << LayerMask.NameToLayer("WaterNav");
        LayerMask lGround = 1 << LayerMask.NameToLayer("Ground");

        // The Ground and Default bits are included so the probe ray can stop on terrain and reject
        // that sample; waterLayer keeps only the index for the hit test.
        mask = lDef | lWater | lGround;
        waterLayer = LayerMask.NameToLayer("WaterNav");
    }

    void Start() {

        //start finding point
        FindRandomPoint();

    }

    #endregion

    /// <summary>
    /// Samples a random horizontal direction, scales it to 0–399 units from the world origin rather
    /// than from the shark, and casts down 180 units from height 150. A point is taken only when
    /// the first hit is on the water layer. Example: rdX 0.6, rdZ 0.8 and length 200 give a ray
    /// start of (120, 150, 160).
    /// </summary>
    private void FindRandomPoint() {

        bool found = false;
        int tries = 0;
        while(!found) {
            tries++;

            Vector3 dir;
            float rdX = Random.Range(-1.0f, 1.0f);
            float rdZ = Random.Range(-1.0f, 1.0f);
            dir = new Vector3(rdX, 0, rdZ);
            dir.Normalize();
            dir *= Random.Range(0, 400);
            dir.y = 150;

            RaycastHit hit;
            bool didHit = Physics.Raycast(dir, -Vector3.up, out hit, 180, mask);

            if(didHit && hit.collider.gameObject.layer == waterLayer) {
                Debug.DrawLine(dir, hit.point, Color.cyan, 20);

                //found
                navAgent.destination = hit.point;
                found = true;
            }

            // The check runs after the hit test, so after the 101st sample the method logs and
            // returns; the destination stays as before unless that last sample succeeded.
            if(tries > 100) {
                Debug.LogError("Shark find point aborted!");
                return;
            }
        }

    }

    #region manage state

    void Update() {

        Debug.DrawLine(navAgent.destination+Vector3.up*20, navAgent.destination, Color.red);

        bool chase = CanChasePlayer();

        // While wandering, a new point is chosen only once the agent is within half a unit of the
        // current one. While hunting, losing any chase condition sends it back to wandering at
        // once.
        if(!huntingPlayer) {

            //look for player
            if(chase) {
                huntingPlayer = true;
                navAgent.speed = huntingSpeed;
                navAgent.destination = playerTF.position;

            } else {
                //go to next point
                navAgent.speed = idleSpeed;
                if(navAgent.remainingDistance < 0.5f) {
                    FindRandomPoint();
                }
            }

        } else {
            //player is being chased, stop when he is no longer valid
            if(!chase) {
                Debug.Log("shark stopped hunting");
                huntingPlayer = false;
                FindRandomPoint();
            }
        }

        //update with path interval
        if(Time.time > nextPathUpdate) {
            // Limits re-aiming at the moving player to once every 0.5 seconds; the branch above
            // already aims on the frame hunting begins.
            nextPathUpdate = Time.time + 0.5f;

            if(huntingPlayer) {
                navAgent.destination = playerTF.position;
            }
        }
    }

    /// <summary>
    /// All five conditions must hold, so the player must also be below height -0.5, not merely in
    /// water.
    /// </summary>
    private bool CanChasePlayer() {
        return (playerInRadius && playerAct.IsAlive() && playerFloater.IsInWater() && playerFloater.IsFloating() && playerTF.position.y < -0.5f);
    }

    //attack the player!
    void OnCollisionStay(Collision collision) {
        Actor act = collision.gameObject.GetComponent<Actor>();
        if(act != null && collision.gameObject.CompareTag("Player")) {

            // OnCollisionStay fires every physics step during contact, so this gate limits damage
            // to 30 per second.
            if(Time.time > nextAttack) {
                nextAttack = Time.time + 1;
                act.RemoveHealth(30, Actor.DamageType.GENERIC, gameObject, true);

                //hit effect
                Actor.Resistance r = act.GetResistance(Actor.DamageType.GENERIC);
                GameObject h = r.hitEffect;
                Instantiate(h, act.transform.position + Vector3.up, Quaternion.identity);

                //anim
                anim.SetTrigger("attack");

                //check health and stop if player is dead
                if(act.GetHealth() <= 0) {
                    // Clearing both flags makes CanChasePlayer fail on the next Update, and
                    // playerInRadius only becomes true again on a new trigger enter.
                    playerInRadius = false;
                    huntingPlayer = false;
                }
            }
        }
    }

    //player entered radius
    void OnTriggerEnter(Collider other) {
        // Only non-trigger colliders on the Player tag count, so trigger volumes carried by the
        // player do not toggle the radius flag.
        if(!other.isTrigger && other.gameObject.tag != null && other.gameObject.CompareTag("Player")) {
            playerInRadius = true;
        }
    }

    //player exited radius
    void OnTriggerExit(Collider other) {
        if(!other.isTrigger && other.gameObject.tag != null && other.gameObject.CompareTag("Player")) {
            playerInRadius = false;
        }
    }

    #endregion

}
