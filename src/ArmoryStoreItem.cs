/*
 * Holds one store row's product id, labels, icon, buy button and colliders.
 */
using UnityEngine;

public class ArmoryStoreItem : MonoBehaviour {

	public string productId;
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel buttonLabel;
	public UISprite iconSprite;

	public UIButton button;

	public Collider[] colliders;

}
