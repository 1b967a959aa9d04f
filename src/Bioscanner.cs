using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Bioscanner : MonoBehaviour
{
	public const float LINE_WIDTH = 0.02f;
	
	public float radius = 3f;
	public float minFullAlertRange = 3f;
	public float effectiveRange = -1;	
	public int maximumTracks = -1;
	public Color ringColor = Color.white;
	public float onStopFiringTimer = 2f;
	public bool allowHiding = true;
	public bool startOff = true;
	public bool trackSentryGuns = false;
	public GameObject blipMarkerObject;
	public float maxRingOpacity;
	public float maxMarkerOpacity;
	public float fadeInTime;
	public float fadeOutTime;

	private Dictionary<GameObject, GameObject> trackBlips = new Dictionary<GameObject, GameObject>();
	private List<GameObject> tracks = new List<GameObject>();
	private bool ringIsVisible = false;
	private bool isHidingScanner = false;
	private float theta_scale = 0.1f;
	private float actualMarkerOpacity;
	private LineRenderer lineRenderer; // This is the ring around the bioscanner
	private Material lineRendererMaterial;
	private float autoFireTimer = 0f;
	private float effectiveRangeSq = 0f;
	// Used in networking to prevent the scanner from showing in certain situations (e.g. not in-game)
	private bool lockShowing = false;
	// Keep track that the scanner is in the middle of sensing the new enemies so that the scanner 
	// doesn't turn off when its list is temporarily empty.
	private bool sensingEnemies = false;
	
	private List<GameObject> activeBlips = new List<GameObject>(32);

	private void Awake()
	{
		if( PhotonNetwork.connected )
		{
			enabled = GetComponent<PhotonView>().isMine;
		}
		else
		{
			VirtualGoodsManager virtualGoods = VirtualGoodsManager.instance;
			if( virtualGoods != null )
			{
				VirtualGoodsFramework.VirtualGood good = virtualGoods.FindGoodByName("bioscanner");
				enabled = good != null && good.quantity > 0;
			}
		}
#if UNITY_EDITOR || DEVELOPMENT_BUILD
		enabled = true;
#endif
	}

	private void Start()
	{
		effectiveRangeSq = effectiveRange * effectiveRange;
		SearchSceneForEnemies();
		int size = (int)((1f / theta_scale) * 2f * Mathf.PI);

		GameObject go = new GameObject("bioscanner");
		go.layer = LayerMask.NameToLayer("Bioscanner");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		lineRenderer = go.AddComponent<LineRenderer>();
		lineRenderer.useWorldSpace = false;
		lineRendererMaterial = new Material(Shader.Find("Particles/Additive"));
		lineRenderer.material = lineRendererMaterial;
		lineRenderer.SetColors(ringColor, ringColor);
		lineRenderer.SetWidth(LINE_WIDTH, LINE_WIDTH);
		lineRenderer.SetVertexCount(size + 2);

		GameObject cameraObject = new GameObject("Bioscanner Camera");
		cameraObject.transform.parent = Camera.main.transform;
		cameraObject.transform.localPosition = Vector3.zero;
		cameraObject.transform.localEulerAngles = Vector3.zero;
		Camera cam = cameraObject.AddComponent<Camera>();
		cam.cullingMask = 1 << LayerMask.NameToLayer("Bioscanner");
		cam.clearFlags = CameraClearFlags.Depth;
		cam.depth = 1f;
		
		float blipAdjustedRadius = radius - blipMarkerObject.renderer.bounds.extents.z;
		int index = 0;
		for (float theta = 0; theta < 2 * Mathf.PI; theta += theta_scale)
		{
			lineRenderer.SetPosition(index++, new Vector3(blipAdjustedRadius * Mathf.Cos(theta), 0f, blipAdjustedRadius * Mathf.Sin(theta) ));
		}
		lineRenderer.SetPosition(index, new Vector3(blipAdjustedRadius, 0f, 0f));
		if(startOff)
		{
			Color c = lineRendererMaterial.GetColor("_TintColor");
			c.a = 0f;
			lineRendererMaterial.SetColor ("_TintColor", c);
		}
		else
		{
			ringIsVisible = true;
		}
	}

	private void Update ()
	{
		autoFireTimer -= Time.deltaTime;
		bool doBlipUpdates = autoFireTimer <= 0;

		List<GameObject> activeEnemies = SenseEnemies();
		Color blipColor;
		GameObject blipMarkerForTrack;
		foreach (GameObject enemy in activeEnemies)
		{
			blipMarkerForTrack = trackBlips[enemy];
			blipColor = Color.red;
			blipColor.g = blipColor.b = (Vector3.Distance(enemy.transform.position, transform.position) - minFullAlertRange) / (effectiveRange - minFullAlertRange);
			blipColor.a = actualMarkerOpacity;
			blipMarkerForTrack.renderer.material.SetColor("_TintColor", blipColor);
			blipMarkerForTrack.transform.position = transform.position + (blipMarkerForTrack.transform.forward * radius);
			blipMarkerForTrack.transform.rotation = Quaternion.LookRotation(new Vector3(enemy.transform.position.x, transform.position.y, enemy.transform.position.z) - transform.position);
			
			if( doBlipUpdates )
			{
				if( !isHidingScanner && !blipMarkerForTrack.renderer.enabled )
					StartCoroutine( "FadeBlipInEffect", blipMarkerForTrack );
			}
		}
		if( activeEnemies.Count > 0 )
		{
			if( doBlipUpdates )
				Show();
		}
		else
		{
			if( doBlipUpdates )
				Hide (false, false);
		}
	}

	private void SearchSceneForEnemies()
	{
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		foreach (GameObject go in enemies)
		{
			AddObjectToTrack(go);
		}
	}

	public void AddObjectToTrack(GameObject go)
	{
		if( PhotonNetwork.connected )
			if( tracks.Contains(go) || go == gameObject )
				return;

		if( !go.activeSelf || go.name == "Exploding Barrel" || go.name == "TripLaserBomb" || (go.name.Contains("Sentry") && !trackSentryGuns))
			return;

		tracks.Add(go);
		trackBlips.Add(go, Instantiate(blipMarkerObject, Vector3.zero, Quaternion.identity) as GameObject);
	}
	
	public void RemoveObjectFromTrack(GameObject go)
	{
		if( tracks.Contains(go) )
		{
			tracks.Remove(go);
			Destroy( trackBlips[go] );
			trackBlips.Remove( go );
		}
	}

	private List<GameObject> SenseEnemies()
	{
		sensingEnemies = true;
		activeBlips.Clear();
		
		GameObject[] tracksOrderedByDistance = tracks.OrderBy( go => (go.transform.position - transform.position).sqrMagnitude ).ToArray();

		if (tracksOrderedByDistance.Length == 0)
		{
			sensingEnemies = false;
			return activeBlips;
		}

		int i = 0;
		foreach (GameObject go in tracksOrderedByDistance)
		{
			if (i++ < maximumTracks && (go.transform.position - transform.position).sqrMagnitude <= effectiveRangeSq)
			{
				Stats stats = go.GetComponent<Stats>();
				if( stats == null || !stats.IsAlive )
				{
					trackBlips[ go ].renderer.enabled = false;
				}
				else
				{
					activeBlips.Add(go);
				}
			}
			else
				trackBlips[ go ].renderer.enabled = false;
		}

		sensingEnemies = false;
		return activeBlips;
	}

	public void Hide (bool disableWhenComplete, bool fromAutoFire = false)
	{
		autoFireTimer = fromAutoFire ? onStopFiringTimer : 0f;
		if (allowHiding && ringIsVisible)
		{
			isHidingScanner = true;
			
			StopCoroutine( "FadeBlipInEffect" );
			StartCoroutine( FadeScannerEffect( false, disableWhenComplete) );
		}
	}
	
	private void HideScanner()
	{
		Hide (false, true);
	}
	
	private void Show()
	{
		if( PhotonNetwork.connected )
		{
			if( !lockShowing && !isHidingScanner && !ringIsVisible && activeBlips.Count > 0 )
				StartCoroutine( FadeScannerEffect( true, false ) );
		}
		else
		{
			if( !isHidingScanner && !ringIsVisible )
				StartCoroutine( FadeScannerEffect( true, false ) );
		}
	}
	
	private IEnumerator FadeBlipInEffect( GameObject blip )
	{
		float startTime = Time.time;
		blip.renderer.enabled = true;
		Material blipMaterial = blip.renderer.material;
		Color color = blipMaterial.GetColor( "_TintColor" );
		color.a = 0f;

		blipMaterial.SetColor( "_TintColor", color );
		while( color.a < maxMarkerOpacity )
		{
			color.a = Mathf.Lerp( 0, maxMarkerOpacity, (Time.time-startTime) / fadeInTime );
			blipMaterial.SetColor( "_TintColor", color );
			yield return 0;
		}
		color.a = maxMarkerOpacity;
		blipMaterial.SetColor( "_TintColor", color );
	}
	
	private IEnumerator FadeScannerEffect( bool fadeIn, bool disableWhenComplete )
	{
		ringIsVisible = fadeIn;
		Color color = lineRendererMaterial.GetColor("_TintColor");
		
		float startTime = Time.time;
		float ringStartValue = fadeIn ? 0f : maxRingOpacity;
		float ringEndValue = fadeIn ? maxRingOpacity : 0f;
		float markerStartValue = fadeIn ? 0f : maxMarkerOpacity;
		float markerEndValue = fadeIn ? maxMarkerOpacity : 0f;
		float timeMultiplier = fadeIn ? fadeInTime : fadeOutTime;
		
		while( fadeIn ? color.a < maxRingOpacity : color.a > 0f )
		{
			float t = (Time.time-startTime) / timeMultiplier;
			actualMarkerOpacity = Mathf.Lerp( markerStartValue, markerEndValue, t );
			color.a = Mathf.Lerp( ringStartValue, ringEndValue, t );
			
			lineRendererMaterial.SetColor("_TintColor", color);
			yield return 0;
		}
		if( !fadeIn )
			isHidingScanner = false;
		
		actualMarkerOpacity = markerEndValue;
		color.a = ringEndValue;
		lineRendererMaterial.SetColor("_TintColor", color);
		if( disableWhenComplete )
			enabled = false;
	}

	private void OnNewPlayerJoined(string name)
	{
		StartCoroutine( AddNetworkTrack( name ) );
	}
	
	private IEnumerator AddNetworkTrack( string name )
	{
		GameObject go = null;
		while( go == null )
		{
			go = GameObject.Find( name );
			yield return 0;
		}
		
		// Synchronize adding the object so that there aren't mis-matched tracks lists.
		while( sensingEnemies )
			yield return 0;
		
		AddObjectToTrack( go.transform.FindChild("Player").gameObject );
	}
	
	public void OnPhotonPlayerDisconnected( PhotonPlayer player )
	{
		GameObject go = GameObject.Find( player.name );
		if( go != null )
			RemoveObjectFromTrack( go.transform.FindChild("Player").gameObject );
	}

	private void OnGameStart()
	{
		lockShowing = true;
		Hide(false, false);
	}
	
	private void OnPlayerDied()
	{
		lockShowing = true;
		Hide(false, false);
	}
	
	private void OnPlayerRespawned()
	{
		lockShowing = false;
	}
	
	private void OnGameOver()
	{
		foreach( GameObject go in tracks )
		{
			go.SendMessage("OnGameOver", SendMessageOptions.DontRequireReceiver);
		}
	}
}
