using UnityEngine;
using System;

/// <summary>
/// A bonus thrown out of a cut. It flies up and falls; the player catches it by touching it.
/// </summary>
public class Bonus : MonoBehaviour
{
	private const float gravity = 9.8f;

	private const float minY = -8f;

	public BonusType type;

	private BonusController controller;

	private Vector3 velocity;

	private bool isUsed;

	/// <summary>
	/// The bonus type named by a settings node ("Bamboo", "shield", ...); None when the name is unknown.
	/// </summary>
	public static BonusType GetType(string name)
	{
		BonusType bonusType;

		if (!string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out bonusType) && Enum.IsDefined(typeof(BonusType), bonusType))
		{
			return bonusType;
		}

		return BonusType.None;
	}

	public void Init(BonusController aController, BonusType aType, Vector3 localPosition, Vector3 aVelocity)
	{
		controller = aController;
		type = aType;
		velocity = aVelocity;
		isUsed = false;

		transform.localPosition = localPosition;
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		velocity.y -= gravity * deltaTime;

		transform.localPosition += velocity * deltaTime;

		if (transform.localPosition.y < minY)
		{
			controller.OnBonusMissed(this);

			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Caught: its effect is applied through the BonusUsed event.
	/// </summary>
	public void Use()
	{
		if (isUsed)
		{
			return;
		}

		isUsed = true;

		EventManager.BonusUsed(this);

		Destroy(gameObject);
	}
}
