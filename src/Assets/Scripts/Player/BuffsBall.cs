/*
 * Holds a ball's three buffs: two plain flags and a double jump that expires by game time.
 */
using UnityEngine;

public class BuffsBall
{
	public const float TIME_DOUBLE_JUMP = 20f; // секунды

	private bool _isSaveLevelOnDeath = false;
	private bool _isProtection = false;
	private float _doubleJumpTimeExpire = 0;

	public bool isSaveLevelOnDeath
	{
		set
		{
			_isSaveLevelOnDeath = value;
		}
		get
		{
			return _isSaveLevelOnDeath;
		}
	}
	
	public bool isShield
	{
		set
		{
			_isProtection = value;
		}
		get
		{
			return _isProtection;
		}
	}

	public bool isDoubleJump
	{
		set
		{
			// Enabling stores an expiry time, so at Time.time 5 the buff lasts until 25, and the
			// getter turns false after that.
			_doubleJumpTimeExpire = value ? Time.time + TIME_DOUBLE_JUMP : 0; // 0 отключен
		}
		get
		{
			return _doubleJumpTimeExpire > Time.time;
		}
	}

	public void Reset()
	{
		_isSaveLevelOnDeath = false;
		_isProtection = false;
		_doubleJumpTimeExpire = 0;
	}
}
