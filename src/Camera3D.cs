/*
 * Keeps a 3D camera trailing a target physics object. Each LateUpdate turns the camera smoothly
 * toward a look-at object, or toward the target, and pins its roll at 90 degrees. It may also
 * circle the target sideways, and it eases the camera to a distance set by the target's size plus
 * a fixed offset. Rotation is worked out on a child transform that is created when first needed.
 * The last target position and distance are kept, so the camera holds its place when the target
 * becomes null.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Camera3D : OverridableMonoBehaviour {
	Camera _cam;

	[SerializeField]
	PhysicObject _target;
	[SerializeField]
	PhysicObject _objLookAt;

	[SerializeField] float _smoothMoveSpeed = 5;
	[SerializeField] float _smoothLookSpeed = 3;
	[SerializeField] float _minDistanceToTarget = 5;
	[SerializeField] float _targetSizeFactor = 1;
	[SerializeField] Vector3 _correctedPos = new Vector3(0, 15, 0);

	[SerializeField] float angleMaxX = 15;
	[SerializeField] float _rotateSpeed = 10;

	public bool rotateAroundTarget = true;
	/// <summary>
	/// Distance used by MoveBehindTarget; it is updated only while a target exists and starts at 0.
	/// </summary>
	float _lastMinDistance;

	Vector3 _lastTargetPos = Vector3.zero;
	/// <summary>
	/// Child placed at the camera's origin, whose LookAt gives the wanted rotation without turning
	/// the camera at once.
	/// </summary>
	Transform _lookAtCoordinator;

	public PhysicObject GetTarget()
	{
		return _target;
	}
	public PhysicObject GetLookAt()
	{
		return _objLookAt;
	}

	public void UpdateTarget(PhysicObject target) {
		_target = target;
	}


	public void UpdateObjLookAt(PhysicObject lookAt) {
		Debug.Log ("UpdateObjLookAt: " + lookAt);
		_objLookAt = lookAt;
	}

	public Camera GetCamera()
	{
		if (_cam == null)
		{
			_cam = this.GetComponent<Camera>();
		}
		return _cam;
	}

	public void MoveToTarget(PhysicObject target)
	{
		UpdateCoordinator ();
		_lastTargetPos = target == null? _lastTargetPos : target.transform.position;
		_lookAtCoordinator.LookAt (_lastTargetPos);

		Vector3 dir = (transform.position - _lastTargetPos).normalized;
		// With no target the camera keeps the least distance from the last target position.
		float minDist = target == null ? _minDistanceToTarget : target.Body.GetSize () * _targetSizeFactor + _minDistanceToTarget;
		Vector3 nextPos = _lastTargetPos + dir * minDist;
		transform.position = nextPos;
	}

	public void MoveToTarget()
	{
		MoveToTarget (_target);
	}

	public void MoveBehindTarget(PhysicObject target, PhysicObject objLookAt)
	{
		UpdateCoordinator ();
		_lastTargetPos = target == null? _lastTargetPos : target.transform.position;
		if (objLookAt == null) {
			_lookAtCoordinator.LookAt (_lastTargetPos);
		} else {
			_lookAtCoordinator.LookAt (objLookAt.transform.position);
		}

		// A lerp factor of deltaTime times speed gives easing; at 60 fps and speed 3, the camera
		// covers about 5% of the remaining turn each frame.
		transform.rotation = Quaternion.Lerp(transform.rotation, _lookAtCoordinator.rotation, Time.deltaTime * _smoothLookSpeed);

		Vector3 euler = transform.eulerAngles;
		transform.eulerAngles = new Vector3 (euler.x, euler.y, 90);

		if (target != null) {
			// Target size 2, factor 1 and minimum 5 give a distance of 7, before the _correctedPos
			// offset is added.
			_lastMinDistance = target.Body.GetSize () * _targetSizeFactor + _minDistanceToTarget;
			if (rotateAroundTarget) {
				// Drifts sideways along the camera's right axis; the distance step below pulls it
				// back to the set distance from the target, which makes it orbit.
				transform.position += transform.right * _rotateSpeed * Time.deltaTime;
			}
		}
		Vector3 dir = (transform.position - _lastTargetPos).normalized;
		Vector3 nextPos = _lastTargetPos + dir * _lastMinDistance;

		float t = Time.deltaTime * _smoothMoveSpeed;
		transform.position = Vector3.Lerp (transform.position, nextPos + _correctedPos, t);
	}

	void UpdateCoordinator()
	{
		if (_lookAtCoordinator == null) {
			GameObject obj = new GameObject ();
			obj.transform.SetParent (this.transform);
			obj.transform.localPosition = Vector3.zero;
			_lookAtCoordinator = obj.transform;
		}
	}

	public void LateUpdate()
	{
		this.LateUpdateMe ();
		this.MoveBehindTarget (_target, _objLookAt);
	}
}
