/*
 * Draws editor gizmos for this object: a wire sphere when draw is set, and always a small solid
 * handle sphere at its position.
 */
using UnityEngine;

public class DrawWireSphere : MonoBehaviour
{
    public float radius = 15.0f;
    public Color sphereColor = Color.white;
    public Color handleColor = Color.white;
    public bool draw = true;

    private static float SIZE = 0.25f;

    void OnDrawGizmos()
    {
        if (draw)
        {
            Gizmos.color = sphereColor;
            // The radius is scaled only by the X scale; for example, 15 at X scale 2 draws a
            // sphere of radius 30.
            Gizmos.DrawWireSphere(transform.position, radius * transform.localScale.x);
        }      
        Gizmos.color = handleColor;
        Gizmos.DrawSphere(transform.position, SIZE);
    }
}
