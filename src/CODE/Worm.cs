/*
 * An enemy driven by a five-state machine. It waits until the player has enough stars and the car
 * is inside one of the AreaTriggers, then either teleports ahead of a distant car or follows it
 * along a NavMeshAgent path using capped forces. When the car is slow and close, it prepares,
 * jumps to the car's position, and raises its Graphics while DeadlyTrigger is live, then resumes
 * following. Update refreshes the path and handles muting; FixedUpdate runs the current state's
 * logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class Worm : MonoBehaviour
{
    public UnityEngine.NavMeshAgent Agent;

    public AudioSource TrailClip;
    public AudioSource AttackClip;
    public DeadlyTrigger DeadlyTrigger;
    public Rigidbody Rigidbody;
    public CapsuleCollider Collider;
    public Animator Graphics;

    public ParticleSystem TrailParticles;
    public ParticleSystem AreaParticles;

    /// <summary>
    /// Compared with GameManager.playerStars in Wait; below this value the enemy stays dormant.
    /// </summary>
    public int StairsRequiredToSpawn = 3;
    public float AreaParticlesDuration = 1;

    public List<AreaTrigger> AreaTriggers = new List<AreaTrigger>();
    public float RendererLowerPosition = -5;
    public float RendererHigherPosition = 5;

    public float AttackArea = 5f;
    public float AttackMinSpeed = 5f;
    public float AttackMinDistance = 20f;
    public float Force = 10;
    public float GetNewTargetTime = 3;
    public float TargetArea = 10f;
    public float PrepareAttackTime = 1f;
    public float AttackTime = 1f;
    public float EndAttackTime = 4f;
    public float ReloadAttackTime = 5f;

    private enum Status
    {
        Following,
        PreparingAttack,
        BeginAttacking,
        Attacking,
        Wait
    }

    /// <summary>
    /// Per-state countdown, set by SetStatus and decremented by the fixed time step in the state
    /// handlers.
    /// </summary>
    private float statusTimer;
    private Rigidbody target;
    private Status status;
    private float timer;

    /// <summary>
    /// Each enable starts in Wait and subscribes to level reloads, which also return it to Wait.
    /// OnDisable unsubscribes, so a disabled instance is not reset by reloads.
    /// </summary>
    protected void OnEnable()
    {
        SetStatus(Status.Wait);
        ReloadScreen.OnLevelReload += ReloadScreenOnOnLevelReload;
    }

    protected void OnDisable()
    {
        ReloadScreen.OnLevelReload -= ReloadScreenOnOnLevelReload;
    }

    private void ReloadScreenOnOnLevelReload()
    {
        SetStatus(Status.Wait);
    }

    protected void FixedUpdate()
    {
        UpdatePhysics();
    }

    private void GetTarget()
    {
        CarScript car = CarScript.Instance;
        if (car != null)
        {
            target = car.GetComponent<Rigidbody>();
        }
    }

    protected void Update()
    {
        // Only the Following state re-targets the agent: every GetNewTargetTime seconds, or sooner
        // if the car moves more than TargetArea away from the destination.
        if (status == Status.Following)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                timer = GetNewTargetTime;
                Agent.SetDestination(target.position);
            }
            else if (target != null)
            {
                float targetDistance = (target.position - Agent.destination).magnitude;
                if (targetDistance > TargetArea)
                {
                    Agent.SetDestination(target.position);
                }
            }
        }
        // Checked every frame: both clips are muted while the result screen is showing and unmuted
        // otherwise.
        if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Result)
        {
            TrailClip.mute = true;
            AttackClip.mute = true;
        }
        else
        {
            TrailClip.mute = false;
            AttackClip.mute = false;
        }
    }

    private void UpdatePhysics()
    {
        if (target == null)
        {
            GetTarget();
        }
        if (target == null)
        {
            return;
        }
        // A handler may call SetStatus, so the next physics step runs the new state's handler.
        switch (status)
        {
            case Status.Following:
                FollowTarget();
                break;
            case Status.PreparingAttack:
                PrepareAttack();
                break;
            case Status.BeginAttacking:
                Attack();
                break;
            case Status.Attacking:
                EndAttack();
                break;
            case Status.Wait:
                Wait();
                break;
        }
        // Zeroes the agent child's local x and z so the path planner moves with the body.
        Agent.transform.localPosition = Agent.transform.localPosition.y * Vector3.up;


        RaycastHit hit;
        var layerMask = 34816;

        // Casts 40 units down from 6 units above the body against the fixed layer mask, so the
        // trail particles sit on the surface hit. Without a hit, they stay at the body's position.
        if (Physics.Raycast(transform.position + 6 * Vector3.up, Vector3.down, out hit, 40.0f, layerMask))
        {
            var heightPos = transform.position;
            heightPos.y = hit.point.y;
            TrailParticles.transform.position = heightPos;
        }
        else
        {
            TrailParticles.transform.position = transform.position;
        }
    }

    /// <summary>
    /// Does nothing until the star count is reached. Then, for each triggered area, it tries to
    /// teleport if the car is more than 120 units away, or switches to Following otherwise. With
    /// several triggered areas, the check repeats within the same step.
    /// </summary>
    private void Wait()
    {
        if (Singleton<GameManager>.Instance.playerStars < StairsRequiredToSpawn)
        {
            return;
        }
        for (int i = 0; i < AreaTriggers.Count; i++)
        {
            if (AreaTriggers[i].AreaTriggered)
            {
                var carDistance = (transform.position - CarScript.Instance.transform.position).magnitude;
                const float teleportDistance = 120;

                if (carDistance > teleportDistance)
                {
                    TryTeleport();
                }
                else
                {
                    SetStatus(Status.Following);
                }

            }
        }
    }

    /// <summary>
    /// Counts down the reload time and drops back to Wait when no area is triggered or the car is
    /// over 200 units away. Otherwise it drives along the path and may start an attack.
    /// </summary>
    protected void FollowTarget()
    {
        if (statusTimer > 0)
        {
            statusTimer -= Time.fixedDeltaTime;
        }

        bool triggerEnabled = false;

        for (int i = 0; i < AreaTriggers.Count; i++)
        {
            if (AreaTriggers[i].AreaTriggered == true)
            {
                triggerEnabled = true;
                break;
            }
        }

		if (!triggerEnabled || (transform.position - CarScript.Instance.transform.position).magnitude > 200f)
		{
			SetStatus(Status.Wait);
			return;
		}

        var dir = Agent.desiredVelocity;
        float distance = (transform.position - Agent.destination).magnitude;
        const float flyTargetDistance = 3f;
        const float flyInAirDistance = 6f;
        // Ease is 0 within 3 units of the destination and 1 from 9 units on. For example, 6 units
        // gives 0.5, an even mix of the car's velocity and the path velocity.
        float distanceEase = (distance - flyTargetDistance) / flyInAirDistance;
        distanceEase = Mathf.Clamp01(distanceEase);
        dir = Vector3.Lerp(target.velocity, dir, distanceEase);

        dir.y = 0;

        float minSpeed = 5f;
        if (dir.magnitude < minSpeed)
        {
            dir = dir.normalized * minSpeed;
        }

        var currentSpeed = Rigidbody.velocity;
        currentSpeed.y = 0;
        var dSpeed = dir - currentSpeed;
        // Force needed to reach the wanted planar velocity in one step, capped to Force while
        // keeping its direction.
        var DesiredForce = Rigidbody.mass * dSpeed / Time.fixedDeltaTime;
        var force = Mathf.Min(DesiredForce.magnitude, Force) * DesiredForce.normalized;
        Rigidbody.AddForce(force, ForceMode.Force);

        // An attack starts only after the reload timer has run out, with the car slower than
        // AttackMinSpeed and closer than AttackMinDistance.
        if (statusTimer <= 0)
        {
            if (target.velocity.magnitude < AttackMinSpeed)
            {
                var worldDistance = (transform.position - target.position).magnitude;
                if (worldDistance < AttackMinDistance)
                {
                    SetStatus(Status.PreparingAttack);
                }
            }
        }
    }

    protected void PrepareAttack()
    {
        statusTimer -= Time.fixedDeltaTime;
        if (statusTimer <= 0)
        {
            SetStatus(Status.BeginAttacking);
        }

        // The trail sound fades linearly from 1 toward 0 over PrepareAttackTime.
        TrailClip.volume = statusTimer / PrepareAttackTime;
    }

    /// <summary>
    /// Stays in BeginAttacking for AttackTime, then switches to Attacking.
    /// </summary>
    protected void Attack()
    {
        statusTimer -= Time.fixedDeltaTime;
        if (statusTimer <= 0)
        {
            SetStatus(Status.Attacking);
        }
    }

    protected void EndAttack()
    {
        statusTimer -= Time.fixedDeltaTime;

        // The sine, scaled by 3 and clamped, keeps the graphics fully raised for most of the
        // phase. With EndAttackTime 4 they are at the top while statusTimer is between about 0.43
        // and 3.57, and they rise at the start and sink at the end.
        float normalizedTime = Mathf.Sin(Mathf.PI * (statusTimer / EndAttackTime))*3f;
        normalizedTime = Mathf.Clamp01(normalizedTime);

            Graphics.transform.localPosition =
            Vector3.up*Mathf.Lerp(RendererLowerPosition, RendererHigherPosition, normalizedTime);

        if (statusTimer <= 0)
        {
            SetStatus(Status.Following);
        }
    }

    private void SetStatus(Status newStatus)
    {
        // Baseline for every state: kinematic trigger body, hidden graphics, deadly trigger off
        // and both emitters off. The switch below turns on only what the new state needs.
        Rigidbody.isKinematic = true;
        Collider.isTrigger = true;
        Graphics.gameObject.SetActive(false);
        DeadlyTrigger.TriggerEnabled = false;
        TrailParticles.enableEmission = false;
        AreaParticles.enableEmission = false;

        status = newStatus;

        switch (status)
        {
            case Status.Following:
                TrailClip.Play();
                TrailClip.volume = 1f;
                // Following starts with ReloadAttackTime on the timer, so another attack cannot
                // begin right away.
                statusTimer = ReloadAttackTime;
                Rigidbody.isKinematic = false;
                Collider.isTrigger = false;
                TrailParticles.enableEmission = true;
                break;
            case Status.PreparingAttack:
                statusTimer = PrepareAttackTime;
                break;
            case Status.BeginAttacking:
                CameraScript.Instance.CameraShake(1, 0, 2, 0);
                statusTimer = AttackTime;
                // Jumps to the car's current position; the attack takes effect there after
                // AttackTime.
                transform.position = target.position;
                AreaParticles.enableEmission = true;
                AreaParticles.Play();
                break;
            case Status.Attacking:
                TrailClip.Stop();
                AttackClip.Play();
                statusTimer = EndAttackTime;
                Graphics.transform.localPosition = Vector3.up * RendererLowerPosition;
                Graphics.gameObject.SetActive(true);
                Graphics.playbackTime = 0f;
                // Only the Attacking state enables the deadly trigger, so damage happens only
                // while the graphics are up.
                this.DeadlyTrigger.TriggerEnabled = true;
                AreaParticles.enableEmission = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Aims at the point 92 units ahead of the car, along its forward direction (Ray normalizes its
    /// direction, so distance alone sets the range). It asks EnemyManager.WalkablePointToSpawn for
    /// a position there and moves only if no collider on the layer mask is within 20 units. It
    /// returns whether it moved. The state stays Wait; if the new position is within 120 units, the
    /// next Wait call switches to Following.
    /// </summary>
    protected bool TryTeleport()
    {
        var ignoreLayers = 512;

        Transform carTransform = CarScript.Instance.transform;


        var targetDir = carTransform.forward;

        float distance = 92f;
        var desiredRay = new Ray(carTransform.position, targetDir * distance);

        Vector3 targetPos;
        var canTeleport = Singleton<EnemyManager>.Instance.WalkablePointToSpawn(desiredRay.GetPoint(distance), out targetPos);
        var isObstacle = canTeleport && Physics.CheckSphere(targetPos, 20, ignoreLayers);

        if (canTeleport && isObstacle==false)
        {
            transform.position = targetPos;
            return true;
        }

        return false;
    }

}
