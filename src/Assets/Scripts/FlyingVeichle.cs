/*
 * Moves a rigidbody toward points chosen around the player car. It uses a NavMeshAgent only to
 * plan the path and applies capped forces itself. Update picks a new random destination every
 * GetNewTargetTime seconds, or sooner when the car drifts more than TargetArea from the current
 * one, and tilts the Graphics child toward the velocity. FixedUpdate reads the agent's desired
 * velocity, blends it toward the car's velocity near the destination, and pushes the body toward
 * that planar velocity. The car's rigidbody is looked up lazily and cached in target.
 */
using System;
using UnityEngine;

public class FlyingVeichle : MonoBehaviour
{
    public UnityEngine.NavMeshAgent Agent;
    public Rigidbody Rigidbody;
    public GameObject Graphics;
    public float Force = 10;
    public float GetNewTargetTime = 3;
    public float TargetArea = 10f;
    public float RotationSpeed = 30;
    public float MaxRotation = 45;

    private Rigidbody target;
    /// <summary>
    /// Counts down in Update. It starts at zero, so the first frame already picks a destination.
    /// </summary>
    private float timer;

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
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            timer = GetNewTargetTime;
            GetNewTargetPosition();
        }
        else if (target != null)
        {
            float targetDistance = (target.position - Agent.destination).magnitude;
            if (targetDistance > TargetArea)
            {
                GetNewTargetPosition();
            }
        }

        UpdateGraphics();
    }

    private void UpdatePhysics()
    {
        if (target == null)
        {
            return;
        }

        // Keeps the body upright by resetting any rotation and freezing rotation constraints, so
        // physics cannot tip it afterwards.
        if (transform.rotation != Quaternion.identity)
        {
            transform.rotation = Quaternion.identity;
            Rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }
        var dir = Agent.desiredVelocity;
        float distance = (transform.position - Agent.destination).magnitude;
        const float distanceEase = 5f;
        // Vector3.Lerp clamps its factor to 0..1. At distance 0 the body copies the car's
        // velocity, and from 5 units on it uses the agent's path velocity; at 2.5 units the two
        // are mixed evenly.
        dir = Vector3.Lerp(target.velocity, dir, distance / distanceEase);

        // Zeroes the agent child's local x and z, keeping only its height, so the path planner
        // moves with the rigidbody.
        Agent.transform.localPosition = Agent.transform.localPosition.y * Vector3.up;

        dir.y = 0;

        float minSpeed = 5f;
        // Raises planar speed to at least 5. A zero vector stays zero, because its normalized form
        // is zero.
        if (dir.magnitude < minSpeed)
        {
            dir = dir.normalized * minSpeed;
        }

        var currentSpeed = Rigidbody.velocity;
        currentSpeed.y = 0;
        var dSpeed = dir - currentSpeed;
        // This is the force that would reach the wanted planar velocity in one physics step (mass
        // × Δv / Δt), capped to Force while keeping its direction. For example, mass 1, Δv 2 and
        // Δt 0.02 give 100, which is cut to 10 with the default Force.
        var DesiredForce = Rigidbody.mass * dSpeed / Time.fixedDeltaTime;
        var force = Mathf.Min(DesiredForce.magnitude, Force) * DesiredForce.normalized;
        Rigidbody.AddForce(force, ForceMode.Force);
    }

    protected void UpdateGraphics()
    {
        var targetDir = Rigidbody.velocity;
        targetDir.y = 0;
        // When the planar velocity is zero, the body's flattened forward direction is used as the
        // heading instead.
        var targetDirNorm = targetDir.normalized;
        if (targetDirNorm == Vector3.zero)
        {
            targetDirNorm = transform.forward;
            targetDirNorm.y = 0;
            targetDirNorm.Normalize();
        }
        var targetRot = Quaternion.LookRotation(targetDirNorm, Vector3.up);

        if (Rigidbody.velocity.magnitude > 5f)
        {
            var targetDirFlying = Vector3.down;
            var up = targetDirNorm;

            // The lean fraction grows with planar speed relative to the agent's speed. With
            // MaxRotation 45 and both speeds equal, it is 45/360 = 0.125 of the way from level to
            // nose-down, and Quaternion.Lerp clamps it at 1.
            var rollAngle = MaxRotation/360f*targetDir.magnitude / Agent.speed;
            var targetRotRoll = Quaternion.Lerp(targetRot, Quaternion.LookRotation(targetDirFlying, up), rollAngle);

            // RotateTowards limits the turn to RotationSpeed degrees per second.
            Graphics.transform.rotation = Quaternion.RotateTowards(Graphics.transform.rotation, targetRotRoll, RotationSpeed * Time.deltaTime);
        }
        else
        {
            Graphics.transform.rotation = Quaternion.RotateTowards(Graphics.transform.rotation, targetRot, RotationSpeed * Time.deltaTime);
        }
    }

    /// <summary>
    /// Limits targetDir's horizontal heading to within maxAngle degrees of currentDir's heading,
    /// keeping its horizontal length and its y. Headings come from Atan2 on the x/z plane, and the
    /// difference is wrapped into about -π..π. For example, current heading 0°, target 90° and
    /// maxAngle 30° give a 30° heading.
    /// </summary>
    protected Vector3 GetDirFromAngle(float maxAngle, Vector3 currentDir, Vector3 targetDir)
    {
        Vector2 targetDir2 = new Vector2(targetDir.x, targetDir.z);
        Vector2 currentDir2 = new Vector2(currentDir.x, currentDir.z);
        float targetAngle = Mathf.Atan2(targetDir2.y, targetDir2.x);
        float currentAngle = Mathf.Atan2(currentDir2.y, currentDir2.x);
        float angleDiff = ((targetAngle - currentAngle) + Mathf.PI) % (Mathf.PI * 2f) - Mathf.PI;
        float wrappedDiff = (angleDiff < -Mathf.PI) ? (angleDiff + Mathf.PI * 2f) : angleDiff;
        float maxRadians = maxAngle * Mathf.Deg2Rad;
        if (Mathf.Abs(wrappedDiff) > maxRadians)
        {
            wrappedDiff = currentAngle + (maxRadians * Mathf.Sign(wrappedDiff));
            targetDir2 = new Vector2(Mathf.Cos(wrappedDiff), Mathf.Sin(wrappedDiff)) * targetDir2.magnitude;
            targetDir = new Vector3(targetDir2.x, targetDir.y, targetDir2.y);
        }
        return targetDir;
    }

    /// <summary>
    /// Picks a point 5..TargetArea units from the car, within ±45° of its direction of travel (or
    /// of its facing below speed 5). The agent is sent there only if the point is more than 5 units
    /// from the current destination. Returns without change when no car exists.
    /// </summary>
    private void GetNewTargetPosition()
    {
        if (target == null)
        {
            GetTarget();
        }
        if (target == null)
        {
            return;
        }

        float targetDistance = UnityEngine.Random.Range(5f, TargetArea);
        var targetRot = UnityEngine.Random.Range(-45f, 45f);
        Vector3 targetDir;

        var carSpeed = target.velocity.magnitude;
        float minSpeed = 5f;
        if (carSpeed > minSpeed)
        {
            targetDir = target.velocity.normalized;
        }
        else
        {
            targetDir = target.transform.forward;
        }
        var rot = Quaternion.AngleAxis(targetRot, Vector3.up);



        var tryPosition = target.position + rot*targetDir*targetDistance;
        var tryDistance = (tryPosition - Agent.destination).magnitude;
        // Here minSpeed (5) acts as a distance threshold, so small shifts do not trigger a repath.
        if (tryDistance > minSpeed)
        {
            Agent.SetDestination(tryPosition);
        }
    }
}
