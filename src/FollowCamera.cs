/*
 * Moves this object after `target` each physics step, and drives the end-of-round camera motion
 * from GameManager status events. Start subscribes to GameManager.GameStatusChange and records the
 * main camera's local position. On Ending, following stops, this object is parented to the plane
 * at local (0, 0, CameraZ) with roll CameraRotZ, and it tweens back to the plane's origin while
 * the main camera shakes. On Idle, it detaches, returns to the world origin, stops the shake and
 * puts the camera back at the recorded local position.
 */
using UnityEngine;
using DG.Tweening;

namespace Weltavex{
public class FollowCamera : MonoBehaviour {

	private Transform _cam;
	private Vector3 _camLocalPos;
	public Transform target;
	public float posZLerp = 0.3f;
	public float posXYLerp = 0.5f;
	public float rotLerp = 0.3f;
	public float shakeStrength = 0.3f;
	private Vector3 _tempPos;

	public static float CameraZ;
	public static float CameraRotZ;
	public static FollowCamera Instance;
	
	
	void GameStatusChangeHandler(GameManager.GameStatusEnum status){
		switch(status){
		case GameManager.GameStatusEnum.Idle:
			transform.parent = null;
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
			ShakeEndCallback();
			break;
		case GameManager.GameStatusEnum.Gaming:
			break;
		case GameManager.GameStatusEnum.Ending:
			transform.parent = PlaneController.Instance.transform;
			transform.localPosition = new Vector3(0f,0f,CameraZ);
			transform.localEulerAngles = new Vector3(0f,0f,CameraRotZ);
			transform.DOLocalMoveZ(0f,1.5f).SetUpdate(true);
			// SetUpdate(true) lets the move and the rotation run on unscaled time, so they still
			// finish if the time scale is zero.
			transform.DOLocalRotate(Vector3.zero,1.5f).SetUpdate(true);
			// The shake length comes from GameManager.Instance.endDuration. GameManager.End sets
			// that field from PlaneController.EndSet before it raises the Ending event.
			Shake(shakeStrength);
			break;
		default:
			break;
		}
	}

	void Shake(float strength){
		_cam.DOShakePosition(GameManager.Instance.endDuration,strength,50,180,false,true).SetUpdate(true);
	}

	void ShakeEndCallback(){
		DOTween.Kill(_cam);
		_cam.localPosition = _camLocalPos;
	}



	// Use this for initialization
	void Start () {
		FollowCamera.Instance = this;
		GameManager.GameStatusChange += GameStatusChangeHandler;
		_cam = Camera.main.transform;
		_camLocalPos = _cam.localPosition;
	}
	
	void FixedUpdate () {
		// Lerp factors are applied once per physics step and are not scaled by time. With
		// posXYLerp 0.5, x moves from 0 toward a target at 10 as 5, 7.5, 8.75, closing half of the
		// remaining gap on each step.
		if(target != null && GameManager.CurrStatus != GameManager.GameStatusEnum.Ending) {
			_tempPos = transform.position;
			_tempPos.x = Mathf.Lerp(_tempPos.x, target.position.x, posXYLerp);
			_tempPos.y = Mathf.Lerp(_tempPos.y, target.position.y, posXYLerp);
			_tempPos.z = Mathf.Lerp(_tempPos.z, target.position.z, posZLerp);
			transform.position = _tempPos;
			transform.localRotation = Quaternion.Lerp(transform.localRotation, target.localRotation, rotLerp);
		}
	}
}
}
