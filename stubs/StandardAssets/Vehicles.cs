// Working replacement for Unity Standard Assets' car controllers (UnityStandardAssets.Vehicles.Car), with the
// members this game calls: CarController.Move drives the Rigidbody along its forward up to m_Topspeed, with
// m_FullTorqueOverAllWheels / mass as its acceleration, and turns it by the steering; CarUserControl drives at the
// throttle the game sets (velocity) with the horizontal input axis, backwards while autoReverse; CarAIControl
// drives toward its target and wanders while confused or randomMovement. No wheel or suspension simulation.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	public class CarController : MonoBehaviour
	{
		public float m_Topspeed = 40f;
		public float m_FullTorqueOverAllWheels = 10000f;
		public float m_SteerSpeed = 90f;
		public WheelCollider[] m_WheelColliders = new WheelCollider[4];
		public float suspensionsDistance;

		public void Move(float steering, float accel, float footbrake, float handbrake)
		{
			Rigidbody body = GetComponent<Rigidbody>();
			steering = Mathf.Clamp(steering, -1f, 1f);
			accel = Mathf.Clamp(accel, -1f, 1f);
			Vector3 forward = transform.forward;
			forward.y = 0;
			if (forward.sqrMagnitude < 1e-6f) forward = Vector3.forward;
			forward = forward.normalized;
			Vector3 velocity = body.velocity;
			float speed = Vector3.Dot(velocity, forward);
			float acceleration = m_FullTorqueOverAllWheels / body.mass;
			speed = Mathf.MoveTowards(speed, accel * m_Topspeed, acceleration * Time.fixedDeltaTime);
			if (Mathf.Abs(speed) > 1f)
			{
				float turn = steering * m_SteerSpeed * Time.fixedDeltaTime * Mathf.Sign(speed);
				forward = Quaternion.AngleAxis(turn, Vector3.up) * forward;
			}
			transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
			body.velocity = forward * speed + Vector3.up * velocity.y;
		}
	}

	[RequireComponent(typeof(CarController))]
	public class CarUserControl : MonoBehaviour
	{
		public float velocity;
		public bool autoReverse;
		bool touchPressure;
		CarController m_Car;

		void Awake()
		{
			m_Car = GetComponent<CarController>();
			RefreshSettings();
		}

		public void RefreshSettings()
		{
			touchPressure = PlayerPrefs.GetInt("TouchPressure", 0) != 0;
		}

		void FixedUpdate()
		{
			float h = Input.GetAxis("Horizontal");
			m_Car.Move(h, autoReverse ? -velocity : velocity, 0f, 0f);
		}
	}

	[RequireComponent(typeof(CarController))]
	public class CarAIControl : MonoBehaviour
	{
		public bool confused;
		public bool randomMovement;
		Transform m_Target;
		CarController m_Car;
		float wanderSeed;

		void Awake()
		{
			m_Car = GetComponent<CarController>();
			wanderSeed = Random.Range(0f, 100f);
		}

		public void SetTarget(Transform target) { m_Target = target; }

		void FixedUpdate()
		{
			if (m_Target == null)
			{
				m_Car.Move(0f, 0f, 0f, 0f);
				return;
			}
			float steer;
			if (confused || randomMovement)
			{
				steer = Mathf.Sin(Time.time * 3f + wanderSeed);
			}
			else
			{
				Vector3 local = Quaternion.Inverse(transform.rotation) * (m_Target.position - transform.position);
				steer = Mathf.Clamp(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg / 30f, -1f, 1f);
			}
			m_Car.Move(steer, 1f, 0f, 0f);
		}
	}

	public class WheelEffects : MonoBehaviour
	{
		public ParticleSystem skidParticles;
		public Transform SkidTrailPrefab;
	}
}
