/*
 * An empty component whose only role is to add a Scribe/Notebook menu entry.
 */
using System.Xml.Serialization;
using UnityEngine;

[AddComponentMenu("Scribe/Notebook")]
public class Notebook : MonoBehaviour {
}
