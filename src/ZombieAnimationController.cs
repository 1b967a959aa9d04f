/*
 * Drives a zombie's legacy animations from movement messages. Walk and run blend on layer 1,
 * weighted by a target weight and a throttle. Run speed follows the NavMeshAgent's velocity, and
 * the attack plays once above them. Root motion is computed but not applied in LateUpdate, after
 * Update has set the weights. Waypoint and chase messages funnel into two handlers that set the
 * shared weight and throttle.
 */
using UnityEngine;

/// <summary>
/// Zombie animation controller.
/// </summary>
[RequireComponent (typeof(RootMotionComputer))]
public class ZombieAnimationController : CharacterAnimationController {
    public RootMotionComputer computer;
    public CharacterController character;

    public float turningSpeed = 90;
    public float attackAnimationSpeedModifier = 1;

    public float runSpeedFactor = 5;

    /// <summary>
    /// Only the message handlers set these, and Update reads them every frame. A weight of 1 with a
    /// throttle of 0 means a full walk, and a weight of 1 with a throttle of 1 means a full run.
    /// </summary>
    private float targetMovementWeight = 0;
    private float throttle = 0;

    private NavMeshAgent navMeshAgent;

    void Awake() {
        navMeshAgent = GetComponent<NavMeshAgent> ();
    }

    // Use this for initialization
    void Start() {
        if (computer == null)
            computer = GetComponent<RootMotionComputer>();

        // Disable the root motion computer's motion application because we'll want
        // to blend in the computed motion before applying it.
        computer.applyMotion = false;

        // Tell it that it's being managed externally.
        computer.isManagedExternally = true;

        computer.computationMode = RootMotionComputationMode.ZTranslation;

        computer.Initialize();

        // init states
        animation["idle"].layer = 0;
        animation["idle"].wrapMode = WrapMode.Loop;
        // A random start phase keeps zombies spawned together from idling in step.
        animation["idle"].normalizedTime = Random.value;

        animation["walk01"].layer = 1;
        animation["walk01"].wrapMode = WrapMode.Loop;

        animation["run"].layer = 1;
        animation["run"].wrapMode = WrapMode.Loop;

        // Layer 3 sits above the movement layer, so the one-shot attack overrides walk and run
        // while it plays.
        animation["attack"].layer = 3;
        animation["attack"].wrapMode = WrapMode.Once;
        animation["attack"].speed = attackAnimationSpeedModifier;

        animation.Play("idle");
    }

    // Update is called once per frame
    void Update() {
        // Set the weight of the movement animations to reflect the movement.
        animation.Blend("run", targetMovementWeight * throttle, 0.5f);
        animation.Blend("walk01", targetMovementWeight * (1 - throttle), 0.5f);

        // Set the speed of the run animation to match.
        float speed = navMeshAgent.velocity.magnitude;
        // With the default factor of 5, a velocity of 5 plays run at normal speed and a velocity
        // of 2.5 plays it at half speed.
        animation["run"].speed = speed / runSpeedFactor; // turn back speed with 5, default tagged for Run 5 meters per second

        // Aligns the playback of walk and run so that blending between them stays in step.
        animation.SyncLayer(1);
    }

    void LateUpdate() {
        // Order is important: We want to run computation first, and then update our
        // character in LateUpdate so that we avoid weird interactions w/IK.
        // You can omit this line and it'll work if there is no IK
        computer.ComputeRootMotion();
    }

    /// <summary>
    /// Travelling to a waypoint is a walk, with full movement weight and a throttle of 0.
    /// </summary>
    private void OnGoToWaypoint(Waypoint waypoint) {
        OnWalkForward(waypoint.transform, 0);
    }

    private void OnPausedAtWaypoint() {
        OnStopWalking();
    }

    private void OnStopFollowingWaypoints() {
        OnStopWalking();
    }

    /**
     * Message handler.
     */
    private void OnWalkForward(Transform toWhere, float throttle) {
        targetMovementWeight = 1f;
        this.throttle = throttle;
    }

    /**
     * Message handler.
     */
    private void OnStopWalking() {
        targetMovementWeight = 0f;
        this.throttle = 0f;
    }

    /**
     * Message handler.
     */
    private void OnChaseObject(Transform objectTransform) {
        // Chasing is a full run, with a throttle of 1.
        OnWalkForward(objectTransform, 1);
    }

    private void OnAttack(Enemy.AttackType attackType) {
        // Rewinding lets a repeated attack start again from the beginning, even if the last one
        // has not finished.
        animation["attack"].normalizedTime = 0;
        animation.CrossFade("attack", 0.2f);
    }
}
