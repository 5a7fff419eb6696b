/*
 * Counts slices from EventManager's OnShapeSliced and restarts the count when more than
 * chainTimeOut passes between slices. Update also clears an idle chain and ends the power combo
 * after powerComboDuration. While the power combo lasts the chain never times out, so the count
 * keeps growing. A collision or a game reset breaks the chain and ends any power combo. Init must
 * run before the first slice, because the sound manager is used on slices.
 */
using UnityEngine;

/// <summary>
/// Counts the slices made in a quick chain. A long enough chain starts the power combo, which cuts like a power slash for a while.
/// </summary>
public class Combo : MonoBehaviour
{
	/// <summary>
	/// A slice continues the chain when it comes within this many seconds of the previous one.
	/// </summary>
	private const float chainTimeOut = 1.5f;

	private const int powerComboSliceCount = 5;

	private const float powerComboDuration = 5f;

	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;

	private GameSoundManager soundManager;

	private LevelStats levelStats;

	private int _sliceCountInChain;

	private float lastSliceTime;

	private bool _isPowerComboMode;

	private float powerComboEndTime;

	public bool isPowerComboMode
	{
		get { return _isPowerComboMode; }
	}

	public int sliceCountInChain
	{
		get { return _sliceCountInChain; }
	}

	public void Init(GameSoundManager aSoundManager, LevelStats stats)
	{
		soundManager = aSoundManager;
		levelStats = stats;

		ResetChain();
	}

	void Update()
	{
		if (_isPowerComboMode && Time.time >= powerComboEndTime)
		{
			EndPowerCombo();
		}

		// The power combo holds the chain, so the idle timeout is skipped while it lasts.
		if (_sliceCountInChain > 0 && !_isPowerComboMode && Time.time - lastSliceTime > chainTimeOut)
		{
			ResetChain();
		}
	}

	private void OnShapeSliced(float slicePercentage)
	{
		// A stale chain restarts here too, so this slice counts as 1 even if Update has not
		// cleared it yet this frame.
		if (_sliceCountInChain > 0 && Time.time - lastSliceTime > chainTimeOut && !_isPowerComboMode)
		{
			_sliceCountInChain = 0;
		}

		_sliceCountInChain++;

		lastSliceTime = Time.time;

		if (levelStats != null && _sliceCountInChain > levelStats.maxCombo)
		{
			levelStats.maxCombo = _sliceCountInChain;
		}

		// The label appears only from the second slice in a chain, e.g. "x2".
		if (_sliceCountInChain > 1)
		{
			label.gameObject.SetActive(true);

			label.text = "x" + _sliceCountInChain;

			soundManager.Play("Combo");
		}

		// E.g. five slices, each within 1.5 s of the last, start a 5 s power combo. Later slices
		// keep counting but cannot restart it until it ends.
		if (!_isPowerComboMode && _sliceCountInChain >= powerComboSliceCount)
		{
			_isPowerComboMode = true;

			powerComboEndTime = Time.time + powerComboDuration;

			soundManager.Play("Power Combo");

			EventManager.PowerComboStart();
		}
	}

	private void EndPowerCombo()
	{
		_isPowerComboMode = false;

		ResetChain();

		EventManager.PowerComboEnd();
	}

	private void ResetChain()
	{
		_sliceCountInChain = 0;

		if (label != null)
		{
			label.gameObject.SetActive(false);
		}
	}

	private void OnChainBroken()
	{
		if (_isPowerComboMode)
		{
			EndPowerCombo();
		}
		else
		{
			ResetChain();
		}
	}

	void OnEnable()
	{
		EventManager.OnShapeSliced += OnShapeSliced;
		EventManager.OnPlayerCollided += OnChainBroken;
		EventManager.OnGameReset += OnChainBroken;
	}

	void OnDisable()
	{
		EventManager.OnShapeSliced -= OnShapeSliced;
		EventManager.OnPlayerCollided -= OnChainBroken;
		EventManager.OnGameReset -= OnChainBroken;
	}
}
