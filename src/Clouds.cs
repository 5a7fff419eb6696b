using UnityEngine;
using iSlash;

/// <summary>
/// The cloud layer: it drifts in from one side, slows down over the board and drifts out on the other side,
/// or is blown away by the dragon breath.
/// </summary>
public class Clouds : MonoBehaviour
{
	private const float blownAwaySpeedFactor = 4f;

	private CloudController controller;

	private Cloud.CloudSettings settings;

	private Direction moveDirection;

	private float halfWidth;

	private float screenHalfWidth;

	private bool hasEntered;

	private bool isBlownAway;

	public void Init(CloudController aController, Cloud.CloudSettings cloudSettings, Direction direction)
	{
		controller = aController;
		settings = cloudSettings;
		moveDirection = direction;

		float scale = settings.cloudsBaseScale * Random.Range(settings.minCloudScale, settings.maxCloudScale);

		if (scale <= 0)
		{
			scale = 1f;
		}

		transform.localScale = Vector3.one * scale;

		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		for (int i = 0; i < renderers.Length; i++)
		{
			Color color = renderers[i].material.color;

			color.a = i == 0 ? settings.motherCloudAlpha : Random.Range(settings.minChildCloudAlpha, settings.maxChildCloudAlpha);

			renderers[i].material.color = color;
		}

		screenHalfWidth = Device.orthoScreenWidth * 0.5f;

		halfWidth = screenHalfWidth * scale;

		transform.localPosition = new Vector3(-DirectionSign() * (screenHalfWidth + halfWidth), 0, 0);
	}

	/// <summary>
	/// The wind blows the clouds on the way they are going.
	/// </summary>
	public Direction GetDissipateDirection()
	{
		return moveDirection;
	}

	public void Dissipate(Direction direction)
	{
		moveDirection = direction;

		isBlownAway = true;
	}

	void Update()
	{
		Vector3 position = transform.localPosition;

		float speed = settings.speed;

		if (isBlownAway)
		{
			speed *= blownAwaySpeedFactor;
		}
		else if (Mathf.Abs(position.x) < halfWidth * 0.5f)
		{
			speed = settings.slowDownSpeed;
		}

		position.x += DirectionSign() * speed * Time.deltaTime;

		transform.localPosition = position;

		if (!hasEntered && Mathf.Abs(position.x) - halfWidth < screenHalfWidth)
		{
			hasEntered = true;

			controller.OnCloudsEnterScreen();
		}
		else if (hasEntered && DirectionSign() * position.x - halfWidth > screenHalfWidth)
		{
			controller.OnCloudsExitScreen(this, isBlownAway);
		}
	}

	private float DirectionSign()
	{
		return moveDirection == Direction.Right ? 1f : -1f;
	}
}
