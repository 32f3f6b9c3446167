/*
 * Simulates one raycast-suspension race car and its sound and effects, and can also be driven by
 * an AI component. FixedUpdate is the core of the class. It turns button flags and keyboard state
 * into smoothed throttle and steering values. It then reads the surface under the car, applies a
 * spring-damper force per wheel, adds grip, drive and angular-damping forces, yaws the body, caps
 * the speed and starts a respawn when the car is stuck. UI buttons, triggers and collisions only
 * set flags, multipliers and timers (boost, slowdown, cooldown), and FixedUpdate consumes or
 * decays these each step. Coroutines handle rewinds and respawns: they make the body kinematic,
 * toggle colliders and visuals, and set the `_killing` and `_rewindStarted` flags that make
 * FixedUpdate return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TapticPlugin;
using UnityEngine;
using Random = UnityEngine.Random;

#pragma warning disable 649
#pragma warning disable 469
/// <summary>
/// Needs a Rigidbody on the same object and a `carAI` reference that is set by the end of Start.
/// Its `enabled` flag is read without a null check in Start, audio setup and FixedUpdate.
/// </summary>
public class CarController : MonoBehaviour
{
	/// <summary>
	/// Centre-of-mass target the body eases toward while on a jump ramp. Small ramps use half of
	/// it, and landing restores `com`.
	/// </summary>
	private static readonly Vector3 JumpCom = new Vector3(0, 0f, -0.21f);

	public Material[] CarPaints;//The materials we will use to change the texture of the car.
	public GameObject Flag;//Flag of the winner.
	/// <summary>
	/// Index of the current paint in CarPaints. It starts at 0, so the first Btn_Recolor call shows
	/// index 1.
	/// </summary>
	int matnumber;//Int zero.

	public HitParticles HitParticle;
	public Renderer CarRenderer;
	public bool SeeInspector = false;
	public CapsuleCollider RearCollider;
	public CapsuleCollider FrontCollider;
	public LayerMask myLayerMask;
	public LayerMask myLayerMask2;
	public bool b_Pause;
	public AnimationCurve curveRotation;
	public AnimationCurve curveAcceleration;
	public int playerNumber = 0;
	public string Input_Left = "Left";//Input Horizontal for stering rotation movment
	public string Input_Right = "Right";//Input Horizontal for stering rotation movment
	public string Input_Accelerator = "Vertical";//Input for acceleration movment
	public string Input_Break = string.Empty;
	public string Respawn = string.Empty;
	public float MaxSpeed = 3;//Max Car Speed
	public float offsetSpeedDifficultyManager = 0f;
	public float offsetSpeedForMobile = 0.2f;
	public float CarRotationSpeed = 1.5f;//Car Rotation Speed
	public float offsetRotationForMobile = 0f;
	/// <summary>
	/// Velocity magnitude, refreshed each unpaused physics step. The respawn check at the end of
	/// FixedUpdate also reads it, and that check runs even when the main block is skipped.
	/// </summary>
	float Speed = 0;//private var to calculate the speed.
	Rigidbody rb;
	public float SpringHeight = 0.11f;
	public float springConstant = 28500.0f;//This is the spring force for the acceleration.
	public float damperConstant = 6500.0f;//This is the force for the damper.
	public float restLength = 0.11f;
	public float dis = 0.2f;
	public Vector3 eulerAngleVelocity;
	public Transform t_ApplyForce;
	public float offsetWheelFront = 1;
	public float offsetWheelRear = 1;
	public Vector3 com;
	public float Force = 120f;
	public float BrakeForce = 35f;

	/// <summary>
	/// Reset to 0 every step and incremented for each wheel ray that hits. Drive, grip and
	/// steering-feel logic run only when at least 2 wheels are down.
	/// </summary>
	public int NumberOfWheelThatTouchGround;
	public float Coeff = 0.15f;
	public float refCoeffZ_Min = -0.1f;
	public float refCoeffZ_Max = 0.4f;
	public float CoeffZWhenCarIsSlow = 10f;
	public float CoeffZ = 0.1f;
	/// <summary>
	/// Sign applied to steering so it inverts when reversing. It climbs toward +1 at 7 per second
	/// and falls toward -1 at 3 per second. With fdt 0.02, going from -1 to +1 takes about 15
	/// steps.
	/// </summary>
	private float DirBackward_ = 1;
	public GameObject[] RayCastWheels;
	private Transform[] RayCastWheelTransforms;
	public GameObject rearCapsuleCollider;
	public GameObject frontCapsuleCollider;
	public float WheelSizeRear;
	public float WheelSizeFront;
	public float LenghtWheelsDistance = 0.127f;
	public float RearWheelsDistance = 0.07f;
	public float FrontWheelsDistance = 0.07f;
	public float PicWheelSize = 0.19f;
	/// <summary>
	/// Per-wheel suspension state, indexed like RayCastWheels. The fixed size of 4 means at most
	/// four wheel rays.
	/// </summary>
	private float[] springforce2 = new float[4];
	private float[] damperForce2 = new float[4];
	private float[] previous_Length2 = new float[4];
	private float[] current_Length2 = new float[4];
	private float[] springVelocity2 = new float[4];
	public GameObject[] Wheel_X_Rotate = new GameObject[4];
	/// <summary>
	/// Resting local height of each visual wheel, recorded in Awake. An airborne wheel eases back
	/// to this height.
	/// </summary>
	public List<float> Wheel_X_RefLocalPosition = new List<float>();
	private Transform[] Wheel_X_Rotate_Transforms = new Transform[4];
	public GameObject[] Wheel_Z_Rotate = new GameObject[4];
	/// <summary>
	/// Only slots 0 and 1 are used. Slot 0 is a hidden steering angle that drives skid detection
	/// and lateral grip. Slot 1 is the visible yaw of the front wheels.
	/// </summary>
	public float[] tmpAngle = new float[4];
	/// <summary>
	/// Drive-force multiplier for the current surface. Each step it is rebuilt from 1, reduced per
	/// wheel on rough ground, then smoothed from the previous value.
	/// </summary>
	private float _groundForce = 0f;

	//Audio
	public AudioSource audio_;//Motor sound
	/// <summary>
	/// Extra engine pitch added on grass, snow, sand and oil, smoothed like `_groundForce`.
	/// </summary>
	private float _groundAudioPitchEffect;
	public AudioSource objSkid_Sound;//Audio from derapage.
	public AudioSource obj_CarImpact_Sound;//Audio from impacts.
	public AudioSource oilSound;//Audio when driving on oil
	public float MaxAudioPitch = 0.9f;//Max pitch value
	public float impactVolumeMax = 0.3f;
	/// <summary>
	/// True while the skid sound is unmuted, so mute is toggled once per skid rather than every
	/// step.
	/// </summary>
	private bool Once;
	public bool b_Grounded_Audio;
	public float tmpmulti;
	public float tmprotate;

	/// <summary>
	/// Throttle value, roughly -1 to 1. It ramps up at 8 per second and down at 4 per second, and
	/// the check comes before the add, so one step can take it a little past either bound.
	/// </summary>
	public float Input_Acceleration;
	public bool b_btn_Acce;
	public bool b_btn_Break;
	/// <summary>
	/// Steering value from -1 (left branch) to +1 (right branch). It multiplies the yaw rotation
	/// and selects the wheel and skid angles.
	/// </summary>
	public float btn_Rotation;
	public bool b_btn_Left;
	public bool b_btn_Right;
	public bool b_RespawnMobile;
	public GameObject CarBodyCollider;
	public CarPathFollow carPathFollow;//Reference to the carpathfollow script.
	float timerBeforeRespawn;//Respawn timer.
	public GameObject RespawnCloud;//reference to the respawn cloud.
	/// <summary>
	/// Set for the duration of RepawnInitialization so repeated respawn requests are ignored.
	/// </summary>
	public bool b_CarIsRespawning = false;//Make sur the player can't spam the Respawn key.
	public Transform objRespawn;
	public GameObject Capsule_Rear;//Reference to the rear collider.
	public GameObject Capsule_Front;//Reference to the front collider.
	public GameObject BodyCollider;//Reference to the Body collider.
	public Collider ColliderCarOnBack;//Reference to the collider when the player flip with the car
	public GameObject Grp_BodyPlusBlobShadow;
	public float pivotOffsetZ = 0;
	public KeyCode key_Left = KeyCode.LeftArrow;//If the player choosed to play with the keyboard(E). The left key value.
	public KeyCode key_Right = KeyCode.RightArrow;//If the player choosed to play with the keyboard(E). The right key value.
	public KeyCode key_Up = KeyCode.UpArrow;//If the player choosed to play with the keyboard(E). The Up key value.
	public KeyCode key_Down = KeyCode.DownArrow;//If the player choosed to play with the keyboard(E). The Down key value.
	public KeyCode key_Respawn = KeyCode.H;//If the player choosed to play with the keyboard(E). The respawn key value.
	public bool b_AutoAcceleration;
	public bool b_random;
	public CarAI carAI;
	public float randomSpeedOffset = 0;//Random speed value
	public bool b_CarAccelerate = false;
	public float tmpFakeBodyRotation;
	public float BodyRotationValue = 5f;
	public bool StopAcceleration;
	/// <summary>
	/// Slide_01 weights the wheel's own up axis and Slide_02 weights world up in the suspension
	/// force direction. Slide_03 is a 0..1 ramp fed to curve_01 to time the blend.
	/// </summary>
	float Slide_01 = 1f;
	float Slide_02;
	float Slide_03;
	public AnimationCurve curve_01;
	/// <summary>
	/// 0..1 measure of how long steering has been held, fed to curveRotation to shape how fast
	/// `btn_Rotation` reaches full lock.
	/// </summary>
	public float ReachMaxRotation;
	/// <summary>
	/// 0..1 ramp fed to curveAcceleration for the drive force. It is reset to 0 whenever no pedal
	/// is held.
	/// </summary>
	public float ReachMaxRotationAcc;
	/// <summary>
	/// -1 after steering left, +1 after steering right, 0 after release. A player cannot switch
	/// straight to the other side until it returns to 0.
	/// </summary>
	public int turnDirection;
	public float t;
	public bool b_allowRandomCarValue = true;
	public bool b_CarMoveForward = true;
	public bool raceIsFinished;
	public bool b_CountdownActivate;
	public bool b_MaxAccelerationAfterCountdown = true;
	public float DurationBeforeCarRespawn = 1f;//respawn timer.
	Vector3 tmpVelocity;
	public GameObject camTarget;
	[HideInInspector]
	public float DistanceSpeedModifier;
	public bool InFront;
	public bool b_InitInputWhenGameStart = true;

	/// <summary>
	/// Drive multiplier that only decays while above 1, at 3 to 5 per second depending on steering.
	/// A steering collision resets it to 1.
	/// </summary>
	private float _speedSkidChanger = 1f;
	/// <summary>
	/// Drive multiplier that moves toward `_speedToChanger` while `_speedTimer` runs (boost pads,
	/// Slower), then returns to 1.
	/// </summary>
	private float _speedChanger = 1f;
	/// <summary>
	/// Random 0.1 to 0.25 added to an AI car's speed modifier, re-rolled every 10 seconds while
	/// `DistanceSpeedModifier` exceeds 1.1.
	/// </summary>
	float _timeBasedBoost;
	float _timeBasedBoostTimer;
	/// <summary>
	/// Grows while steering hard and shrinks 8 times faster after release. Above 0.15 it enables
	/// drift particles and skid trails.
	/// </summary>
	float _skidTimer;
	Transform _transform;
	Vector3 _startPosition;
	Quaternion _startRotation;
	private CarParticles[] _carParticles = default;
	private CarShadow _carShadow;
	private bool _rewindStarted;
	private float _sliding;
	/// <summary>
	/// Counts countdown time. After 0.5 seconds the body is frozen as kinematic, and it is unfrozen
	/// on the first racing step.
	/// </summary>
	private float _startKineMaticTimer;
	private bool _jumping;
	private float _jumpAirTime;
	private float _jumpForce;
	private Vector3 _jumpForceVector;
	private bool onOil;
	/// <summary>
	/// Lateral grip factor. It moves toward 0.6 off oil and toward 0 on oil, so the car loses
	/// sideways grip on oil.
	/// </summary>
	private float oilCoeff;
	/// <summary>
	/// Extra top speed earned by holding the cap while driving straight, up to 0.5. It also
	/// increases longitudinal drag.
	/// </summary>
	private float maxedBoost;
	/// <summary>
	/// While true, FixedUpdate does nothing after the rewind check. KillCar and
	/// RepawnInitialization set it, and RewindToStart clears it.
	/// </summary>
	private bool _killing;
	public bool GotHit { get; private set; }

	private void Awake()
	{
		// Caches transforms and resting wheel heights before Start. Wheel_X_Rotate must have at
		// most 4 entries to fit the fixed-size transform array.
		_transform = transform;
		tmprotate = 0.1f;
		_startPosition = _transform.position;
		_startRotation = _transform.rotation;
		for (int i = 0; i < Wheel_X_Rotate.Length; i++)
		{
			Wheel_X_Rotate_Transforms[i] = Wheel_X_Rotate[i].transform;
			// Only the local y is kept. The FixedUpdate wheel code always zeroes local x and z
			// anyway.
			Wheel_X_RefLocalPosition.Add(Wheel_X_Rotate[i].transform.localPosition.y);
		}
		RayCastWheelTransforms = new Transform[RayCastWheels.Length];
		for (int i = 0; i < RayCastWheels.Length; i++)
		{
			RayCastWheelTransforms[i] = RayCastWheels[i].transform;
		}
		if (HitParticle != null)
			HitParticle.CreatePool();
		_carParticles = GetComponentsInChildren<CarParticles>();
		_carShadow = GetComponentInChildren<CarShadow>();
	}

	//We call this fonction from the UIController. And depends of the difficulty level, we have different values.
	public void SetDifficulty()
	{
		// AI cars take their own difficulty setup. A player car is scaled instead: MaxSpeed 3
		// becomes 2.55 and CarRotationSpeed 1.5 becomes 1.35. Calling this twice compounds the
		// reduction.
		if (carAI.enabled)
			carAI.SetupAIDifficulty();
		else
		{
			MaxSpeed *= 0.85f;
			CarRotationSpeed *= 0.9f;
		}
	}

	private void Start()
	{
		DistanceSpeedModifier = 1f;
		if (b_InitInputWhenGameStart)
			UpdateCarInputs();
		rb = GetComponent<Rigidbody>();
		// Device scaling comes first, then steering speed is halved. With a modifier of 1,
		// CarRotationSpeed 1.5 ends at 0.75.
		MaxSpeed *= DeviceSettings.SpeedModifier;
		CarRotationSpeed *= DeviceSettings.SpeedModifier;

		CarRotationSpeed *= 0.5f;

		var v = eulerAngleVelocity;
		v.y *= DeviceSettings.SpeedModifierRotation;
		eulerAngleVelocity = v;

		// Low, slightly forward centre of mass. It is kept in `com` so landing from a jump can
		// restore it.
		com = new Vector3(0, 0, 0.012f);
		rb.centerOfMass = com;

		audio_ = audio_.gameObject.GetComponent<AudioSource>();
		objSkid_Sound = objSkid_Sound.gameObject.GetComponent<AudioSource>();
		obj_CarImpact_Sound = obj_CarImpact_Sound.gameObject.GetComponent<AudioSource>();
		// A CarAI on this object replaces the inspector reference. After this, `carAI` must not be
		// null.
		if (GetComponent<CarAI>())
			carAI = GetComponent<CarAI>();
		// AI cars auto-accelerate, and `b_AutoAcceleration` also turns off every keyboard and axis
		// path in FixedUpdate.
		if (carAI.enabled)
			b_AutoAcceleration = true;

		InitCarAudioSource();
	}
	public void UpdateCarInputs()
	{
		// Controller
		Input_Left = PlayerPrefs.GetString("PP_" + playerNumber + "_Pad_Left");
		// Each binding is read from a PlayerPrefs key built as "PP_" + player number + suffix, so
		// each player has separate bindings.
		Input_Right = PlayerPrefs.GetString("PP_" + playerNumber + "_Pad_Right");
		Input_Accelerator = PlayerPrefs.GetString("PP_" + playerNumber + "_Pad_Acceleration");
		Input_Break = PlayerPrefs.GetString("PP_" + playerNumber + "_Pad_Break");

		//Keyboard
		Respawn = PlayerPrefs.GetString("PP_" + playerNumber + "_Pad_Respawn");
		// The stored respawn key name becomes a KeyCode. An unknown name yields KeyCode.None.
		key_Respawn = FindTheKeyCodeUpdate(PlayerPrefs.GetString("PP_" + playerNumber + "_Desktop_Respawn"));
	}
	public KeyCode FindTheKeyCodeUpdate(string playerLoad)
	{
		// Scans every KeyCode value and returns the first one whose name matches exactly,
		// otherwise KeyCode.None.
		foreach (KeyCode _keycode in Enum.GetValues(typeof(KeyCode)))
		{
			if (_keycode.ToString() == playerLoad)
				return _keycode;
		}
		return KeyCode.None;
	}
	public void InitCarAudioSource()
	{
		// The oil loop uses the first clip of the tagged audio item, together with that item's
		// volume and pitch.
		AudioController.AudioItem _handle = AudioController.Instance.GetAudioByTag(AudioTag.AudioTagEffect.Oil);
		oilSound.clip = _handle.clips[0];
		oilSound.volume = _handle.volume;
		oilSound.pitch = _handle.pitch;

		GameObject vcam = GameObject.FindGameObjectWithTag("CameraMainMenu");
		// The engine is unmuted only when no main-menu camera exists, that is, outside the menu
		// scene.
		if (vcam == null)
			audio_.mute = false;

		// A player car's sounds are mostly 2D so they stay audible. AI cars are fully 3D and fade
		// with distance.
		if (carAI.enabled == false)
		{
			audio_.spatialBlend = 0.25f;
			objSkid_Sound.spatialBlend = 0f;
			obj_CarImpact_Sound.spatialBlend = .5f;
		}
		else
		{
			audio_.spatialBlend = 1f;
			objSkid_Sound.spatialBlend = 1f;
			obj_CarImpact_Sound.spatialBlend = 1f;
		}
	}
	/// <summary>
	/// Mobile UI handlers only set flags. FixedUpdate overwrites `b_btn_Acce` every step from
	/// `b_btn_Break`, so these acceleration calls matter only through the brake flag.
	/// </summary>
	public void Btn_AccelerationActivate()
	{
		b_btn_Acce = true;
		b_btn_Break = false;
	}
	public void Btn_AccelerationDeactivate()
	{
		b_btn_Acce = false;
		b_btn_Break = false;
	}
	public void Btn_BreakActivate()
	{
		b_btn_Break = true;
	}
	public void Btn_BreakDeactivate()
	{
		b_btn_Acce = false;
		b_btn_Break = false;
	}
	public void Btn_LeftActivate()
	{
		// Pressing one side clears the other, so left and right are never both set by these
		// buttons.
		b_btn_Left = true;
		b_btn_Right = false;
	}
	public void Btn_LeftDeactivate()
	{
		b_btn_Left = false;
	}
	public void Btn_RightActivate()
	{
		b_btn_Right = true;
		b_btn_Left = false;
	}
	public void Btn_RightDeactivate()
	{
		b_btn_Right = false;
	}
	public bool IsRightPressed()
	{
		return b_btn_Right;
	}
	public bool IsLeftPressed()
	{
		return b_btn_Left;
	}
	public void Btn_Respawn()
	{
		// Only arms a request. FixedUpdate performs the respawn on a later step, and only for cars
		// that are not auto-accelerating.
		if (!raceIsFinished && !b_CountdownActivate && !b_CarIsRespawning)
			b_RespawnMobile = true;
	}
	public void Btn_Recolor()
	{
		matnumber++;
		// Cycles the paints with wraparound. With 3 paints, presses show 1, 2, 0, 1 and so on.
		if (matnumber < CarPaints.Length)
			CarRenderer.material = CarPaints[matnumber];
		else
		{
			matnumber = 0;
			CarRenderer.material = CarPaints[0];
		}
	}
	public void RewindOnAd()
	{
		// Entry point for returning the car to its start pose outside of FixedUpdate's rewind
		// handling.
		StartCoroutine(RewindToStart());
	}

	/// <summary>
	/// Runs in order: pre-race and countdown gating, rewind, input smoothing, body roll, ground
	/// probe, per-wheel suspension, grounded forces or airborne handling, yaw, speed cap, then the
	/// auto-respawn timer.
	/// </summary>
	void FixedUpdate()
	{

		// Nothing is simulated until the level has started and the countdown is over. During the
		// countdown the body becomes kinematic after 0.5 seconds so it cannot drift on the grid.
		if (UIController.Instance == null || UIController.Instance.CountDownRunning || !UIController.Instance.LevelStarted)
		{
			if (UIController.Instance != null && UIController.Instance.CountDownRunning)
			{
				_startKineMaticTimer += Time.fixedDeltaTime;
				if (_startKineMaticTimer > 0.5f)
				{
					rb.isKinematic = true;
				}
			}

			return;
		}

		var fdt = Time.fixedDeltaTime;
		// Inside FixedUpdate Unity's Time.deltaTime returns the fixed step, so both values are
		// equal here.
		var vdt = Time.deltaTime;

		// Only player 1 follows the UI rewind request. Challenge mode goes back to the start pose,
		// other modes go to the nearest path point. The method returns every step until the
		// coroutine clears `Rewind`, and `_rewindStarted` stops a second coroutine from starting.
		if (UIController.Instance.Rewind && playerNumber == 1)
		{
			if (!_rewindStarted)
			{
				if (GameModeController.Instance.CurrentMode == GameMode.Challenge)
				{
					StartCoroutine(RewindToStart());
				}
				else
				{
					StartCoroutine(RewindNow());
				}
			}

			return;
		}

		if (_killing)
			return;

		// Undoes the countdown freeze on the first racing step.
		if (rb.isKinematic)
			rb.isKinematic = false;


		// This condition holds exactly when `b_Pause` is false.
		if (!b_Pause || (!b_CarIsRespawning && !b_Pause))
		{
			if (b_RespawnMobile && !raceIsFinished && !b_CountdownActivate && !b_CarIsRespawning && !b_AutoAcceleration)
			{
				b_RespawnMobile = false;
				RespawnTheCar();
			}

			// The throttle is held unless braking, so every car drives forward by default and the
			// up key is only an extra path.
			b_btn_Acce = !b_btn_Break;

			// Example: Slower(0.3) sets the target to 0.7 for 0.1 seconds. At 15 per second with
			// fdt 0.02 the multiplier reaches 0.7 in one step. It then recovers at 0.16 per step,
			// 0.86 then 1.0.
			if (_speedTimer >0)
			{
				_speedTimer -= fdt;
				_speedChanger = Mathf.MoveTowards(_speedChanger, _speedToChanger, fdt*15);
			}
			else if (Math.Abs(_speedChanger-1f)>0.05f)
			{
				_speedChanger = Mathf.MoveTowards(_speedChanger, 1f, fdt * 8);
			}

			if (_speedSkidChanger > 1f)
			{
				_speedSkidChanger -= fdt * (Mathf.Abs(btn_Rotation) * 2 + 3);
			}

			// The collision slowdown fraction counts down at 1 per second and is clamped at 0.
			if (_collideSlowdown > 0)
			{
				_collideSlowdown -= fdt;
				if (_collideSlowdown < 0)
					_collideSlowdown = 0;
			}
			if (_timeBasedBoostTimer > 0)
				_timeBasedBoostTimer -= fdt;
			if (_blockForceTime > 0)
				_blockForceTime -= fdt;

			// The brake path ramps at half the rate of the throttle path. When neither is held,
			// the throttle relaxes to 0 at 4 per second.
			if (b_btn_Acce || (!b_AutoAcceleration && Input.GetKey(key_Up)))
			{
				if (Input_Acceleration < 1f)
					Input_Acceleration += vdt * 8;
				b_CarAccelerate = true;

			}
			else if (b_btn_Break || (!b_AutoAcceleration && Input.GetKey(key_Down)))
			{
				if (Input_Acceleration > -1f)
					Input_Acceleration -= vdt * 4;
				b_CarAccelerate = true;

			}
			else
			{
				Input_Acceleration = Mathf.MoveTowards(Input_Acceleration, 0, vdt * 4);
				b_CarAccelerate = false;
			}

			// A positive horizontal axis, the left key or the Left button steers toward -1. Each
			// path is blocked while `turnDirection` is +1. AI cars use only the button flags.
			// `btn_Rotation` moves at 6 × curveRotation(ReachMaxRotation) per second, so its
			// response speeds up the longer the turn is held.
			if (!b_AutoAcceleration && b_btn_Left && turnDirection != +1 || (!b_AutoAcceleration && Input.GetAxisRaw("Horizontal") >= .4f && turnDirection != +1) || (!b_AutoAcceleration && (Input.GetKey(key_Left) || Input.GetButton("Left")) && turnDirection != +1) || (b_AutoAcceleration && b_btn_Left))
			{
				ReachMaxRotation = Mathf.MoveTowards(ReachMaxRotation, 1f, vdt * (CarRotationSpeed + offsetRotationForMobile));
				btn_Rotation = Mathf.MoveTowards(btn_Rotation, -1, vdt * 6 * curveRotation.Evaluate(ReachMaxRotation));
				turnDirection = -1;
			}
			else if (!b_AutoAcceleration && b_btn_Right && turnDirection != -1 || (!b_AutoAcceleration && Input.GetAxisRaw("Horizontal") <= -.4f && turnDirection != -1) || (!b_AutoAcceleration && (Input.GetKey(key_Right) || Input.GetButton("Right")) && turnDirection != -1) || (b_AutoAcceleration && b_btn_Right))
			{
				ReachMaxRotation = Mathf.MoveTowards(ReachMaxRotation, 1f, vdt * (CarRotationSpeed + offsetRotationForMobile));
				btn_Rotation = Mathf.MoveTowards(btn_Rotation, 1f, vdt * 6 * curveRotation.Evaluate(ReachMaxRotation));
				turnDirection = 1;
			}

			else if (!b_AutoAcceleration && !b_btn_Left && !b_btn_Right || (!b_AutoAcceleration && Mathf.Abs(Input.GetAxisRaw("Horizontal")) < .05f) || (!b_AutoAcceleration && !Input.GetKey(key_Left)) && !Input.GetKey(key_Right) && !Input.GetButton("Right") && !Input.GetButton("Left") || (b_AutoAcceleration && !b_btn_Left && !b_btn_Right))
			{
				btn_Rotation = Mathf.MoveTowards(btn_Rotation, 0, vdt * 5);
				ReachMaxRotation = Mathf.MoveTowards(ReachMaxRotation, 0, vdt * 5);
				turnDirection = 0;
			}

			Speed = rb.velocity.magnitude;

			// Visual body roll toward ±BodyRotationValue at 150 degrees per second for players and
			// 10 for AI. AI cars roll only when their path angle exceeds 10 degrees. Roll returns
			// at half rate, and it is frozen while airborne, when air time is counted instead.
			if (!_jumping)
			{
				var baseRot = vdt * (!b_AutoAcceleration ? 150 : 10);
				if (Speed > 0.2f && tmpFakeBodyRotation > -BodyRotationValue && ((turnDirection == 1 && !b_AutoAcceleration) || (turnDirection == 1 && b_AutoAcceleration && Mathf.Abs(carAI.angle) > 10f)))
				{
					tmpFakeBodyRotation = Mathf.MoveTowards(tmpFakeBodyRotation, -BodyRotationValue, baseRot);
				}
				else if (Speed > 0.2f && tmpFakeBodyRotation < BodyRotationValue && ((turnDirection == -1 && !b_AutoAcceleration) || (turnDirection == -1 && b_AutoAcceleration && Mathf.Abs(carAI.angle) > 10f)))
				{
					tmpFakeBodyRotation = Mathf.MoveTowards(tmpFakeBodyRotation, BodyRotationValue, baseRot);
				}
				else
				{
					tmpFakeBodyRotation = Mathf.MoveTowards(tmpFakeBodyRotation, 0f, baseRot * 0.5f);
				}
			}
			else
			{
				_jumpAirTime += vdt;
			}

			var e = Grp_BodyPlusBlobShadow.transform.localEulerAngles;
			e.z = tmpFakeBodyRotation;
			Grp_BodyPlusBlobShadow.transform.localEulerAngles = e;
			NumberOfWheelThatTouchGround = 0;
			var localVelocity = _transform.InverseTransformDirection(rb.velocity);

			// Previous values are kept so the new targets can be rebuilt from scratch below and
			// then smoothed toward at 10 and 5 per second.
			var prevGroundForce = _groundForce;
			_groundForce = 1f;

			var prevGAudioPitchEffect = _groundAudioPitchEffect;
			_groundAudioPitchEffect = 0;


			onOil = false;

			var groundAngle = 0f;
			// A single ray down from the car centre, up to 8 units against myLayerMask2, reads the
			// surface tag used for oil, jumps, snow particles and the shadow.
			if (Physics.Raycast(_transform.position, -_transform.up, out RaycastHit hit, 8f, myLayerMask2))
			{
				onOil = hit.collider.CompareTag("Oil");
				if (!oilSound.isPlaying && onOil)
					oilSound.Play();
				else if (oilSound.isPlaying && !onOil)
					oilSound.Stop();

				// On a jump ramp the car gets lighter and is pushed along the ramp's negative
				// forward: -30 on large ramps, -5 on small ones. The vertical part eases toward 12
				// (large) or -5 (small) at 10 per second.
				if (!onOil && (hit.collider.CompareTag("Jump") || hit.collider.CompareTag("JumpSmall")))
				{
					var isSmall = hit.collider.CompareTag("JumpSmall");

					rb.mass = isSmall ? 3 : 2.2f;
					_jumpForceVector = hit.collider.transform.forward * (isSmall ? -5 : -30);
					_jumpForce = Mathf.MoveTowards(_jumpForce, isSmall ? -5 : 12, vdt * 10);
					_jumpForceVector.y = _jumpForce;
					rb.AddForce(_jumpForceVector);
					_jumping = true;
					rb.centerOfMass = Vector3.Lerp(rb.centerOfMass, (isSmall ? 0.5f : 1f) * JumpCom, vdt * 10f);
				}
				else if (_jumping)
				{
					// After leaving the ramp, the remaining push fades slowly and is applied at
					// 20% strength.
					_jumpForceVector = Vector3.Lerp(_jumpForceVector, Vector3.zero, vdt * .2f);
					rb.AddForce(_jumpForceVector * .2f);
				}

				Vector3 planNormal = hit.normal;
				planNormal.Normalize();

				// `rotatedDir` is world up projected onto the ground plane, and `groundAngle` is
				// its angle from straight down. On a 30 degree slope it points 30 degrees above
				// horizontal, giving 120 degrees.
				var distanceFromPlane = -Vector3.Dot(hit.normal, Vector3.up);
				var rotatedDir = (Vector3.up + hit.normal * distanceFromPlane);
				var dir = rotatedDir.normalized;
				groundAngle = Vector3.Angle(dir,Vector3.down);

				var isSnow = hit.collider.CompareTag("Snow");

				//Particles
				if (_carParticles != null)
				{
					for (var i = 0; i < _carParticles.Length; ++i)
					{
						// Drift emitters show only once `_skidTimer` exceeds 0.15. Snow emitters
						// show only on snow and the others only off snow. A distance of -1 hides
						// an emitter.
						if (_carParticles[i].IsDrifingParticle)
						{
							if (isSnow)
							{
								if (_carParticles[i].IsSnow)
									_carParticles[i].UpdateSnowParticles(_skidTimer > 0.15f ? hit.distance : -1, _skidTimer);
								else
									_carParticles[i].UpdateParticlesWithTimer(-1, _skidTimer);
							}
							else
							{
								if (_carParticles[i].IsSnow)
									_carParticles[i].UpdateParticlesWithTimer(-1, _skidTimer);
								else
									_carParticles[i].UpdateParticlesWithTimer(_skidTimer > 0.15f ? hit.distance : -1, _skidTimer);
							}
						}
						else
						{
							_carParticles[i].UpdateParticles(hit.distance, Tags.TAG.Asphalt);
						}
					}
				}

				if (_carShadow != null)
				{
					_carShadow.UpdateShadow(hit.distance);
				}
			}
			else
			{
				if (_carParticles != null)
				{
					for (var i = 0; i < _carParticles.Length; ++i)
					{
						// With no ground within 8 units, every emitter and the shadow get -1.
						_carParticles[i].UpdateParticles(-1, Tags.TAG.Asphalt);
					}
				}

				if (_carShadow != null)
				{
					_carShadow.UpdateShadow(-1);
				}
			}


			StopAcceleration = false;


			for (var i = 0; i < RayCastWheelTransforms.Length; i++)
			{
				// Each wheel ray points along its own down axis and reaches only `dis`. A hit
				// means that wheel is in contact.
				var dil = RayCastWheelTransforms[i].TransformDirection(Vector3.down);
				if (Physics.Raycast(RayCastWheelTransforms[i].position, dil, out hit, dis, myLayerMask))
				{
					previous_Length2[i] = current_Length2[i];
					// Compression is restLength minus hit distance. Example: restLength 0.11 with
					// a hit at 0.08 gives 0.03, so the spring force is 28500 × 0.03 = 855. A
					// previous compression of 0.025 and fdt 0.02 give a velocity of 0.25 and a
					// damper force of 1625, for 2480 in total.
					current_Length2[i] = restLength - hit.distance;
					springVelocity2[i] = ((current_Length2[i] - previous_Length2[i]) / fdt);
					springforce2[i] = (springConstant * current_Length2[i]);
					damperForce2[i] = (damperConstant * springVelocity2[i]);

					// These blend weights are updated inside the per-wheel loop, so they advance
					// once for each wheel in contact. Coasting below 0.5 shifts the push toward
					// world up. Between 0.5 and 2 the target follows the slope, for example 120
					// degrees gives 1/3. Otherwise the push returns to the wheel's up axis.
					if (Speed < 2f && Input_Acceleration == 0)
					{
						if (Speed < 0.5f)
						{
							Slide_03 = Mathf.MoveTowards(Slide_03, 1f, vdt);
							Slide_01 = Mathf.MoveTowards(Slide_01, 0f, vdt * 0.1f * curve_01.Evaluate(Slide_03));
							Slide_02 = Mathf.MoveTowards(Slide_02, 1f, vdt * 0.1f * curve_01.Evaluate(Slide_03));
						}
						else
						{
							Slide_01 = Mathf.MoveTowards(Slide_01, 1f - ((groundAngle - 90f) / 90f), vdt * 0.1f);
							Slide_02 = Mathf.MoveTowards(Slide_02, (groundAngle - 90f) / 90f, vdt * 0.1f);
							Slide_03 = 0f;
						}
					}
					else
					{
						Slide_03 = Mathf.MoveTowards(Slide_03, 1f, vdt);
						Slide_01 = Mathf.MoveTowards(Slide_01, 1f, vdt * 0.5f * curve_01.Evaluate(Slide_03));
						Slide_02 = Mathf.MoveTowards(Slide_02, 0f, vdt * 0.5f * curve_01.Evaluate(Slide_03));
					}
					rb.AddForceAtPosition((RayCastWheelTransforms[i].up * Slide_01 + Vector3.up * Slide_02) * (springforce2[i] + damperForce2[i]), RayCastWheelTransforms[i].position, ForceMode.Force);

					// The visual wheel is placed at the contact height minus 0.03 plus a per-axle
					// offset (indices 0 and 1 use the front offset). Its local x and z are then
					// zeroed, and its local y is kept at or below 0 and nudged up toward rest.
					if (hit.distance > 0.1f)
					{
						var localPosition = Wheel_X_Rotate_Transforms[i].position;
						var point = hit.point;
						localPosition.y = point.y - .03f + (i != 0 && i != 1 ? offsetWheelRear : offsetWheelFront);
						Wheel_X_Rotate_Transforms[i].position = localPosition;
						localPosition = Wheel_X_Rotate_Transforms[i].localPosition;
						localPosition.x = 0;
						localPosition.z = 0;
						Wheel_X_Rotate_Transforms[i].localPosition = localPosition;

						// Unrecognised tags count as asphalt. Only wheel 2 drives the trail
						// renderer.
						var trailType = hit.collider.CompareTag("Asphalt") ? CarTrails.TrailType.Asphalt : hit.collider.CompareTag("Grass") ? CarTrails.TrailType.Grass : hit.collider.CompareTag("Snow") ? CarTrails.TrailType.Snow : hit.collider.CompareTag("Sand") ? CarTrails.TrailType.Sand : CarTrails.TrailType.Asphalt;
						if (i == 2) GetComponentInChildren<CarTrails>()?.ShowTrails(_skidTimer > 0.15f, trailType);

						// Surface penalties apply only while throttling forward, once per
						// qualifying wheel. Four wheels on grass give 1 - 4 × 0.16 = 0.36 drive
						// and +0.6 pitch. Four on asphalt give 0.8.
						if (Input_Acceleration > 0f)
						{
							if (trailType == CarTrails.TrailType.Grass)
							{
								_groundForce -= .16f;
								_groundAudioPitchEffect += .15f;
							}
							else if (trailType == CarTrails.TrailType.Snow)
							{
								_groundForce -= .15f;
								_groundAudioPitchEffect += .10f;
							}
							else if (trailType == CarTrails.TrailType.Sand)
							{
								_groundForce -= .12f;
								_groundAudioPitchEffect += .10f;
							}
							else if (trailType == CarTrails.TrailType.Boost)
							{
								_groundForce += 1.5f;
							}
							else if (trailType == CarTrails.TrailType.Asphalt)
							{
								_groundForce -= .05f;
							}
						}


						if (Wheel_X_Rotate_Transforms[i].localPosition.y > 0)
						{
							Wheel_X_Rotate_Transforms[i].localPosition = Vector3.zero;
						}

						if (Wheel_X_Rotate_Transforms[i].localPosition.y < Wheel_X_RefLocalPosition[i])
						{
							Wheel_X_Rotate_Transforms[i].localPosition = new Vector3(0, Wheel_X_Rotate_Transforms[i].localPosition.y + fdt, 0f);
						}
					}
					else
					{
						// When the ground is within 0.1, the wheel mesh sits at its local origin.
						Wheel_X_Rotate_Transforms[i].localPosition = Vector3.zero;
					}

					NumberOfWheelThatTouchGround++;
				}
				else
				{
					// An airborne wheel sinks back toward its resting height at 1 unit per second.
					var pos = Wheel_X_Rotate_Transforms[i].localPosition;
					var y = pos.y;
					y = Mathf.MoveTowards(y, Wheel_X_RefLocalPosition[i], fdt);
					Wheel_X_Rotate_Transforms[i].localPosition = new Vector3(0, y, 0f);
				}
			}

			if (onOil)
				_groundAudioPitchEffect += .12f;

			// Example: a drop from 1 to 0.36 with fdt 0.02 moves 0.2 per step and settles after 4
			// steps.
			_groundForce = Mathf.MoveTowards(prevGroundForce, _groundForce, 10 * vdt);

			_groundAudioPitchEffect = Mathf.MoveTowards(prevGAudioPitchEffect, _groundAudioPitchEffect, 5 * vdt);

			if (NumberOfWheelThatTouchGround >= 2)
			{
				// The jump state ends here only after 2 seconds of counted air time. Otherwise
				// landing is handled in OnCollisionEnter.
				if (_jumping && _jumpAirTime > 2)
				{
					_jumping = false;
					rb.mass = 6;
					_jumpForce = 0;
					rb.centerOfMass = com;
				}
				if (Input_Acceleration < 0f)
				{
					// Reversing blends drive strength toward a quarter, and forward throttle
					// blends it back toward full.
					tmpmulti = Mathf.Lerp(tmpmulti, 0.25f, fdt * 4f);
				}
				else if (Input_Acceleration > 0f)
				{
					tmpmulti = Mathf.Lerp(tmpmulti, 1f, fdt * 4f);
				}

				// Negated local velocity gives drag opposing the motion. Forward speed 2 with
				// Coeff 0.15, no boost and BrakeForce 35 gives a z force of -2 × 0.15 × 2 × 35 =
				// -21. Sideways drag scales with CoeffZ and the oil factor.
				Vector3 driftVelocity = _transform.InverseTransformDirection(-rb.velocity);

				if (onOil)
					oilCoeff = Mathf.MoveTowards(oilCoeff, 0f, fdt * 7);
				else
					oilCoeff = Mathf.MoveTowards(oilCoeff, 0.6f, fdt * 6);

				driftVelocity.z = driftVelocity.z * Coeff * (2 + 0.5f * maxedBoost);
				driftVelocity.x = driftVelocity.x * CoeffZ * oilCoeff;
				// When the hidden steering angle is past 6 degrees and the scaled backward drag is
				// below -0.5, sideways grip is multiplied down toward 0.01 for players and 0.8 for
				// AI. This is what lets a player car drift.
				if (Mathf.Abs(tmpAngle[0]) > 6 && driftVelocity.z < -0.5f)
					_sliding = Mathf.Lerp(_sliding, carAI.enabled ? .8f : 0.01f, fdt * 5);
				else
					_sliding = Mathf.Lerp(_sliding, 1f, fdt * 5);

				driftVelocity.x *= _sliding;
				driftVelocity.x = driftVelocity.x * BrakeForce;
				driftVelocity.y = driftVelocity.y * BrakeForce;
				driftVelocity.z = driftVelocity.z * BrakeForce;
				rb.AddRelativeForce(driftVelocity);


				// Drive is the product of the surface, boost, slowdown, curve and throttle terms.
				// With each at 1 and Force 120, 120 is applied at `t_ApplyForce`, and oil halves
				// it. Only AI cars use `speedMod`.
				if (b_btn_Acce || b_btn_Break || (!b_AutoAcceleration && Input.GetKey(key_Up)) || (!b_AutoAcceleration && Input.GetKey(key_Down)))
				{
					if (!StopAcceleration)
					{
						if (ReachMaxRotationAcc < 1f)
						{
							ReachMaxRotationAcc += vdt * 1.25f;
						}
						if (!raceIsFinished && !b_CountdownActivate)
						{
							var speedMod = carAI.enabled ? DistanceSpeedModifier + _timeBasedBoost : 1f;
							// The boost is rolled after `speedMod` is read, so a new value takes
							// effect on the next step.
							if (_timeBasedBoostTimer <= 0f && DistanceSpeedModifier > 1.1f)
							{
								_timeBasedBoost = Random.Range(.1f, .25f);
								_timeBasedBoostTimer = 10;
							}
							rb.AddForceAtPosition(_transform.forward * (((onOil ? 0.5f : 1f) * speedMod * _speedSkidChanger * _speedChanger * _groundForce * tmpmulti) * Force * (1f-_collideSlowdown) * curveAcceleration.Evaluate(ReachMaxRotationAcc) * Input_Acceleration), t_ApplyForce.position, ForceMode.Force);
						}
					}
				}
				else
				{
					ReachMaxRotationAcc = 0;
					// Letting go of the pedals drops both the acceleration ramp and the earned
					// top-speed bonus.
					maxedBoost = 0;
				}

				var tiltV = -rb.angularVelocity;
				// Angular damping. With BrakeForce 35, the torque is 0.35 times the spin, opposed.
				rb.AddTorque(tiltV * (BrakeForce * .01f));

				if (btn_Rotation != 0)
				{
					var sign = btn_Rotation < 0 ? -1 : 1;

					// The hidden angle chases ±20 at 50 degrees per second, so it reaches full
					// lock 0.4 seconds after steering from 0. Only at full lock does sideways grip
					// fall toward refCoeffZ_Min.
					tmpAngle[0] = Mathf.MoveTowards(tmpAngle[0], sign * 20f, fdt * 50);
					if (tmpAngle[0] == sign * 20)
					{
						CoeffZ = Mathf.MoveTowards(CoeffZ, refCoeffZ_Min, fdt * 40f);
						_skidTimer += fdt;

						//InDerapage
						if (!b_AutoAcceleration)
						{
							// Skid sound is for player cars only and switches with forward speed
							// around 0.4, toggled once per state change through `Once`.
							if (!Once && objSkid_Sound && Mathf.Abs(localVelocity.z) > 0.4f)
							{
								objSkid_Sound.mute = false;
								Once = true;
							}
							else if (Once && objSkid_Sound && Mathf.Abs(localVelocity.z) <= 0.4f)
							{
								objSkid_Sound.mute = true;
								Once = false;
							}
						}
						//InDerapage
					}
					else if (tmpAngle[0] * sign > 10)
					{
						_skidTimer += fdt;
					}
				}
				else
				{
					// On release the hidden angle recentres at 100 degrees per second and grip
					// recovers toward refCoeffZ_Max.
					tmpAngle[0] = Mathf.MoveTowards(tmpAngle[0], 0, fdt * 100);
					CoeffZ = Mathf.MoveTowards(CoeffZ, refCoeffZ_Max, fdt * 10f);
					//OutDerapage
					if (Once && objSkid_Sound && Mathf.Abs(localVelocity.z) > 0.4f)
					{
						objSkid_Sound.mute = true;
						Once = false;
					}
					//OutDerapage

					if (_skidTimer > 0)
						_skidTimer -= fdt * 8;
				}

				// Visible yaw for the two front wheels, indices 0 and 1, limited to about ±20
				// degrees.
				if (btn_Rotation > 0f && tmpAngle[1] < 20f)
				{
					tmpAngle[1] += fdt * 100;
				}
				else if (btn_Rotation < 0f && tmpAngle[1] > -20f)
				{
					tmpAngle[1] -= fdt * 100;
				}
				else if (btn_Rotation == 0)
				{
					tmpAngle[1] = Mathf.MoveTowards(tmpAngle[1], 0, fdt * 100);
				}

				Vector3 Angle = Vector3.zero;
				for (var i = 0; i < 2; i++)
				{
					Angle.y = tmpAngle[1];
					Wheel_X_Rotate_Transforms[i].localEulerAngles = Angle;

				}

				float tmpPitch = 0;
				// Engine pitch is 0.35 plus the speed fraction of the cap. Speed 3 against a cap
				// of 3.2 gives 0.35 + 0.9 × 3 / 3.2 ≈ 1.19, plus the surface effect. It is
				// approached at 1 per second.
				tmpPitch = 0.35f + (MaxAudioPitch * Speed) / (MaxSpeed + randomSpeedOffset + offsetSpeedDifficultyManager + offsetSpeedForMobile);
				tmpPitch += _groundAudioPitchEffect;
				audio_.pitch = Mathf.MoveTowards(audio_.pitch, tmpPitch, fdt);
			}
			else
			{
				// With fewer than 2 wheels down, front wheels turn five times faster only during
				// jumps. Grip recovers fast, the engine settles toward pitch 0.5 and the skid
				// sound stops.
				if (_jumping)
				{
					if (btn_Rotation > 0f && tmpAngle[1] < 20f)
					{
						tmpAngle[1] += fdt * 500;
					}
					else if (btn_Rotation < 0f && tmpAngle[1] > -20f)
					{
						tmpAngle[1] -= fdt * 500;
					}
					else if (btn_Rotation == 0)
					{
						tmpAngle[1] = Mathf.MoveTowards(tmpAngle[1], 0, fdt * 100);
					}

					Vector3 Angle = Vector3.zero;
					for (var i = 0; i < 2; i++)
					{
						Angle.y = tmpAngle[1];
						Wheel_X_Rotate_Transforms[i].localEulerAngles = Angle;

					}
				}
				_sliding = Mathf.Lerp(_sliding, 1f, fdt * 20);
				audio_.pitch = Mathf.MoveTowards(audio_.pitch, 0.5f, fdt);

				//OutDerapage
				if (Once && objSkid_Sound)
				{
					objSkid_Sound.mute = true;
					Once = false;
				}
				//OutDerapage
			}


			// `tmprt1` restarts at 1 each step, so each branch's Lerp only moves part of the way.
			// Reversing targets 8 and gives 1 + 7 × 0.08 = 1.56 at fdt 0.02.
			float tmprt1 = 1;

			// An angle of 90 degrees or more between velocity and facing means the car is rolling
			// backward.
			var driftAngle = Vector3.Angle(rb.velocity, _transform.forward);

			if (Input_Acceleration > 0)
			{
				if (DirBackward_ < 1)
				{
					DirBackward_ += 7f * fdt;
				}
				// Forward steering strength rises at low speed: forward speed 1 gives max(1, 3) =
				// 3. Collision slowdown and rough ground add to it.
				tmprt1 = Mathf.Lerp(tmprt1, (2f + _groundAudioPitchEffect * 20f) * _collideSlowdown + Mathf.Max(1, 4f - _localVelovity()), fdt * 4);
			}
			else if (Input_Acceleration < 0)
			{
				if (DirBackward_ > -1)
				{
					DirBackward_ -= 3f * fdt;
				}
				tmprt1 = Mathf.Lerp(tmprt1, 8f, fdt * 4);
			}
			else if (driftAngle >= 90f)
			{
				if (DirBackward_ > -1)
				{
					DirBackward_ -= 3f * fdt;
				}
				tmprt1 = Mathf.Lerp(tmprt1, 7f, fdt * 4);
			}
			else if (driftAngle >= 0)
			{
				if (DirBackward_ < 1)
				{
					DirBackward_ += 7f * fdt;
				}
				tmprt1 = Mathf.Lerp(tmprt1, 1.5f, fdt * 4);
			}


			// `tmprotate` grows toward 1.5 while moving and not jumping, and sinks toward 0.1 when
			// slow or airborne. Steering scales with it.
			if (Mathf.Abs(localVelocity.z) < .4f)
			{
				if (tmprotate > 0.1f)
				{
					tmprotate -= fdt * 2.5f;
				}
			}
			else
			{
				if (_jumping)
				{
					if (tmprotate > 0.1f)
					{
						tmprotate -= fdt * 2.5f;
					}
				}
				else
				{
					if (tmprotate < 1.5f)
					{
						tmprotate += fdt * 2f;
					}
				}

				// Wheel meshes spin about x by 1000 degrees per second per unit of forward speed.
				// Indices 1 and 3 spin with the opposite sign.
				var rotateAngle = new Vector3(1, 0f, 0f) * (vdt * 1000f * localVelocity.z);
				Wheel_Z_Rotate[0].transform.Rotate(rotateAngle);
				Wheel_Z_Rotate[1].transform.Rotate(-rotateAngle);
				Wheel_Z_Rotate[2].transform.Rotate(rotateAngle);
				Wheel_Z_Rotate[3].transform.Rotate(-rotateAngle);
			}

			// An AI car with no wheels down, or any car on oil, steers at 60%.
			var wheelsGroundMod = NumberOfWheelThatTouchGround >= 1 || !b_AutoAcceleration ? 1f : .6f;
			wheelsGroundMod = !onOil ? wheelsGroundMod : .6f;
			// Example: `tmprt1` 1.16, `tmprotate` 1.5, fdt 0.02, full right lock, forward and on
			// the ground give a factor of 0.0348. An `eulerAngleVelocity.y` of 100 would yaw 3.48
			// degrees per step.
			var qSlog = Quaternion.Euler(eulerAngleVelocity * (tmprt1 * tmprotate * fdt * btn_Rotation * DirBackward_ * wheelsGroundMod));

			if (Mathf.Abs(localVelocity.z) > 0.1f && !b_CountdownActivate)
				rb.MoveRotation(rb.rotation * qSlog);


			// The speed cap is MaxSpeed plus all offsets plus `maxedBoost`. Holding it straight
			// with more than 2 wheels down grows the bonus at 0.2 per second up to about 0.5.
			// Otherwise the bonus drains at 0.1 per second while capped.
			if (Speed > maxedBoost + MaxSpeed + randomSpeedOffset + offsetSpeedDifficultyManager + offsetSpeedForMobile)
			{
				rb.velocity = rb.velocity.normalized * (maxedBoost + MaxSpeed + randomSpeedOffset + offsetSpeedDifficultyManager + offsetSpeedForMobile);
				if (btn_Rotation == 0 && NumberOfWheelThatTouchGround > 2 && maxedBoost < 0.5f)
				{
					maxedBoost += fdt * .2f;
				}
				else if (maxedBoost > 0)
				{
					maxedBoost -= fdt * .1f;
				}
			}
		}

		// Outside the pause block, a slow coasting car's sideways grip rises toward
		// CoeffZWhenCarIsSlow so it stops sliding sideways.
		if (!b_CarAccelerate && Speed < .5f)
			CoeffZ = Mathf.MoveTowards(CoeffZ, CoeffZWhenCarIsSlow, fdt * 40f);

		if (!b_Pause && !raceIsFinished && !b_CountdownActivate)
		{
			// A stopped player car with no wheel contact, or a stopped AI car, accumulates 3
			// seconds before respawning. MoveTowards lands exactly on 3, so the equality test
			// fires. On the next step the timer resets to 0.
			if (Speed < 0.1f && NumberOfWheelThatTouchGround == 0 && !b_AutoAcceleration && timerBeforeRespawn < 3f)
			{
				timerBeforeRespawn = Mathf.MoveTowards(timerBeforeRespawn, 3f, vdt);
				if (timerBeforeRespawn == 3f)
				{
					RespawnTheCar();
				}
			}
			else if (Speed < 0.1f && b_AutoAcceleration && timerBeforeRespawn < 3f)
			{
				timerBeforeRespawn = Mathf.MoveTowards(timerBeforeRespawn, 3f, vdt);
				if (timerBeforeRespawn == 3f)
				{
					RespawnTheCar();
				}
			}
			else
			{
				timerBeforeRespawn = 0f;
			}
		}
	}
	
	public void RespawnTheCar()
	{
		// The flag is set before the coroutine starts, so repeat calls during a respawn are
		// ignored.
		if (!b_CarIsRespawning)
		{
			b_CarIsRespawning = true;
			StopCoroutine(nameof(RepawnInitialization));
			StartCoroutine(RepawnInitialization());
		}
	}

	public void KillCar()
	{
		// Hides the car and halts FixedUpdate. RewindToStart later restores the visuals, resumes
		// the engine and clears `_killing`.
		_killing = true;
		Grp_BodyPlusBlobShadow.SetActive(false);
		for (var i = 0; i < RayCastWheels.Length; i++)
		{
			RayCastWheels[i].SetActive(false);
		}

		Flag.SetActive(false);

		_carShadow.UpdateShadow(-1);


		audio_.Pause();

		var cloudTransform = Instantiate(RespawnCloud.transform);
		cloudTransform.transform.position = gameObject.transform.position;

		UIController.Instance.ButtonRestart();

		Destroy(cloudTransform.gameObject, 1.5f);
	}

	/// <summary>
	/// Cooldown after a collision slowdown. It stops back-to-back contacts from re-rolling the
	/// slowdown.
	/// </summary>
	float _blockForceTime;
	/// <summary>
	/// Fraction removed from drive force after a collision, counting down to 0 in FixedUpdate.
	/// </summary>
	float _collideSlowdown;

	/// <summary>
	/// Freezes the car and clears its motion state, waits, then slides it back to the start pose.
	/// It restores colliders and visuals, resets the lap and triggers, and then clears the rewind
	/// flags. All durations count frames using the unscaled delta read once at the start.
	/// </summary>
	IEnumerator RewindToStart()
	{
		_rewindStarted = true;
		rb.velocity = Vector3.zero;
		objSkid_Sound.mute = true;
		GotHit = false;
		Capsule_Rear.SetActive(false);
		Capsule_Front.SetActive(false);
		BodyCollider.SetActive(false);
		ColliderCarOnBack.GetComponent<BoxCollider>().enabled = false;
		Input_Acceleration = 0;
		tmprotate = 0;
		tmpmulti = 0;
		ReachMaxRotationAcc = 0;
		_groundForce = 0;
		maxedBoost = 0;
		rb.isKinematic = true;
		
		var deltaTime = Time.unscaledDeltaTime;
		var realtTime = 0f;
		// The pause lasts 1 second after KillCar and 0.1 seconds otherwise. Particles are kept
		// hidden meanwhile.
		while (realtTime <= (_killing ? 1f : .1f))
		{
			realtTime += deltaTime;
			
			if (_carParticles != null)
			{
				for (var j = 0; j < _carParticles.Length; ++j)
				{
					_carParticles[j].UpdateParticles(-1, Tags.TAG.Asphalt);
				}
			}

			yield return null;
		}

		var gs = audio_.pitch*0.7f;
		realtTime = 0;
		while (realtTime <= 1f)
		{
			// Lerping from the current pose with a growing t converges quickly. At a delta of
			// 0.02, t reaches 1 after 10 frames.
			realtTime += deltaTime*5;
			transform.position = Vector3.Lerp(transform.position, _startPosition, realtTime);
			transform.rotation = Quaternion.Lerp(transform.rotation, _startRotation, realtTime);
			audio_.pitch = Mathf.Lerp(audio_.pitch,gs,realtTime*.2f);
			yield return null;
		}
		rb.isKinematic = false;
		for (var i = 0; i < RayCastWheels.Length; i++)
		{
			RayCastWheels[i].SetActive(true);
		}
		Capsule_Rear.SetActive(true);
		Capsule_Front.SetActive(true);
		BodyCollider.SetActive(true);
		Flag.SetActive(true);
		// ColliderCarOnBack must carry a BoxCollider, both here and when disabling.
		ColliderCarOnBack.GetComponent<BoxCollider>().enabled = true;
		Grp_BodyPlusBlobShadow.SetActive(true);

		carPathFollow.ResetLap();
		TrackController.Instance.EnableTriggers();

		realtTime = 0;
		while (realtTime <= 0.25f)
		{
			realtTime += deltaTime;
			yield return null;
		}

		UIController.Instance.Rewind = false;
		_rewindStarted = false;
		TrackController.Instance.LapTime = 0;
		raceIsFinished = false;
		if (_killing)
			audio_.Play(); 
		_killing = false;
	}


	/// <summary>
	/// Slides the car to the nearest path point, raised 0.2. This happens without going kinematic
	/// or touching colliders, over frames where t grows by 10 × delta, so 5 frames at a delta of
	/// 0.02.
	/// </summary>
	IEnumerator RewindNow()
	{
		_rewindStarted = true;
		var targetPosition = carPathFollow.GetNearestPosition();
		targetPosition.y += 0.2f;
		var targetRotation = carPathFollow.GetNearestRotation();
		var deltaTime = Time.deltaTime;
		var realtTime = 0f;
		while (realtTime <= 1f)
		{
			realtTime += deltaTime*10;
			transform.position = Vector3.Lerp(transform.position,targetPosition,realtTime);
			transform.rotation = Quaternion.Lerp(transform.rotation,targetRotation,realtTime);
			yield return null;
		}

		UIController.Instance.Rewind = false;
		_rewindStarted = false;
	}
	

	/// <summary>
	/// Hides and freezes the car behind a cloud for 2.5 seconds of frame-counted time, then tells
	/// the UI. Within this class, only RewindToStart re-enables the colliders and clears
	/// `_killing`.
	/// </summary>
	IEnumerator RepawnInitialization()
	{
		_killing = true;
		rb.velocity = Vector3.zero;
		b_CarIsRespawning = true;
		DeactivateCar();

		Transform vCloudTransform = Instantiate(RespawnCloud.transform);
		vCloudTransform.transform.position = gameObject.transform.position;

		var deltaTime = Time.deltaTime;
		var realtTime = 0f;
		while (realtTime < 2.5f)
		{
			realtTime += deltaTime;
			yield return null;
		}

		Destroy(vCloudTransform.gameObject);

		UIController.Instance.RewindButton(false);
		b_CarIsRespawning = false;
	}

	/// <summary>
	/// Makes the body kinematic and turns off every wheel ray object, collider and visual.
	/// Reactivation is the mirror sequence in RewindToStart.
	/// </summary>
	public void DeactivateCar()
	{
		rb.isKinematic = true;
		for (var i = 0; i < RayCastWheels.Length; i++)
		{
			RayCastWheels[i].SetActive(false);
		}

		Capsule_Rear.SetActive(false);
		Capsule_Front.SetActive(false);
		BodyCollider.SetActive(false);
		ColliderCarOnBack.GetComponent<BoxCollider>().enabled = false;

		Grp_BodyPlusBlobShadow.SetActive(false);
	}
	public float _localVelovity()
	{
		// Forward speed in the car's own frame. It is negative when reversing.
		return _transform.InverseTransformDirection(rb.velocity).z;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("RespawnZone"))
		{
			RespawnTheCar();
		}
		else if (other.CompareTag("Boost"))
		{
			var sp = other.GetComponent<SpeedTrigger>();
			if (sp != null)
			{
				// A boost pad sets the target multiplier to 1 plus its per-player speed and sets
				// how long it holds. FixedUpdate applies both.
				_speedToChanger = 1f+sp.GetSpeed(playerNumber);
				_speedTimer = sp.GetTime(playerNumber);
			}
		}
	}

	static bool IsGround(GameObject obj)
	{
		// Only these four surface tags count as ground. Anything else, including jump ramps, is
		// treated as an impact.
		return obj.CompareTag("Asphalt") || obj.CompareTag("Sand") || obj.CompareTag("Grass") || obj.CompareTag("Snow"); 
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (!IsGround(collision.gameObject))
		{

			GotHit = true;
			maxedBoost = 0; 
			_skidTimer = 0f;
			// The impact pushes away from the first contact point with strength 1.5 × relative
			// speed. Relative speed 2 gives 3, and an impulse of 2.1 unless the other object is on
			// layer 14, which scales it by 0.4.
			var hitPos = collision.contacts[0].point;
			var vel = hitPos - transform.position;
			vel = -vel.normalized;
			var imp = collision.relativeVelocity.magnitude * 1.5f;
		
			if (imp > 1.5f && HitParticle != null)
			{
				if (SettingsController.Instance.Haptics)
					TapticManager.Impact(ImpactFeedback.Light);

				HitParticle.EmitHitParticles(hitPos, imp, vel);
				imp *= collision.gameObject.layer != 14 ? 1f : .4f;
				if (!collision.collider.CompareTag("Jump") && !collision.collider.CompareTag("JumpSmall"))
				{
					rb.AddForce(vel * (imp * .7f), ForceMode.Impulse);
				}
				
			}

			// A hard hit while steering past half lock cuts drive by 70 to 99% and starts a 0.25
			// second cooldown and the collider ollie. A soft hit (imp below 1) cuts up to 40% with
			// a 0.1 second cooldown.
			if (_blockForceTime <= 0f && Mathf.Abs(btn_Rotation) > 0.5f && imp > 1.5f)
			{
				_speedSkidChanger = 1f;
				_collideSlowdown = Random.Range(.7f, .99f);
				_blockForceTime = .25f;
				StartCoroutine(FrontSizeOllie());
			}
			else if (imp < 1f && _blockForceTime <= 0f)
			{
				_collideSlowdown = Random.Range(0f, .4f);
				_blockForceTime = .1f;
			}

			float calculatedVolume = impactVolumeMax * collision.relativeVelocity.magnitude;
			// Volume scales with impact speed and is capped at the maximum. Speed 0.5 gives 0.15,
			// speed 2 is capped at 0.3.
			calculatedVolume = Mathf.Min(calculatedVolume, impactVolumeMax);
			obj_CarImpact_Sound.volume = calculatedVolume;

			if (!obj_CarImpact_Sound.isPlaying)
			{
				obj_CarImpact_Sound.pitch = Random.Range(0.8f, 1.4f);
				obj_CarImpact_Sound.Play();
			}

			if (collision.relativeVelocity.magnitude > 1f)
			{
				UIController.Instance.RestartReminder();

				// Hits above 1 relative speed ping the UI. Above 2, there is a 60% chance of an
				// extra global impact sound.
				if (collision.relativeVelocity.magnitude > 2f && Random.value > 0.4f)
				{
					AudioController.Instance.Play(AudioTag.AudioTagEffect.Impact, calculatedVolume);
				}
			}
		}
		else if(_jumping && !collision.collider.CompareTag("Jump") && !collision.collider.CompareTag("JumpSmall"))
		{
			// Landing on a ground surface ends the jump, restores mass and centre of mass, and
			// gives an upward impulse of 3 × air time (1 second gives 3), with particles at wheels
			// 2 and 3.
			_jumping = false;
			rb.mass = 6;
			_jumpForce = 0;
			rb.centerOfMass = com;
			AudioController.Instance.Play(AudioTag.AudioTagEffect.Impact, -1);
			rb.AddForce(transform.up*(_jumpAirTime*3f),ForceMode.Impulse);
			_jumpAirTime = 0;
			if (SettingsController.Instance.Haptics)
				TapticManager.Impact(ImpactFeedback.Light);
			if (HitParticle != null)
			{
				HitParticle.EmitHitParticles(Wheel_X_Rotate_Transforms[2].position, 2, Vector3.up);
				HitParticle.EmitHitParticles(Wheel_X_Rotate_Transforms[3].position, 2, Vector3.up);
			}
		}
	}
	IEnumerator FrontSizeOllie()
	{
		var timeout = 0f;
		var deltaTime = Time.deltaTime;
		while (timeout <= 0.5f)
		{
			timeout += deltaTime;

			// For 0.5 seconds the rear capsule shrinks and the front one lengthens, then both
			// return to 0.1848. The rear step grows with elapsed time.
			RearCollider.height = Mathf.MoveTowards(RearCollider.height, 0.0184800006f, timeout * 3);
			FrontCollider.height = Mathf.MoveTowards(FrontCollider.height, 0.5543999672f, deltaTime);
			yield return null;
		}

		timeout = 0f;
		while (timeout <= 0.5f)
		{
			timeout += deltaTime;
			RearCollider.height = Mathf.MoveTowards(RearCollider.height, 0.1848f, timeout * 2);
			FrontCollider.height = Mathf.MoveTowards(FrontCollider.height, 0.1848f, timeout * 2);
			yield return null;
		}
	}
	
	/// <summary>
	/// Target drive multiplier held while `_speedTimer` is positive.
	/// </summary>
	float _speedToChanger;
	
	
	/// <summary>
	/// Seconds left on the boost or slow effect, counted down in FixedUpdate.
	/// </summary>
	float _speedTimer;
	
	public void Slower(float slowValue)
	{
		// Example: 0.3 gives a 0.7 multiplier for only 0.1 seconds, so a lasting slow needs
		// repeated calls.
		_speedToChanger = 1f-slowValue;
		_speedTimer = 0.1f;
	}
}
#pragma warning restore 649
#pragma warning restore 469
