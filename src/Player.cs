/*
 * Drives one snake-like player, human or AI, that moves, leaves a trail while outside its own
 * zone, and captures territory when it comes back in. Each Update steers from stick input or the
 * IA destination, clamps the position to the playground circle and, while outside, samples trail
 * points and drops pooled trail colliders. Re-entering the zone calls DrawShape, which grows the
 * zone, recomputes the percentage, cuts rival zones crossed on the trip and clears the trail.
 * Trail hits either trigger the anti-suicide trim or start BurnTail, which eats the trail and ends
 * in Die, then KillPlayer or Respawn. XP from kills and captured area raises the level, which
 * scales the body, crown, name tag and speed.
 */
using Pathfinding;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CnControls;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class Player : MonoBehaviour {
	//------------------------------
	// Le comportement des contrôles est ici, etc.
	//------------------------------

	[Header("Mandatory Objects")]
	public GameObject Shape;
	/// <summary>
	/// Zone object of this player; Start reads its Zone component into _zone, which every capture,
	/// percentage and death call then uses.
	/// </summary>
	public MeshFilter Zone;
	public GameObject Dot;
	public GameObject Skin;
	/// <summary>
	/// Key passed to InventoryManager.GetSkin to read the crownOffset used when placing and growing
	/// the crown.
	/// </summary>
	public string SkinId;
	/// <summary>
	/// Second line renderer that holds the part of the trail cut off by a hit, so BurnTail can
	/// shrink it separately from the main trail.
	/// </summary>
	public LineRenderer LineRendererForBurning;
	public GameObject PlayerNameObject;
	public TMP_FontAsset ChineseFont;
	public ParticleSystem ZoneParticles;
	public GameObject Crown;
	public GameObject CrownPrefab;

    private GameObject _playerNameObject;
    private Vector3 _playerNameOrigOffset;

	public GameObject PlayerNameGameObject => _playerNameObject;
	
	/// <summary>
	/// Movement defaults that Start and UpdateSpeed overwrite with the GameManager values.
	/// </summary>
	private float _baseSpeed = 15f;
	private float _baseSpeedIA = 15f;
	private float _baseRotationSpeed = 8f;
	private float _baseRotationSpeedIA = 4f;

	public string PlayerName = string.Empty;
	public bool IsIA = false;
	
	/// <summary>
	/// Outline of the captured area: the exit point first, then a position every frameTimeToPrint
	/// seconds while outside the zone; DrawShape hands it to Zone.DrawZone.
	/// </summary>
	private List<Vector2> _points = new List<Vector2>();
	/// <summary>
	/// Positions sampled every frameTimeToPrintCuttingPoints seconds when EnableNewCutAlgo is on,
	/// in or out of the zone; DrawShape passes them to each crossed rival's CutZone.
	/// </summary>
	private List<Vector2> _cuttingPoints = new List<Vector2>();
	/// <summary>
	/// True while the player is inside its own zone; trail sampling and collider placement in
	/// Update run only when it is false.
	/// </summary>
	private bool _inZone = true;

	[HideInInspector] 
	public Color KillColor = Color.white;
	

	private Vector3 _lastMovement;
	/// <summary>
	/// Sampling intervals in seconds: 0.04 s gives 25 outline points per second, 0.02 s gives 50
	/// cutting points per second.
	/// </summary>
	private float frameTimeToPrint = 0.04f;
	private float frameTimeToPrintCuttingPoints = 0.02f;

	private float frameTime;
	private float frameTimeCuttingPoints;
	private IA _ia;
	private bool _isDead;
	private Color _color;
	private float _startTime;
	private float _zonePercent;
	/// <summary>
	/// Time.time when the player last left its zone; OnZoneEnter subtracts it to report seconds
	/// spent outside.
	/// </summary>
	private float _exitZoneTime;

	private Vector3 _lastPos;
	private bool _shapeDrawn;
	/// <summary>
	/// Position where the last trail collider was placed; a new one is dropped once the player is
	/// more than 0.25 units from it.
	/// </summary>
	private Vector3 _lastTrailPos;
	/// <summary>
	/// Rival zones entered during the current trip outside; DrawShape cuts each of them and then
	/// replaces the list.
	/// </summary>
	private List<Zone> zoneList = new List<Zone>();
	private Dictionary<Zone, List<Vector2>> zoneListIntersections = new Dictionary<Zone, List<Vector2>>();
	/// <summary>
	/// True while inside a rival zone; trail masks are only placed while it is set, and leaving
	/// that same zone clears it.
	/// </summary>
	private bool _inOtherZone;
	private Zone _currentZone;
	/// <summary>
	/// Pooled trail colliders in placement order; the index of a hit collider is used as the split
	/// point for the line renderer positions in Hit and AntiSuicideTrailRecalculation.
	/// </summary>
	private List<GameObject> _trailColliders = new List<GameObject>();
	private List<GameObject> _trailMasks = new List<GameObject>();
	private LineRenderer _lineRenderer;
	private bool _victory;

	private bool _drawing = false;
	/// <summary>
	/// Set once KillPlayer runs; both Die and KillPlayer return early when it is set, and Respawn
	/// clears it.
	/// </summary>
	private bool _killed;
	
	public LineRenderer LineRenderer => _lineRenderer;
	public bool Drawing => _drawing;

	private Coroutine _burnRoutine;
	public int OwnerID;
	private Zone _zone;
	public Zone PlayerZone => _zone;

	/// <summary>
	/// False until the first running Update, which calls SetPercent again once the zones are ready.
	/// </summary>
	private bool _firstZoneUpdate;

	public Color ExplosionColor {
		get { return _color; }
		set { _color = value; }
	}

	public float ZonePercent => _zonePercent;

	/// <summary>
	/// True from a lethal hit until the trail has burned away, the player re-enters its zone or Die
	/// runs; Hit ignores further hits while it is set.
	/// </summary>
	private bool _isBurning;
	private int _killCount = 0;
	/// <summary>
	/// Kills since the human player last re-entered its zone; it picks the kill message and feeds
	/// the Multikill achievement.
	/// </summary>
	private int _serialKillCount = 0;
	
	/// <summary>
	/// The setter also drives the UI, achievements and XP, so every assignment, the Start reset to
	/// 0 included, has side effects.
	/// </summary>
	public int KillCount {
		get 
		{ 
			return _killCount; 
		}
		set
		{
			_killCount = value;

			if (OwnerID == 1)
			{
				UIManager.Instance.UpdateKillCount(_killCount);
				AchievementManager.instance.SetPersistentData(AchievementKeys.Kill, _killCount);
				
				string killMessage = string.Empty;
				// A value of 0, as in the Start reset, shows no message and adds nothing to the
				// serial count. The 1st, 2nd and 3rd kills of one trip give Kill, Double kill and
				// Triple kill; a 4th or later gives Serial killer.
				if (_killCount > 0)
				{
					_serialKillCount++;
					if (_serialKillCount <= 1)
					{
						killMessage = "Kill!";
					}
					else if (_serialKillCount <= 2)
					{
						killMessage = "Double kill!";
					}
					else if (_serialKillCount <= 3)
					{
						killMessage = "Triple kill!";
					}
					else
					{
						killMessage = "Serial killer!";
					}
					AchievementManager.instance.SetPersistentData(AchievementKeys.Multikill, _serialKillCount);
					UIManager.Instance.PlayFeedback(killMessage, KillColor);
				}
			}

			// Each assignment of a nonzero count gives 100 XP, which with _expToGrow at 100 is
			// exactly one level.
			if (GameManager.instance.EnableLevelKill && _killCount != 0)
			{
				AddXp(100);
			}
		}
	}

	private bool _started;

	private Camera _cam;

	/// <summary>
	/// Set by Hit when the player crosses its own trail with anti-suicide on; the next Update
	/// consumes it, passing _selfHitIndex to AntiSuicideTrailRecalculation.
	/// </summary>
	private bool _selfHit;
	private int _selfHitIndex;
	private Player _killer;

	/// <summary>
	/// The human player can use one rewarded-video extra life per spawn; Die sets this when
	/// offering it.
	/// </summary>
	private bool _extralifeUsed = false;
	private bool _isKing;

	public bool ExtralifeUsed => _extralifeUsed;
	public bool IsKing
	{
		get { return _isKing; }
		set { _isKing = value; }
	}

	private int _currentXP = 0;
	/// <summary>
	/// XP needed per level; AddXp carries the remainder over, so a large gain can raise several
	/// levels at once.
	/// </summary>
	private int _expToGrow = 100;
	
	private int _level = 1;
	public int Level => _level;

	private bool _firstPercent = true;
	private List<Zone> _zoneNotExitedYet = new List<Zone>();

	private List<Collider2D> _delayedTriggerEnterList = new List<Collider2D>();
	private List<Collider2D> _delayedTriggerExitList = new List<Collider2D>();

	public ProgressCanvas ProgressCanvasPrefab;
	private ProgressCanvas _currentProgressCanvas;
	
	private List<GameObject> _debugDots = new List<GameObject>();

	/// <summary>
	/// Sets up the name tag, crown and progress canvas, which are separate objects that follow this
	/// transform, and then the first zone percentage. A human player waits for StartAnim before
	/// _started is set; an AI starts at once.
	/// </summary>
	void Start()
	{
		_baseSpeed = GameManager.instance.PlayerSpeed;
		_baseSpeedIA = GameManager.instance.IASpeed;
		_baseRotationSpeed = GameManager.instance.PlayerRotationSpeed;
		_baseRotationSpeedIA = GameManager.instance.IARotationSpeed;

        _playerNameObject = Instantiate(PlayerNameObject);
        _playerNameObject.GetComponent<FollowTarget>().references.target = transform;
        _playerNameObject.GetComponent<TextMeshPro>().text = PlayerName;
        _playerNameOrigOffset = _playerNameObject.GetComponent<FollowTarget>().references.offset;
        // Language name as reported by Lean Localization; only this value switches the name tag to
        // the Chinese font asset.
        if (Lean.Localization.LeanLocalization.CurrentLanguage == "Chinese")
        {
            _playerNameObject.GetComponent<TextMeshPro>().font = ChineseFont;
        }

        _zone = Zone.GetComponent<Zone>();
        _playerNameObject.GetComponent<TextMeshPro>().color = _zone.ScoreColor;

        _ia = GetComponent<IA>();
		_lineRenderer = GetComponent<LineRenderer>();

		Crown = Instantiate(CrownPrefab);
		Crown.GetComponent<FollowTarget>().references.target = transform;
		Crown.SetActive(false);

		//Init first zone visual values
		SetPercent();

		if (!IsIA)
		{
			// Goes through the KillCount setter so the UI and the Kill achievement start at zero.
			KillCount = 0;
		}

		UIManager.Instance.UpdateRanking();


		if (!IsIA)
		{
			GameManager.instance.OnPlayerSpawned(new Vector3(_zone.Offset.x, _zone.Offset.y, 0));
			_playerNameObject.SetActive(false);
			_zone.SetPlayerStartShadow(false);

			if (!GameManager.instance.EnableMaps)
			{
				Camera.main.GetComponent<FollowTarget>().Target = transform;
				
			}

			// The spawn animation starts half a second later, while the name tag stays hidden
			// until then.
			Invoke("StartAnim", 0.5f);
		}
		else
		{
			_started = true;
			_zone.SetPlayerStartShadow(false);
		}

		ClearTrails();

		GetComponent<UseSkin>().Apply();
		// The crown is offset along z by -(1 + skin crownOffset); a crownOffset of 0 places it 1
		// unit along -z.
		Crown.GetComponent<FollowTarget>().references.offset = new Vector3(0,0,- ( 1f + InventoryManager.instance.GetSkin(SkinId).crownOffset) );

		if (GameManager.instance.EnableLevelZone)
		{
			_currentProgressCanvas = Instantiate(ProgressCanvasPrefab);
			_currentProgressCanvas.GetComponent<FollowTarget>().references.target = transform;
			_currentProgressCanvas.SetLevelBarColor(_zone.ShadowColor);
			_currentProgressCanvas.SetFill(_currentXP);
			if (IsIA)
			{
				// AI players start with a random 0 to 249 XP, which is at most two levels at 100
				// XP per level.
				AddXp( Random.Range(0,250) );
				if (!GameManager.instance.EnableLevelZone)
				{
					Invoke("GetBigger", Random.Range(15,25));
				}
			}
		}
		_cam = Camera.main;
	}

	/// <summary>
	/// Copies the current speeds from GameManager; movement reads these fields every frame, so the
	/// change applies from the next Update.
	/// </summary>
	public void UpdateSpeed()
	{
		_baseSpeed = GameManager.instance.PlayerSpeed;
		_baseSpeedIA = GameManager.instance.IASpeed;
		_baseRotationSpeed = GameManager.instance.PlayerRotationSpeed;
		_baseRotationSpeedIA = GameManager.instance.IARotationSpeed;
	}

	/// <summary>
	/// Gives 100 XP only while the player is more than 10% of the viewport outside the main camera
	/// view, or when there is no main camera. It then reschedules itself after 15 to 24 seconds, as
	/// the integer Random.Range excludes 25.
	/// </summary>
	private void GetBigger()
	{
		if (Camera.main)
		{
			Vector2 viewportPos = Camera.main.WorldToViewportPoint(transform.position);
			if (viewportPos.x < -0.1f || viewportPos.x > 1.1f || viewportPos.y < -0.1f || viewportPos.y > 1.1f)
			{
				AddXp(100);
			}
		}
		else
		{
			AddXp(100);
		}

		Invoke("GetBigger",Random.Range(15,25));
	}

	/// <summary>
	/// Spawn animation: the camera is detached, the body drops from z -15 to 0 in 0.25 s, then
	/// squashes and stretches for 0.3 s. _started is set and the camera follows only at the end, so
	/// Update ignores input until then.
	/// </summary>
	void StartAnim()
	{
		FollowTarget cameraFollow = Camera.main.GetComponent<FollowTarget>();
		cameraFollow.Target = null;
		_playerNameObject.SetActive(true);
		_playerNameObject.SetActive(true);
		_zone.SetPlayerStartShadow(true);
		transform.position = new Vector3(_zone.Offset.x, _zone.Offset.y, -15);
		if (!GameManager.instance.HidePlayer)
		{
			Skin.SetActive(true);
		}

		var sequence = DOTween.Sequence();
		sequence.Append(transform.DOLocalMoveZ(0, 0.25f));
		sequence.AppendCallback(delegate
		{
			_zone.SetPlayerStartShadow(false);
		});
		sequence.Append(transform.DOScale(new Vector3(1.2f, 1.2f, 0.5f), 0.1f));
		sequence.Append(transform.DOScale(new Vector3(0.8f, 0.8f, 2f), 0.1f));
		sequence.Append(transform.DOScale(new Vector3(1, 1, 1), 0.1f));
		sequence.AppendCallback(delegate
		{
			_started = true;
			Camera.main.GetComponent<FollowTarget>().enabled = true;
			Camera.main.GetComponent<FollowTarget>().Target = transform;
		});
	}

	/// <summary>
	/// MaterialPropertyBlock sets _Color per renderer without modifying the shared material, so
	/// other players using the same skin keep their colors. Both trail lines take the color at 0.5
	/// alpha.
	/// </summary>
	public void SetColor(Color color)
	{
		Skin skin = Skin.GetComponent<Skin>();
		foreach (var renderer in skin.Renderers)
		{
			MaterialPropertyBlock props = new MaterialPropertyBlock();
			renderer.GetPropertyBlock(props);
			props.SetColor("_Color", color);
			renderer.SetPropertyBlock(props);
		}

		_color = color;
		
		_lineRenderer.startColor = new Color(color.r,color.g,color.b,.5f);
		_lineRenderer.endColor = new Color(color.r,color.g,color.b,.5f);
		
		LineRendererForBurning.startColor = new Color(color.r, color.g, color.b, .5f);
		LineRendererForBurning.endColor = new Color(color.r, color.g, color.b, .5f);
	}

	/// <summary>
	/// A human player that did not win reports its final score before the player is deregistered
	/// from ZoneManager; the second argument is false only after a victory.
	/// </summary>
	private void OnDestroy()
	{
		if (ZoneManager.instance != null)
		{
			if (OwnerID == 1 && UIManager.Instance != null && !_victory)
			{
				UIManager.Instance.SetGameOverScore(_zonePercent, _killCount);
			}
			ZoneManager.instance.DeregisterPlayer(this, !_victory);
		}
	}

	/// <summary>
	/// Order matters: the early returns for not started, game not running and dead come before
	/// movement, movement before the arena clamp, and the clamp before trail sampling, so recorded
	/// points always lie inside the arena.
	/// </summary>
	void Update()
	{
		if (!_started)
		{
			return;
		}

		if (GameManager.instance.HidePseudos)
		{
			_playerNameObject.gameObject.SetActive(false);
		}
		
		if (!GameManager.instance.IsStarted)
		{
			return;
		}

		// While dead, Update does no movement and only checks whether the body has passed z 50,
		// which calls Die.
		if (_isDead)
		{
			Vector3 deathPos = transform.position;
			if(deathPos.z > 50f)
			{
				Die();
			}
			
			return;
		}

		// Hack pour éviter que le premier update de pourcentage ne soit pas fait dans le Start (chars non initialisés dans searchInZones)
		if (!_firstZoneUpdate)
		{
			SetPercent();
			_firstZoneUpdate = true;
		}

		// Without the new cut algorithm, being inside the own zone is tested by point-in-polygon
		// every frame; with it, the 2D trigger callbacks call OnZoneEnter and OnZoneExit.
		if (!GameManager.instance.EnableNewCutAlgo)
		{
			if (_zone.IsPointInside(transform.position))
			{
				OnZoneEnter();
			}
			else
			{
				OnZoneExit();
			}
		}

		Vector3 startingPos = transform.position;

		if (!IsIA)
		{
			Vector3 move = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"),0).normalized;
			// With the stick released the last direction is reused, so the player keeps turning
			// toward and moving along its previous heading.
			if(move.sqrMagnitude < 0.00001f)
			{
				move = _lastMovement;
			}

			Vector3 aimTarget = transform.position + move;
			Vector3 dir = aimTarget - transform.position;
			// Atan2 gives the angle from +x, and the body moves along transform.up (+y), so 90
			// degrees are subtracted. A move of (1,0) gives -90, which turns up toward +x.
			float angle = Mathf.Atan2(dir.y , dir.x) * Mathf.Rad2Deg;
			angle += - 90f;
			Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);

			//Rotation et déplacement
			if (GameManager.instance.EnableLevelKill || GameManager.instance.EnableLevelZone)
			{
				// Delta time is capped at 0.04 s, so a slow frame moves at most 0.04 s worth of
				// distance: 0.6 units at speed 15. The turn rate grows linearly from base at level
				// 1 to base + 1 at level 20.
				transform.rotation = Quaternion.Lerp(transform.rotation, rot,  Mathf.Min(Time.deltaTime, 0.04f) * Mathf.Lerp(_baseRotationSpeed, _baseRotationSpeed + 1, (_level - 1) / 19f));
				// Speed scales with camera zoom: an orthographic size twice CameraMinSize doubles
				// the speed, so on-screen speed stays about the same as the camera widens with
				// level.
				float camDistFactor = _cam.orthographicSize / GameManager.instance.CameraMinSize; // the further away => the speed faster
				float actualSpeed = _baseSpeed * camDistFactor;
				transform.position += transform.up * actualSpeed * Mathf.Min(Time.deltaTime, 0.04f);
			}
			else
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, rot, Mathf.Min(Time.deltaTime, 0.04f) * _baseRotationSpeed);
				transform.position += transform.up* _baseSpeed * Mathf.Min(Time.deltaTime, 0.04f);
			}
			_lastMovement = move;
		}
		else
		{
			Vector3 target = _ia.GetCurrentDestination();

			Vector3 dir = target - transform.position;
			float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			angle += -90f;
			Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);

			if (GameManager.instance.EnableLevelKill || GameManager.instance.EnableLevelZone)
			{
				// With levels on, the AI turn rate goes from base to base + 2 and its speed from
				// base to base + 4 between levels 1 and 20. At level 10 with speed 15 that is 15 +
				// 4 * 9/19, about 16.9.
				transform.rotation = Quaternion.Lerp(transform.rotation, rot,  Mathf.Min(Time.deltaTime, 0.04f) * Mathf.Lerp(_baseRotationSpeedIA, _baseRotationSpeedIA + 2, (_level - 1) / 19f));
				transform.position += transform.up * Mathf.Lerp(_baseSpeedIA, _baseSpeedIA + 4, (_level - 1) / 19f) * Mathf.Min(Time.deltaTime,0.04f);
			}
			else
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, rot, Mathf.Min(Time.deltaTime, 0.04f) * _baseRotationSpeedIA);
				transform.position += transform.up * _baseSpeedIA * Mathf.Min(Time.deltaTime,0.04f);
			}
		}

		//Empêche le joueur de sortir de la zone de jeu
		Vector3 centre = new Vector3(0,0,0);
		Vector3 dif = transform.position - centre;
		// Keeps the player inside a circle of Playground.Radius around the origin by shortening
		// the offset from the centre; a point 12 units out with radius 10 is pulled back to 10
		// along the same direction.
		dif = Vector3.ClampMagnitude(dif, Playground.Instance.Radius);
		transform.position = centre + dif;
		
		//Calcul de la trail
		if (GameManager.instance.EnableNewCutAlgo)
		{
			frameTimeCuttingPoints += Time.deltaTime;
			if (frameTimeCuttingPoints > frameTimeToPrintCuttingPoints)
			{
				_cuttingPoints.Add(transform.position);
				frameTimeCuttingPoints = 0;
			}
		}

		if (!_inZone)
		{
			frameTime += Time.deltaTime;
			if (frameTime > frameTimeToPrint)
			{
				_points.Add(transform.position);
				frameTime = 0;
			}

			// A collider every 0.25 units of travel keeps the trail hit detection continuous
			// without one collider per frame.
			if (Vector3.Distance(_lastTrailPos, transform.position) > 0.25f)
			{
				//Collider et calcul de pourcentage
				GameObject current = PoolManager.instance.GetTrail();
				TrailCollider collider = current.GetComponent<TrailCollider>();
				collider.Init(_zone.ShadowColor);
				collider.OwnerID = OwnerID;
				// A zero-duration tween that sets the collider's height to the player's current y
				// scale, so the trail gets as thick as the grown body.
				current.transform.DOScaleY(transform.localScale.y, 0);
				// Subtracting forward times -0.5 adds 0.5 along z.
				current.transform.position = transform.position - Vector3.forward* -0.5f;
                current.transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 90f));

                if (OwnerID == 1)
				{
					collider.gameObject.layer = 0;
				}
				else
				{
					collider.gameObject.layer = 9;
				}

				_trailColliders.Add(current);
				_lastTrailPos = transform.position;

				// Updates the A* graph in the collider's bounds so AI paths treat the new trail
				// segment as an obstacle.
				AstarPath.active.UpdateGraphs(current.GetComponent<Collider>().bounds);

				if (_inOtherZone)
				{
					//Collider et calcul de pourcentage
					GameObject currentMask = PoolManager.instance.GetTrailMask();
					currentMask.transform.DOScaleY(transform.localScale.y, 0);
					currentMask.transform.position = transform.position - Vector3.forward * -0.25f;
					currentMask.transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z + 90f));

					_trailMasks.Add(currentMask);
				}
				
				Vector3[] allPositions = new Vector3[_lineRenderer.positionCount + 1];
				// On the first segment of a trip the previous frame's position is added first, so
				// the visible line starts where the player was before this collider.
				if (_lineRenderer.positionCount == 0)
				{
					allPositions = new Vector3[_lineRenderer.positionCount + 1];
					_lineRenderer.GetPositions(allPositions);
					allPositions[allPositions.Length - 1] = new Vector3(_lastPos.x, _lastPos.y, 0.5f);
					_lineRenderer.positionCount = allPositions.Length;
					_lineRenderer.SetPositions(allPositions);	
				}
				
				allPositions = new Vector3[_lineRenderer.positionCount + 1];
				_lineRenderer.GetPositions(allPositions);
				// Each new collider also extends the line renderer by one point at z 0.5, one
				// point per trail collider.
				allPositions[allPositions.Length - 1] = new Vector3(transform.position.x,transform.position.y, 0.5f);
				_lineRenderer.positionCount = allPositions.Length;
				_lineRenderer.SetPositions(allPositions);
			}
		}

		_lastPos = transform.position;
		// The anti-suicide trim runs here, after this frame's trail update, instead of inside the
		// trigger callback.
		if (_selfHit)
		{
			AntiSuicideTrailRecalculation(_selfHitIndex);
		}
	}

	/// <summary>
	/// Acts only on the transition from outside to inside. A burning trail is discarded without
	/// capturing anything; otherwise the trip is turned into territory. For a human player, the
	/// time outside goes to the SecondsOutsideZone achievement and the serial kill count resets.
	/// </summary>
	void OnZoneEnter()
	{
		if (!_inZone)
		{
			if (_isBurning)
			{
				_isBurning = false;
				_points.Clear();
				_cuttingPoints.Clear();
				ClearTrails();
			}
			else
			{
				DrawShape();
			}
			_zone.ReinitPlayerExitPosition();
			_inZone = true;
			
			if (IsIA)
			{
				_ia.ChooseDestinations();
			}
			else
			{
				if (GameManager.instance.Vibrations)
				{
					VibrationUtils.Vibrate(VibrationUtils.VibrationType.Medium);
				}
				float timeOutsideZone = Time.time - _exitZoneTime;
				AchievementManager.instance.SetPersistentData(AchievementKeys.SecondsOutsideZone, Mathf.RoundToInt(timeOutsideZone));
				_serialKillCount = 0;
			}

			frameTime = 0;
			
			StopInZoneFX();
		}
	}

	/// <summary>
	/// Acts only on the transition to outside: the last position inside becomes the first outline
	/// point and is recorded on the zone as the exit position.
	/// </summary>
	void OnZoneExit()
	{
		if (_inZone)
		{
			_inZone = false;
			_points.Add(_lastPos);
			_zone.SetPlayerExitPosition(_lastPos);
			_isBurning = false;
			_exitZoneTime = Time.time;
		}
	}

	/// <summary>
	/// Own trail: only active colliders count, so the anti-suicide check does not fire on trail
	/// pieces that were already turned off. Another player's trail: that owner's Hit runs with this
	/// player as killer, so the trail's owner is the one who burns.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("TrailCollider") && !_isDead)
		{
			TrailCollider trail = other.GetComponent<TrailCollider>();
			if (trail.OwnerID == OwnerID)
			{
				if (trail.IsActive) // need to check activity before the AS check to prevent hits on self from igniting the anti-suicide and allowing the player to potentially go around instead of dying.
				{
					Hit(trail, this);
				}
				
			}
			else
			{
				Player player = ZoneManager.instance.GetPlayerByID(trail.OwnerID);
				if (player != null)
				{
					player.Hit(trail, this);
				}
			}
		}

		// Under the old algorithm, rival zones are detected with 3D triggers; the own zone is
		// handled by the per-frame test in Update.
		if (!GameManager.instance.EnableNewCutAlgo && other.CompareTag("Zone"))
		{
			Zone zone = other.GetComponent<Zone>();
			if (zone.OwnerID != OwnerID)
			{
				OnZoneEnter(zone);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (!GameManager.instance.EnableNewCutAlgo && other.CompareTag("Zone"))
		{
			Zone zone = other.GetComponent<Zone>();
			if (zone.OwnerID != OwnerID)
			{
				OnZoneExit(zone);
			}
		}
	}

	/// <summary>
	/// Entry point for 2D zone triggers, passed in by the caller, used only with the new cut
	/// algorithm. The zone component sits on the collider's parent, and the own zone goes to the
	/// parameterless enter or exit.
	/// </summary>
	public void TriggerEnterFrom2D(Collider2D other)
	{
		if (GameManager.instance.EnableNewCutAlgo && other.CompareTag("Zone"))
		{
			Zone zone = other.transform.parent.GetComponent<Zone>();
			if (zone.OwnerID != OwnerID)
			{
				OnZoneEnter(zone);
			}
			else
			{
				OnZoneEnter();
			}
		}
	}
	public void TriggerExitFrom2D(Collider2D other)
	{
		if (GameManager.instance.EnableNewCutAlgo && other.CompareTag("Zone"))
		{
			Zone zone = other.transform.parent.GetComponent<Zone>();
			if (zone.OwnerID != OwnerID)
			{
				OnZoneExit(zone);
			}
			else
			{
				OnZoneExit();
			}
		}
	}

	/// <summary>
	/// Adds the rival zone to the trip list once, even if it is entered several times, and starts
	/// the particle effect in that zone's shadow color.
	/// </summary>
	void OnZoneEnter(Zone zone)
	{
		if (!zoneList.Contains(zone))
		{
			zoneList.Add(zone);
		}

		_currentZone = zone;
		_inOtherZone = true;
		zone.OnPlayerEnter(this);
		InZoneFX(zone);
	}

	/// <summary>
	/// _inOtherZone is only cleared when leaving the most recently entered rival zone; leaving an
	/// earlier one keeps it set.
	/// </summary>
	void OnZoneExit(Zone zone)
	{
		if (zone == _currentZone)
		{
			_inOtherZone = false;
		}
		zone.OnPlayerExit(this);
		StopInZoneFX();
	}

	/// <summary>
	/// Leaves the zone without checking or changing _inOtherZone.
	/// </summary>
	public void ForceZoneExit(Zone zone)
	{
		zone.OnPlayerExit(this);
		StopInZoneFX();
	}

	/// <summary>
	/// Recomputes the share of the playground covered by the zone mesh and rewards the gain. A gain
	/// of 1.2345 shows "+1.23%"; with level zones on it gives the human player 25 XP (1.2345 * 20
	/// rounded) and an AI 123 XP (1.2345 * 100). A loss gives no feedback but passes negative XP to
	/// AddXp.
	/// </summary>
	public void SetPercent()
	{
		float lastZonePercent = _zonePercent;
		_zonePercent = Playground.Instance.GetPercent(_zone.GetMeshArea());
		float deltaPercent = _zonePercent - lastZonePercent;
		if (_firstPercent)
		{
			_firstPercent = false;
		}
		else
		{
			float roundedPercent = Mathf.Round(deltaPercent * 100f) / 100f;
			if (GameManager.instance.EnableFeedbacks && OwnerID == 1 && roundedPercent > 0f)
			{
				UIManager.Instance.PlayFeedback("+" + roundedPercent.ToString("F2") + "%", _zone.ShadowColor);
			}

			if (GameManager.instance.EnableLevelZone)
			{
				if (!IsIA)
				{
					AddXp(Mathf.RoundToInt(deltaPercent * 20));
				}
				else
				{
					AddXp(Mathf.RoundToInt(deltaPercent * 100));
				}
			}
		}
		if (OwnerID == 1)
		{
			UIManager.Instance.UpdateScore(_zonePercent);
			// Achievements store the percentage times 100 rounded down; PacificScore is updated
			// only while this player has no kills.
			AchievementManager.instance.SetPersistentData(AchievementKeys.GameScore, Mathf.FloorToInt(_zonePercent * 100));
			if (_killCount <= 0)
			{
				AchievementManager.instance.SetPersistentData(AchievementKeys.PacificScore, Mathf.FloorToInt(_zonePercent * 100));
			}
		}
		UIManager.Instance.UpdateRanking();

		// Reaching 100% ends the round, copies the final zone for the end screen and shows game over 2 s later.
		if (_zonePercent >= 100)
		{
			UIManager.Instance.references.VictoryFX.SetActive(true);
			CheckBestScore();
			GameManager.instance.OnGameOver(Mathf.RoundToInt(_zonePercent * 100), _killCount);
			UIManager.Instance.SetGameOverScore(_zonePercent, _killCount);
			_victory = true;
			CopyZone();
			Invoke("WinFinish", 2f);
		}
	}
	
	/// <summary>
	/// Runs 2 s after victory; clearing _started freezes the player before the game over screen
	/// opens.
	/// </summary>
	void WinFinish()
    {
		_started = false;
		UIManager.Instance.ShowGameOver(_drawing, this);
    }

	/// <summary>
	/// The zone must be grown before SetPercent measures its area and before rivals are cut against
	/// it. The cutting uses _cuttingPoints, and only rivals entered on this trip that are still
	/// alive are cut.
	/// </summary>
	void DrawShape()
	{
		_drawing = true;
		// Integrate to zone
		_zone.DrawZone(_points);
		
		// Reduce and Stick Each zones with whatever the zone is
		SetPercent();
		

		for (int i = 0; i < zoneList.Count; i++)
		{
			if (zoneList[i] != null && !zoneList[i].IsDestroyed)
			{
				zoneList[i].CutZone(_zone, _cuttingPoints);
			}
		}

		if (!GameManager.instance.EnableNewCutAlgo)
		{
			ZoneManager.instance.CheckEncompass(_zone);
		}



		// Clear data
		zoneList = new List<Zone>();
		zoneListIntersections = new Dictionary<Zone, List<Vector2>>();

		_points.Clear();
		_cuttingPoints.Clear();
		ClearTrails();

		//On adapte la camera
		GameManager.instance.AdaptCamera();
    }

	/// <summary>
	/// Pooled trail colliders are turned off, not destroyed, after queuing an A* recalculation of
	/// their bounds so AI paths no longer avoid them. Both line renderers are emptied.
	/// </summary>
	void ClearTrails()
	{
		for (int i = 0; i < _trailColliders.Count; i++)
		{
			GameManager.instance.AddAstarRecalculation(_trailColliders[i].GetComponent<Collider>().bounds);
			_trailColliders[i].SetActive(false);
		}
		_trailColliders = new List<GameObject>();

		for (int i = 0; i < _trailMasks.Count; i++)
		{
			_trailMasks[i].SetActive(false);
		}
		_trailMasks = new List<GameObject>();
		
		_lineRenderer.SetPositions(new Vector3[0]);
		_lineRenderer.positionCount = 0;
		
		LineRendererForBurning.SetPositions(new Vector3[0]);
		LineRendererForBurning.positionCount = 0;
	}

	/// <summary>
	/// Keeps own trail colliders before hitIndex and turns off those from hitIndex on. With
	/// colliders 0 to 9 and a hit on 6, colliders 0 to 5 remain and their positions become the
	/// outline after the exit point and the new visible line.
	/// </summary>
	private void AntiSuicideTrailRecalculation(int hitIndex)
	{
		var preservedTrailPos = new List<Vector3>();
		for (int i = 0; i < hitIndex; i++)
		{
			if (_trailColliders[i].GetComponent<TrailCollider>().OwnerID == OwnerID)
		    {
		    	preservedTrailPos.Add(_trailColliders[i].transform.position);
		    }
		}

		var rejectedTrailColliders = new List<GameObject>();
		for (int i = hitIndex; i < _trailColliders.Count; i++)
		{
			GameManager.instance.AddAstarRecalculation(_trailColliders[i].GetComponent<Collider>().bounds);
			_trailColliders[i].SetActive(false);
			rejectedTrailColliders.Add(_trailColliders[i]);
		}

		foreach (var rejectedTrailCollider in rejectedTrailColliders)
		{
			_trailColliders.Remove(rejectedTrailCollider);
		}

		// The exit point stays first, and the cutting path becomes the kept path, so a later
		// return still cuts rivals with the whole path before the crossing.
		_points = _points.Take(1).ToList();
		_cuttingPoints.Clear();

		foreach (var point in preservedTrailPos)
		{
			_points.Add(point);
		}
		_cuttingPoints.AddRange(_points);

		_lineRenderer.positionCount = preservedTrailPos.Count;
		_lineRenderer.SetPositions(preservedTrailPos.ToArray());

		_selfHit = false;
	}
	
	/// <summary>
	/// hitIndex is the hit collider's index in _trailColliders. All colliders are turned off, line
	/// points 0 to hitIndex go to the burning line and points from hitIndex to the end stay on the
	/// main line. With 10 points and index 4 that is 5 and 6 points, sharing point 4.
	/// </summary>
	private void Hit(TrailCollider trail, Player killer)
	{
		if (_isBurning)
			return;
		int hitIndex = _trailColliders.IndexOf(trail.gameObject);

		if (GameManager.instance.EnableAntiSuicide && killer.OwnerID == OwnerID)
		{
			_selfHit = true;
			_selfHitIndex = hitIndex;
			return;
		}

		if (!IsIA && GameManager.instance.Vibrations)
		{
			VibrationUtils.Vibrate(VibrationUtils.VibrationType.Strong);
		}

		if (IsIA && killer.OwnerID == 1 && GameManager.instance.Vibrations)
		{
			VibrationUtils.Vibrate(VibrationUtils.VibrationType.Medium);
		}

		_killer = killer;
		_isBurning = true;

		foreach (var col in _trailColliders)
		{
			col.SetActive(false);
		}

		var posHit = new List<Vector3>();
		var posSave = new List<Vector3>();

		for (int i = 0; i <= hitIndex; i++)
		{
			if (i < _lineRenderer.positionCount)
			{
				posHit.Add(_lineRenderer.GetPosition(i));
			}
		}

		for (int i = hitIndex; i < _lineRenderer.positionCount; i++)
		{
			if (i < _lineRenderer.positionCount)
			{
				posSave.Add(_lineRenderer.GetPosition(i));
			}
		}

		LineRendererForBurning.positionCount = posHit.Count;
		LineRendererForBurning.SetPositions(posHit.ToArray());

		_lineRenderer.positionCount = posSave.Count;
		_lineRenderer.SetPositions(posSave.ToArray());

		HitRecursive();
	}

	void HitRecursive()
	{
		_burnRoutine = StartCoroutine(BurnTail(0.01f));
	}
	
	/// <summary>
	/// Each pass removes points from the end of the burning line and from the start of the main
	/// line, then restarts itself after 0.01 s until the main line is empty, which kills the
	/// player.
	/// </summary>
	IEnumerator BurnTail(float delay)
	{
		yield return new WaitForSeconds(delay);

		int nbToDestroyPerFrame = 4;
		if (GameManager.instance.EnableSlowTailBurn)
		{
			nbToDestroyPerFrame = 2;
		}
		float frameRate = 1f / Time.deltaTime;
		// Equals ceil(60 * deltaTime * n), so the burn speed stays about the same at any frame
		// rate: with n = 4 that is 4 points at 60 fps, 8 at 30 fps and 2 at 120 fps.
		nbToDestroyPerFrame = Mathf.CeilToInt(60f / frameRate * nbToDestroyPerFrame);
		

		if (LineRendererForBurning.positionCount > 0)
		{
			Vector3[] pos = new Vector3[LineRendererForBurning.positionCount];
			LineRendererForBurning.GetPositions(pos);
			List<Vector3> lineRendererList = new List<Vector3>();
			lineRendererList.AddRange(pos);

			for (int i = 0; i < nbToDestroyPerFrame; i++)
			{
				if (lineRendererList.Count > 0)
				{
					lineRendererList.RemoveAt(lineRendererList.Count - 1);
				}
			}
			
			LineRendererForBurning.positionCount = lineRendererList.Count;
			LineRendererForBurning.SetPositions(lineRendererList.ToArray());
		}
		
		if (_lineRenderer.positionCount > 0)
		{
			Vector3[] pos = new Vector3[_lineRenderer.positionCount];
			_lineRenderer.GetPositions(pos);
			List<Vector3> lineRendererList = new List<Vector3>();
			lineRendererList.AddRange(pos);

			for (int i = 0; i < nbToDestroyPerFrame; i++)
			{
				if (lineRendererList.Count > 0)
				{
					lineRendererList.RemoveAt(0);
				}
			}
			
			_lineRenderer.positionCount = lineRendererList.Count;
			_lineRenderer.SetPositions(lineRendererList.ToArray());
		}
		
		if ((_lineRenderer.positionCount <= 0) && _isBurning)
		{
			Die();
		}
		else if (_isBurning && !_isDead)
		{
			HitRecursive();
		}
	}

	public void CheckBestScore()
	{
		if (_zonePercent > GameManager.instance.BestScore && OwnerID == 1)
		{
			GameManager.instance.SetBestScore(_zonePercent);
		}
	}

	/// <summary>
	/// Guarded by _killed, so it returns once KillPlayer has run. The burn coroutine is stopped and
	/// the body deactivated before kills are credited. With destroy false, the end zone copy and
	/// the death particles are skipped.
	/// </summary>
	public void Die(bool destroy = true)
	{
		if (_killed)
		{
			return;
		}
		
		//Score
		if (_zonePercent > GameManager.instance.BestScore && OwnerID == 1)
		{
			GameManager.instance.SetBestScore(_zonePercent);
		}


		if (_burnRoutine != null)
		{
			StopCoroutine(_burnRoutine);
		}
		

		if (OwnerID == 1)
		{

            if (destroy)
            {
                CopyZone();
            }
			
		}
		
		_isDead = true;
		_isBurning = false;
		gameObject.SetActive(false);

		_points.Clear();
		_cuttingPoints.Clear();

		ClearTrails();

		if (destroy)
			DestroyFX();

		// Self-kills and deaths without a killer credit no one. The killer gets this zone's color
		// for its kill message, and a human killing the current king unlocks Kingslayer.
		if ((_killer != this) && (_killer != null))
		{
			_killer.KillColor = _zone.Color;
			_killer.KillCount++;
			
			if (_killer.OwnerID == 1 && _isKing)
			{
				AchievementManager.instance.SetTemporaryData(AchievementKeys.Kingslayer, 1);
			}
		}

		if (OwnerID == 1)
		{
			// The human player gets one offer of a rewarded-video extra life: the panel opens
			// after 1 s unless the round was won, and the crown and name are hidden. Otherwise, or
			// once the extra life is used, KillPlayer ends the game.
			if (VoodooSauce.IsRewardedVideoAvailable() && !_extralifeUsed)
			{
				if (!_victory)
				{
					Invoke("DelayedShowRVPanel", 1);
				}
				Crown.SetActive(false);
				_playerNameObject.SetActive(false);

				_extralifeUsed = true;
			}
			else
			{
				KillPlayer(false);
			}
		}

		// AI players are removed at once together with their zone, crown, name tag and progress
		// canvas.
		if (OwnerID != 1)
		{
			Destroy(Crown);

			_zone.Die();
			Destroy(_playerNameObject);
			if (_currentProgressCanvas)
			{
				Destroy(_currentProgressCanvas.gameObject);
			}
			Destroy(gameObject);
		}
	}

	private void DelayedShowRVPanel()
	{
		UIManager.Instance.ShowRVPanel();
	}

	/// <summary>
	/// Guarded by _killed so game over is reported once. When called from victory, it removes the
	/// player without reporting game over or scheduling the game over screen. Coming from the
	/// rewarded-video panel halves the delay to 0.5 s.
	/// </summary>
	public void KillPlayer(bool fromRvPanel, bool fromVictory = false)
	{
		if (_killed)
		{
			return;
		}
			
		_killed = true;
		
		if (!fromVictory)
		{
			GameManager.instance.OnGameOver(Mathf.RoundToInt(_zonePercent * 100), _killCount);
		}
		
		Destroy(Crown);


		_zone.Die();
		Destroy(_playerNameObject);
		if (_currentProgressCanvas)
		{
			Destroy(_currentProgressCanvas.gameObject);
		}
		Destroy(gameObject);
		float delay = 1f;
		if (fromRvPanel)
		{
			delay = 0.5f;
		}

		if (!fromVictory)
		{
			GameManager.instance.CallDelayedGameOver(delay, _drawing);
		}
	}

	/// <summary>
	/// Places the player at the bounding-box centre of 4 random outline points, checking that it
	/// lies inside the zone and trying up to 100 times. If no try works, or the zone has no points,
	/// this player is destroyed and ZoneManager spawns a new one.
	/// </summary>
	public void Respawn()
	{
		_inZone = true;
		_killed = false;

        if (UIManager.Instance.references.EndZone)
        {
            Destroy(UIManager.Instance.references.EndZone);
        }

		List<Vector2> points = _zone.GetPoints();

		Vector2 randomPoint = Vector2.zero;
		bool found = false;
		if (points.Count > 0)
		{
			int counter = 0;
			while (!found && counter < 100)
			{
				List<Vector2> chosenPoints = new List<Vector2>();
				for (int i = 0; i < 4; i++)
				{
					chosenPoints.Add(points[Random.Range(0, points.Count)]);
				}

				randomPoint = FindCenter(chosenPoints);
				if (_zone.IsPointInside(new Vector3(randomPoint.x, randomPoint.y, 0)))
				{
					found = true;
				}

				counter++;
			}
			transform.position = new Vector3(randomPoint.x, randomPoint.y, transform.position.z);
		}

		if (found)
		{
			
			_isDead = false;
			gameObject.SetActive(true);
			
			_playerNameObject.SetActive(true);
		}
		else
		{
			
			_zone.Die();
			Destroy(_playerNameObject);
			if (_currentProgressCanvas)
			{
				Destroy(_currentProgressCanvas.gameObject);
			}
			Destroy(Crown);
			
			ZoneManager.instance.SpawnPlayer(false);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Returns the centre of the bounding box, not the average: (0,0), (4,2), (1,5) and (3,1) give
	/// min (0,0), max (4,5) and centre (2, 2.5). The list must not be empty.
	/// </summary>
	private Vector2 FindCenter(List<Vector2> targets)
	{
		Vector2 center;

		Vector2 max = targets[0];
		Vector2 min = targets[0];

		for (int i = 1; i < targets.Count; i++)
		{
			Vector2 pos = targets[i];
			if (pos.x < min.x) 
				min.x = pos.x;
			if (pos.x > max.x) 
				max.x = pos.x;

			if (pos.y < min.y) 
				min.y = pos.y;
			if (pos.y > max.y) 
				max.y = pos.y;
		}

		center = min + 0.5f * (max - min);

		return center;
	}

	/// <summary>
	/// The pooled particle keeps its own z and only takes x and y from the player. Its scale
	/// follows the player's size, and its color fades from fully opaque at mid-life to transparent
	/// at the end.
	/// </summary>
	void DestroyFX()
	{
		ParticleSystem item = PoolManager.instance.GetDestroyFX();
		item.transform.localScale = Vector3.one * transform.localScale.x;
		var colorOverTime = item.colorOverLifetime;
		colorOverTime.enabled = true;
		
		Gradient gradient = new Gradient();
		gradient.SetKeys(new GradientColorKey[]{new GradientColorKey(_color,0), new GradientColorKey(_color,1f)} , new GradientAlphaKey[]{new GradientAlphaKey(1,0),new GradientAlphaKey(1,0.5f),new GradientAlphaKey(0, 1)});
		colorOverTime.color = gradient;
		
		
		float zValue = item.transform.position.z;
		item.GetComponent<AutoDesactive>().Init();
		
		item.transform.position = transform.position - Vector3.forward;
		item.transform.position = new Vector3(item.transform.position.x, item.transform.position.y, zValue);
		item.Play();

		ParticleSystemRenderer r = item.GetComponent<ParticleSystemRenderer>();
		MaterialPropertyBlock props = new MaterialPropertyBlock();
		r.GetPropertyBlock(props);
		props.SetColor("_Color", _color);
		r.SetPropertyBlock(props);
	}

	void InZoneFX(Zone zone)
	{
		Color color = zone.ShadowColor;
		ParticleSystemRenderer r = ZoneParticles.GetComponent<ParticleSystemRenderer>();
		MaterialPropertyBlock props = new MaterialPropertyBlock();
		r.GetPropertyBlock(props);
		props.SetColor("_Color", color);
		r.SetPropertyBlock(props);
		ZoneParticles.Play();
	}
	
	void StopInZoneFX()
	{
		ZoneParticles.Stop();
	}

	/// <summary>
	/// Builds a standalone copy of the zone mesh and materials, with the shadow as a child 1 unit
	/// further along z, for the end screen. It becomes UIManager's EndZone and the previous copy is
	/// destroyed, so only one exists.
	/// </summary>
	void CopyZone()
	{
		GameObject newZone = new GameObject();
		newZone.name = "Zone " + OwnerID + " Copy";
		newZone.AddComponent<EndGameZone>();
		newZone.AddComponent<MeshFilter>();
		newZone.AddComponent<MeshRenderer>();
		newZone.GetComponent<MeshFilter>().mesh = _zone.GetComponent<MeshFilter>().mesh;
		newZone.GetComponent<MeshRenderer>().material = _zone.GetComponent<MeshRenderer>().material;

		GameObject newZoneShadow = new GameObject();
		newZoneShadow.name = "Zone " + OwnerID + " Shadow Copy";
		newZoneShadow.AddComponent<MeshFilter>();
		newZoneShadow.AddComponent<MeshRenderer>();
		newZoneShadow.GetComponent<MeshFilter>().mesh = _zone.GetComponent<MeshFilter>().mesh;
			
		newZoneShadow.GetComponent<MeshRenderer>().material = _zone.ShadowMesh.GetComponent<MeshRenderer>().material;
		newZoneShadow.transform.SetParent(newZone.transform);
		newZoneShadow.transform.localPosition = new Vector3(0,0,1);
		
		newZone.GetComponent<EndGameZone>().ShadowMesh = newZoneShadow.GetComponent<MeshFilter>();
		newZone.GetComponent<EndGameZone>().Color = _zone.Color;
		newZone.GetComponent<EndGameZone>().ShadowColor = _zone.ShadowColor;
		newZone.AddComponent<BoxCollider>();

		GameObject lastEndGameZone = UIManager.Instance.references.EndZone;
		UIManager.Instance.references.EndZone = newZone;

		if (lastEndGameZone != null)
		{
			Destroy(lastEndGameZone);
		}

		UIManager.Instance.SetEndZone();
	}

	/// <summary>
	/// Surplus XP raises several levels at once: 80 + 250 = 330 gives 3 levels and 30 left over.
	/// Scale is 1 + 0.1 per level above 1, so level 4 gives 1.3, with the body moved to z -0.15 and
	/// the canvas scaled to 0.026.
	/// </summary>
	private void AddXp(int amount)
	{
		_currentXP += amount;
		bool leveledUp = false;
		if (_currentXP >= _expToGrow)
		{
			leveledUp = true;
			_level += _currentXP / _expToGrow;
			_currentXP %= _expToGrow;

			float scale = 1 + ((_level - 1) * 0.1f);
			
			transform.DOScale(scale, 0.3f);
			float zAmount = (scale - 1) * 0.5f * -1f;
			transform.DOMoveZ(zAmount, 0.3f);

			float crownScale = 1 + ((_level - 1) * 0.1f);
			Crown.transform.DOScale(crownScale, 0.3f);
			// The crown rises 0.05 per level for skins with no positive crownOffset and 0.25 per
			// level otherwise; level 3 with offset 0 gives z -1.1.
			if (InventoryManager.instance.GetSkin(SkinId).crownOffset <= 0.0f)
			{
				Crown.GetComponent<FollowTarget>().references.offset.z = -( 1f + InventoryManager.instance.GetSkin(SkinId).crownOffset+ ((_level - 1) * 0.05f));
			}
			else
			{
				Crown.GetComponent<FollowTarget>().references.offset.z = -( 1f + InventoryManager.instance.GetSkin(SkinId).crownOffset + ((_level - 1) * 0.25f));
			}
			
			// The name tag moves up by half the extra scale and along -z by the same amount from
			// its original offset, so it stays above the grown body.
			zAmount = _playerNameOrigOffset.z + (scale - 1) * 0.5f * -1f;
			float yAmount = _playerNameOrigOffset.y + (scale - 1) * 0.5f;
            FollowTarget nameFollowTarget = _playerNameObject.GetComponent<FollowTarget>();
			DOTween.To(()=> nameFollowTarget.references.offset.z, x=> nameFollowTarget.references.offset.z = x, zAmount, 0.3f);
			DOTween.To(()=> nameFollowTarget.references.offset.y, x=> nameFollowTarget.references.offset.y = x, yAmount, 0.3f);

			if (_currentProgressCanvas)
			{
				_currentProgressCanvas.transform.DOScale(0.02f * (1 + (_level - 1) * 0.1f), 0.3f);
			}

			if (OwnerID == 1)
			{
				GameManager.instance.AdaptCamera();
			}

			if (GameManager.instance.EnableFeedbacks && OwnerID == 1)
			{
				Invoke("DelayedSizeUp", 0.5f);
			}
		}

		// The fill is updated on every call, also without a level-up, with leveledUp telling the
		// canvas whether the bar wrapped.
		if (_currentProgressCanvas)
		{
			_currentProgressCanvas.SetFill(_currentXP, leveledUp);
		}
	}

	private void DelayedSizeUp()
	{
		UIManager.Instance.PlayFeedback("Size Up!", _zone.ShadowColor);
	}
}
