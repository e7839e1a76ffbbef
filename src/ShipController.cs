/*
 * Runs one player's race ship and that player's own HUD: it sets up sprites, stats and render
 * layers, plays the start-gate and cocoon-opening sequence, turns controller input into speed and
 * steering, applies track pickups and weapon hits, tracks waypoints and laps, handles falling off
 * the track and respawning, finishes or abandons the race, records a ghost path and posts results.
 * Update reads buttons into the isAccelerating and isDecelerating flags, and FixedUpdate advances
 * the clocks and, through CheckInput, turns currentSpeed into rigidbody velocity. Effect
 * coroutines coordinate with that per-frame code only through shared flags: pause, shipHit,
 * canMoveShip, hitWall, canGetAffected, canGetHurt, isRver and belowRayNeeded. Every HUD and
 * ship-part lookup goes through a lazy getter that finds the child by a fixed hierarchy path once
 * and caches it. The two comparers at the top order finished ships by score and teams by points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Sorts ships by score, highest first. Equal scores compare equal, as List.Sort requires.
/// </summary>
public class ShipFinalStandings : IComparer<ShipController>
{
    /// <summary>
    /// Higher score sorts first: scores 10 and 7 give -1, so a goes ahead of b. Equal scores give
    /// 0, which keeps the comparison consistent for List.Sort.
    /// </summary>
    public int Compare(ShipController a, ShipController b)
    {
        if (a.playerManager.score == b.playerManager.score)
            return 0;
        return a.playerManager.score > b.playerManager.score ? -1 : 1;
    }
}
/// <summary>
/// Orders teams by totalPoints, highest first, with the same rule as the ship comparer; equal
/// totals return 0, so List.Sort may leave tied teams in either order.
/// </summary>
public class ListOfTeamsStandings : IComparer<TeamManager>
{
    public int Compare(TeamManager a, TeamManager b)
    {
        if (a.totalPoints == b.totalPoints)
            return 0;
        return a.totalPoints > b.totalPoints ? -1 : 1;
    }
}


public class ShipController : MonoBehaviour 
{
	#region TempData

		/// <summary>
		/// Ground rays throughout this class are cast along +z for twice this length, which is 20
		/// units with the default value.
		/// </summary>
		public float  distanceOfRay = 10;

	// Camera Status
		private float cameraStartSize = 220;
		/// <summary>
		/// Both sizes are 540: the start sequence eases cameraOne from cameraStartSize (220) out to
		/// 540 and then pins it there, while MasterReset, RaceFinished and PlayerGivenUp put it
		/// back to 220.
		/// </summary>
		private float cameraMinSize = 540;
		private float cameraMaxSize = 540;

		private Rigidbody m_Rigidbody;
		private Transform m_Transform;
		/// <summary>
		/// Holds the rigidbody velocity between PauseShip and ResumeShip, so a paused ship
		/// continues with the same motion; ResumeShip zeroes it once restored.
		/// </summary>
		private Vector3 m_StoredVelocity = new Vector3();
		/// <summary>
		/// Interval between ghost samples: FixedUpdate adds each step's time to playbackTime and
		/// calls CapturePosition once at least 0.02 s has built up.
		/// </summary>
		private float TIME_STEP = .02f;


		private FourVertexGradient m_Fade;
		private FourVertexGradient m_TopBorder;
		private FourVertexGradient m_BotBorder;
		private FourVertexGradient m_RightBorder;
		private FourVertexGradient m_LeftBorder;
		private tk2dSprite m_StartingSpinningData;
		private tk2dSprite m_StartingSpinningData2;
		private tk2dSprite m_StartingBarcode;
		private tk2dSprite m_StartingGate;

		private tk2dSprite m_CocoonSprite;
		private tk2dSprite m_CocoonFlashSprite;
		private tk2dSprite m_CockpitFrontSprite;
		private tk2dSprite m_CockpitBackSprite;
		private tk2dSprite m_LeftWingSprite;
		private tk2dSprite m_RightWingSprite;
		private tk2dSprite m_LeftWingEngineSprite;
		private tk2dSprite m_RightWingEngineSprite;

		private tk2dSprite[] m_LeftBoostAssets;
		private tk2dSprite[] m_RightBoostAssets;
		private tk2dSprite m_ShipShootingPoint;
		private tk2dSprite m_Shield;
		private tk2dSprite[] m_CurrentWeaponSprite;

		private tk2dTextMesh m_InfoText;
		private tk2dAnimatedSprite m_ShipAnimations;
		private FourVertexGradient m_FlashFade;

		private tk2dGuiElement[] m_ShipSprites;
		private tk2dTextMesh m_PlayerId;
		private tk2dSprite m_PlayerIDBackground;
		private tk2dTextMesh m_CountdownTimer;


		/// <summary>
		/// One RaycastHit shared by every ground check (FixedUpdate, coJumping and coShipFell);
		/// only coShipFell reads what it holds, checking the hit object's tag.
		/// </summary>
		private RaycastHit hitInfoMain = new RaycastHit();

		/// <summary>
		/// Sprite name of the normal cockpit front, recorded by CorrectAssets, so that
		/// ToggleBoostAssets(false) can switch back from the boost cockpit.
		/// </summary>
		private string originalCockpitFront;

		/// <summary>
		/// Spin rate used by Update while canMoveShip is false: the ship rotates by
		/// rotateSpeedCollision * rps degrees per second.
		/// </summary>
		private float rps;


		private InputHandlerPattern inputHelper;

		/// <summary>
		/// Throttle flags set by Update from buttons and read by CheckInput each physics step;
		/// braking takes priority over accelerating there. Effect coroutines clear both so a held
		/// button must register again.
		/// </summary>
		public bool isAccelerating;
		public bool isDecelerating;

		private tk2dTextMesh m_OverallTime;
		private tk2dTextMesh m_Lap1Text;
		private tk2dTextMesh m_Lap2Text;
		private tk2dTextMesh m_Lap3Text;
		private tk2dTextMesh m_Position;
		private tk2dTextMesh m_PlayerNameText;
		private tk2dTextMesh m_Lap;

		private List<tk2dTextMesh> m_LapTimes = new List<tk2dTextMesh>();

		[HideInInspector]
		public int totalLaps = 3;

		private TrackSaver m_TrackSaver;

		/// <summary>
		/// Guards Jump so a second take-off trigger during a jump does not start an overlapping
		/// scale animation.
		/// </summary>
		private bool isJumping;
		private float playbackTime = 0.0f;
		/// <summary>
		/// Set once every waypoint of the lap has been crossed in order; a LapEnd trigger only
		/// counts a lap while this is true.
		/// </summary>
		private bool allWaypointsCleared;
		/// <summary>
		/// Cleared while a boost, EMP, slow-down or reverse effect runs; EMP and slow-down pickups
		/// need it to be true, so an active boost shields the ship from them but not from mines or
		/// bumps.
		/// </summary>
		[HideInInspector]
		public bool canGetAffected = true;
		/// <summary>
		/// Cleared only while the shield is up; with it false every harmful pickup and every shot
		/// is ignored, and GotShot reports a block instead.
		/// </summary>
		[HideInInspector]
		public bool canGetHurt = true;
		/// <summary>
		/// While true, CheckInput leaves currentSpeed alone and Update skips all steering,
		/// throttle, shooting and HUD updates; hit effects hold it for their duration.
		/// </summary>
		public bool shipHit;
		/// <summary>
		/// When false, CheckInput stops writing the rigidbody velocity, so physics keeps whatever
		/// velocity the ship had, and Update spins the ship by rps instead of reading the steering
		/// input.
		/// </summary>
		[HideInInspector]
		public bool canMoveShip = true;
		/// <summary>
		/// Starts true: Update and FixedUpdate do nothing and every effect timer waits until it is
		/// cleared; coWaitForPause waits for the first clear to start the race audio and trails.
		/// </summary>
		[HideInInspector]
		public bool pause = true;

		private AudioSource m_ShipAudioSource;

	#endregion


	#region TempDataShadow

		/// <summary>
		/// Ghost samples of this ship's local position and Euler angles, appended every TIME_STEP
		/// by CapturePosition while shadow is on; MasterReset clears them.
		/// </summary>
		[HideInInspector]
		public List<Vector3> playerGhostPos = new List<Vector3>();
		[HideInInspector]
		public List<Vector3> playerGhostRot = new List<Vector3>();
		/// <summary>
		/// Best ghost lists taken from GameManager when recording starts; assigning the lists makes
		/// these fields refer to the same List objects.
		/// </summary>
		[HideInInspector]
		public List<Vector3> GLOBAL_GHOST_POS = new List<Vector3>();
		[HideInInspector]
		public List<Vector3> GLOBAL_GHOST_ROT = new List<Vector3>();

	#endregion

	#region TempDataWeapons

		/// <summary>
		/// Holds at most one weapon type: WeaponCollected only adds when the list is empty, and the
		/// last shot removes it.
		/// </summary>
		[HideInInspector]
		public List<Weapons> availableWeapons = new List<Weapons>();
		/// <summary>
		/// Pool of projectile objects reused by ShootPressed; when none is available the first
		/// entry is cloned and added, so the list must never be empty when a shot is fired.
		/// </summary>
		public List<WeaponManager> weaponObjects = new List<WeaponManager>();
		public List<OuyaButton> usedButtons = new List<OuyaButton>();

		private Vector3 collisionPosition;

		private tk2dSprite m_WeaponsUIBacking;
		private tk2dTextMesh m_WeaponsText;
	#endregion

	#region TempDataSpeedGauge

		private Transform m_SpeedGauge;
		private tk2dSlicedSprite m_EnergyLevel;
		private tk2dSlicedSprite m_SpeedLevel;
		private tk2dTextMesh m_Speed;
		private tk2dSprite m_DataDiscLarge;
		private tk2dSprite m_DataDiscSmall;
		private tk2dSprite m_SpeedBacking;

		private tk2dSlicedSprite[] m_SlicedSpeeds;
		private tk2dSprite m_PlayerIdentifierBacking;

		private tk2dSprite m_MiniMapImage;
		private tk2dSprite m_MiniMapImageBacking;
	#endregion

	#region ConstantValues

		/// <summary>
		/// Applied to OuyaInput in Start: stick readings under 0.25 count as centred, and triggers
		/// register past 0.20.
		/// </summary>
		private DeadzoneType deadzoneType = DeadzoneType.AXIAL;
		private float deadzone = 0.25f;
		private float triggerTreshold = 0.20f;

		public bool effects = true;
		public float speedDivider = 2;
		public float steeringLimit = 0.5f;
		public float startSize = 0.5f;
		public float finishSize = 0.8f;
		/// <summary>
		/// Length of each half of a jump, so a full rise and fall takes twice this, 1 s with the
		/// default.
		/// </summary>
		public float jumpDuration = 0.5f;
		/// <summary>
		/// Scales rigidbody velocity into background layer scroll speeds; each layer then divides
		/// by its own layer speed, so the farther layers scroll slower.
		/// </summary>
		public float speedCorrelation = 0.01f;
		public float layerOneSpeed = 1;
		public float layerTwoSpeed = 2;
		public float layerThreeSpeed = 3;

		/// <summary>
		/// Trail scale is currentSpeed / maxSpeed clamped to this range, so a stopped ship keeps a
		/// 0.2 trail and anything past 60% of top speed shows 0.6.
		/// </summary>
		public float trailMinScale = 0.2f;
		public float trailMaxScale = 0.6f;

		public float trailMinTrans = 0.3f;
		public float trailMaxTrans = 1;

		/// <summary>
		/// Backward force applied on each wall hit, and the divisor applied to currentSpeed after
		/// it: with 1.5, a ship at 1500 drops to 1000.
		/// </summary>
		public float wallReboundForce = 750;
		public float speedReducer = 1.5f;
		/// <summary>
		/// Fraction of its velocity that a bump reflects: with 0.5, a ship moving (0, 1000, 0) is
		/// sent back at (0, -500, 0).
		/// </summary>
		public float bumpVal = 0.5f;

	#endregion


	#region ShipOriginControls

		/// <summary>
		/// Supplies the player name for HUD texts and messages and receives the final total time;
		/// the standings comparer also sorts by its score.
		/// </summary>
		public PlayerManager playerManager;
		public Transform playerParent;
		public Ships shipType;
		public OuyaPlayer player;
		public	float rotateSpeed;
		public  float rotateSpeedCollision;
		public float brakeSpeed;
		public float cameraZoomSpeed;
							
		public Camera cameraOne;
		public Camera cameraTwo;
		public Camera cameraThree;

		public GameObject UI;
		public GameObject background;

		public TrailRenderer[] trailRenderers;
		public ParticleEmitter sparksEmitter;
		public ParticleEmitter effectSparksEmitter;
		public ParticleAnimator effectSparksAnimator;
	
		public TiledLevelControllerY tiledBackgrounds;
		public MenuAnimations[] trails;
		public tk2dSprite playerBlip;
		public bool analogueSupport;

		/// <summary>
		/// Local positions of the cockpit and wings captured in Start, so each cocoon-opening
		/// sequence starts from the same layout.
		/// </summary>
		[HideInInspector] public Vector3 initialPositionLeftWing;
		[HideInInspector] public Vector3 initialPositionRightWing;
		[HideInInspector] public Vector3 initialPositionCockpit;

		/// <summary>
		/// While true, Update stops writing background scroll speeds, leaving them to whatever set
		/// this flag.
		/// </summary>
		[HideInInspector] public bool onPlatform;
		

		public bool hitWall;
		/// <summary>
		/// Ship stats arrive here as raw ratings and SetAttributes converts them in place into
		/// multipliers and speeds, so SetAttributes must run only once per set of ratings.
		/// </summary>
		public float acceleration;
		public float averageAccel;
		/// <summary>
		/// After SetAttributes this is the top speed that acceleration can reach; maxSpeed copies
		/// it and the speed gauge, audio pitch and trails are all scaled against it.
		/// </summary>
		public float thrustSpeed;
		public float maxSpeed;
		public float currentSpeed;
		public float handling;

		/// <summary>
		/// Player slot number, starting at 1: it picks the grid spot in SortOutStartPosition and
		/// the render layers 11 + ID and 19 + ID used by this player's background and UI.
		/// </summary>
		[HideInInspector] public int ID;
		[HideInInspector] public int teamID;
		[HideInInspector] public int currentLap;

		/// <summary>
		/// totalTime is the whole race clock shown on the HUD; time is the current lap's clock,
		/// reset to 0 when each lap is recorded.
		/// </summary>
		[HideInInspector] public float totalTime;
		[HideInInspector] public float time;

		/// <summary>
		/// Lap times in seconds, indexed by lap number minus one and sized totalLaps by
		/// MasterReset.
		/// </summary>
		[HideInInspector] public float[] lapTimes;
		[HideInInspector] public int position;
		/// <summary>
		/// Waypoint progress for the current lap; ResetWaypoints sets cleared to 0 and remaining to
		/// the waypoint count, and WaypointCrossed moves one from remaining to cleared.
		/// </summary>
		[HideInInspector] public int waypointsCleared = 0;
		[HideInInspector] public int waypointsRemaining;
		[HideInInspector] public float distanceToNextWaypoint;
		[HideInInspector] public float previousBestTime;


		/// <summary>
		/// Set by coRver; while true Update mirrors steering and swaps the accelerate and brake
		/// buttons.
		/// </summary>
		[HideInInspector] public bool isRver = false;


			/// <summary>
			/// Turns the per-step ground check in FixedUpdate on or off; jumps and falls clear it
			/// so the ship is not judged as falling while it is scaled down or in the air.
			/// </summary>
			[HideInInspector] public bool belowRayNeeded;
			/// <summary>
			/// While true, FixedUpdate records ghost samples; coRecordData turns it on and
			/// RaceFinished or PlayerGivenUp turn it off.
			/// </summary>
			[HideInInspector] public bool shadow;
		public GameObject currentWaypoint = null;
		public GameObject previousWaypoint = null;
		public GameObject nextWaypoint;

		/// <summary>
		/// Serialised ghost path: each sample's vector text followed by '*', which is the format
		/// GetPath parses back.
		/// </summary>
		[HideInInspector] public string ghostPosString;
		[HideInInspector] public string ghostRotString;

		/// <summary>
		/// Shots left for the held weapon, from 3 down to 0; ShootPressed hides HUD icon 3 -
		/// bulletsRemaining before each decrement.
		/// </summary>
		[HideInInspector]
		public int bulletsRemaining = 0;
		public WeaponManager weaponPrefab;
		public float weaponSpeed = 0;
		[HideInInspector]
		public float weaponDuration;
		[HideInInspector]
		public Vector3 weaponDirection;
		[HideInInspector]
		public Weapons weaponType;

	#endregion

		#region OUYAControls

			/// <summary>
			/// Filled by SetAttributes from OuyaInput; a name containing "MICROSOFT" makes Update
			/// steer by the left stick only.
			/// </summary>
			public string controllerName;
			public OuyaMapType controllerType;
			
			public OuyaButton accelerateButton;
			public OuyaButton brakeButton;
			public OuyaButton alternateBrakeButton;
			public OuyaButton shootButton;
			public OuyaButton alternateShootButton;
			
			public OuyaButton leftDPad;
			public OuyaButton rightDPad;
			
			public OuyaButton pauseButton;
			public OuyaButton resumeButton;
				
		#endregion

	#region Current Scene Compute
		
		/// <summary>
		/// Every cached getter below follows this pattern: the first call finds the object and
		/// stores it, later calls return the stored reference, and a child missing from the
		/// hierarchy path throws on that first call.
		/// </summary>
		public Transform cachedTransform
		{
			get
			{
				if (m_Transform == null)
				{
					m_Transform = transform;
				}
				return m_Transform;
			}
		}

		public FourVertexGradient cachedFlashFade
		{
			get
			{
				if (m_FlashFade == null)
				{
					m_FlashFade = UI.transform.FindChild("PositionBacking/FlashFade").GetComponent<FourVertexGradient>();
				}
				return m_FlashFade;
			}
		}

		public tk2dAnimatedSprite cachedShipAnimations
		{
			get
			{
				if (m_ShipAnimations == null)
				{
					m_ShipAnimations = cachedTransform.FindChild("ShipAnimations").GetComponent<tk2dAnimatedSprite>();
				}
				return m_ShipAnimations;
			}
		}

		/// <summary>
		/// The three HUD icons for the held weapon, one per remaining shot.
		/// </summary>
		public tk2dSprite[]cachedCurrentWeaponSprites
		{
			get
			{
				if (m_CurrentWeaponSprite == null)
				{
					m_CurrentWeaponSprite = new tk2dSprite[] 
						{
							UI.transform.FindChild("PositionBacking/WeaponsUI/CurrentWeapon1").GetComponent<tk2dSprite>(),
							UI.transform.FindChild("PositionBacking/WeaponsUI/CurrentWeapon2").GetComponent<tk2dSprite>(),
							UI.transform.FindChild("PositionBacking/WeaponsUI/CurrentWeapon3").GetComponent<tk2dSprite>()
						};
				}
				return m_CurrentWeaponSprite;
			}
		}

		public tk2dSprite cachedWeaponsUIBacking
		{
			get
			{
				if (m_WeaponsUIBacking == null)
				{
					m_WeaponsUIBacking = UI.transform.FindChild("PositionBacking/WeaponsUI/WeaponsBacking").GetComponent<tk2dSprite>();
				}
				return m_WeaponsUIBacking;
			}
		}

		public tk2dTextMesh cachedWeaponsText
		{
			get
			{
				if (m_WeaponsText == null)
				{
					m_WeaponsText = cameraTwo.transform.FindChild("WeaponsText").GetComponent<tk2dTextMesh>();
				}
				return m_WeaponsText;
			}
		}

		public tk2dTextMesh cachedInfoText
		{
			get
			{
				if (m_InfoText == null)
				{
					m_InfoText = UI.transform.FindChild("PositionBacking/InfoText").GetComponent<tk2dTextMesh>();
				}
				return m_InfoText;
			}
		}

		public tk2dSprite cachedCocoonSprite
		{
			get
			{
				if (m_CocoonSprite == null)
				{
					m_CocoonSprite = cachedTransform.FindChild("Cocoon").GetComponent<tk2dSprite>();
				}
				return m_CocoonSprite;
			}
		}

		public tk2dSprite cachedCocoonFlashSprite
		{
			get
			{
				if (m_CocoonFlashSprite == null)
				{
					m_CocoonFlashSprite = cachedTransform.FindChild("Cocoon/CocoonFlash").GetComponent<tk2dSprite>();
				}
				return m_CocoonFlashSprite;
			}
		}

		public tk2dSprite cachedCockpitFrontSprite
		{
			get
			{
				if (m_CockpitFrontSprite == null)
				{
					m_CockpitFrontSprite = cachedTransform.FindChild("Cocoon/Cockpit").GetComponent<tk2dSprite>();
				}
				return m_CockpitFrontSprite;
			}
		}

		public tk2dSprite cachedCockpitBackSprite
		{
			get
			{
				if (m_CockpitBackSprite == null)
				{
					m_CockpitBackSprite = cachedTransform.FindChild("Cocoon/Cockpit/CockpitBack").GetComponent<tk2dSprite>();
				}
				return m_CockpitBackSprite;
			}
		}

		public tk2dSprite cachedLeftWingSprite
		{
			get
			{
				if (m_LeftWingSprite == null)
				{
					m_LeftWingSprite = cachedTransform.FindChild("Cocoon/Wings/LeftWing").GetComponent<tk2dSprite>();
				}
				return m_LeftWingSprite;
			}
		}

		/// <summary>
		/// Four boost pieces under each wing, matched by index to the right-wing array, which
		/// CorrectAssets relies on when it gives both sides the same sprite and position.
		/// </summary>
		public tk2dSprite[]cachedLeftBoostAssets
		{
			get
			{
				if (m_LeftBoostAssets == null)
				{
					m_LeftBoostAssets = new tk2dSprite[]
				  		{
							cachedLeftWingSprite.cachedTransform.FindChild("BoostPiecesLeft/BoostPiece1").GetComponent<tk2dSprite>(),
							cachedLeftWingSprite.cachedTransform.FindChild("BoostPiecesLeft/BoostPiece2").GetComponent<tk2dSprite>(),
							cachedLeftWingSprite.cachedTransform.FindChild("BoostPiecesLeft/BoostPiece3").GetComponent<tk2dSprite>(),
							cachedLeftWingSprite.cachedTransform.FindChild("BoostPiecesLeft/BoostPiece4").GetComponent<tk2dSprite>()
						};
				}
				return m_LeftBoostAssets;
			}
		}

		public tk2dSprite[]cachedRightBoostAssets
		{
			get
			{
				if (m_RightBoostAssets == null)
				{
					m_RightBoostAssets = new tk2dSprite[]
				  		{
							cachedRightWingSprite.cachedTransform.FindChild("BoostPiecesRight/BoostPiece1").GetComponent<tk2dSprite>(),
							cachedRightWingSprite.cachedTransform.FindChild("BoostPiecesRight/BoostPiece2").GetComponent<tk2dSprite>(),
							cachedRightWingSprite.cachedTransform.FindChild("BoostPiecesRight/BoostPiece3").GetComponent<tk2dSprite>(),
							cachedRightWingSprite.cachedTransform.FindChild("BoostPiecesRight/BoostPiece4").GetComponent<tk2dSprite>()
						};
				}
				return m_RightBoostAssets;
			}
		}

		public tk2dSprite cachedRightWingSprite
		{
			get
			{
				if (m_RightWingSprite == null)
				{
					m_RightWingSprite = cachedTransform.FindChild("Cocoon/Wings/RightWing").GetComponent<tk2dSprite>();
				}
				return m_RightWingSprite;
			}
		}

		public tk2dSprite cachedLeftWingEngineSprite
		{
			get
			{
				if (m_LeftWingEngineSprite == null)
				{
					m_LeftWingEngineSprite = cachedTransform.FindChild("Cocoon/Wings/LeftWing/LeftWingEngine").GetComponent<tk2dSprite>();
				}
				return m_LeftWingEngineSprite;
			}
		}

		public tk2dSprite cachedRightWingEngineSprite
		{
			get
			{
				if (m_RightWingEngineSprite == null)
				{
					m_RightWingEngineSprite = cachedTransform.FindChild("Cocoon/Wings/RightWing/RightWingEngine").GetComponent<tk2dSprite>();
				}
				return m_RightWingEngineSprite;
			}
		}


		public tk2dSprite cachedShipShootingPoint
		{
			get
			{
				if (m_ShipShootingPoint == null)
				{
					m_ShipShootingPoint = cachedTransform.FindChild("Cocoon/Cockpit/ShipShootingPoint").GetComponent<tk2dSprite>();
				}
				return m_ShipShootingPoint;
			}
		}


		public tk2dTextMesh cachedOverallTime
		{
			get
			{
				if (m_OverallTime == null)
				{
					m_OverallTime = cameraTwo.transform.FindChild("UI/TimeBacking/OverallTime/Time").GetComponent<tk2dTextMesh>();
				}
				return m_OverallTime;
			}
		}

		public tk2dTextMesh cachedPositionText
		{
			get
			{
				if (m_Position == null)
				{
					m_Position = cameraTwo.transform.FindChild("UI/PositionBacking/PositionTitle/position").GetComponent<tk2dTextMesh>();
				}
				return m_Position;
			}
		}
		public tk2dTextMesh cachedPlayerNameText
		{
			get
			{
				if (m_PlayerNameText == null)
				{
					m_PlayerNameText = cameraTwo.transform.FindChild("UI/PositionBacking/PlayerName").GetComponent<tk2dTextMesh>();
				}
				return m_PlayerNameText;
			}
		}

		public tk2dTextMesh cachedLapText
		{
			get
			{
				if (m_Lap == null)
				{
					m_Lap = cameraTwo.transform.FindChild("UI/PositionBacking/PositionTitle/LapTitle/Lap").GetComponent<tk2dTextMesh>();
				}
				return m_Lap;
			}
		}

		public tk2dTextMesh cachedLap1Text
		{
			get
			{
				if (m_Lap1Text == null)
				{
					m_Lap1Text = cameraTwo.transform.FindChild("UI/TimeBacking/OverallTime/LapTime1/Time").GetComponent<tk2dTextMesh>();
				}
				return m_Lap1Text;
			}
		}

		public tk2dTextMesh cachedLap2Text
		{
			get
			{
				if (m_Lap2Text == null)
				{
					m_Lap2Text = cameraTwo.transform.FindChild("UI/TimeBacking/OverallTime/LapTime2/Time").GetComponent<tk2dTextMesh>();
				}
				return m_Lap2Text;
			}
		}

		public tk2dTextMesh cachedLap3Text
		{
			get
			{
				if (m_Lap3Text == null)
				{
					m_Lap3Text = cameraTwo.transform.FindChild("UI/TimeBacking/OverallTime/LapTime3/Time").GetComponent<tk2dTextMesh>();
				}
				return m_Lap3Text;
			}
		}

		/// <summary>
		/// Found by searching the scene once; its waypoints list is the ordered route every
		/// waypoint method walks.
		/// </summary>
		public TrackSaver cachedTrackSaver
		{
			get
			{
				if (m_TrackSaver == null)
				{
					m_TrackSaver = (TrackSaver) FindObjectOfType(typeof(TrackSaver));
				}
				return m_TrackSaver;
			}
		}

		/// <summary>
		/// All tk2dGuiElement components under the ship, collected once; SetColour recolours them.
		/// </summary>
		public tk2dGuiElement[] cachedShipSprites
		{
			get
			{
				if (m_ShipSprites == null)
				{
					m_ShipSprites = transform.GetComponentsInChildren<tk2dGuiElement>();
				}
				return m_ShipSprites;
			}
		}

		public tk2dSprite cachedPlayerIDBackground
		{
			get
			{
				if (m_PlayerIDBackground == null)
				{
					m_PlayerIDBackground = UI.transform.FindChild("PlayerIDBackground").GetComponent<tk2dSprite>();
				}
				return m_PlayerIDBackground;
			}
		}

		public tk2dTextMesh cachedPlayerID
		{
			get
			{
				if (m_PlayerId == null)
				{
					m_PlayerId = UI.transform.FindChild("PlayerIDBackground/PlayerID").GetComponent<tk2dTextMesh>();
				}
				return m_PlayerId;
			}
		}

		public tk2dTextMesh cachedCountdownTimer
		{
			get
			{
				if (m_CountdownTimer == null)
				{
					m_CountdownTimer = UI.transform.FindChild("CountdownText").GetComponent<tk2dTextMesh>();
				}
				return m_CountdownTimer;
			}
		}

		/// <summary>
		/// Turns gravity off on first access, so the ship moves only by the velocity and forces set
		/// in this class.
		/// </summary>
		public Rigidbody cachedRigidbody
		{
			get
			{
				if(m_Rigidbody == null)
				{
					m_Rigidbody = gameObject.GetComponent<Rigidbody>();
					m_Rigidbody.useGravity = false;
				}
				return m_Rigidbody;
			}
		}

		public FourVertexGradient cachedBigFade
		{
			get
			{
				if(m_Fade == null)
				{
					m_Fade = cameraOne.transform.FindChild("BigFade").GetComponent<FourVertexGradient>();
				}
				return m_Fade;
			}
		}

		public FourVertexGradient cachedTopBorder
		{
			get
			{
				if(m_TopBorder == null)
				{
					m_TopBorder = cameraOne.transform.FindChild("Borders/BlackBorderTop/BorderTop").GetComponent<FourVertexGradient>();
				}
				return m_TopBorder;
			}
		}

		public FourVertexGradient cachedBotBorder
		{
			get
			{
				if(m_BotBorder == null)
				{
					m_BotBorder = cameraOne.transform.FindChild("Borders/BlackBorderBot/BorderBottom").GetComponent<FourVertexGradient>();
				}
				return m_BotBorder;
			}
		}

		public FourVertexGradient cachedRightBorder
		{
			get
			{
				if(m_RightBorder == null)
				{
					m_RightBorder = cameraOne.transform.FindChild("Borders/BlackBorderRight/BorderRight").GetComponent<FourVertexGradient>();
				}
				return m_RightBorder;
			}
		}

		public FourVertexGradient cachedLeftBorder
		{
			get
			{
				if(m_LeftBorder == null)
				{
					m_LeftBorder = cameraOne.transform.FindChild("Borders/BlackBorderLeft/BorderLeft").GetComponent<FourVertexGradient>();
				}
				return m_LeftBorder;
			}
		}

		public tk2dSprite cachedStartingSpinningData
		{
			get
			{
				if(m_StartingSpinningData == null)
				{
					m_StartingSpinningData = cachedTransform.FindChild("StartingGate/SpinningData1").GetComponent<tk2dSprite>();
				}
				return m_StartingSpinningData;
			}
		}

		public tk2dSprite cachedStartingSpinningData2
		{
			get
			{
				if(m_StartingSpinningData2 == null)
				{
					m_StartingSpinningData2 = cachedTransform.FindChild("StartingGate/SpinningData2").GetComponent<tk2dSprite>();
				}
				return m_StartingSpinningData2;
			}
		}

		public tk2dSprite cachedStartingBarcode
		{
			get
			{
				if(m_StartingBarcode == null)
				{
					m_StartingBarcode = cachedTransform.FindChild("StartingGate/Barcode").GetComponent<tk2dSprite>();
				}
				return m_StartingBarcode;
			}
		}

		public tk2dSprite cachedStartingGate
		{
			get
			{
				if(m_StartingGate == null)
				{
					m_StartingGate = cachedTransform.FindChild("StartingGate/Barcode/StartingGate").GetComponent<tk2dSprite>();
				}
				return m_StartingGate;
			}
		}

		public tk2dSprite cachedShield
		{
			get
			{
				if(m_Shield == null)
				{
					m_Shield = cachedTransform.FindChild("Shield/Shield").GetComponent<tk2dSprite>();
				}
				return m_Shield;
			}
		}




		/// <summary>
		/// Two bars each from the bottom and top corner styles of the speed gauge; Start animates
		/// all four.
		/// </summary>
		public tk2dSlicedSprite[] cachedSlicedSpeeds
		{
			get
			{
				if (m_SlicedSpeeds == null)
				{
					m_SlicedSpeeds = new tk2dSlicedSprite[]
					{
						cachedSpeedGauge.FindChild("CornerStyleBot/SlicedSpeed").GetComponent<tk2dSlicedSprite>(),
						cachedSpeedGauge.FindChild("CornerStyleBot/SlicedSpeedSmall").GetComponent<tk2dSlicedSprite>(),
						cachedSpeedGauge.FindChild("CornerStyleTop/SlicedSpeed").GetComponent<tk2dSlicedSprite>(),
						cachedSpeedGauge.FindChild("CornerStyleTop/SlicedSpeedSmall").GetComponent<tk2dSlicedSprite>()
					};
				}
				return m_SlicedSpeeds;
			}
		}

		public Transform cachedSpeedGauge
		{
			get
			{
				if (m_SpeedGauge == null)
				{
					m_SpeedGauge = background.transform.FindChild("SpeedGauge").transform;
				}
				return m_SpeedGauge;
			}
		}
		
		public tk2dSlicedSprite cachedEnergyLevel
		{
			get
			{
				if (m_EnergyLevel == null)
				{
					m_EnergyLevel = cachedSpeedGauge.FindChild("SpeedBacking/EnergyTitle/EnergyLevel").GetComponent<tk2dSlicedSprite>();
				}
				return m_EnergyLevel;
			}
		}

		public tk2dSlicedSprite cachedSpeedLevel
		{
			get
			{
				if (m_SpeedLevel == null)
				{
					m_SpeedLevel = cachedSpeedGauge.FindChild("SpeedBacking/SpeedTitle/SpeedLevel").GetComponent<tk2dSlicedSprite>();
				}
				return m_SpeedLevel;
			}
		}

		public tk2dTextMesh cachedSpeed
		{
			get
			{
				if (m_Speed == null)
				{
					m_Speed = cachedSpeedGauge.FindChild("SpeedBacking/SpeedTitle/Speed").GetComponent<tk2dTextMesh>();
				}
				return m_Speed;
			}
		}

		public tk2dSprite cachedDataDiscLarge
		{
			get
			{
				if (m_DataDiscLarge == null)
				{
					m_DataDiscLarge = cachedSpeedGauge.FindChild("DataDiscLarge").GetComponent<tk2dSprite>();
				}
				return m_DataDiscLarge;
			}
		}
		
		public tk2dSprite cachedDataDiscSmall
		{
			get
			{
				if (m_DataDiscSmall == null)
				{
					m_DataDiscSmall = cachedDataDiscLarge.cachedTransform.FindChild("DataDiscSmall").GetComponent<tk2dSprite>();
				}
				return m_DataDiscSmall;
			}
		}

		public tk2dSprite cachedPlayerIdentifierBacking
		{
			get
			{
				if (m_PlayerIdentifierBacking == null)
				{
					m_PlayerIdentifierBacking = cachedTransform.FindChild("StandOutAsset").GetComponent<tk2dSprite>();
				}
				return m_PlayerIdentifierBacking;
			}
		}

		/// <summary>
		/// The minimap border and its backing sit two levels above the position text, so these
		/// paths depend on that HUD layout.
		/// </summary>
		public tk2dSprite cachedMiniMapImage
		{
			get
			{
				if (m_MiniMapImage == null)
				{
					m_MiniMapImage = cachedPositionText.cachedTransform.parent.parent.FindChild("MiniMapBorder").GetComponent<tk2dSprite>();
				}
				return m_MiniMapImage;
			}
		}

		public tk2dSprite cachedMiniMapImageBacking
		{
			get
			{
				if (m_MiniMapImageBacking == null)
				{
					m_MiniMapImageBacking = cachedPositionText.cachedTransform.parent.parent.FindChild("MiniMapBorderBacking").GetComponent<tk2dSprite>();
				}
				return m_MiniMapImageBacking;
			}
		}

		public AudioSource cachedShipAudioScource
		{
			get
			{
				if (m_ShipAudioSource == null)
				{
					m_ShipAudioSource = cachedTransform.GetComponent<AudioSource>();
				}
				return m_ShipAudioSource;
			}
		}

	#endregion


	/// <summary>
	/// Sets up controller input, remembers the assembled positions of the cockpit and wings, hands
	/// the player to the input helper and starts the endless decorative gauge animations.
	/// </summary>
	void Start ()
	{

		// Continuous scanning keeps picking up controllers connected later; the deadzone and
		// trigger threshold apply to every stick and trigger read afterwards.
		OuyaInput.SetContinuousScanning(true);
		OuyaInput.SetDeadzone(deadzoneType, deadzone);
		OuyaInput.SetTriggerThreshold(triggerTreshold);
		OuyaInput.ResetInput();
		OuyaInput.UpdateControllers();
	
		// Get the ship attached players values.


		initialPositionCockpit = cachedCockpitFrontSprite.cachedTransform.localPosition;
		// Captured before any animation moves these parts, so CoCocoonFlash can restore them for
		// every restart.
		initialPositionLeftWing = cachedLeftWingSprite.cachedTransform.localPosition;
		initialPositionRightWing = cachedRightWingSprite.cachedTransform.localPosition;
		inputHelper = GetComponent<InputHandlerPattern>();
		inputHelper.player = player;

		// The large disc turns 3 degrees per frame and the small one -6, so they spin in opposite
		// directions.
		StartCoroutine(coRotateSprite(cachedDataDiscLarge, 3, 1));
		StartCoroutine(coRotateSprite(cachedDataDiscSmall, -6, 0.5f));

		// Each bar's width swings between 29.6 and 79 and back every 0.5 s for as long as its
		// renderer stays on.
		foreach (var item in cachedSlicedSpeeds)
		{
			StartCoroutine(coAnimateSlicedSprite(item, 79, 29.6f, 0.5f));
		}
	}

	/// <summary>
	/// Resets the ship, converts raw ship ratings into driving values, then puts the UI and
	/// background on this player's own render layers so each player's cameras show only their own
	/// HUD.
	/// </summary>
	public void SetAttributes()
	{



		MasterReset();

		// Linear map with rating 15 giving 1: acceleration = 0.0642857 * (rating - 15) + 1, so
		// rating 1 gives 0.1 and 29 gives 1.9.
		float accelerationSlope = 0.06428571f;
		float accelerationOffset = 1 - (accelerationSlope) * 15;
		
		// multiply value by the slope, (because speed is high only up to 2 i.e) 
		acceleration = (accelerationSlope * acceleration) + accelerationOffset;
		
		// Same shape with 15 giving 2000: rating 1 gives 2000 - 14 * 107.14 = 500, and rating 29
		// gives 3500.
		float thrustSlope = 107.14286f;
		float thrustOffset = 2000 - (thrustSlope) * 15;
		
		// multiply value by the slope, 
		thrustSpeed = (thrustSlope * thrustSpeed) + thrustOffset;
		maxSpeed = thrustSpeed;
		
		// Rating 15 gives 0.1, rating 1 gives 0.01 and rating 29 gives 0.19; Update multiplies
		// every steering rotation by this.
		float handlingSlope = 0.006428572f;
		float handlingOffset = 0.1f - (handlingSlope) * 15;
		
		// multiply value by the slope, 
		handling = (handlingSlope * handling) + handlingOffset;


		// Must follow the thrust conversion, since the braking and acceleration rates derive from
		// the converted thrustSpeed.
		DoMath();
		
		// Already done by MasterReset; lapTimes needs totalLaps slots because LapCompleted writes
		// slot currentLap - 1.
		lapTimes = new float [totalLaps];
		
		currentLap = 1;
		cachedLapText.text = currentLap.ToString() + "/" + totalLaps.ToString();
		cachedLapText.Commit();
	
		// LapCompleted indexes this list by currentLap - 1, so its first three entries must be the
		// lap 1 to 3 texts in that order.
		m_LapTimes.Add(cachedLap1Text);
		m_LapTimes.Add(cachedLap2Text);
		m_LapTimes.Add(cachedLap3Text);
		
		// Addition binds tighter than shift, so this is 1 << (19 + ID): cameraTwo draws only this
		// player's UI layer. For ID 1 that is layer 20, while cameraOne adds background layer 12
		// to its existing mask.
		cameraTwo.cullingMask  = 1 << 19 + ID;
		cameraOne.cullingMask += 1 << (11 + ID);
		
		// The UI, borders and weapons text go on layer 19 + ID, and the background, fade and
		// identifier backing on 11 + ID, matching the two culling masks above.
		UI.gameObject.layer = 19 + ID;
		background.gameObject.layer = 11 + ID;
		
		GameObject topBorderObject = cachedTopBorder.gameObject;
		int uiLayer = 19 + ID;
		
		cachedLeftBorder.cachedTransform.parent.gameObject.layer = uiLayer;
	    cachedBotBorder.cachedTransform.parent.gameObject.layer = uiLayer;
	  	cachedRightBorder.cachedTransform.parent.gameObject.layer = uiLayer;
	  	cachedTopBorder.cachedTransform.parent.gameObject.layer = uiLayer;
	    cachedLeftBorder.gameObject.layer = uiLayer;
	    cachedRightBorder.gameObject.layer = uiLayer;
	    cachedBotBorder.gameObject.layer = uiLayer;
			
		topBorderObject.layer = uiLayer;
		
		// Layer is not inherited by children, so every child transform is set one by one.
		foreach (var item in background.transform.GetComponentsInChildren<Transform>())
		{
			item.gameObject.layer = 11 + ID;
		}
		
		cachedBigFade.gameObject.layer = 11 + ID;


		foreach (var item in UI.transform.GetComponentsInChildren<Transform>())
		{
			item.gameObject.layer = 19 + ID;
		}

		cachedWeaponsText.gameObject.layer = 19 + ID;
		cachedPlayerIdentifierBacking.gameObject.layer = 11 + ID;

		
		// Race mode needs a fresh waypoint route; MasterReset has already reset it once.
		if (GameManager.Current.gameModeToPlay == GameModes.Race)
		{
			ResetWaypoints();
		}

		// Read here once per setup; Update then checks the stored name each frame.
		controllerName = OuyaInput.GetControllerName(player);
		controllerType = OuyaInput.GetControllerType(player);
	}

	/// <summary>
	/// Returns the ship and its HUD to the state before a race: clocks, speed, lap counter,
	/// waypoints, ghost buffers, weapons, effect flags and sprite visibility are all reset, leaving
	/// only the closed cocoon visible.
	/// </summary>
	public void MasterReset()
	{
		playerParent = cachedTransform.parent;
		// x 745 is where the weapons panel sits when hidden; coAnimateWeaponsUIIn slides it to 190
		// and the Out animation returns it here.
		cachedWeaponsUIBacking.cachedTransform.parent.localPosition = new Vector3(745, cachedWeaponsUIBacking.cachedTransform.parent.localPosition.y, cachedWeaponsUIBacking.cachedTransform.parent.localPosition.z);
		// Borders
		
		cachedMiniMapImageBacking.cachedRenderer.enabled = cachedMiniMapImage.cachedRenderer.enabled = true;
		cachedMiniMapImage.color = cachedMiniMapImageBacking.color = new Color(1,1,1,1);
		// The minimap image is chosen by the track's image name with "-small" appended.
		cachedMiniMapImage.spriteId = cachedMiniMapImage.GetSpriteIdByName(GameManager.Current.trackImageString + "-small");
		cachedPlayerID.cachedRenderer.enabled = cachedPlayerIDBackground.cachedRenderer.enabled = false;
		cachedPlayerIdentifierBacking.cachedRenderer.enabled = true;

		// Starts zoomed in at 220; the cocoon-opening sequence zooms out to 540.
		cameraOne.orthographicSize = cameraStartSize;

		cachedRigidbody.velocity = Vector3.zero;
		
		totalTime = 0;

		currentSpeed = 00;

		// Fall counter for this race, incremented in coShipFell and sent with the results.
		fellOff = 0;
		
		currentWaypoint = null;
		
		cachedLap1Text.text = "0.00";
		cachedLap2Text.text = "0.00";
		cachedLap3Text.text = "0.00";

		cachedLap1Text.Commit();
		cachedLap2Text.Commit();
		cachedLap3Text.Commit();

		cachedOverallTime.text = "0.00";
		cachedOverallTime.Commit();

		cachedSpeed.text = "000";
		cachedSpeed.Commit();
		
		cachedSpeedLevel.dimensions = new Vector2(0, cachedSpeedLevel.dimensions.y);
		cachedSpeedLevel.borderLeft = 0;
		
		cachedEnergyLevel.dimensions = new Vector2(0, cachedEnergyLevel.dimensions.y);
		cachedEnergyLevel.borderLeft = 0;
		
		cachedSpeedLevel.Build();
		cachedEnergyLevel.Build();
		
		// ResetWaypoints reads waypoints[0] and waypoints[1], so the track must have at least two
		// waypoints, and it also plays the lap sound.
		ResetWaypoints();
		
		isDecelerating = isAccelerating = false;
		shipHit = false;
		canMoveShip = true;

		onPlatform = false;
		// prefabs
		
		cachedCocoonSprite.cachedRenderer.enabled = true;
		// Only the closed cocoon and its parts show at the start; the wings, engines and cockpit
		// front appear during CoCocoonFlash and coBringCockpitToLife.
		cachedCockpitBackSprite.cachedRenderer.enabled = cachedCocoonFlashSprite.cachedRenderer.enabled = true;
		
				
		// Hidden until coOpenWings turns them on.
		cachedRightWingSprite.cachedRenderer.enabled = cachedLeftWingSprite.cachedRenderer.enabled =  false;

		cachedRightWingEngineSprite.cachedRenderer.enabled = cachedLeftWingEngineSprite.cachedRenderer.enabled  = false;

		cachedCockpitFrontSprite.cachedRenderer.enabled = false;

		lapTimes = new float [totalLaps];

		currentLap = 1;
		cachedLapText.text = currentLap.ToString() + "/" + totalLaps.ToString();
		
		cachedLapText.Commit();

		playerGhostPos.Clear();
		playerGhostRot.Clear();

		ghostPosString = string.Empty;
		ghostRotString = string.Empty;

		m_LapTimes.Clear();
				
		m_LapTimes.Add(cachedLap1Text);
		m_LapTimes.Add(cachedLap2Text);
		m_LapTimes.Add(cachedLap3Text);

		foreach (var item in trailRenderers)
		{
			item.enabled = false;
		}

		foreach (var sprite in trails)
		{
			sprite.cachedTransform.renderer.enabled = false;
		}
		
		tiledBackgrounds.enabled = true;
		canGetAffected = true;
		canGetHurt = true;

		isDecelerating = isAccelerating = false;

		// Empties the inventory and returns every pooled projectile to its reset state.
		availableWeapons.Clear();

		foreach (WeaponManager weapon in weaponObjects)
		{
			weapon.ResetWeapon();
		}

		cachedShipAnimations.Stop();
		cachedShipAnimations.cachedRenderer.enabled = false;

		foreach (var weaponSprite in cachedCurrentWeaponSprites)
		{
			weaponSprite.cachedRenderer.enabled = false;
		}

		// Pitch 0 keeps the engine loop silent until Update sets a pitch from speed.
		cachedShipAudioScource.mute = false;
		cachedShipAudioScource.pitch = 0;
	}

	/// <summary>
	/// Shows only the closed cocoon, hiding the cockpit, wings, engines, flash and shield.
	/// </summary>
	public void BecomeCocoon()
	{
		cachedCocoonSprite.cachedRenderer.enabled = true;
		cachedCockpitBackSprite.cachedRenderer.enabled = cachedCockpitFrontSprite.cachedRenderer.enabled = cachedLeftWingEngineSprite.cachedRenderer.enabled = cachedRightWingEngineSprite.cachedRenderer.enabled = cachedLeftWingSprite.cachedRenderer.enabled = cachedRightWingSprite.cachedRenderer.enabled = cachedCocoonFlashSprite.cachedRenderer.enabled = cachedShield.cachedRenderer.enabled = false;
	}

	/// <summary>
	/// Rates derived from top speed: thrust 2000 gives averageAccel and brakeSpeed 400. CheckInput
	/// accelerates at 400/s (5 s from 0 to top), brakes at 4x (1.25 s to stop) and coasts down at
	/// 2x (2.5 s); the zoom speed is 540 / 5 = 108.
	/// </summary>
	void DoMath()
	{
		averageAccel = thrustSpeed / 5;
		brakeSpeed = averageAccel;
		cameraZoomSpeed = cameraMaxSize / 5;
	}

	/// <summary>
	/// Picks the sprite set and boost-piece layout for the ship type; sprites use the blue variant,
	/// which SetColour later renames. Types outside the four cases keep their current sprites.
	/// </summary>
	public void CorrectAssets()
	{
		switch (shipType)
		{
			case Ships.Nostro:
			{
				cachedCocoonSprite.spriteId = cachedCocoonSprite.GetSpriteIdByName("triangle-ship-cocoon");
				cachedCocoonFlashSprite.spriteId = cachedCocoonFlashSprite.GetSpriteIdByName("blue-triangle-ship-cocoon-break-apart-flash");
				cachedCockpitFrontSprite.spriteId = cachedCockpitFrontSprite.GetSpriteIdByName("triangle-ship-break-apart-cockpit");
				cachedCockpitBackSprite.spriteId = cachedCockpitBackSprite.GetSpriteIdByName("blue-triangle-boost-cockpit-back");
				// Both wings take the left-wing sprite, and the right-side boost pieces below copy
				// the left ones' sprites and positions.
				cachedLeftWingSprite.spriteId = cachedRightWingSprite.spriteId = cachedRightWingSprite.GetSpriteIdByName("triangle-ship-break-apart-left-wing");
				cachedLeftWingEngineSprite.spriteId = cachedRightWingEngineSprite.spriteId = cachedRightWingEngineSprite.GetSpriteIdByName("blue-triangle-ship-engine-on-left-wing");
				
				// Boost sprites are numbered 1 to 4, so piece i uses name suffix i + 1.
				for (int i = 0; i < cachedLeftBoostAssets.Length; i++)
				{
					cachedRightBoostAssets[i].spriteId = cachedLeftBoostAssets[i].spriteId = cachedLeftBoostAssets[i].GetSpriteIdByName("blue-triangle-boost-left-wing-" + (i + 1));
				}
				
				// Per-piece positions on the wing for this ship type; each of the four assignments
				// sets the left and right piece together.
				cachedRightBoostAssets[0].cachedTransform.localPosition = cachedLeftBoostAssets[0].cachedTransform.localPosition = new Vector3(7.3f, -37.4f, 0.0f);
				
cachedRightBoostAssets[1].cachedTransform.localPosition = cachedLeftBoostAssets[1].cachedTransform.localPosition = new Vector3(-6.5f, 5, 0.0f);;
				
				cachedRightBoostAssets[2].cachedTransform.localPosition = cachedLeftBoostAssets[2].cachedTransform.localPosition = new Vector3(17.2f, 30.8f, 0.0f);
				
				cachedRightBoostAssets[3].cachedTransform.localPosition = cachedLeftBoostAssets[3].cachedTransform.localPosition = new Vector3(26f, 86.1f, 0.0f);
				
				break;
			}
			
			case Ships.Cammo:
			{
				cachedCocoonSprite.spriteId = cachedCocoonSprite.GetSpriteIdByName("oval-ship-cocoon");
				cachedCocoonFlashSprite.spriteId = cachedCocoonFlashSprite.GetSpriteIdByName("blue-oval-ship-cocoon-break-apart-flash");
				cachedCockpitFrontSprite.spriteId = cachedCockpitFrontSprite.GetSpriteIdByName("oval-ship-break-apart-cockpit");
				cachedCockpitBackSprite.spriteId = cachedCockpitBackSprite.GetSpriteIdByName("blue-oval-boost-cockpit-back");
				cachedLeftWingSprite.spriteId = cachedRightWingSprite.spriteId = cachedRightWingSprite.GetSpriteIdByName("oval-ship-break-apart-left-wing");
				cachedLeftWingEngineSprite.spriteId = cachedRightWingEngineSprite.spriteId = cachedRightWingEngineSprite.GetSpriteIdByName("blue-oval-ship-engine-on-left-wing");
				
				for (int i = 0; i < cachedLeftBoostAssets.Length; i++)
				{
					cachedRightBoostAssets[i].spriteId = cachedLeftBoostAssets[i].spriteId = cachedLeftBoostAssets[i].GetSpriteIdByName("blue-oval-boost-left-wing-" + (i + 1));
				}
				
				cachedRightBoostAssets[0].cachedTransform.localPosition = cachedLeftBoostAssets[0].cachedTransform.localPosition = new Vector3(10, -65f, -3);
				
				cachedRightBoostAssets[1].cachedTransform.localPosition = cachedLeftBoostAssets[1].cachedTransform.localPosition = new Vector3(10, -30, -2);
				
				cachedRightBoostAssets[2].cachedTransform.localPosition = cachedLeftBoostAssets[2].cachedTransform.localPosition = new Vector3(18, 10, -1);
				
				cachedRightBoostAssets[3].cachedTransform.localPosition = cachedLeftBoostAssets[3].cachedTransform.localPosition = new Vector3(25, 53.1f, +0);
				
				break;
			}

			case Ships.Kica:
			{
				cachedCocoonSprite.spriteId = cachedCocoonSprite.GetSpriteIdByName("square-ship-cocoon");
				cachedCocoonFlashSprite.spriteId = cachedCocoonFlashSprite.GetSpriteIdByName("blue-square-ship-cocoon-break-apart-flash");
				cachedCockpitFrontSprite.spriteId = cachedCockpitFrontSprite.GetSpriteIdByName("square-ship-break-apart-cockpit");
				cachedCockpitBackSprite.spriteId = cachedCockpitBackSprite.GetSpriteIdByName("blue-square-boost-cockpit-back");
				cachedLeftWingSprite.spriteId = cachedRightWingSprite.spriteId = cachedRightWingSprite.GetSpriteIdByName("square-ship-break-apart-left-wing");
				cachedLeftWingEngineSprite.spriteId = cachedRightWingEngineSprite.spriteId = cachedRightWingEngineSprite.GetSpriteIdByName("blue-square-ship-engine-on-left-wing");
				
				for (int i = 0; i < cachedLeftBoostAssets.Length; i++)
				{
					cachedRightBoostAssets[i].spriteId = cachedLeftBoostAssets[i].spriteId = cachedLeftBoostAssets[i].GetSpriteIdByName("blue-square-boost-left-wing-" + (i + 1));
				}
				
				cachedRightBoostAssets[0].cachedTransform.localPosition = cachedLeftBoostAssets[0].cachedTransform.localPosition = new Vector3(33, -65f, -3);
				
				cachedRightBoostAssets[1].cachedTransform.localPosition = cachedLeftBoostAssets[1].cachedTransform.localPosition = new Vector3(-3, 5, -2);
				
				cachedRightBoostAssets[2].cachedTransform.localPosition = cachedLeftBoostAssets[2].cachedTransform.localPosition = new Vector3(28, 42, -1);
				
				cachedRightBoostAssets[3].cachedTransform.localPosition = cachedLeftBoostAssets[3].cachedTransform.localPosition = new Vector3(8, 104.1f, 0);
				
				break;
			}

			case Ships.Ginno:
			{
				cachedCocoonSprite.spriteId = cachedCocoonSprite.GetSpriteIdByName("mix-ship-cocoon");
				cachedCocoonFlashSprite.spriteId = cachedCocoonFlashSprite.GetSpriteIdByName("blue-mix-ship-cocoon-break-apart-flash");
				cachedCockpitFrontSprite.spriteId = cachedCockpitFrontSprite.GetSpriteIdByName("mix-ship-break-apart-cockpit");
				cachedCockpitBackSprite.spriteId = cachedCockpitBackSprite.GetSpriteIdByName("blue-mix-boost-cockpit-back");
				cachedLeftWingSprite.spriteId = cachedRightWingSprite.spriteId = cachedRightWingSprite.GetSpriteIdByName("mix-ship-break-apart-left-wing");
				cachedLeftWingEngineSprite.spriteId = cachedRightWingEngineSprite.spriteId = cachedRightWingEngineSprite.GetSpriteIdByName("blue-mix-ship-engine-on-left-wing");
				
				for (int i = 0; i < cachedLeftBoostAssets.Length; i++)
				{
					cachedRightBoostAssets[i].spriteId = cachedLeftBoostAssets[i].spriteId = cachedLeftBoostAssets[i].GetSpriteIdByName("blue-mix-boost-left-wing-" + (i + 1));
				}
				
				cachedRightBoostAssets[0].cachedTransform.localPosition = cachedLeftBoostAssets[0].cachedTransform.localPosition = new Vector3(33, -65f, 0);
				
				cachedRightBoostAssets[1].cachedTransform.localPosition = cachedLeftBoostAssets[1].cachedTransform.localPosition = new Vector3(0, -11, -2);
				
				cachedRightBoostAssets[2].cachedTransform.localPosition = cachedLeftBoostAssets[2].cachedTransform.localPosition = new Vector3(35f, 43f, -1);
				
				cachedRightBoostAssets[3].cachedTransform.localPosition = cachedLeftBoostAssets[3].cachedTransform.localPosition = new Vector3(10f, 90.1F, 0f);
				
				break;
			}
		}

		// Looked up from the sprite collection after the switch, so it names the cockpit front
		// this ship type uses.
		originalCockpitFront = cachedCockpitFrontSprite.collection.spriteDefinitions[cachedCockpitFrontSprite.spriteId].name;
	}

	/// <summary>
	/// Shows the player's name and a prompt, waits for this player's O button, counts the ship as
	/// ready, then waits for every ship in the race to be ready before opening the cocoon.
	/// </summary>
	IEnumerator coStartGame()
	{
		cachedPositionText.autoTruncate = true;
		
		cachedPositionText.text = playerManager.playerName.ToString();
		cachedPositionText.Commit();
		
		cachedPlayerNameText.autoTruncate = true;
		
		cachedPlayerNameText.text = playerManager.playerName.ToString();
		cachedPlayerNameText.Commit();
		
		cachedPlayerID.text = playerManager.playerName.ToString() + "\n" +  "Press O";
		cachedPlayerID.Commit();
		
		cachedPlayerID.cachedRenderer.enabled = cachedPlayerIDBackground.cachedRenderer.enabled = true;
		// Yielding on the nested coroutine holds this one until the button press has been seen.
		yield return StartCoroutine(coWaitForInput(OuyaButton.O));
		cachedPlayerID.text = playerManager.playerName.ToString() + "\n" + "Ready!"; ;
		cachedPlayerID.Commit();
		// Shared counter on RaceMaster; the loop below compares it with the total ship count, so
		// all ships start their animations in the same frame.
		RaceMaster.Current.shipsReady++;
		// Started here so the pause watcher exists before the race is unpaused.
		StartCoroutine(coWaitForPause());

		while (RaceMaster.Current.shipsReady != RaceMaster.Current.ships.Count)
		{
			yield return 0;
		}
		
		
		InitialiseAnimation();
	}

	/// <summary>
	/// Polls this player's button once per frame; once pressed it yields twice more before ending,
	/// so the caller resumes two frames after the press.
	/// </summary>
	IEnumerator coWaitForInput(OuyaButton button)
	{
		bool pressed = false;
		while (!pressed)
		{
			if (OuyaInput.GetButtonDown(button, player))
			{
				pressed = true;
			}

			if (pressed)
			{
				yield return 0;
			}
			yield return 0;
		}
	
	}

	/// <summary>
	/// Fades a sprite or text from its current alpha to 0 over the given seconds, then hides its
	/// renderer. The 0 start covers an element with neither.
	/// </summary>
	IEnumerator coFadeOutAsset(tk2dGuiElement asset, float seconds)
	{
		var assetAlpha = 0.0f;

		if (asset.cachedSprite)
		{
			assetAlpha = asset.cachedSprite.color.a;
		}

		// When an element has both a sprite and text, the text's alpha is the starting value, and
		// both are faded.
		if (asset.cachedText)
		{
			assetAlpha = asset.cachedText.color.a;
		}
		
		float t = 0;
		while (t < seconds)
		{
			
			t += Time.deltaTime;
					
			if (t >= seconds)
			{
				t = seconds;
			}
			
			var val =  tk2dEasing.Ease(assetAlpha, 0f, t/seconds); 

			if (asset.cachedSprite)
			{
				asset.cachedSprite.color = new Color(asset.cachedSprite.color.r, asset.cachedSprite.color.g, asset.cachedSprite.color.b, val);
			}

			if (asset.cachedText)
			{
				asset.cachedText.color = new Color(asset.cachedText.color.r, asset.cachedText.color.g, asset.cachedText.color.b, val);
				asset.cachedText.Commit();
			}
			
			yield return 0;
		}

		// Hidden at the end, so the element must be re-enabled and given alpha back before it can
		// show again.
		asset.cachedRenderer.enabled = false;
	}

	/// <summary>
	/// Recolours every ship sprite by replacing "blue" in its sprite name with the lower-case
	/// colour name, skipping PlayerIdentifier sprites. It relies on CorrectAssets having picked the
	/// blue sprite names.
	/// </summary>
	public void SetColour(ShipColors shipColor)
	{
		foreach (var item in cachedShipSprites)
		{
			if (item.cachedSprite && !item.cachedTransform.name.Contains("PlayerIdentifier"))
			{
				string newSpriteName = item.cachedSprite.collection.spriteDefinitions[item.cachedSprite.spriteId].name;
				// With a red colour, "blue-triangle-ship-engine-on-left-wing" becomes
				// "red-triangle-ship-engine-on-left-wing"; names without "blue" stay unchanged.
				string updatedSpriteName = newSpriteName.Replace("blue", shipColor.ToString().ToLower());
				item.cachedSprite.spriteId = item.cachedSprite.GetSpriteIdByName(updatedSpriteName);
			}
		}
	}

	/// <summary>
	/// Places the ship on the start grid of the start piece, facing along the track, using the
	/// start piece's mirror scale to correct the heading.
	/// </summary>
	public void SortOutStartPosition()
	{
		if (GameManager.Current)
		{
			Transform cachedParent = cachedTransform.parent;
			// Parenting to the starting backing lets the grid slot be set in that object's local
			// space.
			cachedTransform.parent = GameManager.Current.startPiece.transform.FindChild("Track/StartingBacking(Clone)").transform;
			
			// Product of the start piece's x and y scale: 1 normally, -1 when exactly one axis is
			// mirrored, which flips the grid offsets.
			float conScale = (GameManager.Current.startPiece.transform.localScale.x * GameManager.Current.startPiece.transform.localScale.y);
			// Slot y = (210 - (40 + 125 * (ID - 1))) * scale: ID 1 gives 170, ID 2 gives 45, ID 3
			// gives -80 and ID 4 gives -205, all at x -40. IDs 5 and up sit at x -150.
			if (ID < 5)
			{
				cachedTransform.localPosition = new Vector3(-40, ((210 - (40 + (125 * (ID - 1)))) * conScale), cachedTransform.localPosition.z);
			}
			else
			{
				cachedTransform.localPosition = new Vector3(-150, ((210 - (40 + (125 * (ID - 1)))) * conScale), cachedTransform.localPosition.z);
			}
			
			cachedTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			cachedTransform.localEulerAngles = new Vector3(0, 0, 270);
			
			// Changing parent keeps the world pose, so scale is set again in the original parent's
			// space.
			cachedTransform.parent = cachedParent;
			cachedTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			
			
			// Heading fixes for mirrored start pieces: both axes flipped turns 180 degrees back,
			// only y flipped turns 90 back, only x flipped turns 90 forward.
			if(GameManager.Current.startPiece.transform.localScale.y == -1)
			{
				if(GameManager.Current.startPiece.transform.localScale.x == -1)
				{
					cachedTransform.localEulerAngles -= new Vector3(0, 0, 180);
				}
				else
				{
					cachedTransform.localEulerAngles -= new Vector3(0, 0, 90);
				}
			}
			else if(GameManager.Current.startPiece.transform.localScale.x == -1)
			{
				cachedTransform.localEulerAngles += new Vector3(0, 0, 90);
			}
		}
	}

	/// <summary>
	/// Turns both player cameras on and fades the full-screen cover from opaque to clear over 1.5
	/// s, then hides it.
	/// </summary>
	public IEnumerator coFadeIn()
	{
		cameraTwo.enabled = cameraOne.enabled = true;
		float t = 0;
		float duration = 1.5f;
		while (t < duration)
		{
			
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			var val = tk2dEasing.Ease(1f, 0.0f, t/duration); 
			cachedBigFade.color = new Color(cachedBigFade.color.r,cachedBigFade.color.g,cachedBigFade.color.b, val);
			
			yield return 0;
		}
		
		cachedBigFade.enabled = cachedBigFade.cachedRenderer.enabled = false;
	}

	/// <summary>
	/// Places the ship on the grid, then plays the start gate: the pieces scale in over 1.5 s, the
	/// barcode blinks out and back in 0.1 s each way, and the gate fades in over 0.25 s, after
	/// which coStartGame waits for the player.
	/// </summary>
	public IEnumerator coPlaceOnLine()
	{
		
		// Track Data is setup around 1080 OUYA Display Format so ship size needs to change in relation to that updating
		
		
		SortOutStartPosition();
		
		
		cachedStartingSpinningData.cachedRenderer.enabled = cachedStartingSpinningData2.cachedRenderer.enabled = true;
		
		bool startingGateDone = true;
		
		{
			float t = 0;
			float duration = 1.5f;
			// Eases the gate, barcode and both spinning pieces from scale 0 to 1 together.
			while (t < duration)
			{
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var xVal = tk2dEasing.Ease(0, 1, t / duration);
				
				cachedStartingGate.cachedTransform.localScale = cachedStartingBarcode.cachedTransform.localScale = cachedStartingSpinningData2.cachedTransform.localScale = cachedStartingSpinningData.cachedTransform.localScale = new Vector3(xVal, xVal, xVal);
				
				yield return 0;
			}
			
			// Blinks the barcode fully transparent and back.
			cachedStartingBarcode.cachedRenderer.enabled = true;
			
			t = 0;
			duration = 0.1f;
			
			while (t < duration)
			{
				
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var xVal = tk2dEasing.Ease(1, 0, t / duration);
				
				cachedStartingBarcode.color = new Color(cachedStartingBarcode.color.r, cachedStartingBarcode.color.g, cachedStartingBarcode.color.b, xVal);
				
				yield return 0;
			}
			
			t = 0;
			duration = 0.1f;
			
			while (t < duration)
			{
				
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var xVal = tk2dEasing.Ease(0, 1, t / duration);
				
				cachedStartingBarcode.color = new Color(cachedStartingBarcode.color.r, cachedStartingBarcode.color.g, cachedStartingBarcode.color.b, xVal);
				
				yield return 0;
			}
			
			
			// The gate starts transparent before its renderer is turned on, so it fades in instead
			// of popping.
			cachedStartingGate.color = new Color(cachedStartingGate.color.r, cachedStartingGate.color.g, cachedStartingGate.color.b, 0);
			cachedStartingGate.cachedRenderer.enabled = true;
			t = 0;
			duration = 0.25f;
			
			while (t < duration)
			{
				
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var xVal = tk2dEasing.Ease(0, 1, t / duration);
				cachedStartingGate.color = new Color(cachedStartingGate.color.r, cachedStartingGate.color.g, cachedStartingGate.color.b, xVal);
				
				yield return 0;
			}
			
			startingGateDone = false;
			StartCoroutine(coStartGame());
			
			yield return 0;
		}
	}

	/// <summary>
	/// Hides every start-gate piece.
	/// </summary>
	public void TurnOffStartingGate()
	{
		cachedStartingSpinningData.cachedRenderer.enabled = cachedStartingBarcode.cachedRenderer.enabled = cachedStartingGate.cachedRenderer.enabled = cachedStartingSpinningData2.cachedRenderer.enabled = false;
	}

	/// <summary>
	/// Hides the name and ready prompt, then starts the cocoon-opening chain: flash, wings,
	/// cockpit.
	/// </summary>
	public void InitialiseAnimation()
	{
		cachedPlayerIDBackground.cachedRenderer.enabled = cachedPlayerID.cachedRenderer.enabled = false;
		StartCoroutine(CoCocoonFlash());
	}

	/// <summary>
	/// Resets the parts to their Start layout, brings the cocoon flash to full alpha over 1 s, then
	/// opens the wings to the spread for this ship type.
	/// </summary>
	IEnumerator CoCocoonFlash()
	{
		
		cachedCockpitFrontSprite.cachedTransform.localPosition = initialPositionCockpit;
		cachedLeftWingSprite.cachedTransform.localPosition = initialPositionLeftWing;
		cachedRightWingSprite.cachedTransform.localPosition = initialPositionRightWing;
		cachedCocoonSprite.cachedRenderer.enabled = cachedCocoonFlashSprite.cachedRenderer.enabled = true;
		
		float t = 0f;
		float duration = 1f;
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			var xVal = tk2dEasing.Ease(0f, 1f, t / duration); 	
			cachedCocoonFlashSprite.color = new Color(cachedCocoonFlashSprite.color.r, cachedCocoonFlashSprite.color.g, cachedCocoonFlashSprite.color.b, xVal);

			yield return 0;
		}
		
		// Right-wing target x and y for each ship type; coOpenWings mirrors x for the left wing.
		// Other ship types stop the sequence here.
		switch (shipType)
		{
			case Ships.Nostro:
			{
				StartCoroutine(coOpenWings(65, 200));
				break;
			}
			case Ships.Cammo:
			{
				StartCoroutine(coOpenWings(40, 220));
				break;
			}
			case Ships.Kica:
			{
				StartCoroutine(coOpenWings(55, 260));
				break;
			}
			case Ships.Ginno:
			{
				StartCoroutine(coOpenWings(55, 260));
				break;
			}
		}

	}

	/// <summary>
	/// Swaps the cocoon for the two wings and eases the right wing from its start position to
	/// (xPos, YPos) over 1 s, then starts the cockpit animation.
	/// </summary>
	IEnumerator coOpenWings(float xPos, float YPos)
	{
		
		cachedLeftWingSprite.cachedRenderer.enabled = cachedRightWingSprite.cachedRenderer.enabled = true;

		cachedCocoonSprite.cachedRenderer.enabled = cachedCocoonFlashSprite.cachedRenderer.enabled = false;
		
		float originalXPos = initialPositionRightWing.x;
		float originalYPos = initialPositionRightWing.y;
		
		float t = 0;
		float duration = 1.0f;
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			float xValRight = tk2dEasing.Ease(originalXPos, xPos, t / duration);
			float yValRight = tk2dEasing.Ease(originalYPos, YPos, t / duration);

			// The left wing moves on the negated x path and shares the right wing's y, so for
			// Nostro the wings end at (65, 200) and (-65, 200).
			float xValLeft = tk2dEasing.Ease(-originalXPos,-xPos, t / duration);

			cachedRightWingSprite.cachedTransform.localPosition =  new Vector3(xValRight, yValRight, cachedRightWingSprite.cachedTransform.localPosition.z);
			cachedLeftWingSprite.cachedTransform.localPosition = new Vector3(xValLeft, yValRight, cachedLeftWingSprite.cachedTransform.localPosition.z);

			yield return 0;
		}
		
		StartCoroutine(coBringCockpitToLife());
	}

	/// <summary>
	/// Grows and fades in the cockpit front over 1 s, then slides it down 50 units while zooming
	/// cameraOne out from 220 to 540 over 0.5 s, and finally arms the ship: engines, collider,
	/// trails, then fades the minimap.
	/// </summary>
	IEnumerator coBringCockpitToLife()
	{
		cachedCockpitFrontSprite.color = new Color(cachedCockpitFrontSprite.color.r, cachedCockpitFrontSprite.color.g, cachedCockpitFrontSprite.color.b, 0);
		
		// For Cammo only, the cockpit back is moved to y 0, z -1.
		if (shipType == Ships.Cammo)
		{
			cachedCockpitBackSprite.cachedTransform.localPosition = new Vector3(cachedCockpitBackSprite.cachedTransform.localPosition.x, 00, -1);
		}

		cachedCockpitFrontSprite.cachedRenderer.enabled = true;
		
		float t = 0;
		float duration = 1.0f;
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			float scaleCockpit = tk2dEasing.Ease(0f, 1f, t / duration);

			cachedCockpitFrontSprite.cachedTransform.localScale = new Vector3(scaleCockpit, scaleCockpit, scaleCockpit);
			cachedCockpitFrontSprite.color = new Color(cachedCockpitFrontSprite.color.r, cachedCockpitFrontSprite.color.g, cachedCockpitFrontSprite.color.b, scaleCockpit);
			

			yield return 0;
		}
		
		t = 0f;
		duration = 0.5f;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			float cockpitYPos =  tk2dEasing.Ease(0f, -50f, t / duration);
			float camSize =  tk2dEasing.Ease(cameraStartSize, cameraMinSize, t / duration);
			cameraOne.orthographicSize = camSize;
			
			cachedCockpitFrontSprite.cachedTransform.localPosition =  new Vector3(cachedCockpitFrontSprite.cachedTransform.localPosition.x, cockpitYPos, cachedCockpitFrontSprite.cachedTransform.localPosition.z);
			
			yield return 0;
		}
		cachedRightWingEngineSprite.cachedRenderer.enabled = cachedLeftWingEngineSprite.cachedRenderer.enabled = true;
		cameraOne.orthographicSize = cameraMinSize;

		// The collider is enabled only now, so triggers and wall hits do not register during the
		// start sequence.
		cachedTransform.collider.enabled = true;

		foreach (var rend in trails)
		{
			rend.transform.renderer.enabled = true;
		}

		// The minimap overlay fades out over 1 s as the race begins.
		StartCoroutine(coFadeOutAsset(cachedMiniMapImage, 1f));
		StartCoroutine(coFadeOutAsset(cachedMiniMapImageBacking, 1f));

		// The player identifier backing stays up 2 s more so players can find their ship.
		yield return new WaitForSeconds(2);
		cachedPlayerIdentifierBacking.cachedRenderer.enabled = false;
	}

	IEnumerator coGlowObject(Renderer glowRenderer, float min, float max, float dur)
	{
		
		glowRenderer.enabled = true;
		
		tk2dSprite glowSprite = glowRenderer.GetComponent<tk2dSprite>();
		
		float t = 0f;
		
		while (glowSprite.cachedRenderer)
		{
			t = 0f;
			while (t < dur)
			{
				t += Time.deltaTime;
				
				if (t >= dur)
				{
					t = dur;
				}
				
				var val = tk2dEasing.Ease(max, min, t/dur); 
				glowSprite.color = new Color(glowSprite.color.r, glowSprite.color.g, glowSprite.color.b, val);
				
				yield return 0;
			}
			
			t = 0f;
			while (t < dur)
			{
				t += Time.deltaTime;
				
				if (t >= dur)
				{
					t = dur;
				}
				
				var val = tk2dEasing.Ease(min, max, t/dur); 
				glowSprite.color = new Color(glowSprite.color.r, glowSprite.color.g, glowSprite.color.b, val);
				
				yield return 0;
			}
			
		}
		
	}		
	
	IEnumerator coFlickerObject(tk2dSprite flickerObject)
	{
		yield return 0;
	}

	/// <summary>
	/// Waits until pause is cleared, then starts ghost recording (single-player races only), turns
	/// on the trail renderers and starts the engine audio.
	/// </summary>
	IEnumerator coWaitForPause()
	{
		while (pause)
		{
			yield return 0;
		}

		// Ghost recording needs a single-player race; multiplayer and other modes never record.
		if(!GameManager.Current.multiplayer && GameManager.Current.gameModeToPlay == GameModes.Race)
		{
			StartCoroutine(coRecordData());
		}
		
		foreach (var trailRend in trailRenderers)
		{
			trailRend.enabled = true;
		}
	
		cachedShipAudioScource.Play();
	}

	/// <summary>
	/// Plays a sound by key through the SoundManager, doing nothing when no SoundManager exists.
	/// </summary>
	void PlaySound(string soundEffect)
	{
		if (SoundManager.Current)
		{
			SoundManager.Current.PlaySound(SoundManager.Current.cachedSoundBox.GetSoundForKey(soundEffect));
		}
	}

	/// <summary>
	/// Dispatches trigger contacts by the other object's tag: lap line, waypoints, jumps, pickups,
	/// weapon crates, portals and jump pads. Tags not listed are ignored.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
		switch (col.gameObject.tag.ToString())
		{
			case "Player":
			{
				break;
			}
						
			case "LapEnd":
			{
				// A lap counts only in race mode and only after every waypoint of the lap has been
				// crossed, so crossing the line backwards or early does nothing.
				if (GameManager.Current.gameModeToPlay == GameModes.Race)
				{
					if (allWaypointsCleared)
					{
						LapCompleted();
					}
				}
				break;
			}
			
			case "Waypoint":
			{
				if (GameManager.Current.gameModeToPlay == GameModes.Race)
				{
					// The waypoint is matched by object name against the expected one.
					WaypointCrossed(col.transform.name);
				}
				break;
			}
			
			// Jump ignores this while a jump is already running.
			case "JumpTakeOff":
			{
				Jump();
				break;
			}
			
			case "Collectible":
			{
				// The collectible type sits on the trigger's parent object, which must carry a
				// TrackCollectibleManager.
				TrackCollectibles trackCollectible = col.transform.parent.GetComponent<TrackCollectibleManager>().trackCollectibleType;

				switch (trackCollectible)
				{
				
					case TrackCollectibles.Boost:
					{
						// Effects started by string name can be stopped with StopCoroutine and the
						// same name.
						StartCoroutine("coBoostActivated", col.transform);
						// The green tint is RGB (31, 255, 12) written as 0 to 1 fractions.
						StartCoroutine(coFlashSprite(cachedFlashFade, new Color(31f/255,1,12f/255), 0.125f));
						StartCoroutine(coAnimateEffectSparks(new Color(31f/255,1,12f/255)));
						break;
					}
				
					case TrackCollectibles.Shield:
					{
						StartCoroutine("coActivateShield", col.transform);
						break;
					}

					case TrackCollectibles.EMP:
					{
						// EMP needs both flags, so a boost (canGetAffected false) or a shield
						// (canGetHurt false) blocks it.
						if (canGetAffected && canGetHurt)
						{	
							GameManager.Current.AddMessageToStats(playerManager.playerName + " went over an EMP ");
							PlaySound("EMPHit");
							StartCoroutine("coEmpHit");
							StartCoroutine(coFlashSprite(cachedFlashFade, Color.red, 0.125f));
							StartCoroutine(coAnimateEffectSparks(Color.red));
						}
						break;
					}
					
					case TrackCollectibles.Slw:
					{
						if (canGetAffected && canGetHurt)
						{
							GameManager.Current.AddMessageToStats(playerManager.playerName + " went over an Decelerate ");
							StartCoroutine("coDecelerateHit");
							StartCoroutine(coFlashSprite(cachedFlashFade, Color.red, 0.125f));
							StartCoroutine(coAnimateEffectSparks(Color.red));
						}
						break;
					}
					
					case TrackCollectibles.Mine:
					{
						// Mines and bumps check only canGetHurt, so they still hit a boosting
						// ship; only the shield blocks them.
						if (canGetHurt)
						{
							GameManager.Current.AddMessageToStats(playerManager.playerName + " went over a mine ");
							StartCoroutine("coMineHit");
							StartCoroutine(coFlashSprite(cachedFlashFade, Color.red, 0.125f));
							StartCoroutine(coAnimateEffectSparks(Color.red));
						}
						break;
					}

					case TrackCollectibles.Bump:
					{
						if (canGetHurt)
						{
							GameManager.Current.AddMessageToStats(playerManager.playerName + " Hit a Bump! ");
							StartCoroutine("coBumpHit");
							StartCoroutine(coFlashSprite(cachedFlashFade, Color.red, 0.125f));
							StartCoroutine(coAnimateEffectSparks(Color.red));
						}
						break;
					}
				
				}
				
				break;
			}
				
			case "Weapons":
			{
				// Only the five listed weapon types are collectable; other values fall through and
				// nothing happens.
				Weapons weaponType = col.transform.parent.GetComponent<WeaponPickUpManager>().weaponType;

				switch (weaponType)
				{
					case Weapons.Slw:
					case Weapons.Mine:
					case Weapons.Rver:
					case Weapons.Frio:
					case Weapons.EMP:
					{
						WeaponCollected(weaponType, col.transform.parent.GetComponent<WeaponPickUpManager>().cachedSprite);
						PlaySound("WeaponCollected");
						break;
					}
				}

				break;
			}

			case "Portal":
			{
				// The portal's SpecialObjectsManager on the parent provides the exit point.
				SpecialObjectsManager thisSpecialObject = col.gameObject.transform.parent.GetComponent<SpecialObjectsManager>();
				StartCoroutine(coPortalEntered(thisSpecialObject));
				StartCoroutine(coFlashSprite(cachedFlashFade, Color.white, 0.25f));
				break;
			}

			case "Jump":
			{
				SpecialObjectsManager thisSpecialObject = col.gameObject.transform.parent.GetComponent<SpecialObjectsManager>();
				StartCoroutine(coJumpEntered(thisSpecialObject));
				break;
			}
		}
	}

	/// <summary>
	/// Pushes the ship backwards along its facing and freezes throttle input and the clocks for
	/// 0.25 s, then divides currentSpeed by speedReducer.
	/// </summary>
	IEnumerator coHitWall()
	{
		hitWall = true;
		cachedRigidbody.AddRelativeForce(Vector3.up * -wallReboundForce);
		yield return  new WaitForSeconds(0.25f);
		currentSpeed = currentSpeed / speedReducer;
		hitWall = false;
	}

	/// <summary>
	/// A first wall contact starts the rebound and emits sparks at the first contact point.
	/// </summary>
	void OnCollisionEnter(Collision col)
	{
		switch (col.gameObject.tag.ToString())
		{
			case "Player":
			{
				break;
			}
			
			case "Walls":
			{
				StartCoroutine(coHitWall());
				sparksEmitter.transform.position = col.contacts[0].point;
				
				sparksEmitter.Emit();
				break;
			}
		}
	}

	/// <summary>
	/// Each physics step in contact with a wall starts another coHitWall, so a ship pressed against
	/// a wall keeps being pushed back and has its speed divided again each time one ends.
	/// </summary>
	void OnCollisionStay(Collision col)
	{
		switch (col.gameObject.tag.ToString())
		{
			case "Player":
			{
				if (col.rigidbody)
				{
				}
				break;
			}
			
			case "Walls":
			{
				StartCoroutine(coHitWall());
				
				break;
			}
		}
	}


	/// <summary>
	/// Switches between the normal wing and engine sprites and the boost pieces, and between the
	/// normal cockpit front and the boost cockpit front.
	/// </summary>
	public void ToggleBoostAssets(bool on)
	{
		cachedRightWingSprite.cachedRenderer.enabled = cachedLeftWingSprite.cachedRenderer.enabled = cachedRightWingEngineSprite.cachedRenderer.enabled = cachedLeftWingEngineSprite.cachedRenderer.enabled = !on;

		foreach (var item in cachedLeftBoostAssets)
		{
			item.cachedRenderer.enabled = on;
		}
		
		foreach (var item in cachedRightBoostAssets)
		{
			item.cachedRenderer.enabled = on;
		}

		cachedCockpitBackSprite.cachedRenderer.enabled = on;
	
		// The boost cockpit front name comes from the cockpit back's current name with "back"
		// replaced by "front", so any colour prefix from SetColour carries over.
		string newSpriteName = cachedCockpitBackSprite.collection.spriteDefinitions[cachedCockpitBackSprite.spriteId].name;
		newSpriteName = newSpriteName.Replace("back", "front");
		if (on)
		{
			cachedCockpitFrontSprite.spriteId = cachedCockpitFrontSprite.GetSpriteIdByName(newSpriteName);
		}
		else
		{
			cachedCockpitFrontSprite.spriteId = cachedCockpitFrontSprite.GetSpriteIdByName(originalCockpitFront);
		}
	}

	IEnumerator HitAnotherPlayer(Collision col)
	{
		ShipController otherShip = col.transform.GetComponent<ShipController>();	
		otherShip.canMoveShip = false;
		float vel = col.rigidbody.velocity.magnitude;
		Vector3 dir = col.rigidbody.velocity.normalized;
		Vector3 start = col.transform.position;
		Vector3 point = cachedTransform.position;
		Vector3 tgPt = start + Vector3.Dot( point - start, dir ) * dir;
		
		float radius = Vector3.Distance( tgPt, point );
		rps = vel / (2.0f * Mathf.PI * radius );
		Vector3 cross = Vector3.Cross( dir, tgPt - point );
		if( cross.z > 0.0f )
		{
		    rps = -rps;
		}
		
		otherShip.rps = rps;
		
		yield return new WaitForSeconds(0.2f);
		
		canMoveShip = true;
		rps = 0;
		otherShip.canMoveShip = true;
		otherShip.rps = rps;
	}

	/// <summary>
	/// Jump pads reuse the same jump as take-off triggers.
	/// </summary>
	IEnumerator coJumpEntered(SpecialObjectsManager specMan)
	{
		Jump();
		yield return 0;
	}

	/// <summary>
	/// Teleports the ship to the portal's exit: pauses the ship, stops it, covers the screen in
	/// white, moves it to the exit with a small push, turns it to the exit's angle, then fades the
	/// white away over 0.25 s and unpauses.
	/// </summary>
	IEnumerator coPortalEntered(SpecialObjectsManager specMan)
	{
		
		foreach (var trailRend in trailRenderers)
		{
			trailRend.renderer.enabled = false;
		}
		
		// Pausing stops input, clocks and ground checks for the teleport and holds any effect
		// timers.
		pause = true;
		PlaySound("PortalIn");
		isDecelerating = isAccelerating = false;
		Transform originalParent = cachedTransform.parent;
		cachedRigidbody.velocity = Vector3.zero;
		cachedBigFade.color = Color.white;
		cachedBigFade.color = new Color(1,1,1,1);
		cachedBigFade.enabled = cachedBigFade.cachedRenderer.enabled = true;
		// Parenting to the exit and zeroing local x and y puts the ship on the exit point while
		// keeping its z; the original parent is then restored.
		cachedTransform.parent = specMan.portalOut.transform;
		cachedTransform.localPosition = new Vector3(0, 0, cachedTransform.localPosition.z);
		cachedRigidbody.AddRelativeForce(Vector3.up * 200);
		cachedTransform.parent = originalParent;
		// The exit's local z angle becomes the ship's heading.
		cachedTransform.localEulerAngles = new Vector3(0,0,specMan.portalOut.transform.localEulerAngles.z);
		
		foreach (var trailRend in trailRenderers)
		{
			trailRend.renderer.enabled = true;
		}
		
		float t = 0;
		float dur = 0.25f;

		while (t < dur)
		{
			t += Time.deltaTime;
			
			if (t >= dur)
			{
				t = dur;
			}
			
			// White cover alpha eases from 1 to 0.
			var val = tk2dEasing.Ease(1f, 0, t/dur); 
			cachedBigFade.color = new Color(1,1,1,val);
			yield return 0;
		}
		
		cachedBigFade.enabled = cachedBigFade.cachedRenderer.enabled = false;

		// Clears pause on exit whatever its value before the portal.
		pause = false;
		yield return 0;
	}

	IEnumerator coAnimateItemCollected(Transform item)
	{
		float t = 0f;
		float duration = 0.5f;
		while (t < duration)
		{
			t += Time.deltaTime;
			if (t >= duration)
			{
				t = duration;
			}
			float scaleVal = tk2dEasing.Ease(1f, 1.5f, t / duration); 
			item.transform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);	
			yield return 0;
		}
		
		t = 0f;
		while (t < duration)
		{
			t += Time.deltaTime;
			if (t >= duration)
			{
				t = duration;
			}
			float scaleVal = tk2dEasing.Ease(1.5f, 1f, t / duration);
			item.transform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);
			yield return 0;
		}
		
		Destroy(item.transform.parent.gameObject);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Doubles the ship's velocity and currentSpeed, swaps in the boost sprites for 2 s of unpaused
	/// time, and blocks EMP and slow-down pickups meanwhile.
	/// </summary>
	IEnumerator coBoostActivated(Transform boostObject)
	{
		
		canGetAffected = false;
		isAccelerating = isDecelerating = false;
		ToggleBoostAssets(true);
		shipHit = true;
		// Example: 1500 becomes 3000, above a 2000 thrustSpeed; CheckInput clamps back to
		// thrustSpeed while accelerating and coasting brings it down otherwise.
		cachedRigidbody.velocity = cachedRigidbody.velocity * 2;
		currentSpeed = currentSpeed * 2;
		shipHit = false;
		
		PlaySound("Boost");
		
		float t = 0;
		float duration = 2;
		
		// Time only advances in frames when not paused, because the inner loop waits out any
		// pause.
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}

			while (pause)
			{
				yield return 0;
			}
			yield return 0;
		}
		
		
		// Restoring the normal sprites relies on originalCockpitFront from CorrectAssets.
		ToggleBoostAssets(false);
		canGetAffected = true;
	}

	/// <summary>
	/// Raises the shield for 6 s of unpaused time: the ship cannot be hurt, the energy bar drains
	/// from full to empty, and the collected shield pickup is hidden until the shield ends. Does
	/// nothing if the shield is already up.
	/// </summary>
	IEnumerator coActivateShield(Transform shieldObject)
	{
		if (!cachedShield.cachedRenderer.enabled)
		{
			TrackCollectibleManager shieldCollectible = shieldObject.parent.GetComponent<TrackCollectibleManager>();
			// The pickup's sprite and collider are hidden rather than destroyed, so the same
			// pickup returns when the shield ends.
			shieldCollectible.cachedSprite.cachedRenderer.enabled = shieldCollectible.cachedSprite.cachedCollider.enabled = false;
			
			PlaySound("ShieldRecharching");
			canGetHurt = false;
			cachedShield.cachedRenderer.enabled = true;
			
			// 594 is the full width of the energy bar, the same width the speed bar uses.
			cachedEnergyLevel.dimensions = new Vector2(594, cachedEnergyLevel.dimensions.y);
			cachedEnergyLevel.borderLeft = 1;
			
			bool playShield = false;
			float t = 0;
			float duration = 6;
			while (t < duration)
			{
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				while (pause)
				{
					yield return 0;
				}
				
				// The second sound plays once, after 2 s.
				if (t > 2 && !playShield)
				{
					playShield = true;
					PlaySound("Shield");
				}
				
				// Bar width eases from 594 to 0; at 3 s into 6 the width is 297 and borderLeft 0.5
				// for a linear ease.
				var val = tk2dEasing.Ease(594, 0, t/duration);
				
				cachedEnergyLevel.dimensions = new Vector2(val, cachedEnergyLevel.dimensions.y);
				cachedEnergyLevel.borderLeft = val/594;
				cachedEnergyLevel.Build();
				
				yield return 0;
			}
			
			cachedEnergyLevel.dimensions = new Vector2(0, cachedEnergyLevel.dimensions.y);
			cachedEnergyLevel.borderLeft = 0;	
			cachedShield.cachedRenderer.enabled = false;
			// The pickup becomes visible and collectable again.
			shieldCollectible.cachedSprite.cachedRenderer.enabled = shieldCollectible.cachedSprite.cachedCollider.enabled = true;
			
			canGetHurt = true;
		}
	}

	IEnumerator coActivateMultiplier(Transform multiplierObject)
	{
		float t = 0;
		float duration = 2;

		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}


			while (pause)
			{
				yield return 0;
			}
			yield return 0;
		}

		canGetAffected = true;
	}

	/// <summary>
	/// Stops the ship dead for 2 s of unpaused time while the EMP animation loops, and blocks other
	/// effects meanwhile.
	/// </summary>
	IEnumerator coEmpHit()
	{
		canGetAffected = isAccelerating = isDecelerating = false;
		cachedShipAnimations.clipId = cachedShipAnimations.GetClipIdByName("EmpHit");
		cachedShipAnimations.cachedRenderer.enabled = true;
		cachedShipAnimations.Play();
		currentSpeed = 0;
		
		// Three background layers are frozen at once.
		for (int i = 0; i < 3; i++)
		{
			tiledBackgrounds.m_LayerSpeeds[i] = 0;
			tiledBackgrounds.m_LayerSpeedsY[i] = 0;
		}

		// Pitch is set to 0 here, but SpeedRelatedStuff then sets it to 0 * 3 + 0.5 = 0.5 and
		// shows an empty speed bar.
		cachedShipAudioScource.pitch = currentSpeed;
		SpeedRelatedStuff();
		
		PlaySound("EMP");
		shipHit = true;
		
		float t = 0;
		float duration = 2;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			while (pause)
			{
				yield return 0;
			}
			
			// Keeps the animation visible and playing for the full duration even if something else
			// stopped it.
			if (!cachedShipAnimations.cachedRenderer.enabled)
			{
				cachedShipAnimations.cachedRenderer.enabled = true;
			}
			
			if (!cachedShipAnimations.isPlaying())
			{
				cachedShipAnimations.Play();
			}
			
			yield return 0;
		}
		
		// The velocity is zeroed again when the effect ends, so the ship restarts from rest.
		cachedRigidbody.velocity = Vector3.zero;
		shipHit = false;
		
		cachedShipAnimations.Stop();
		cachedShipAnimations.cachedRenderer.enabled = false;
		
		
		canGetAffected = true;
	}

	/// <summary>
	/// Reverses the controls for 2 s of unpaused time and blocks other effects.
	/// </summary>
	IEnumerator coRver()
	{
		canGetAffected = false;
		isDecelerating = isAccelerating = false;
		isRver = true;
		
		float t = 0;
		float duration = 2;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			while (pause)
			{
				yield return 0;
			}

			isRver = true;
			yield return 0;
		}
		
		isRver = false;
		canGetAffected = true;
	}

	/// <summary>
	/// Eases currentSpeed down to a quarter of its value at the hit over 1 s, blocking other
	/// effects meanwhile.
	/// </summary>
	IEnumerator coDecelerateHit()
	{
		PlaySound("Slw");

	
		canGetAffected = false;

		float originalThrust = currentSpeed;

		float t = 0;
		float duration = 1;

		while (t < duration)
		{
			
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			while (pause)
			{
				yield return 0;
			}
			// Example: hit at 2000, speed goes 2000 to 500; this write each frame overrides any
			// acceleration CheckInput added that step.
			var val = tk2dEasing.Ease(originalThrust, originalThrust/4, t/duration);		
			currentSpeed = val;
			yield return 0;
		}
		
		canGetAffected = true;

	}

	/// <summary>
	/// Spins the ship 10 degrees per frame for 0.5 s of unpaused time with the mine animation, with
	/// speed 0, input blocked and steering locked.
	/// </summary>
	IEnumerator coMineHit()
	{ 
		
		cachedShipAnimations.clipId = cachedShipAnimations.GetClipIdByName("MineHit");
		cachedShipAnimations.cachedRenderer.enabled = true;
		cachedShipAnimations.Play();

		// With canMoveShip false, CheckInput stops writing the velocity, so the physics velocity
		// the ship already had is left in place.
		canMoveShip = false;
		
		isAccelerating = isDecelerating = false;
		currentSpeed = 0;
		shipHit = true;
		
		PlaySound("Mine");
		
		float t = 0;
		float duration = 0.5f;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			while (pause)
			{
				yield return 0;
			}

			if (!cachedShipAnimations.cachedRenderer.enabled)
			{
				cachedShipAnimations.cachedRenderer.enabled = true;
			}

			if (!cachedShipAnimations.isPlaying())
			{
				cachedShipAnimations.Play();
			}

			// The 10 degrees are per frame, not per second, so the total spin depends on the frame
			// rate.
			cachedTransform.Rotate(0, 0, 10);
			yield return 0;
		}
		
		shipHit = false;

		cachedShipAnimations.Stop();
		cachedShipAnimations.cachedRenderer.enabled = false;

		canMoveShip = true;
	}

	/// <summary>
	/// Same as a mine hit without the spin, but it first reflects the ship's velocity scaled by
	/// bumpVal.
	/// </summary>
	IEnumerator coBumpHit()
	{ 
		
		cachedShipAnimations.clipId = cachedShipAnimations.GetClipIdByName("MineHit");
		cachedShipAnimations.cachedRenderer.enabled = true;
		cachedShipAnimations.Play();
		
		canMoveShip = false;
		// Example: velocity (0, 1000, 0) with bumpVal 0.5 becomes (0, -500, 0); canMoveShip is
		// false so CheckInput leaves it in place for 0.5 s.
		cachedRigidbody.velocity = -(cachedRigidbody.velocity * bumpVal);
		isAccelerating = isDecelerating = false;
		currentSpeed = 0;
		shipHit = true;
		
		PlaySound("Mine");
		
		float t = 0;
		float duration = 0.5f;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			while (pause)
			{
				yield return 0;
			}
			
			if (!cachedShipAnimations.cachedRenderer.enabled)
			{
				cachedShipAnimations.cachedRenderer.enabled = true;
			}
			
			if (!cachedShipAnimations.isPlaying())
			{
				cachedShipAnimations.Play();
			}
			yield return 0;
		}
		
		shipHit = false;
		
		cachedShipAnimations.Stop();
		cachedShipAnimations.cachedRenderer.enabled = false;
		
		canMoveShip = true;
	}

	/// <summary>
	/// Advances the route only when the crossed waypoint is the expected one; any other waypoint is
	/// logged and ignored.
	/// </summary>
	void WaypointCrossed(string waypointName)
	{
		if (waypointName == currentWaypoint.name)
		{
			previousWaypoint = currentWaypoint;
			
			waypointsCleared++;
			waypointsRemaining--;
			
			// With three waypoints: crossing wp0 makes wp1 current and wp2 next; crossing wp1
			// makes wp2 current and next wraps to wp0; crossing wp2 leaves 0 remaining and current
			// stays wp2.
			if (waypointsCleared < cachedTrackSaver.waypoints.Count)
			{
				// more waypoints left
				
				currentWaypoint = cachedTrackSaver.waypoints[waypointsCleared];
				
				if (waypointsCleared + 1 < cachedTrackSaver.waypoints.Count)
				{
					nextWaypoint = cachedTrackSaver.waypoints[waypointsCleared + 1];
				}
				else
				{
					nextWaypoint = cachedTrackSaver.waypoints[0];
				}
			}
			
			
			// Once true, the next LapEnd trigger counts the lap.
			if (waypointsRemaining == 0)
			{
				allWaypointsCleared = true;
			}
			
		}
		else
		{
			Debug.Log("WRONG WAYPOINT!!");
		}
	}

	/// <summary>
	/// Restarts the route at the first waypoint with the second as next; it needs at least two
	/// waypoints and plays the lap sound each call.
	/// </summary>
	void ResetWaypoints()
	{
		PlaySound("LapDone");
		waypointsCleared = 0;
		previousWaypoint = null;
		currentWaypoint = cachedTrackSaver.waypoints[0];
		nextWaypoint = cachedTrackSaver.waypoints[1];
		waypointsRemaining = cachedTrackSaver.waypoints.Count;
		allWaypointsCleared = false;
	}

	/// <summary>
	/// Records the lap time in its slot and on the HUD, logs it to GameManager, resets the lap
	/// clock, then either finishes the race (last lap) or starts a new waypoint route.
	/// </summary>
	void LapCompleted()
	{
		
		// With totalLaps 3, the third lap ends the race; earlier laps reset waypoints instead.
		if (currentLap == totalLaps)
		{
			lapTimes[currentLap - 1] = time;
			m_LapTimes[currentLap - 1].text = time.ToString("0.00");
			m_LapTimes[currentLap - 1].Commit();

			GameManager.Current.lapTimes.Add(new KeyValuePair<PlayerManager, float>(playerManager, time));
			GameManager.Current.bestLapTimeForTrack.Add(new KeyValuePair<string, float>(playerManager.playerName, time));
			
			time = 0;
			RaceFinished();
		}
		
		else
		{
			lapTimes[currentLap - 1] = time;
			m_LapTimes[currentLap - 1].text = time.ToString("0.00");
			m_LapTimes[currentLap - 1].Commit();

			GameManager.Current.lapTimes.Add(new KeyValuePair<PlayerManager, float>(playerManager, time));
			GameManager.Current.bestLapTimeForTrack.Add(new KeyValuePair<string, float>(playerManager.playerName, time));
			
			time = 0;
			ResetWaypoints();
		}
		
		// After the final lap currentLap is totalLaps + 1, so the label stays at e.g. "3/3".
		currentLap++;
		
		if (currentLap <= totalLaps)
		{
			cachedLapText.text = currentLap.ToString() + "/" + totalLaps.ToString();
			cachedLapText.Commit();
		}
	}

	/// <summary>
	/// Starts a jump unless one is already running.
	/// </summary>
	void Jump()
	{
		if (isJumping)
		{
			return;
		}
		StartCoroutine(coJumping());
	}

	/// <summary>
	/// Scales the ship from startSize up to finishSize and back over two halves of jumpDuration
	/// with the ground check off; on landing a ray checks for ground and, if none, waits for the
	/// fall sequence before re-arming the check.
	/// </summary>
	IEnumerator coJumping()
	{
		PlaySound("Jump");
		isJumping = true;
		// Off during the jump so FixedUpdate does not treat the airborne ship as falling.
		belowRayNeeded = false;
		
		float t = 0;
		float duration = jumpDuration;
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			while (pause)
			{
				yield return 0;
			}
			// Default values 0.5 to 0.8: halfway through the rise a linear ease gives 0.65.
			var val = tk2dEasing.Ease(startSize, finishSize, t/duration);
			transform.localScale = new Vector3(val, val, val);
			yield return 0;
		}
		
		t = 0;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			while (pause)
			{
				yield return 0;
			}
			var val = tk2dEasing.Ease(finishSize, startSize, t/duration);
			transform.localScale = new Vector3(val, val, val);
			yield return 0;
		}


		// RAY, TO CHECK BEFORE DECAY

		if (Physics.Raycast(transform.position, Vector3.forward, out hitInfoMain, distanceOfRay * 2))
		{
		}
		else
		{
			// START SHIP DECAY. The jump waits for the fall, so the ground check stays off until
			// the fall is over.
			StartCoroutine(coFlashSprite(cachedFlashFade, Color.white, 0.15f));
			// Waiting here keeps isJumping set until the fall or respawn has finished.
			yield return StartCoroutine(coShipFell());
		}
		
		// Re-armed only after the jump and any fall have finished.
		isJumping = false;
		belowRayNeeded = true;
	}

	/// <summary>
	/// Counts falls in the current race; MasterReset clears it and the result posts report it.
	/// </summary>
	int fellOff;
	/// <summary>
	/// Hides the ship (scale 0) and watches for 1 s of unpaused time; if any ray in that time hits
	/// an object tagged Track the ship reappears at startSize, otherwise it respawns.
	/// </summary>
	IEnumerator coShipFell()
	{
		fellOff++;
		belowRayNeeded = false;
		bool survived = false;
		float t = 0;
		float duration = 1;

		// Scale 0 makes the ship invisible during the check; trails are hidden too.
		cachedTransform.localScale = new Vector3(0,0,0);

		foreach (var trailRend in trailRenderers)
		{
			trailRend.renderer.enabled = false;
		}

		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			while (pause)
			{
				yield return 0;
			}
			
			// Only a hit tagged Track counts as ground; other colliders under the ship do not save
			// it.
			if (Physics.Raycast(transform.position, Vector3.forward, out hitInfoMain, distanceOfRay * 2))
			{
				if (hitInfoMain.transform.tag == "Track")
				{
					survived = true;
				}
			}
			yield return 0;
		}


		// Waiting for the respawn keeps belowRayNeeded off until the ship has been put back on the
		// track.
		if (!survived)
		{
			yield return StartCoroutine(coRespawnShip());
		}
		else
		{
			cachedTransform.localScale = new Vector3(startSize, startSize, startSize);
		}
		
		belowRayNeeded = true;
	}

	/// <summary>
	/// Logs an analytics event, then puts the ship at the last waypoint it cleared (or the start
	/// piece), stops it and grows it from scale 0 to 0.5 over 1 s.
	/// </summary>
	IEnumerator coRespawnShip()
	{
		// The event records platform, fall position and level name.
		Dictionary<string, string> flurryData = new Dictionary<string, string>();
		flurryData.Add("Platform", "OUYA");
		flurryData.Add("Position", cachedTransform.localPosition.ToString());
		flurryData.Add("LevelName", GameManager.Current.levelToLoad);
		FlurryAndroid.logEvent("Player Respawned", flurryData , false);

		Transform originalParent = cachedTransform.parent;
		
		// Same reparent trick as the portal: zeroing local x and y under the target puts the ship
		// on that object, keeping its z.
		if (previousWaypoint)
		{
			cachedTransform.parent = previousWaypoint.transform;
		}
		else
		{
			cachedTransform.parent = GameManager.Current.startPiece.transform;
		}
		
		cachedTransform.localPosition = new Vector3(0, 0, cachedTransform.localPosition.z);
		cachedTransform.parent = originalParent;

		cachedRigidbody.velocity = Vector3.zero;
		
		currentSpeed = 0;
		
		float t = 0;
		float duration = 1;
		
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			while (pause)
			{
				yield return 0;
			}
			
			// The ship grows from 0 to 0.5; trails are shown again afterwards.
			var val = tk2dEasing.Ease(0f, 0.5f, t/duration);
			
			
			cachedTransform.localScale = new Vector3(val, val, val);
			
			yield return 0;
		}
		
		foreach (var trailRend in trailRenderers)
		{
			trailRend.renderer.enabled = true;
		}
	}

	/// <summary>
	/// Fades a full-screen tint in and out, each half taking duration (so 0.125 gives 0.25 s in
	/// total), then hides it. Does nothing when effects is off.
	/// </summary>
	IEnumerator coFlashSprite(FourVertexGradient elementToFlash, Color colorOfFlash, float duration)
	{
		if (effects)
		{
			elementToFlash.cachedRenderer.enabled = true;
			elementToFlash.color = new Color(colorOfFlash.r, colorOfFlash.g, colorOfFlash.b, 0);
			float t = 0;
			while (t < duration)
			{
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var val = tk2dEasing.Ease(0f, 1f, t/duration); 
				
				elementToFlash.color = new Color(colorOfFlash.r, colorOfFlash.g, colorOfFlash.b, val);
				
				// Several flashes share cachedFlashFade, and one that finishes hides the renderer;
				// this check turns it back on while this flash is still running.
				if (!elementToFlash.cachedRenderer.enabled)
				{
					elementToFlash.cachedRenderer.enabled = true;
				}
				
				yield return 0;
			}
			
			t = 0;
			while (t < duration)
			{
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var val = tk2dEasing.Ease(1f, 0f, t/duration); 
				
				elementToFlash.color = new Color(colorOfFlash.r, colorOfFlash.g, colorOfFlash.b, val);
				
				if (!elementToFlash.cachedRenderer.enabled)
				{
					elementToFlash.cachedRenderer.enabled = true;
				}
				
				yield return 0;
			}
			
			elementToFlash.cachedRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Recolours the spark particles while keeping each key's alpha, then emits one burst.
	/// </summary>
	IEnumerator coAnimateEffectSparks(Color sparkColor)
	{
		
		Color[] newColorAnimation = new Color[5];
		
		for (int i = 0; i < newColorAnimation.Length; i++)
		{
			// Reads five colour keys from the animator, which the legacy ParticleAnimator always
			// provides.
			newColorAnimation[i] = new Color(sparkColor.r, sparkColor.g, sparkColor.b, effectSparksAnimator.colorAnimation[i].a);
		}
		
		effectSparksAnimator.colorAnimation = newColorAnimation;
		
		effectSparksEmitter.Emit();
		yield return 0;
	}

	/// <summary>
	/// Fires the held weapon: takes a free projectile from the pool or clones one, attaches it to
	/// the shooting point, configures it for the weapon type and uses one shot. The last shot also
	/// empties the inventory and slides the weapons panel away.
	/// </summary>
	void ShootPressed()
	{

		if (availableWeapons.Count > 0)
		{
			PlaySound("ShipShooting");
			
			weaponPrefab = null;

			// More than one shot left: only the count and an icon change. Exactly one: the branch
			// below also removes the weapon.
			if (bulletsRemaining > 1)
			{
				// The first pooled projectile marked available is reused.
				for (int i = 0; i < weaponObjects.Count; i++)
				{
					if (weaponObjects[i].isAvailable)
					{
						
						weaponPrefab = weaponObjects[i];
						Debug.Log(weaponPrefab.name + " is available!");
						break;
					}
				}
				
				if (weaponPrefab == null)
				{
					Debug.Log("No Bullet is available so create new Bullet!");
					// Cloning weaponObjects[0] requires the pool to have at least one entry.
					weaponPrefab = Instantiate(weaponObjects[0]) as WeaponManager;
					weaponObjects.Add(weaponPrefab);
				}
				
				weaponPrefab.cachedTransform.parent = cachedShipShootingPoint.cachedTransform;
				weaponPrefab.cachedTransform.localPosition = new Vector3(0, 0, -1);
				weaponPrefab.CorrectWeaponDetails(availableWeapons[0], this);
				
				// Shots 3, 2 and 1 hide icons 0, 1 and 2 in turn.
				cachedCurrentWeaponSprites[3-bulletsRemaining].cachedRenderer.enabled = false;

				bulletsRemaining--;
			}
			else
			{
				for (int i = 0; i < weaponObjects.Count; i++)
				{
					if (weaponObjects[i].isAvailable)
					{
						
						weaponPrefab = weaponObjects[i];
						Debug.Log(weaponPrefab.name + " is available! 2 ");
						break;
					}
				}
				
				if (weaponPrefab == null)
				{
					Debug.Log("No Bullet is available so create new Bullet! 2");
					weaponPrefab = Instantiate(weaponObjects[0]) as WeaponManager;
					weaponObjects.Add(weaponPrefab);
				}
				
				weaponPrefab.cachedTransform.parent = cachedShipShootingPoint.cachedTransform;
				weaponPrefab.cachedTransform.localPosition = new Vector3(0, 0, -1);
				weaponPrefab.CorrectWeaponDetails(availableWeapons[0], this);
				
				// With the last shot used, availableWeapons is empty and bulletsRemaining is 0,
				// which lets WeaponCollected accept the next pickup.
				availableWeapons.Remove(availableWeapons[0]);
				StartCoroutine(coAnimateWeaponsUIOut());
		
				cachedCurrentWeaponSprites[3-bulletsRemaining].cachedRenderer.enabled = false;

				bulletsRemaining--;

				// Dimmed backing matches the hidden panel.
				cachedWeaponsUIBacking.color = new Color(1, 1, 1, 0.5f);
			}
		}
		else
		{
			Debug.Log("No Weapons in inventory");
		}
	}

	/// <summary>
	/// Applies a weapon hit to this ship when the component is enabled: shows who fired, logs it,
	/// flashes red and starts the matching effect. A raised shield only reports the block.
	/// </summary>
	public void GotShot(WeaponManager weapon)
	{
		if (this.enabled)
		{
			// Only the shield clears canGetHurt, so this covers every unshielded ship.
			if (canGetHurt)
			{
				string messageToPass = string.Empty;

				messageToPass =  "You got shot by " + weapon.playerShip.playerManager.playerName + " using " + weapon.weaponType.ToString();
				StartCoroutine(coUpdateInfo(messageToPass, 3f));

				GameManager.Current.AddMessageToStats(playerManager.playerName + " got shot by " + weapon.playerShip.playerManager.playerName + " using " + weapon.weaponType.ToString());
				
				StartCoroutine(coFlashSprite(cachedFlashFade, Color.red, 0.25f));
				
				// Frio and EMP share the EMP effect; other weapon types only produce the message
				// and flash.
				switch (weapon.weaponType)
				{
					case Weapons.Frio:
					case Weapons.EMP:
					{
						StartCoroutine("coEmpHit");
						break;
					}
					
					case Weapons.Slw:
					{
						StartCoroutine("coDecelerateHit");
						break;
					}
					
					case Weapons.Rver:
					{
						StartCoroutine("coRver");
						break;
					}
					
					case Weapons.Mine:
					{
						StartCoroutine("coMineHit");
						break;
					}
				}

				return;
			}
			else if (cachedShield.cachedRenderer.enabled)
			{
				// Reached when canGetHurt is false and the shield is showing.
				StartCoroutine(coUpdateInfo( "Your Shield blocked a shot from " + weapon.playerShip.playerManager.playerName, 3f));
				GameManager.Current.AddMessageToStats(playerManager.playerName + " Shield blocked a shot from " + weapon.playerShip.playerManager.playerName);
			}
		}
	}

	/// <summary>
	/// Gives the ship a weapon only when it holds none: matches the pickup's type to GameManager's
	/// weapon list by name, sets three shots, fills the HUD icons and animates the panel and
	/// pickup.
	/// </summary>
	void WeaponCollected(Weapons weaponName, tk2dSprite weaponSprite)
	{
		if (availableWeapons.Count == 0)
		{
			
			foreach (var item in GameManager.Current.allWeapons)
			{
				// Types are compared by their ToString names.
				if (item.ToString() == weaponName.ToString())
				{
					availableWeapons.Add(item);
					// Every weapon starts with three shots, one per HUD icon.
					bulletsRemaining = 3;
					
					foreach (var currentWeaponSprite in cachedCurrentWeaponSprites)
					{
						currentWeaponSprite.spriteId = currentWeaponSprite.GetSpriteIdByName("Pick-up-" + item.ToString().ToLower());
						currentWeaponSprite.color = new Color(1,1,1,0);
						currentWeaponSprite.cachedRenderer.enabled = true;
					}

					StartCoroutine(coAnimateWeaponsUIIn());
					StartCoroutine(coFlashWeaponsText(item.ToString()));
					GameManager.Current.AddMessageToStats(playerManager.playerName + " Picked up " + item.ToString());
					StartCoroutine(coScaleAsset(weaponSprite, 0.3f));
					return;
				}
			}
			
		}
	}

	/// <summary>
	/// Slides the weapons panel from x 745 to 190 over 0.5 s while the backing and icons go from
	/// half to full alpha.
	/// </summary>
	IEnumerator coAnimateWeaponsUIIn()
	{
		float xpos = 745;
		float t = 0;
		float duration = 0.5f;
		while (t < duration)
		{
			t += Time.deltaTime;
			if (t >= duration)
			{
				t = duration;
			}
			var xPosVal = tk2dEasing.Ease(xpos, 190, t / duration);

			var alphaVal = tk2dEasing.Ease(0.5f, 1, t / duration);

			cachedWeaponsUIBacking.cachedTransform.parent.localPosition = new Vector3(xPosVal, cachedWeaponsUIBacking.cachedTransform.parent.localPosition.y, cachedWeaponsUIBacking.cachedTransform.parent.localPosition.z);
			
			cachedWeaponsUIBacking.color = new Color(1, 1, 1, alphaVal);

			foreach (var sprite in cachedCurrentWeaponSprites)
			{
				sprite.color = new Color(1, 1, 1, alphaVal);
			}
			
			yield return 0;
		}
	}

	/// <summary>
	/// Slides the panel back to 745 and dims the backing; the icons are already hidden by
	/// ShootPressed.
	/// </summary>
	IEnumerator coAnimateWeaponsUIOut()
	{
		float xpos = 745;
		float t = 0;
		float duration = 0.5f;
		while (t < duration)
		{
			t += Time.deltaTime;
			if (t >= duration)
			{
				t = duration;
			}

			var xPosVal = tk2dEasing.Ease(190, xpos, t / duration);
			var alphaVal = tk2dEasing.Ease(1, 0.5f, t / duration);

			cachedWeaponsUIBacking.cachedTransform.parent.localPosition =  new Vector3(xPosVal, cachedWeaponsUIBacking.cachedTransform.parent.localPosition.y, cachedWeaponsUIBacking.cachedTransform.parent.localPosition.z);
			
			cachedWeaponsUIBacking.color = new Color(1, 1, 1, alphaVal);

			yield return 0;
		}
	}

	/// <summary>
	/// Shows the weapon name for the length of one dark flash (0.15 s in, 0.15 s out), then hides
	/// it.
	/// </summary>
	IEnumerator coFlashWeaponsText(string text)
	{
		cachedWeaponsText.text = text.ToString();
		cachedWeaponsText.Commit();
		cachedWeaponsText.cachedRenderer.enabled = true;
		
		yield return StartCoroutine(coFlashSprite(cachedFlashFade, new Color(0,0,0,0.5f), 0.15f));
		
		cachedWeaponsText.cachedRenderer.enabled = false;
	}

	/// <summary>
	/// Plays the pickup's collection burst (scale 1 to 3, alpha 1 to 0), then removes the pickup
	/// from RaceMaster's lists, destroys it and spawns a replacement weapon.
	/// </summary>
	IEnumerator coScaleAsset(tk2dSprite spriteToAnimate, float duration)
	{
		spriteToAnimate.spriteId = spriteToAnimate.GetSpriteIdByName("power-up-point-hi-screen");
		float t = 0;
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			var scaleVal = tk2dEasing.Ease(1, 3, t/duration); 
			var alphaVal = tk2dEasing.Ease(1, 0, t/duration); 
			
			if (spriteToAnimate)
			{
				spriteToAnimate.color = new Color(spriteToAnimate.color.r,spriteToAnimate.color.g,spriteToAnimate.color.b ,alphaVal);
				spriteToAnimate.cachedTransform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);
			}
			yield return 0;
		}

		RaceMaster.Current.pickUpParents.Remove(spriteToAnimate.cachedTransform.parent.parent); // i.e weapons, mines etc
		RaceMaster.Current.weaponsPickUpList.Remove(spriteToAnimate.cachedTransform.parent.GetComponent<WeaponPickUpManager>());
		Destroy(spriteToAnimate.gameObject);
		
		// A new weapon pickup is spawned each time one is collected.
		RaceMaster.Current.SpawnWeapon();
	}

	/// <summary>
	/// Shows a message for the given seconds, then clears and hides it. Overlapping messages share
	/// one text, so the first one to end clears whichever is showing.
	/// </summary>
	IEnumerator coUpdateInfo(string message, float duration)
	{
		cachedInfoText.text = message;
		cachedInfoText.Commit();
		cachedInfoText.cachedRenderer.enabled = true;
		float t = 0;
		while (t < duration)
		{
			t += Time.deltaTime;
			
			if (t >= duration)
			{
				t = duration;
			}
			
			yield return 0;
		}
		cachedInfoText.text = string.Empty;
		cachedInfoText.Commit();
		cachedInfoText.cachedRenderer.enabled = false;
	}

	/// <summary>
	/// Race clock, ground check, throttle and ghost sampling. A wall hit (hitWall) freezes the
	/// clock and the input step.
	/// </summary>
	void FixedUpdate ()
	{
		// Nothing runs while paused: no clock, no ground check, no throttle and no ghost sampling.
		if(!pause)
		{
			if (!hitWall)
			{
				// A wall hit pauses both clocks for its 0.25 s along with the throttle.
				time += Time.deltaTime;
				totalTime += Time.deltaTime;
				
				cachedOverallTime.text = totalTime.ToString("0.00");
				cachedOverallTime.Commit();

				// No ground under the ship along +z starts a fall, unless a jump or fall has
				// already turned the check off.
				if (belowRayNeeded)
				{
					if (Physics.Raycast(transform.position, Vector3.forward, out hitInfoMain, distanceOfRay * 2))
					{
					}
					else
					{
						StartCoroutine(coFlashSprite(cachedFlashFade, Color.white, 0.25f));
						StartCoroutine(coShipFell());
					}
				}
				
				CheckInput();
			}

			// Ghost sampling continues even during a wall hit.
			if (shadow)
			{
				playbackTime += Time.deltaTime;
				if (playbackTime >= TIME_STEP)
				{
					CapturePosition();
					playbackTime = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// Runs each physics step: unless the ship is hit, moves currentSpeed by braking, accelerating
	/// or coasting, then, unless it is on a wall or spinning, sets the velocity along the ship's
	/// local up axis at that speed.
	/// </summary>
	void CheckInput()
	{
		if (!shipHit)
		{
			// Deceleration
			if (isDecelerating)
			{
				// Inside FixedUpdate Time.deltaTime is the fixed step; with brakeSpeed 400 and a
				// 0.02 step, speed falls 32 per step. A step may overshoot below 0, and the next
				// step sets it to 0.
				if (currentSpeed > 0)
				{
					currentSpeed -= brakeSpeed * 4 * Time.deltaTime;
				}
				
				else if (currentSpeed <= 0)
				{
					currentSpeed = 0;
				}
				
			}   

			// Acceleration
			else if (isAccelerating)
			{
				// With averageAccel 400 speed rises 8 per 0.02 step; once at or above thrustSpeed
				// it is held at thrustSpeed, which also brings a boosted speed down.
				if (currentSpeed < thrustSpeed)
				{
					currentSpeed += averageAccel * Time.deltaTime;
				}
				
				else if (currentSpeed >= thrustSpeed)
				{
					currentSpeed = thrustSpeed;
				}
			}

			// Friction
			else
			{
				
				// Coasting slows at twice the acceleration rate.
				if (currentSpeed > 0)
				{
					currentSpeed -= averageAccel * 2 * Time.deltaTime;
				}
				
				else if (currentSpeed <= 0)
				{
					currentSpeed = 0;
				}
				
			}
		}   

		// Writing the velocity directly each step means the ship keeps no physics momentum while
		// it is driving.
		if (!hitWall && canMoveShip)
		{
			cachedRigidbody.velocity = new Vector3(cachedTransform.TransformDirection(Vector3.up).x * currentSpeed, cachedTransform.TransformDirection(Vector3.up).y * currentSpeed, cachedTransform.TransformDirection(Vector3.up).z * currentSpeed);
		}
	}

	/// <summary>
	/// Flips stick steering on or off for d-pad controllers.
	/// </summary>
	void ToggleAnalogueSupport()
	{
		bool val = analogueSupport;
		analogueSupport = !val;
	}

	/// <summary>
	/// Per frame, unless paused: reads steering, throttle and fire input, updates the speed gauge,
	/// engine pitch, trails, race positions and background scroll, and checks for pause requests or
	/// a lost controller.
	/// </summary>
	void Update ()
	{
		if(!pause)
		{
			if (!shipHit)
			{
				if (canMoveShip)
				{
					
					// time is the lap clock, so pressing accelerate within the first 0.1 s of a
					// lap gives an extra 500 speed.
					if (time < 0.1f && OuyaInput.GetButtonDown(accelerateButton, player))
					{
						currentSpeed = currentSpeed + 500;
						Debug.Log(playerManager.playerName + " got the boost!");
					}

					// Normal controls; the else branch mirrors steering and swaps the throttle
					// buttons for the reverse effect.
					if (!isRver)
					{
						// Non-"MICROSOFT" controllers steer with the d-pad and can add the stick
						// with L3; "MICROSOFT" controllers always steer with the stick.
						if (!controllerName.Contains("MICROSOFT"))
						{
							if (OuyaInput.GetButton(rightDPad, player))
							{
								cachedTransform.Rotate(Vector3.forward * ((steeringLimit) * -rotateSpeed * handling * Time.deltaTime));
							}
							
							if (OuyaInput.GetButton(leftDPad, player))
							{
								cachedTransform.Rotate(Vector3.forward * ((steeringLimit) * rotateSpeed * handling * Time.deltaTime));
							}

							// INITIATE ANALOGUE SUPPORT
							if (OuyaInput.GetButtonDown(OuyaButton.L3, player))
							{
								// Each L3 press toggles stick steering.
								ToggleAnalogueSupport();
							}
							
							if (analogueSupport)
							{
								cachedTransform.Rotate(Vector3.forward * ((OuyaInput.GetAxis(OuyaAxis.LS_X, player) * steeringLimit) * -rotateSpeed * handling * Time.deltaTime));
							}
						}
						else
						{
							cachedTransform.Rotate(Vector3.forward * ((OuyaInput.GetAxis(OuyaAxis.LS_X, player) * steeringLimit) * -rotateSpeed * handling * Time.deltaTime));
						}
						// The main and alternate brake buttons set the same flag; releasing either
						// one clears it.
						if (OuyaInput.GetButton(brakeButton, player))
						{
							isDecelerating = true;
						}
						else if (OuyaInput.GetButtonUp(brakeButton, player))
						{
							isDecelerating = false;
						}
						
						if (OuyaInput.GetButton(alternateBrakeButton, player))
						{
							isDecelerating = true;
						}
						else if (OuyaInput.GetButtonUp(alternateBrakeButton, player))
						{
							isDecelerating = false;
						}
						
						// Hold accelerate to keep isAccelerating set; CheckInput gives braking
						// priority when both are set.
						if (OuyaInput.GetButton(accelerateButton, player))
						{
							isAccelerating = true;
						}
						else if (OuyaInput.GetButtonUp(accelerateButton, player))
						{
							isAccelerating = false;
						}
					}
					else
					{
						// Reversed controls: right turns left and left turns right.
						if (!controllerName.Contains("MICROSOFT"))
						{
							if (OuyaInput.GetButton(rightDPad, player))
							{
								cachedTransform.Rotate(Vector3.forward * ((steeringLimit) * rotateSpeed * handling * Time.deltaTime));
							}
				
							if (OuyaInput.GetButton(leftDPad, player))
							{
								cachedTransform.Rotate(Vector3.forward * ((steeringLimit) * -rotateSpeed * handling * Time.deltaTime));
							}
							
							
							if (OuyaInput.GetButtonDown(OuyaButton.L3, player))
							{
								ToggleAnalogueSupport();
							}
							
							if (analogueSupport)
							{
								cachedTransform.Rotate(Vector3.forward * ((OuyaInput.GetAxis(OuyaAxis.LS_X, player) * steeringLimit) * rotateSpeed * handling * Time.deltaTime));
							}
						}
						else
						{
							cachedTransform.Rotate(Vector3.forward * ((OuyaInput.GetAxis(OuyaAxis.LS_X, player) * steeringLimit) * rotateSpeed * handling * Time.deltaTime));
						}
			
						// Reversed: accelerate brakes and brake accelerates.
						if (OuyaInput.GetButton(accelerateButton, player))
						{
							isDecelerating = true;
						}
						else if (OuyaInput.GetButtonUp(accelerateButton, player))
						{
							isDecelerating = false;
						}
						
						if (OuyaInput.GetButton(brakeButton, player))
						{
							isAccelerating = true;
						}
						else if (OuyaInput.GetButtonUp(brakeButton, player))
						{
							isAccelerating = false;
						}
					}
				}
				else
				{
					// Collision spin while movement is locked; zero rps means no spin.
					transform.Rotate(0, 0, (rotateSpeedCollision * rps) * Time.deltaTime);
				}

				// Fires on button release, not press.
				if (OuyaInput.GetButtonUp(shootButton, player))
				{
					ShootPressed();
				}
				else if (OuyaInput.GetButtonUp(alternateShootButton, player))
				{
					ShootPressed();
				}

				cachedSpeed.text = currentSpeed.ToString("000");
				cachedSpeed.Commit();
				
				// Speed bar width is 594 * currentSpeed / maxSpeed: 1000 of 2000 gives 297 and
				// borderLeft 0.5. A zero speed gives 0.
				if (currentSpeed > 0)
				{
					cachedSpeedLevel.dimensions = new Vector2((currentSpeed / maxSpeed) * 594, cachedSpeedLevel.dimensions.y);
					cachedSpeedLevel.borderLeft = cachedSpeedLevel.dimensions.x / 594;
					cachedSpeedLevel.Build();
				}
				else
				{
					cachedSpeedLevel.dimensions = new Vector2((currentSpeed / 400) * 594, cachedSpeedLevel.dimensions.y);
					cachedSpeedLevel.borderLeft = cachedSpeedLevel.dimensions.x / 594;
					cachedSpeedLevel.Build();
				}

				// Pitch runs from 0.5 at rest to 3.5 at top speed, and higher when boosted past
				// it.
				cachedShipAudioScource.pitch = ((currentSpeed / maxSpeed) * 3) + 0.5f;
				float trailScale = currentSpeed / maxSpeed;

				float x = trailScale;
				float y = trailScale;
				float z = trailScale;
			
				if (x <= trailMinScale) { x = trailMinScale; }
				else if (x > trailMaxScale) { x = trailMaxScale; }
				
				if (z <= trailMinTrans)	{ z = trailMinTrans; }
				
				foreach (var trail in trails)
				{
					// Only the trail's y scale follows speed, clamped to the trail range;
					// colToStart gets the unclamped ratio.
					trail.cachedTransform.localScale = new Vector3(0.6f,x, 0.6f);
					trail.colToStart = trailScale;
				}
		
				// Each ship calls the position check every frame in race mode.
				if (GameManager.Current.gameModeToPlay == GameModes.Race)
				{
					RaceMaster.Current.CheckPositions();

					// World distance to the waypoint the ship heads for, which RaceMaster's position
					// ranking can compare between ships.
					distanceToNextWaypoint = Vector3.Distance(transform.position, currentWaypoint.transform.position);
				}

				// Background layers scroll with velocity: x velocity 1000 gives layer speeds 10, 5
				// and 3.33 with the default values.
				if (!onPlatform)
				{
					tiledBackgrounds.m_LayerSpeeds[0] = cachedRigidbody.velocity.x * speedCorrelation / layerOneSpeed;
					tiledBackgrounds.m_LayerSpeeds[1] = cachedRigidbody.velocity.x * speedCorrelation / layerTwoSpeed;
					tiledBackgrounds.m_LayerSpeeds[2] = cachedRigidbody.velocity.x * speedCorrelation / layerThreeSpeed;
					
					tiledBackgrounds.m_LayerSpeedsY[0] = cachedRigidbody.velocity.y * speedCorrelation / layerOneSpeed;
					tiledBackgrounds.m_LayerSpeedsY[1] = cachedRigidbody.velocity.y * speedCorrelation / layerTwoSpeed;
					tiledBackgrounds.m_LayerSpeedsY[2] = cachedRigidbody.velocity.y * speedCorrelation / layerThreeSpeed;
				}
			}

			// Pause, Select and the right trigger all pause the game; these run even while the
			// ship is hit.
			if (OuyaInput.GetButtonDown(pauseButton, player))
			{
				RaceMaster.Current.PauseGame(this);
			}
			
			if (OuyaInput.GetButtonDown(OuyaButton.SELECT, player))
			{
				RaceMaster.Current.PauseGame(this);
			}
			if (OuyaInput.GetButtonDown(OuyaButton.RT, player))
			{
				RaceMaster.Current.PauseGame(this);
			}
			
			// A lost controller connection pauses the game too.
			if (!OuyaInput.GetControllerConnection())
			{
				RaceMaster.Current.PauseGame(this);
			}
		}
	}

	/// <summary>
	/// Same HUD, pitch and trail update as in Update, for use when speed changes outside normal
	/// input, such as an EMP hit.
	/// </summary>
	void SpeedRelatedStuff()
	{
		cachedSpeed.text = currentSpeed.ToString("000");
		cachedSpeed.Commit();
		
		// Zero speed fails the test and goes to the else branch, which also gives width 0.
		if ((currentSpeed / maxSpeed) * 594 > 0)
		{
			cachedSpeedLevel.dimensions = new Vector2((currentSpeed / maxSpeed) * 594, cachedSpeedLevel.dimensions.y);
			cachedSpeedLevel.borderLeft = cachedSpeedLevel.dimensions.x / 594;
			cachedSpeedLevel.Build();
		}
		else
		{
			cachedSpeedLevel.dimensions = new Vector2((currentSpeed / 400) * 594, cachedSpeedLevel.dimensions.y);
			cachedSpeedLevel.borderLeft = cachedSpeedLevel.dimensions.x / 594;
			cachedSpeedLevel.Build();
		}

		cachedShipAudioScource.pitch = ((currentSpeed / maxSpeed) * 3) + 0.5f;
		float trailScale = currentSpeed / maxSpeed;
		
		float x = trailScale;
		float y = trailScale;
		float z = trailScale;
		
		if (x <= trailMinScale) { x = trailMinScale; }
		else if (x > trailMaxScale) { x = trailMaxScale; }
		
		if (z <= trailMinTrans)	{ z = trailMinTrans; }
		
		foreach (var trail in trails)
		{
			trail.cachedTransform.localScale = new Vector3(0.6f,x, 0.6f);
			trail.colToStart = trailScale;
		}
	}

	/// <summary>
	/// Turns the sprite by rotationValue degrees every frame, not per second; duration only sets
	/// how often the renderer check runs. Stops once the renderer is disabled.
	/// </summary>
	IEnumerator coRotateSprite(tk2dSprite sprite, float rotationValue, float duration)
	{
		float t = 0;
		while (sprite.cachedRenderer.enabled)
		{
			t = 0;
			while (t < duration)
			{
				t += Time.deltaTime;
				sprite.cachedTransform.Rotate(0, 0, rotationValue);
				
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Eases the bar width from min to max and back, each over duration, for as long as the
	/// renderer stays enabled.
	/// </summary>
	IEnumerator coAnimateSlicedSprite(tk2dSlicedSprite slicedSprite, float max, float min, float duration)
	{
		float t = 0;

		while (slicedSprite.cachedRenderer.enabled)
		{
			t = 0;
			while (t < duration)
			{
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var xVal = tk2dEasing.Ease(min, max, t/duration); 
				
				slicedSprite.dimensions = new Vector2(xVal, slicedSprite.dimensions.y);
				
				yield return 0;
			}
			
			t = 0;
			while (t < duration)
			{
				t += Time.deltaTime;
				
				if (t >= duration)
				{
					t = duration;
				}
				
				var xVal = tk2dEasing.Ease(max, min, t/duration); 
				
				slicedSprite.dimensions = new Vector2(xVal, slicedSprite.dimensions.y);
				
				yield return 0;
			}
		}
	}


	/// <summary>
	/// Freezes the ship: stores and zeroes the velocity, stops background scroll, hides all three
	/// cameras, mutes audio and disables this component so Update and FixedUpdate stop.
	/// </summary>
	public void PauseShip()
	{
		m_StoredVelocity = cachedRigidbody.velocity;
		
		cachedRigidbody.velocity = Vector3.zero;
		
		tiledBackgrounds.m_LayerSpeeds[0] = 0;
		tiledBackgrounds.m_LayerSpeeds[1] = 0;
		tiledBackgrounds.m_LayerSpeeds[2] = 0;
		
		tiledBackgrounds.m_LayerSpeedsY[0] = 0;
		tiledBackgrounds.m_LayerSpeedsY[1] = 0;
		tiledBackgrounds.m_LayerSpeedsY[2] = 0;
		
		pause = true;
		
		cameraThree.enabled = cameraTwo.enabled = cameraOne.enabled = false;
		cachedShipAudioScource.mute = true;
		// A disabled component gets no Update or FixedUpdate, but coroutines keep running; their
		// pause loops hold them.
		enabled = false;
	}

	// Is paused from either the actual ship controller (using key controls / wasd) 
	// or the platform manager (in terms of reset)
	public void ResumeShip()
	{
		// Restores the stored velocity and turns on cameras one and two; cameraThree stays off.
		pause = false;
		enabled = true;
		
		cachedRigidbody.velocity = m_StoredVelocity;
		m_StoredVelocity = Vector3.zero;
		cameraOne.enabled = cameraTwo.enabled = true;

		cachedShipAudioScource.mute = false;
	}

	/// <summary>
	/// Records the finish: stores total time, moves the ship to RaceMaster's finished list,
	/// triggers the results once every remaining ship is in, then stops and hides the ship behind a
	/// dim overlay with its finishing place.
	/// </summary>
	void RaceFinished()
	{

		cachedShipAudioScource.Stop();
		cachedShipAudioScource.pitch = 0;
		// The player's total time is what the results use.
		playerManager.totalTime = totalTime;

		RaceMaster.Current.shipsFinished.Add(this);
		RaceMaster.Current.shipsRacing.Remove(this);

		// Example: 4 ships with 1 given up; the results run when the third ship finishes.
		if (RaceMaster.Current.shipsFinished.Count == RaceMaster.Current.ships.Count - RaceMaster.Current.shipsGivenUp.Count)
		{
			RaceMaster.Current.GetTheResult();
		}

		for (int i = 0; i < 3; i++)
		{
			tiledBackgrounds.m_LayerSpeeds[i] = 0;
			tiledBackgrounds.m_LayerSpeedsY[i] = 0;
		}

		tiledBackgrounds.enabled = false;
		
		currentSpeed = 0;
		cachedRigidbody.velocity = Vector3.zero;		
		enabled = false;
		pause = true;
		shadow = false;

		cachedBigFade.color = new Color(0, 0, 0, 0.5f);
		cameraOne.orthographicSize = cameraStartSize;
		cachedBigFade.cachedRenderer.enabled = true;
		
		
		// The collider is turned off so finished ships no longer trigger waypoints or walls.
		cachedTransform.collider.enabled = false;
		
		// Finishing place is the index in shipsFinished plus one.
		cachedPlayerID.text = playerManager.playerName + " \nFinished \n" + (RaceMaster.Current.shipsFinished.IndexOf(this) + 1);

		// In single player the place text is replaced by "Loading.." and the ghost racer is
		// stopped.
		if (!GameManager.Current.multiplayer)
		{
			cachedPlayerID.text = "Loading..";
			
			RaceMaster.Current.ghostController.enabled = false;
			RaceMaster.Current.ghostController.shadow = false;
		}

		cachedPlayerID.Commit();
		cachedPlayerID.cachedRenderer.enabled = cachedPlayerIDBackground.cachedRenderer.enabled = true;
		foreach (var trailRend in trailRenderers)
		{
			trailRend.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Marks the player as given up with total time -1, triggers the results if everyone else has
	/// finished, moves the ship to the start piece and returns it and its cameras to the player
	/// parent, then stops and hides it like a finished ship.
	/// </summary>
	public void PlayerGivenUp()
	{
		playerManager.totalTime = -1;
		
		RaceMaster.Current.shipsGivenUp.Add(this);

		if (RaceMaster.Current.shipsFinished.Count == RaceMaster.Current.ships.Count - RaceMaster.Current.shipsGivenUp.Count)
		{
			RaceMaster.Current.GetTheResult();
		}
		// Moves the ship onto the start piece with the same reparent trick, then reattaches it and
		// all three cameras to the player parent saved by MasterReset.
		cachedTransform.parent = GameManager.Current.startPiece.transform;
		cachedTransform.localPosition = new Vector3(0, 0, cachedTransform.localPosition.z);
		cachedTransform.parent = cameraThree.transform.parent = cameraTwo.transform.parent = cameraOne.transform.parent = playerParent;
		
		currentSpeed = 0;
		cachedRigidbody.velocity = Vector3.zero;		
		enabled = false;
		pause = true;
		shadow = false;

		for (int i = 0; i < 3; i++)
		{
			tiledBackgrounds.m_LayerSpeeds[i] = 0;
			tiledBackgrounds.m_LayerSpeedsY[i] = 0;
		}
		
		tiledBackgrounds.enabled = false;
		
		cachedBigFade.color = new Color(0, 0, 0, 0.5f);
		cameraOne.orthographicSize = cameraStartSize;

		cachedBigFade.cachedRenderer.enabled = true;

		cachedTransform.collider.enabled = false;
		cachedPlayerID.text = playerManager.playerName + "\nGave Up!";
		cachedPlayerID.Commit();
		cachedPlayerID.cachedRenderer.enabled = cachedPlayerIDBackground.cachedRenderer.enabled = true;
		
		foreach (var trailRend in trailRenderers)
		{
			trailRend.renderer.enabled = false;
		}

		cachedShipAudioScource.Stop();
		cachedShipAudioScource.pitch = 0;
	}

	/// <summary>
	/// Appends one ghost sample of local position and rotation, both to the lists and to the
	/// '*'-separated strings.
	/// </summary>
	void CapturePosition()
	{
		playerGhostPos.Add(cachedTransform.localPosition);
		playerGhostRot.Add(cachedTransform.localEulerAngles);

		// Each sample is added as the vector's text, such as "(12.5, -3.0, 0.0)", followed by '*'.
		ghostPosString = ghostPosString + playerGhostPos[playerGhostPos.Count-1].ToString() + "*";
		ghostRotString = ghostRotString + playerGhostRot[playerGhostRot.Count-1].ToString() + "*";
	}

	/// <summary>
	/// Starts ghost recording: links the global best ghost lists, turns sampling on and clears the
	/// ghost strings.
	/// </summary>
	IEnumerator coRecordData()
	{
		GLOBAL_GHOST_POS = GameManager.Current.globalBestGhostPosList;
		GLOBAL_GHOST_ROT = GameManager.Current.globalBestGhostRotList;
		
		shadow = true;
		ghostPosString = string.Empty;
		ghostRotString = string.Empty;
		yield return 0;
	}

	/// <summary>
	/// Reads a stored ghost string from PlayerPrefs and rebuilds its vectors into listToGet, using
	/// listToFill as a flat list of the split x, y, z text pieces. Also loads the stored best total
	/// time.
	/// </summary>
	public void GetPath(string prefName, List<Vector3> listToGet, List<string> listToFill)
	{
		listToGet.Clear();

		// A missing or unparsable "Totaltime" leaves previousBestTime at 0.
		string getPreviousTime = PlayerPrefs.GetString("Totaltime", string.Empty);
		float.TryParse(getPreviousTime, out previousBestTime);

		string data = PlayerPrefs.GetString(prefName, string.Empty);
		// Each sample ends with '*', so splitting leaves a trailing empty piece; dataSplitAmount
		// is the number of samples.
		string[] dataSplit = data.Split('*');
		int dataSplitAmount = dataSplit.Length - 1;
		
		for (int i= 0; i < dataSplit.Length; i++)
		{
			if (dataSplit [i].ToString().Length > 0)
			{
				string[] innerSplit = dataSplit[i].ToString().Split(',');
				for (int j = 0; j < innerSplit.Length; j++)
				{
					listToFill.Add(innerSplit[j]);
				}
			}
		}
		
		// Sample i takes pieces 3i to 3i + 2 from listToFill, which must start empty. "(12.5", "
		// -3.0" and " 0.0)" become "12.5", " -3" and " 0" after stripping brackets, ".0" and
		// commas.
		for (int i = 0; i < dataSplitAmount; i++)
		{
			float v1, v2, v3;
			string x1 = listToFill[i * 3];
				x1 = x1.Replace("(", string.Empty);
				x1 = x1.Replace(")", string.Empty);
				x1 = x1.Replace(".0", string.Empty);
				x1 = x1.Replace(",", string.Empty);
				
			string y1 = listToFill[( i * 3) + 1];
				y1 = y1.Replace("(", string.Empty);
				y1 = y1.Replace(")", string.Empty);
				y1 = y1.Replace(".0", string.Empty);
				y1 = y1.Replace(",", string.Empty);
				
			string z1 = listToFill[(i * 3) + 2];
				z1 = z1.Replace("(", string.Empty);
				z1 = z1.Replace(")", string.Empty);
				z1 = z1.Replace(".0", string.Empty);
				z1 = z1.Replace(",", string.Empty);
				
			// Pieces that do not parse become 0.
			float.TryParse(x1, out v1);
			float.TryParse(y1, out v2);
			float.TryParse(z1, out v3);
			
			listToGet.Add(new Vector3(v1, v2, v3));
		}
	}

	/// <summary>
	/// Logs the finish to analytics, fetches a user name if the player is still "---", and posts
	/// the race result with total and lap times in milliseconds.
	/// </summary>
	public IEnumerator SendResults()
	{
		// Milliseconds: 93.456 s becomes "93456" after the "0" format.
		float totalTimeMilli = totalTime * 1000;

		Dictionary<string, string> flurryData = new Dictionary<string, string>();
		flurryData.Add("Platform", "OUYA");
		flurryData.Add("Player Name", playerManager.playerName);
		flurryData.Add("Player Controller Name", controllerName);
		flurryData.Add("Player Ship ID", GameManager.Current.shipID.ToString());
		flurryData.Add("Player Total Time (seconds)", totalTime.ToString());
		flurryData.Add("Player Fell", fellOff.ToString());
		FlurryAndroid.logEvent("Race Finished => " + GameManager.Current.levelToLoad, flurryData , false);

		// "---" is the placeholder name; GameManager asks for a gamer ID and its text becomes the
		// player name.
		if (playerManager.playerName == "---")
		{
			yield return GameManager.Current.StartCoroutine(GameManager.Current.GetUserName());
			playerManager.playerName = GameManager.Current.gamerIDTextMesh.text;
		}

		// Three-lap races also send each lap's time.
		if (totalLaps == 3)
		{
			GameManager.Current.APICalls.PostResult(GameManager.Current.levelIndex, GameManager.Current.shipID, SystemInfo.deviceUniqueIdentifier, playerManager.playerName, GameManager.Current.numberOfLaps, totalTimeMilli.ToString("0"), (lapTimes[0]*1000).ToString("0"), (lapTimes[1]*1000).ToString("0"), (lapTimes[2]*1000).ToString("0"));
		}
		else
		{
			GameManager.Current.APICalls.PostResult(GameManager.Current.levelIndex, GameManager.Current.shipID, SystemInfo.deviceUniqueIdentifier, playerManager.playerName, GameManager.Current.numberOfLaps, totalTimeMilli.ToString("0"));
		}
		
		yield return 0;
	}


	/// <summary>
	/// Same as SendResults but also sends the ghost path, unless it is too long.
	/// </summary>
	public IEnumerator SendResultsWithGhost()
	{
		Debug.Log("Sending with Ghost");
		
		CustomMessages.Current.ShowMessage("Submitting Race Details!", false, 2);
		Dictionary<string, string> flurryData = new Dictionary<string, string>();
		flurryData.Add("Platform", "OUYA");
		flurryData.Add("Player Name", playerManager.playerName);
		flurryData.Add("Player Controller Name", controllerName);
		flurryData.Add("Player Ship ID", GameManager.Current.shipID.ToString());
		flurryData.Add("Player Total Time (seconds)", totalTime.ToString());
		flurryData.Add("Player Fell", fellOff.ToString());
		FlurryAndroid.logEvent("Race Finished => " + GameManager.Current.levelToLoad, flurryData , false);

		float totalTimeMilli = totalTime * 1000;

		// Combined ghost text is the position string, "?", then the rotation string.
		string ghostString = string.Empty;
		
		ghostString+=ghostPosString;
		ghostString+="?";
		ghostString+=ghostRotString;
		
		Debug.Log("Length is " +ghostString.Length);
		
		
		if (playerManager.playerName == "---")
		{
			yield return GameManager.Current.StartCoroutine(GameManager.Current.GetUserName());
			playerManager.playerName = GameManager.Current.gamerIDTextMesh.text;
		}
		
		// Ghost strings of 400000 characters or more are not sent and the player sees "Too Big!".
		if (ghostString.Length < 400000)
		{
			if (totalLaps == 3)
			{
				GameManager.Current.APICalls.PostResult(GameManager.Current.levelIndex, GameManager.Current.shipID, SystemInfo.deviceUniqueIdentifier, playerManager.playerName, GameManager.Current.numberOfLaps, totalTimeMilli.ToString("0"), (lapTimes[0]*1000).ToString("0"), (lapTimes[1]*1000).ToString("0"), (lapTimes[2]*1000).ToString("0"), ghostString);
			}
			else
			{
				GameManager.Current.APICalls.PostResult(GameManager.Current.levelIndex, GameManager.Current.shipID, SystemInfo.deviceUniqueIdentifier, playerManager.playerName, GameManager.Current.numberOfLaps, totalTimeMilli.ToString("0"), ghostString);
			}
		}
		else
		{
			CustomMessages.Current.ShowMessage("Too Big!", false, 2);
			Debug.Log("TOO BIG " + ghostString.Length);
		}
		
		yield return 0;
	}
}
