/*
 * An editor annotation that holds a title, text, author, priority, callout targets and arrays of
 * comments and comment authors, and draws the note.png icon gizmo in the scene.
 */
using System.Xml.Serialization;
using UnityEngine;

[AddComponentMenu("Scribe/Note")]
public class Note : MonoBehaviour {
    public string title;
    public string note;
    public string createdBy;
    public Transform[] calloutsTo;
    public Priority priority = Priority.Normal;
    
    public string[] comments;
    public string[] commentAuthors;
    
    public enum Priority { Low, Normal, High }
    
    void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "note.png");
    }
}
