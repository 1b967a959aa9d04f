/*
 * Declares no members. Adding it to an object only makes Unity require a MeshRenderer on that
 * object.
 */
using UnityEngine;

[RequireComponent (typeof(MeshRenderer))]
public class BlobShadowDisabler : MonoBehaviour
{
}
