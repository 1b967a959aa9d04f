/*
 * Draws an animated laser beam along this object's forward axis and sizes its capsule collider to
 * the beam, so anything tagged Player or Enemy crossing it sends OnLaserTripped to tripListener.
 * Start raycasts once to find the hit. Each frame, Update then scrolls and pulses the line
 * material, sets the line end, texture scale and capsule from the hit distance, and places the
 * pointer at the hit point.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(CapsuleCollider))]
[ExecuteInEditMode]
public class TripLaser : MonoBehaviour
{
    public GameObject tripListener;
    public GameObject pointer;
    public float scrollSpeed = 0.5f;
    public float pulseSpeed = 1.5f;
    public float noiseSize = 1.0f;
    public float maxWidth = 0.5f;
    public float minWidth = 0.2f;

    private LineRenderer lRenderer;
    private RaycastHit hitInfo;
    private Material material;
    /// <summary>
    /// Scroll factor, moved randomly by the coroutine.
    /// </summary>
    private float aniDir = 1;   
    private Vector3 capsuleCenter = Vector3.zero;

    private CapsuleCollider capsuleCollider;

    void Awake()
    {
        // Stays off until OnBecameVisible, so Update runs only while the beam is on screen.
        enabled = false;
    }

    void Start() 
    {
        capsuleCollider = (CapsuleCollider)collider;

        lRenderer = gameObject.GetComponent<LineRenderer>();

        material = Application.isPlaying ? renderer.material : renderer.sharedMaterial;

        if(!Application.isEditor)
        {
            StartCoroutine(ChoseNewAnimationTargetCoroutine());
        }

        // The raycast is done only once, so the beam length does not follow objects that later
        // move into or out of its path.
        Physics.Raycast( transform.position, transform.forward, out hitInfo );
    }

    IEnumerator ChoseNewAnimationTargetCoroutine()
    {
        while (true)
        {
            // Each step moves aniDir a tenth of the way toward a random 0.5 to 1.5. Starting from
            // 1, it stays in that range.
            aniDir = (aniDir * 0.9f) + (Random.Range(0.5f, 1.5f) * 0.1f);
            yield return null;

            // minWidth drifts the same way toward 0.1 to 1.0, which changes the floor of the
            // pulse.
            minWidth = (minWidth * 0.8f) + (Random.Range(0.1f, 1.0f) * 0.2f);

            // The wait works out to a random 0 to 2 seconds.
            yield return new WaitForSeconds(1.0f + (Random.value*2.0f) - 1.0f);
        }
    }

    void Update() 
    {        
        // UV Offset

        // First Texture
        Vector2 offset = material.mainTextureOffset;
        offset.x += Time.deltaTime * aniDir * scrollSpeed;
        material.mainTextureOffset = offset;

        offset = new Vector2(-Time.time * aniDir * scrollSpeed, 0);
        material.SetTextureOffset("_NoiseTex", offset );

        // Pulse    
        float amt = Mathf.PingPong(Time.time * pulseSpeed, 1);
        // PingPong gives a value from 0 to 1. For example, with minWidth 0.2 and maxWidth 0.5 the
        // width stays between 0.1 and 0.5.
        amt = Mathf.Max(minWidth,amt) * maxWidth;
        lRenderer.SetWidth(amt, amt);
                
        if (hitInfo.transform)
        {
            lRenderer.SetPosition(1, hitInfo.distance * Vector3.forward );

            // Scale
            Vector2 scale = material.mainTextureScale;
            // One texture repeat per 10 units of beam. For example, a 30-unit hit gives an x scale
            // of 3.
            scale.x = 0.1f * hitInfo.distance;
            material.mainTextureScale = scale;

            material.SetTextureScale("_NoiseTex", new Vector2(0.1f * hitInfo.distance * noiseSize, noiseSize));

            // Centre at half the distance and height equal to the distance, so the capsule spans
            // from the emitter to the hit along z.
            capsuleCenter.z = hitInfo.distance/2;
            capsuleCollider.center = capsuleCenter;
            capsuleCollider.height = hitInfo.distance;

            if (pointer)
            {
                pointer.renderer.enabled = true;
                // Moved 1% of the way back toward the emitter, so the pointer sits just in front
                // of the hit surface.
                pointer.transform.position = hitInfo.point + (transform.position - hitInfo.point) * 0.01f;
                pointer.transform.rotation = Quaternion.LookRotation(hitInfo.normal, transform.up);
                Vector3 eulerAngles = pointer.transform.eulerAngles;
                eulerAngles.x = 90;
                pointer.transform.eulerAngles = eulerAngles;
            }
        }
        else
        {
            if (pointer)
            {
                pointer.renderer.enabled = false;
            }

            // With no hit, the beam is drawn 200 units long. The capsule keeps whatever size it
            // last had.
            float length = 200;
            lRenderer.SetPosition(1, length * Vector3.forward );

            // Scale
            Vector2 scale = material.mainTextureScale;
            scale.x = 0.1f * length;
            material.mainTextureScale = scale;
            material.SetTextureScale("_NoiseTex", new Vector2(0.1f * length * noiseSize, noiseSize));
        }
    }

    void OnTriggerEnter( Collider collider )
    {
        if( tripListener != null )
        {
            // tripListener must handle OnLaserTripped, because SendMessage requires a receiver by
            // default.
            if( collider.tag == "Player" || collider.tag == "Enemy" )
            {
                tripListener.SendMessage( "OnLaserTripped" );
            }
        }
    }

    void OnBecameVisible()
    {
        enabled = true;
    }

    void OnBecameInvisible()
    {
        enabled = false;
    }
}
