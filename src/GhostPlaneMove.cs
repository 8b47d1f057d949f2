/*
 * Bobs along x/y on a sine of period waveTime around the local position saved by Init (the origin
 * if Init is not called). Meanwhile z drifts at moveSpeed.z per second and the rotation spins at
 * rotSpeed.
 */
using UnityEngine;

namespace Weltavex{
public class GhostPlaneMove : MonoBehaviour {

	public Vector3 moveSpeed;
	public Vector3 rotSpeed;
	public float waveTime;
	float _time;
	Vector3 _defaultPos;

	public void Init(){
		_defaultPos = transform.localPosition;
	}

	void FixedUpdate () {
	_time += Time.deltaTime;
	Vector3 newPos = moveSpeed * Mathf.Sin(2*Mathf.PI*_time/waveTime) + _defaultPos;
	transform.localPosition = new Vector3(newPos.x, newPos.y, transform.localPosition.z + moveSpeed.z * Time.deltaTime);
	transform.localEulerAngles += rotSpeed * Time.deltaTime;
	}
}
}
