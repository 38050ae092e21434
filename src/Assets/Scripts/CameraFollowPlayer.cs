/*
 * Keeps the camera on the object tagged "PlayerTile" by easing toward that object each late
 * update. Once within a fraction of a unit, an axis snaps exactly to the target plus offset. The
 * target is found lazily by tag or can be set directly. updatePlayerTarget jumps the camera to the
 * new target at once, while updatePlayerTargetNoTeleport leaves the easing to close the gap.
 */
using UnityEngine;

public class CameraFollowPlayer : MonoBehaviour
{
	protected Transform _targetPlayer;
	public Transform target { get { return _targetPlayer; } }

	public float followSpeed = 10.0f;

	protected Vector2 _offset = new Vector2(0.0f, 0.0f);
	public Vector2 offset { get { return _offset; } set { _offset = value; } }

	public void maybeInitPlayer()
	{
		// Runs from both Start and LateUpdate, so an object tagged after the camera starts is
		// still picked up. The first find jumps the camera straight to it and keeps the camera's
		// z.
		if (_targetPlayer == null)
		{
			GameObject playerTile = GameObject.FindWithTag("PlayerTile");
			if (playerTile != null)
			{
				_targetPlayer = playerTile.transform;
				transform.position = new Vector3(_targetPlayer.position.x, _targetPlayer.position.y, transform.position.z);
			}
		}
	}
	
	// Use this for initialization
	void Start()
	{
		maybeInitPlayer();
	}
	
	public void updatePlayerTarget(Transform targetPlayer)
	{
		_targetPlayer = targetPlayer;
		transform.position = new Vector3(_targetPlayer.position.x, _targetPlayer.position.y, transform.position.z);
	}
	
	public void updatePlayerTargetNoTeleport(Transform targetPlayer)
	{
		_targetPlayer = targetPlayer;
	}
	
	void LateUpdate()
	{
		maybeInitPlayer();
		if (_targetPlayer != null)
		{
			// The lerp factor is followSpeed times frame time: at 10 and 0.016 s, each frame
			// covers about 16% of the remaining gap.
			Vector2 finalPos = Vector2.Lerp(transform.position, _targetPlayer.position + (Vector3)_offset, followSpeed * Time.deltaTime);
			// snapDistance is 1 divided by CameraResize.PTMRatio. Once an axis is within half of
			// it, that axis locks to target plus offset, so the lerp never leaves a residual gap.
			float snapDistance = 1.0f / CameraResize.PTMRatio;
			if (Mathf.Abs(finalPos.x - _targetPlayer.position.x - offset.x) < snapDistance/2.0f)
			{
				finalPos.x = _targetPlayer.position.x + offset.x;
			}
			if (Mathf.Abs(finalPos.y - _targetPlayer.position.y - offset.y) < snapDistance/2.0f)
			{
				finalPos.y = _targetPlayer.position.y + offset.y;
			}
			transform.position = new Vector3(finalPos.x, finalPos.y, transform.position.z);
		}
	}
	
}
