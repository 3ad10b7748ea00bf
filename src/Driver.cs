/*
 * The base for race drivers: it passes throttle, steering and handbrake input to the attached
 * CarControl and tracks race progress. StepSplineTravel keeps a running sum of spline-parameter
 * changes in distancetraveled. While racing in Race, ABRace or Knockout, Update copies that sum
 * into DistanceTraveled. Game state changes set the phase: Starting resets the car and counters,
 * Racing enables driving, and Ending forces a stop. NeedRescue detects a flipped, stopped car, and
 * Rescue puts it back between its previous and current targets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Driver : MonoBehaviour 
{
	/// <summary>
	/// It is compared against a squared horizontal distance, so the car counts as on the road
	/// within about 15.8 units of the spline.
	/// </summary>
	private const float ROAD_RADIUS = 250.0f;
	bool outside = false;
	
	
	public int Score { get; set; }
    
    Transform target;
    public Transform Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
            // Every assignment is recorded, repeats included; the history is cleared when a race
            // starts.
            targetHistory.Add(target);
        }
    }

    protected CarControl CarController;
	
	protected bool drive;
	public bool isRacing = true;
	public int currentLap;
	public int RacePosition;
    public float time;
	public float lastPickupTime;
	
	public string identifier;
	public string carName;
    public float baseLevel;
	public float currentLevel;
	
	public bool KnockedOut = false;
    
    public int LastCheckpointIndex = -1;
    public float DistanceTraveled;
    
    Transform nexttarget;
    public Transform nextTarget
    {
        get
        {
            return nexttarget;
        }
        set
        {
            nexttarget = value;
        }
    }

    Transform prevtarget;
    public Transform prevTarget
    {
         get
         {
             return prevtarget;
         }
        set
        {
            prevtarget = value;
        }
    }
    
    Transform lastgate;
    public Transform lastGate
    {
        get
        {
            return lastgate;
        }
        set
        {
            lastgate = value;
        }
    }
    
    public bool need_path = true;
    
    public List<Transform> targetHistory = new List<Transform>();

    public virtual DriverType getType()
    {
        return DriverType.Unknown;
    }
    
	protected CurvySpline spline;
	float time_limit_for_rescue = 1.0f;
    
    float _brake_;
    
    protected float spline_travel;

    float timer_for_rescue = 0;
    
    protected virtual void Awake()
    {
        CarController = gameObject.GetComponent<CarControl>();

        if (GameLogic.Instance != null)
        {
            // Subscribes only if GameLogic exists at Awake; otherwise this driver never sees state
            // changes.
            GameLogic.Instance.GameStateChangedHandler += OnGameStateChanged;
            CarController.checkWater = !TerrainManager.Instance.CheckWater();
        }
        waterLayerNum = LayerMask.NameToLayer("WaterTrigger");
    }
	
	protected GameModeCollector collector;
    
    protected virtual void Reset()
    {
		race_initialized = false;
		outside = false;
    }
	
	protected virtual void Start()
	{
		spline = (CurvySpline)FindObjectOfType(typeof(CurvySpline));
		outside = false;
	}
	
	void Update()
    {
        if (GameLogic.Instance != null 
            && GameLogic.Instance.GameState == GameState.Racing)
		{
            if (isRacing)
                time += Time.deltaTime;
			
			if (GameLogic.Instance.GameMode == GameMode.Race ||
				GameLogic.Instance.GameMode == GameMode.ABRace ||
				GameLogic.Instance.GameMode == GameMode.Knockout)
			{	
				CalculateDistanceTraveled();
			}
        }
    }
    
	public void Throttle( float direction )
	{
        // Braking ramps in at one unit per second down to the requested value: asking for -1 at 60
        // fps takes about 60 frames. Any non-negative input cancels the ramp.
        if (direction < 0)
        {
            _brake_ -= Time.deltaTime;
            if (_brake_ < direction)
            {
                _brake_ = direction;
            }
            CarController.ActualThrottle = _brake_;
        }
        else
        {
            _brake_ = 0.0f;
            CarController.ActualThrottle = direction;
        }
	}
	
	public void Steer( float direction )
	{
        CarController.SteerRatioGoal = direction;
	}
	
	public void Rescue (bool pressed)
	{
        // The pressed flag is ignored; every call rescues.
        Rescue();
	}
	
	public void HandBrake(float state)
	{
		CarController.Handbrake = state;
	}
    
    public void OnGameStateChanged(GameState state)
    {
        switch (state)
        {
        case GameState.Starting:
            CarController.reset();
            Reset();
            drive = false;
            time = 0;
            DistanceTraveled = 0;
            CarController.force_stop = false;
            targetHistory.Clear();
            break;
        case GameState.Racing:
            drive = true;
            break;
        case GameState.Ending:
            drive = false;
            CarController.force_stop = true;
			break;
        }
    }

    public float GetSplineTravel()
    {
        // Laps are one-based, so lap 2 at spline position 0.3 gives 1.3.
        return currentLap - 1 + spline_travel;
    }
    
    public void SetBoS(float value)
    {
        CarController.brakeOnSteer = value;
    }
    
    public void ForceStop()
    {
        drive = false;
        CarController.force_stop = true;
    }
	
	public void CalculateDistanceTraveled()
    {
        if (isRacing)
        {
            DistanceTraveled = distancetraveled;
        }
    }
	
	protected void Rescue()
    {
		float _height = 0;
		
		if (prevTarget != null)
		{
			// set to center of road
			Vector3 V = Target.position - prevTarget.position;
			Vector3 V_N = V.normalized;
			
			float t = Vector3.Dot(V_N, transform.position - prevTarget.position);
			
			if (t > V.magnitude)
			{
				t = V.magnitude * 0.8f;
			}
		
			transform.position = prevTarget.position + V_N * t;
			_height = GameLogic.Instance.TerrainManager.GetHeight(transform.position.x, transform.position.z);
			
			// Set angle to next checkpoint
			V_N = (Target.position - transform.position).normalized;
			// The yaw toward the target is measured from world forward and signed by its right
			// component, so directions toward world left get a negative angle.
			float angle = Vector3.Angle(V_N, Vector3.forward) * Mathf.Sign(Vector3.Dot(V_N, Vector3.right)); 
			transform.rotation = Quaternion.Euler(0, angle, 0);
		}
		else
		{
			float angle = Vector3.Angle(transform.forward, Vector3.forward) * Mathf.Sign(Vector3.Dot(transform.forward, Vector3.right)); 
			// With no previous target, the car is turned a quarter turn from its current heading.
			transform.rotation = Quaternion.Euler(0, angle + 90, 0);
			_height = GameLogic.Instance.TerrainManager.GetHeight(transform.position.x, transform.position.z);
		}
		
		transform.position = new Vector3(transform.position.x, _height + 2, transform.position.z);
		CarController.reset();
	}
	
	protected bool NeedRescue()
	{
		// A car still moving faster than 0.1 units per second never needs a rescue and restarts
		// the timer.
		if (rigidbody.velocity.sqrMagnitude > 0.01f)
		{
			timer_for_rescue = 0;
			return false;
		}
		
        Vector3 normal = GameLogic.Instance.TerrainManager.GetNormal(transform.position.x, transform.position.z);
		// A dot below 0.1 means the car's up axis is tilted more than about 84 degrees from the
		// ground normal; held for one second, this triggers a rescue.
		if (Vector3.Dot(transform.up, normal) < 0.1f)
		{
			timer_for_rescue += Time.deltaTime;
		}
		else
		{
			timer_for_rescue = 0.0f;
		}
		
		if (timer_for_rescue >= time_limit_for_rescue)
		{
			return true;
		}
		
		return false;
	}
	
	int waterLayerNum = -1;
	/// <summary>
	/// Holds each water trigger currently overlapped, so leaving one of two overlapping volumes
	/// keeps water checking on.
	/// </summary>
	List<Collider> watertriggers = new List<Collider>();
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == waterLayerNum)
		{
			if (!watertriggers.Contains(other))
			{
				watertriggers.Add(other);
			}

			CarController.checkWater = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == waterLayerNum)
		{
			watertriggers.Remove(other);
			CarController.checkWater = watertriggers.Count > 0;
		}
	}
	
	protected void StepSplineTravel()
	{
		// Race calculate using spline.
		if (!race_initialized)
		{
			// The first call anchors prev at the car's spline position; in ABRace it waits until
			// the car is within 0.1 of the spline start.
			prev = spline.GetNearestPointTF(transform.position);
			
			if (GameLogic.Instance.GameMode == GameMode.ABRace && Mathf.Abs(prev) > 0.1f)
			{
				return;
			}
			
			float _tar_tf = spline.GetNearestPointTF(Target.position);
			
			// The starting sum is the car's offset from its first target: a car at 0.02 with its
			// target at 0.05 gives -0.03.
			distancetraveled = prev - _tar_tf;
			race_initialized = true;
			
		}
		else
		{
			float _tf = spline.GetNearestPointTF(transform.position);
			
			Vector3 _pos = spline.InterpolateFast(_tf);
			float dx = _pos.x - transform.position.x;
			float dz = _pos.z - transform.position.z;
			float d = dx * dx + dz * dz;
			if (d <= ROAD_RADIUS)
			{
				// prev always advances, but a jump of 0.25 or more is counted only right after the
				// car was off the road; otherwise it is dropped.
				float _dtf = _tf - prev;
				prev = _tf;
				
				if (Mathf.Abs(_dtf) < 0.25f || outside)
				{
					spline_travel = _tf;
					distancetraveled += _dtf;
					outside = false;
				}
			}
			else
			{
				outside = true;
			}
		}
	}

	protected float kp;
	
	[HideInInspector]
	public bool hasCollectibleTarget;
	
	protected float distancetraveled;
	
	protected float prev;
	
	protected bool race_initialized = false;
}
