/*
 * Draws a half-transparent sphere gizmo of radius 0.25 at this object's position, colored by the
 * linked Note's priority: pale blue for Low, yellow for Normal and red for High. Nothing is drawn
 * until note is assigned.
 */
using UnityEngine;

[AddComponentMenu("Scribe/Callout")]
public class Callout : MonoBehaviour {
    [HideInInspector]
	public Note note; // back reference to read us from
    
    private static Color COLOR_ARROW_LOW = new Color(0.6156863f,0.8627451f,0.9764706f,0.5f);
    private static Color COLOR_ARROW_NORMAL = new Color(1,0.8705882f,0.3098039f,0.5f);
    private static Color COLOR_ARROW_HIGH = new Color(0.9372549f,0.2549020f,0.1372549f,0.5f);
    private static float SIZE = 0.25f;
    
    void OnDrawGizmos() {
        if (note != null) {
            switch (note.priority) {
            case Note.Priority.Low:
                Gizmos.color = COLOR_ARROW_LOW;
                break;
            case Note.Priority.Normal:
                Gizmos.color = COLOR_ARROW_NORMAL;
                break;
            case Note.Priority.High:
                Gizmos.color = COLOR_ARROW_HIGH;
                break;
            }
            
            Gizmos.DrawSphere(transform.position, SIZE);
        }
    }
}
