using UnityEngine;

/// <summary>
/// Abstract base class for character animation controllers.
/// </summary>
public abstract class CharacterAnimationController : MonoBehaviour {
}
