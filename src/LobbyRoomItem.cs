/*
 * Holds the labels, icon, button and colliders of one lobby list entry; it has no logic.
 */
using UnityEngine;

public class LobbyRoomItem : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel playerInfoLabel;
	public UILabel descriptionLabel;
	public UILabel buttonLabel;
	public UISprite iconSprite;
	public UIButton button;
	public Collider[] colliders;
}
