/*
 * Empty component whose constructor, Start and Update do nothing at all.
 */
using UnityEngine;

public class Camera2D : MonoBehaviour {
	public Camera2D(){}

	void Start(){
	}

	void Update(){
	}
}
